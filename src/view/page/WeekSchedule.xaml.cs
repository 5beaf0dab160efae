/*
 * Drives the weekly schedule editing page. For each day of the week it shows, assigns and clears a
 * daily pattern, storing the choice through the shared MainViewModel and redrawing that day's
 * charts through a page-local WeekViewModel. The constructor binds two mini graphs (outputs 0 and
 * 1) to the WeekViewModel's graph data for each output and day. UserControl_Loaded then reads the
 * stored schedule for all seven days, fills the pattern grid and labels, and links the two graphs'
 * horizontal scrolling. A pattern reaches a day in one of two ways: tick the day toggles and press
 * the set button, or drag from the pattern grid onto a day's toggle; both ways read the pattern
 * from the grid's current selection, not from the drag data. Day numbers passed to the view models
 * run from 0 for Sunday to 6 for Saturday, while the private WeekDate list numbers Monday as 0 and
 * Sunday as 6.
 */
using DTDR_Next.Control;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DTDR_Next.view.page {
    /// <summary>
    /// WeekSchedule.xaml の相互作用ロジック
    /// </summary>
    public partial class WeekSchedule : UserControl, IOverlayDark {
        /// <summary>
        /// Shared view model taken from MainViewModel.Instance; it holds the stored week schedule,
        /// pattern names, the pattern list, the logger and the dialog owner used by this page.
        /// </summary>
        private MainViewModel _MainVM;
        /// <summary>
        /// Page-local view model, created per control instance and set as its DataContext; it holds
        /// the day labels, the day selection flags and the graph data that the graph bindings read.
        /// </summary>
        private WeekViewModel _WeekVM;
        /// <summary>
        /// Label entries built in UserControl_Loaded, one per day, with Monday as Id 0 through
        /// Sunday as Id 6; DelWeekList searches it, so it must be built before any delete button is
        /// used.
        /// </summary>
        private ObservableCollection<WeekDate> _WeeksList;
        /// <summary>
        /// Created in SyncScrollViewer and replaced by a new instance on every Loaded event.
        /// </summary>
        private SyncDataGridScroll ScrollSynchronizer;

        public WeekSchedule() {
            InitializeComponent();

            _MainVM = MainViewModel.Instance;
            _WeekVM = new WeekViewModel();
            // The relative binding paths set below resolve against this view model, so it must be
            // assigned before the SetBinding calls.
            this.DataContext = _WeekVM;

            // These three buttons bind to MainViewModel members, so they get it as their own
            // DataContext instead of inheriting the page's WeekViewModel.
            HomeBtn.DataContext = _MainVM;
            SaveBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;

            // 放送局1,2 のグラフを WeekViewModel の [出力][曜日 (0:日 … 6:土)] にバインドする
            DependencyProperty[] bgm = { BroadcastGraphMini.BGMGraphPropertySun, BroadcastGraphMini.BGMGraphPropertyMon, BroadcastGraphMini.BGMGraphPropertyTue,
                BroadcastGraphMini.BGMGraphPropertyWed, BroadcastGraphMini.BGMGraphPropertyThu, BroadcastGraphMini.BGMGraphPropertyFri, BroadcastGraphMini.BGMGraphPropertySat };
            DependencyProperty[] chime = { BroadcastGraphMini.ChimeGraphPropertySun, BroadcastGraphMini.ChimeGraphPropertyMon, BroadcastGraphMini.ChimeGraphPropertyTue,
                BroadcastGraphMini.ChimeGraphPropertyWed, BroadcastGraphMini.ChimeGraphPropertyThu, BroadcastGraphMini.ChimeGraphPropertyFri, BroadcastGraphMini.ChimeGraphPropertySat };
            DependencyProperty[] announce = { BroadcastGraphMini.AnnounceGraphPropertySun, BroadcastGraphMini.AnnounceGraphPropertyMon, BroadcastGraphMini.AnnounceGraphPropertyTue,
                BroadcastGraphMini.AnnounceGraphPropertyWed, BroadcastGraphMini.AnnounceGraphPropertyThu, BroadcastGraphMini.AnnounceGraphPropertyFri, BroadcastGraphMini.AnnounceGraphPropertySat };
            // Array position is the output number, so broadcastGraphMini1 reads index 0 and
            // broadcastGraphMini2 reads index 1 of each graph collection.
            BroadcastGraphMini[] graphs = { broadcastGraphMini1, broadcastGraphMini2 };
            for (int output = 0; output < 2; output++) {
                // Both graphs bind to the same zoom value, which GraphZoomInBtn_Click and
                // GraphZoomOutBtn_Click change through WeekViewModel.
                graphs[output].SetBinding(BroadcastGraphMini.ExpansionRateProperty, nameof(WeekViewModel.GraphExpansionRate));
                for (int day = 0; day < 7; day++) {
                    // The day arrays above are listed Sunday first, so the loop index is both the
                    // array slot and the day index in the path; for output 1 and day 3 this binds
                    // broadcastGraphMini2's Wednesday BGM property to "BGMGraph[1][3]".
                    graphs[output].SetBinding(bgm[day], $"BGMGraph[{output}][{day}]");
                    graphs[output].SetBinding(chime[day], $"ChimeGraph[{output}][{day}]");
                    graphs[output].SetBinding(announce[day], $"AnnounceGraph[{output}][{day}]");
                }
            }
        }

        /// <summary>
        /// The view model changes the rate, and the new value reaches both graphs through the
        /// ExpansionRate bindings made in the constructor.
        /// </summary>
        private void GraphZoomInBtn_Click(object sender, RoutedEventArgs e) {
            _WeekVM.GraphRateZoomIn();
        }


        /// <summary>
        /// Counterpart of GraphZoomInBtn_Click; both graphs follow the same bound rate.
        /// </summary>
        private void GraphZoomOutBtn_Click(object sender, RoutedEventArgs e) {
            _WeekVM.GraphRateZoomOut();
        }




        /// <summary>
        /// Runs on each load. It marks the page as shown, fills the pattern grid, rebuilds
        /// _WeeksList and every day's label and chart from the stored schedule, selects output 1
        /// and recreates the scroll synchronizer.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            _MainVM.ShownPageType = "WEEK_SCHEDULE";
            // The step bar is set from the ShownPageType value just assigned, so the assignment
            // must come first.
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);

            DataGridPatternList.ItemsSource = _MainVM.DailyPatternList;
            // Refresh makes the grid regenerate its rows from the current contents of the list.
            DataGridPatternList.Items.Refresh();

            // A new list on each load replaces the entries from any earlier load.
            _WeeksList = new ObservableCollection<WeekDate>();
            int n;
            String s;

            String nameString = "";
            // A stored value of 0 means the day has no pattern, so the chart is cleared and the
            // label stays empty. Any other value gives a label of the ID padded to three digits, a
            // space, then the pattern name: ID 7 named "Morning" gives "007 Morning", and ID 1234
            // keeps all four digits as "1234 Morning".
            n = _MainVM.GetWeekSchedule(1);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(1, n);
            } else {
                _WeekVM.PatternChartGraphClear(1);
            }

            _WeekVM.PtnNameMon = nameString;
            // Monday is schedule day 1 but list Id 0; each block below keeps this shift of one.
            WeekDate wd = new WeekDate(0, nameString);
            _WeeksList.Add(wd);

            nameString = "";
            n = _MainVM.GetWeekSchedule(2);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(2, n);
            } else {
                _WeekVM.PatternChartGraphClear(2);
            }

            _WeekVM.PtnNameTue = nameString;
            wd = new WeekDate(1, nameString);
            _WeeksList.Add(wd);

            nameString = "";
            n = _MainVM.GetWeekSchedule(3);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(3, n);
            } else {
                _WeekVM.PatternChartGraphClear(3);
            }

            _WeekVM.PtnNameWed = nameString;
            wd = new WeekDate(2, nameString);
            _WeeksList.Add(wd);

            nameString = "";
            n = _MainVM.GetWeekSchedule(4);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(4, n);
            } else {
                _WeekVM.PatternChartGraphClear(4);
            }

            _WeekVM.PtnNameThu = nameString;
            wd = new WeekDate(3, nameString);
            _WeeksList.Add(wd);

            nameString = "";
            n = _MainVM.GetWeekSchedule(5);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(5, n);
            } else {
                _WeekVM.PatternChartGraphClear(5);
            }

            _WeekVM.PtnNameFri = nameString;
            wd = new WeekDate(4, nameString);
            _WeeksList.Add(wd);

            nameString = "";
            n = _MainVM.GetWeekSchedule(6);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(6, n);
            } else {
                _WeekVM.PatternChartGraphClear(6);
            }

            _WeekVM.PtnNameSat = nameString;
            wd = new WeekDate(5, nameString);
            _WeeksList.Add(wd);

            nameString = "";
            // Sunday is handled last, so it gets list Id 6, which matches the Monday-first order
            // of _WeeksList and the wrap-around in DelWeekList.
            n = _MainVM.GetWeekSchedule(0);
            if (n != 0) {
                s = _MainVM.GetPatternName(n);
                if (nameString != null) {
                    nameString = n.ToString("000 ") + s;
                }
                _WeekVM.PatternChartGraphRenew(0, n);
            } else {
                _WeekVM.PatternChartGraphClear(0);
            }

            _WeekVM.PtnNameSun = nameString;
            wd = new WeekDate(6, nameString);
            _WeeksList.Add(wd);

            //デフォルトで放送局１を
            WeekBroadcast1.IsSelected = true;
            // Output 1 is selected on every load, whichever output was showing before.
            CastSelectBtn.IsChecked = true;

            //グラフViewの同期
            SyncScrollViewer();

            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "週間スケジュール編集開始");
        }


        /// <summary>
        /// Collects the scroll viewers of both mini graphs and hands them to SyncDataGridScroll for
        /// horizontal synchronisation. The graphs are read at call time, so this runs from the
        /// Loaded handler rather than the constructor.
        /// </summary>
        private void SyncScrollViewer() {
            List<ScrollViewer> viewerList = new List<ScrollViewer>();
            viewerList.Add(broadcastGraphMini1.GetScrollViewer());
            viewerList.Add(broadcastGraphMini2.GetScrollViewer());

            ScrollSynchronizer = new SyncDataGridScroll(viewerList, Orientation.Horizontal);

        }

        /// <summary>
        /// Assigns the pattern selected in the grid to every day whose selection flag is set, so
        /// one click can fill several days; each assigned day is stored, redrawn, relabeled and
        /// then unticked. Nothing happens when no row is selected or the pattern Id is below 1.
        /// </summary>
        private void SetPtn_Click(object sender, RoutedEventArgs e) {
            //選択選択されていなかったら処理を抜ける
            int index = DataGridPatternList.SelectedIndex;
            if (index == -1) {
                return;
            }
            if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                return;
            }

            //IDを取得
            index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
            // 0 is the value the delete handlers store for an empty day, so it is not accepted
            // here as a pattern.
            if (index < 1) {
                return;
            }

            //データベースから情報を取得
            String name = _MainVM.GetPatternName(index);
            // If the name lookup returns null, the label is null rather than prefixed; otherwise
            // it has the same "007 Name" form as in UserControl_Loaded.
            String nameString = name;
            if (name != null) {
                nameString = index.ToString("000 ") + name;
            }

            //各曜日選択しているとき
            if (_WeekVM.PtnSelectMon) {
                // Day numbers 1 to 6 are Monday to Saturday and 0 is Sunday, matching the
                // GetWeekSchedule calls in UserControl_Loaded.
                _MainVM.SetWeekSchedule(1, index);
                _WeekVM.PatternChartGraphRenew(1, index);
                _WeekVM.PtnNameMon = nameString;
                // Clearing the flag unticks the day, so a later click does not assign to it again
                // unless it is ticked anew.
                _WeekVM.PtnSelectMon = false;
            }

            if (_WeekVM.PtnSelectTue) {
                _MainVM.SetWeekSchedule(2, index);
                _WeekVM.PatternChartGraphRenew(2, index);
                _WeekVM.PtnNameTue = nameString;
                _WeekVM.PtnSelectTue = false;
            }

            if (_WeekVM.PtnSelectWed) {
                _MainVM.SetWeekSchedule(3, index);
                _WeekVM.PatternChartGraphRenew(3, index);
                _WeekVM.PtnNameWed = nameString;
                _WeekVM.PtnSelectWed = false;
            }

            if (_WeekVM.PtnSelectThu) {
                _MainVM.SetWeekSchedule(4, index);
                _WeekVM.PatternChartGraphRenew(4, index);
                _WeekVM.PtnNameThu = nameString;
                _WeekVM.PtnSelectThu = false;
            }

            if (_WeekVM.PtnSelectFri) {
                _MainVM.SetWeekSchedule(5, index);
                _WeekVM.PatternChartGraphRenew(5, index);
                _WeekVM.PtnNameFri = nameString;
                _WeekVM.PtnSelectFri = false;
            }

            if (_WeekVM.PtnSelectSat) {
                _MainVM.SetWeekSchedule(6, index);
                _WeekVM.PatternChartGraphRenew(6, index);
                _WeekVM.PtnNameSat = nameString;
                _WeekVM.PtnSelectSat = false;
            }

            if (_WeekVM.PtnSelectSun) {
                _MainVM.SetWeekSchedule(0, index);
                _WeekVM.PatternChartGraphRenew(0, index);
                _WeekVM.PtnNameSun = nameString;
                _WeekVM.PtnSelectSun = false;
            }
        }


        /// <summary>
        /// Opens a StepWindow for the grid's selected pattern Id, owned by MainViewModel.MainOwner;
        /// with no selection, or a selected item that is not a DailyPattern, nothing opens.
        /// </summary>
        private void PtnInfoBtn_Click(object sender, RoutedEventArgs e) {
            DailyPattern dp = DataGridPatternList.SelectedItem as DailyPattern;
            if (dp != null) {
                StepWindow sw = new StepWindow(dp.Id);
                sw.Owner = _MainVM.MainOwner;
                DialogHelper.Show(sw);
            }
        }

        /// <summary>
        /// Converts a schedule day (0 Sunday to 6 Saturday) to a _WeeksList Id by subtracting one
        /// and wrapping -1 to 6, then empties that entry's label and clears the chart for the
        /// original day. Day 3 (Wednesday) finds Id 2, and day 0 (Sunday) finds Id 6. Returns 1
        /// when an entry was found and 0 otherwise; the delete handlers ignore the result.
        /// </summary>
        private int DelWeekList(int day) {
            // The unshifted day is kept for PatternChartGraphClear, which uses Sunday-first
            // numbering.
            int d = day;
            day--;
            if (day == -1) {
                day = 6;
            }
            foreach (WeekDate wd in _WeeksList) {
                if (wd.Id == day) {
                    wd.PtnName = "";
                    // The chart is cleared only when a matching entry exists, which requires
                    // UserControl_Loaded to have built the list.
                    _WeekVM.PatternChartGraphClear(d);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Stores 0 for the day, which UserControl_Loaded reads as no pattern, then clears the list
        /// entry and chart, the visible label and the day's selection flag. The six handlers below
        /// do the same for their own day numbers.
        /// </summary>
        private void DelWeekMonBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(1, 0);
            DelWeekList(1);
            _WeekVM.PtnNameMon = "";
            _WeekVM.PtnSelectMon = false;
        }

        private void DelWeekTueBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(2, 0);
            DelWeekList(2);
            _WeekVM.PtnNameTue = "";
            _WeekVM.PtnSelectTue = false;
        }

        private void DelWeekWedBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(3, 0);
            DelWeekList(3);
            _WeekVM.PtnNameWed = "";
            _WeekVM.PtnSelectWed = false;
        }

        private void DelWeekThuBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(4, 0);
            DelWeekList(4);
            _WeekVM.PtnNameThu = "";
            _WeekVM.PtnSelectThu = false;
        }

        private void DelWeekFriBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(5, 0);
            DelWeekList(5);
            _WeekVM.PtnNameFri = "";
            _WeekVM.PtnSelectFri = false;
        }

        private void DelWeekSatBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(6, 0);
            DelWeekList(6);
            _WeekVM.PtnNameSat = "";
            _WeekVM.PtnSelectSat = false;
        }

        private void DelWeekSunBtn_Click(object sender, RoutedEventArgs e) {
            _MainVM.SetWeekSchedule(0, 0);
            DelWeekList(0);
            _WeekVM.PtnNameSun = "";
            _WeekVM.PtnSelectSun = false;
        }


        /// <summary>
        /// Per-day label entry held in _WeeksList; Id is the Monday-first day index and PtnName the
        /// shown "007 Name" text.
        /// </summary>
        private class WeekDate : INotifyPropertyChanged {
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(string propertyName = "") {
                if (this.PropertyChanged != null) {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private int _Id;
            private string _PtnName;

            public WeekDate(int id, string ptnName) {
                // Id is set through its property, so PropertyChanged is raised, though nothing can
                // be subscribed during construction; PtnName is written to the field directly and
                // raises nothing.
                this.Id = id;
                _PtnName = ptnName;
            }
            public int Id {
                get => _Id;
                set {
                    _Id = value;
                    // No property name is passed, so listeners receive the parameter's default
                    // rather than "Id" or "PtnName".
                    NotifyPropertyChanged();
                }
            }

            public string PtnName {
                get => _PtnName;
                set {
                    _PtnName = value;
                    NotifyPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Each cast button selects the tab of its output.
        /// </summary>
        private void Cast1Btn_Checked(object sender, RoutedEventArgs e) {
            WeekBroadcast1.IsSelected = true;
        }

        private void Cast2Btn_Checked(object sender, RoutedEventArgs e) {
            WeekBroadcast2.IsSelected = true;
        }



        /// <summary>
        /// Starts a drag each time the grid's selected cells change. The dragged data is only the
        /// marker string; the drop handlers take the pattern from the grid's selection. DoDragDrop
        /// returns only after the drag operation ends.
        /// </summary>
        private void DataGridPatternList_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
            DataGrid dataGrid = sender as DataGrid;

            // ToggleButtonPtn_DragOver compares against this marker, so the two strings must stay
            // equal.
            string data = "PatternDragDrop";
            DragDrop.DoDragDrop(dataGrid, data, DragDropEffects.Link);

        }

        /// <summary>
        /// Same drag start as DataGridPatternList_SelectedCellsChanged, triggered by a left press
        /// on the grid.
        /// </summary>
        private void DataGridPatternList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DataGrid dataGrid = sender as DataGrid;

            string data = "PatternDragDrop";
            DragDrop.DoDragDrop(dataGrid, data, DragDropEffects.Link);

        }

        /// <summary>
        /// Allows a drop on a day toggle only when the text data equals the marker from the grid;
        /// any other text, or data with no text, gets no drop effect.
        /// </summary>
        private void ToggleButtonPtn_DragOver(object sender, DragEventArgs e) {
            var data = e.Data.GetData(DataFormats.Text);
            if (data is string) {
                if ((string)data == "PatternDragDrop") {
                    e.Effects = DragDropEffects.Link;
                } else {
                    e.Effects = DragDropEffects.None;
                }
            } else {
                e.Effects = DragDropEffects.None;
            }


            // Marking the event handled ends its routing here, so the effect set above is the one
            // the drag uses.
            e.Handled = true;
        }

        /// <summary>
        /// Assigns the grid's selected pattern to Sunday (schedule day 0) whether or not that day
        /// is ticked, then clears its flag. A negative SelectedIndex, a null item or an Id below 1
        /// leaves the schedule unchanged. Exceptions are logged, the message at ERROR and the stack
        /// trace at DEBUG, and are not rethrown.
        /// </summary>
        private void ToggleButtonSun_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    // A selected item of another type makes this cast throw, and the catch below
                    // logs it.
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(0, index);
                    _WeekVM.PatternChartGraphRenew(0, index);
                    _WeekVM.PtnNameSun = nameString;
                    _WeekVM.PtnSelectSun = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as ToggleButtonSun_Drop, for Monday, schedule day 1.
        /// </summary>
        private void ToggleButtonMon_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(1, index);
                    _WeekVM.PatternChartGraphRenew(1, index);
                    _WeekVM.PtnNameMon = nameString;
                    _WeekVM.PtnSelectMon = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as ToggleButtonSun_Drop, for Tuesday, schedule day 2.
        /// </summary>
        private void ToggleButtonTue_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(2, index);
                    _WeekVM.PatternChartGraphRenew(2, index);
                    _WeekVM.PtnNameTue = nameString;
                    _WeekVM.PtnSelectTue = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as ToggleButtonSun_Drop, for Wednesday, schedule day 3.
        /// </summary>
        private void ToggleButtonWed_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(3, index);
                    _WeekVM.PatternChartGraphRenew(3, index);
                    _WeekVM.PtnNameWed = nameString;
                    _WeekVM.PtnSelectWed = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as ToggleButtonSun_Drop, for Thursday, schedule day 4.
        /// </summary>
        private void ToggleButtonThu_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(4, index);
                    _WeekVM.PatternChartGraphRenew(4, index);
                    _WeekVM.PtnNameThu = nameString;
                    _WeekVM.PtnSelectThu = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as ToggleButtonSun_Drop, for Friday, schedule day 5.
        /// </summary>
        private void ToggleButtonFri_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(5, index);
                    _WeekVM.PatternChartGraphRenew(5, index);
                    _WeekVM.PtnNameFri = nameString;
                    _WeekVM.PtnSelectFri = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as ToggleButtonSun_Drop, for Saturday, schedule day 6.
        /// </summary>
        private void ToggleButtonSat_Drop(object sender, DragEventArgs e) {
            try {
                //選択選択されていなかったら処理を抜ける
                int index = DataGridPatternList.SelectedIndex;
                if (0 <= index) {
                    if ((DailyPattern)DataGridPatternList.SelectedItem == null) {
                        return;
                    }
                    //IDを取得
                    index = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
                    if (index < 1) {
                        return;
                    }

                    //データベースから情報を取得
                    String name = _MainVM.GetPatternName(index);
                    String nameString = name;
                    if (name != null) {
                        nameString = index.ToString("000 ") + name;
                    }

                    _MainVM.SetWeekSchedule(6, index);
                    _WeekVM.PatternChartGraphRenew(6, index);
                    _WeekVM.PtnNameSat = nameString;
                    _WeekVM.PtnSelectSat = false;
                }
            } catch (Exception ex) {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        #region IOverlayDark メンバー

        /// <summary>
        /// Makes the page's dimming overlay visible over its content.
        /// </summary>
        void IOverlayDark.Show() {
            overlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapsed removes the overlay from layout as well as from view.
        /// </summary>
        void IOverlayDark.Hide() {
            overlay.Visibility = Visibility.Collapsed;
        }

        #endregion

    }

}
