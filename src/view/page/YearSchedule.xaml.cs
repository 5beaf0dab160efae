/*
 * Code-behind for a WPF user control that edits a yearly schedule. It assigns daily patterns to
 * calendar days, keeps a holiday list, and can import holidays from a CSV file. Days can be picked
 * one by one on calenderControl or chosen by a repeat rule: one day of the month across all twelve
 * months, or weekday and week-of-month checkboxes. Almost every handler saves the calendar's
 * vertical and horizontal scroll positions, changes the calendar, and then puts the scroll back,
 * restoring the horizontal one only when GetDispType returns 1. Data changes go into the shared
 * MainViewModel singleton through its Add, Del and Update methods, after which the grids and
 * calendar are redrawn. UserControl_Loaded binds the grids and sets their grouping and sorting, so
 * it has to run before any list shows rows.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DTDR_Next.vm;
using DTDR_Next.model;
using JKPILOG;
using System.ComponentModel;
using DTDR_Next.utl;
using System.IO;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// YearSchedule.xaml の相互作用ロジック
    /// </summary>
    public partial class YearSchedule : System.Windows.Controls.UserControl, IOverlayDark
    {
        /// <summary>
        /// Taken from MainViewModel.Instance in the constructor, so this page and every other user
        /// of the singleton share the same holiday, schedule and pattern lists.
        /// </summary>
        private MainViewModel _MainVM = null;       // ViewModel
        public CollectionViewSource _ColleView = null;
        private const string PlaceHolderText = "名前を入力してください";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public YearSchedule()
        {
            // Must come first, because the named XAML elements used on the following lines do not
            // exist until it has run.
            InitializeComponent();

            // Starts the repeat rule in day-of-month mode; CheckRepeat_Checked and SetPtn_Click
            // read this radio button to choose between calendar select type 1 and type 0.
            this.SelectDay.IsChecked = true;
            _MainVM = MainViewModel.Instance;

            // Only these three toolbar buttons get the view model as DataContext; the grids are
            // fed by explicit ItemsSource assignments in UserControl_Loaded.
            this.HomeBtn.DataContext = _MainVM;
            this.SaveBtn.DataContext = _MainVM;
            this.HelpBtn.DataContext = _MainVM;

            _ColleView = new CollectionViewSource();
        }

        /// <summary>
        /// Opens the step window for the pattern selected in the daily pattern list, passing its
        /// Id. Nothing happens when no row is selected or the item is not a DailyPattern.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (DataGridPatternList.SelectedItem is DailyPattern item)
            {
                // Setting Owner to the main window ties the dialog to it, so the dialog stays
                // above the main window.
                DialogHelper.Show(new StepWindow(item.Id) { Owner = _MainVM.MainOwner });
            }
        }

        /// <summary>
        /// Same as Button_Click, but uses the Id stored in the selected row of the allocation grid,
        /// so the dialog shows the pattern assigned to that date.
        /// </summary>
        private void DatePatternInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (allocationGrid.SelectedItem is YearSchedulePattern item)
            {
                DialogHelper.Show(new StepWindow(item.Id) { Owner = _MainVM.MainOwner });
            }
        }

        /// <summary>
        /// Turns on repeat mode: it enables the repeat editing area, clears any days picked one by
        /// one, and then sets up the calendar for whichever rule the SelectDay and SelectWeek radio
        /// buttons currently choose.
        /// </summary>
        private void CheckRepeat_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            // Both scroll offsets are read before anything changes, so the view can be put back
            // after the calendar is rebuilt at the end of the method.
            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 繰り返しタブアクティブ
            this.EditRepeatInfo.IsEnabled = true;

            // 選択している日にちをクリア
            calenderControl.ClearSelectDay();

            // 期間指定か対象日付け指定か
            if (true == SelectDay.IsChecked)
            {
                // Select type 1 is the day-of-month rule and type 0 is the weekday/week rule;
                // every handler in this control uses the same two values.
                calenderControl.SetSelectType(1);
                // SelectedIndex is zero-based, so index 0 means day 1 and index 14 means day 15.
                // With no selection the index is -1 and SetMonth receives 0.
                int _day = SelectNum.SelectedIndex;
                calenderControl.SetMonth(_day + 1);
            }
            else
            {
                // ClearSelectDay above has just wiped the calendar, so RepeatReCheck replays the
                // weekday and week boxes that are still ticked.
                calenderControl.SetSelectType(0);

                // 曜日、週でチェック入れなおしておく
                RepeatReCheck();
            }

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            // The vertical position is restored in every display type; the horizontal position
            // only for type 1.
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Leaving repeat mode disables the editing area and clears the repeat marks on the
        /// calendar. The weekday and week checkboxes keep their ticks, so checking repeat again
        /// replays them through RepeatReCheck.
        /// </summary>
        private void CheckRepeat_UnChecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            // 繰り返しタブアクティブ
            this.EditRepeatInfo.IsEnabled = false;

            // Only the calendar's repeat marks are cleared here; the SelectNum index and the radio
            // buttons stay unchanged.
            calenderControl.ClearRepeat();
        }

        /// <summary>
        /// Sends only the ticked boxes to the calendar, each with true. Unticked boxes are never
        /// sent as false, so the result matches the checkboxes only if the calendar's marks were
        /// cleared beforehand, as CheckRepeat_Checked does.
        /// </summary>
        private void RepeatReCheck()
        {
            // 曜日
            if (true == this.CheckSun.IsChecked)
            {
                // Weekday indexes run from 0 for Sunday to 6 for Saturday, the same order as
                // System.DayOfWeek.
                calenderControl.SetDay(true, 0);
            }
            if (true == this.CheckMon.IsChecked)
            {
                calenderControl.SetDay(true, 1);
            }
            if (true == this.CheckTue.IsChecked)
            {
                calenderControl.SetDay(true, 2);
            }
            if (true == this.CheckWed.IsChecked)
            {
                calenderControl.SetDay(true, 3);
            }
            if (true == this.CheckThu.IsChecked)
            {
                calenderControl.SetDay(true, 4);
            }
            if (true == this.CheckFri.IsChecked)
            {
                calenderControl.SetDay(true, 5);
            }
            if (true == this.CheckSat.IsChecked)
            {
                calenderControl.SetDay(true, 6);
            }

            // 週
            if (true == this.Check1stWeek.IsChecked)
            {
                // Week indexes are zero-based: the 1st week is 0 and the 5th week is 4.
                calenderControl.SetWeek(true, 0);
            }
            if (true == this.Check2ndWeek.IsChecked)
            {
                calenderControl.SetWeek(true, 1);
            }
            if (true == this.Check3rdWeek.IsChecked)
            {
                calenderControl.SetWeek(true, 2);
            }
            if (true == this.Check4thWeek.IsChecked)
            {
                calenderControl.SetWeek(true, 3);
            }
            if (true == this.Check5thWeek.IsChecked)
            {
                calenderControl.SetWeek(true, 4);
            }
        }

        /// <summary>
        /// The weekday and week checkbox handlers below all share this shape: check the sender,
        /// save scroll, call SetDay or SetWeek with the box's new state and its index, and restore
        /// scroll.
        /// </summary>
        private void Check1stWeek_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            // Saved before SetWeek, because the scroll is put back right after the calendar is
            // updated.
            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetWeek(true, 0);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Passing false removes the 1st week (index 0) from the calendar's repeat mask, while days
        /// added through other boxes stay marked.
        /// </summary>
        private void Check1stWeek_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // Only index 0 is cleared; ticks on the other week boxes keep their days marked.
            calenderControl.SetWeek(false, 0);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears Sunday (index 0) from the weekday mask.
        /// </summary>
        private void CheckSun_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // The false flag undoes what CheckSun_Checked set with true for the same index.
            calenderControl.SetDay(false, 0);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }
        /// <summary>
        /// Adds Sunday (index 0) to the weekday mask; RepeatReCheck uses the same call when repeat
        /// mode is switched on.
        /// </summary>
        private void CheckSun_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 0);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }
        /// <summary>
        /// Adds Monday (index 1) to the weekday mask.
        /// </summary>
        private void CheckMon_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 1);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears Monday (index 1) from the weekday mask.
        /// </summary>
        private void CheckMon_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetDay(false, 1);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }
        /// <summary>
        /// Clears Tuesday (index 2) from the weekday mask.
        /// </summary>
        private void CheckTue_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetDay(false, 2);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears Wednesday (index 3) from the weekday mask.
        /// </summary>
        private void CheckWed_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetDay(false, 3);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears Thursday (index 4) from the weekday mask.
        /// </summary>
        private void CheckThu_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetDay(false, 4);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears Friday (index 5) from the weekday mask.
        /// </summary>
        private void CheckFri_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetDay(false, 5);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears Saturday (index 6), the highest weekday index, from the weekday mask.
        /// </summary>
        private void CheckSat_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();
            calenderControl.SetDay(false, 6);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds Saturday (index 6) to the weekday mask.
        /// </summary>
        private void CheckSat_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 6);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds Friday (index 5) to the weekday mask.
        /// </summary>
        private void CheckFri_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 5);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds Thursday (index 4) to the weekday mask.
        /// </summary>
        private void CheckThu_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 4);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds Wednesday (index 3) to the weekday mask.
        /// </summary>
        private void CheckWed_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 3);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds Tuesday (index 2) to the weekday mask.
        /// </summary>
        private void CheckTue_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetDay(true, 2);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds the 2nd week (index 1) to the week mask.
        /// </summary>
        private void Check2ndWeek_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetWeek(true, 1);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears the 2nd week (index 1) from the week mask.
        /// </summary>
        private void Check2ndWeek_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetWeek(false, 1);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds the 3rd week (index 2) to the week mask.
        /// </summary>
        private void Check3rdWeek_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetWeek(true, 2);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears the 3rd week (index 2) from the week mask.
        /// </summary>
        private void Check3rdWeek_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetWeek(false, 2);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds the 4th week (index 3) to the week mask.
        /// </summary>
        private void Check4thWeek_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetWeek(true, 3);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears the 4th week (index 3) from the week mask.
        /// </summary>
        private void Check4thWeek_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetWeek(false, 3);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Adds the 5th week (index 4), the last week index, to the week mask.
        /// </summary>
        private void Check5thWeek_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日付をマスク
            calenderControl.SetWeek(true, 4);

            // スクロール位置記憶
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Clears the 5th week (index 4) from the week mask.
        /// </summary>
        private void Check5thWeek_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            calenderControl.SetWeek(false, 4);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Switches the repeat rule to weekday/week mode. The exclude-Sunday box is disabled
        /// because, in SetPtn_Click, only the day-of-month branch reads it. This handler does not
        /// check CheckRepeat and does not clear the calendar before RepeatReCheck.
        /// </summary>
        private void SelectWeek_Checked(object sender, RoutedEventArgs e)
        {
            // 親をRadioButtonクラスに指定しているかチェック
            if (!(sender is RadioButton))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 日曜除外は使えない
            this.CheckExcluteSun.IsEnabled = false;

            // 曜日、週表示（チェック可）
            this.SelectWeekDayArea.IsEnabled = true;
            // Type 0 makes the calendar mark days from the weekday and week masks instead of a day
            // of the month.
            calenderControl.SetSelectType(0);

            // 曜日、週でチェック入れなおしておく
            RepeatReCheck();

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Switches the repeat rule to day-of-month mode. The weekday and week boxes are disabled
        /// but keep their ticks, and exclude-Sunday becomes usable because SetPtn_Click applies it
        /// only in this mode.
        /// </summary>
        private void SelectDay_Checked(object sender, RoutedEventArgs e)
        {
            // 親をRadioButtonクラスに指定しているかチェック
            if (!(sender is RadioButton))
            {
                return;
            }

            double _scroll = calenderControl.GetScrollPosi();
            double _scroll_h = calenderControl.GetScrollPosiHori();

            // 曜日、週消す
            this.SelectWeekDayArea.IsEnabled = false;

            // 日曜日除くが使える
            this.CheckExcluteSun.IsEnabled = true;

            // 月で選択
            calenderControl.SetSelectType(1);
            // Same zero-based conversion as CheckRepeat_Checked: SelectNum index n marks day n+1
            // of each month.
            int _day = SelectNum.SelectedIndex;
            calenderControl.SetMonth(_day + 1);

            // スクロール位置
            calenderControl.SetScrollPosi(_scroll);

            // 年間スケジュール作成のときのみ
            int _type = calenderControl.GetDispType();
            if (1 == _type)
            {
                calenderControl.SetScrollPosiHori(_scroll_h);
            }
        }

        /// <summary>
        /// Re-marks the calendar when a different day is chosen, but only while repeat is on.
        /// Otherwise the new index just stays in the combo box until CheckRepeat_Checked,
        /// SelectDay_Checked or SetPtn_Click reads it.
        /// </summary>
        private void SelectNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 親をComboBoxクラスに指定しているかチェック
            if (!(sender is ComboBox))
            {
                return;
            }

            // 繰り返し指定していれば呼ばれる
            if (true == this.CheckRepeat.IsChecked)
            {
                // Scroll is saved inside the repeat branch only, because nothing changes on the
                // calendar when repeat is off.
                double _scroll = calenderControl.GetScrollPosi();
                double _scroll_h = calenderControl.GetScrollPosiHori();

                int _day = SelectNum.SelectedIndex;
                calenderControl.SetMonth(_day + 1);

                // スクロール位置記憶
                calenderControl.SetScrollPosi(_scroll);

                // 年間スケジュール作成のときのみ
                int _type = calenderControl.GetDispType();
                if (1 == _type)
                {
                    calenderControl.SetScrollPosiHori(_scroll_h);
                }
            }
        }

        /// <summary>
        /// Tells the calendar to hide Sundays from its marks. SetPtn_Click separately reads this
        /// box to skip Sundays when it adds entries.
        /// </summary>
        private void CheckExcluteSun_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            // Unlike the weekday handlers, these exclude handlers do not save or restore the
            // scroll position.
            calenderControl.WithoutSun(true);
        }
        private void CheckExcluteSun_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            calenderControl.WithoutSun(false);
        }

        /// <summary>
        /// Tells the calendar to leave holidays out of its marks. When SetPtn_Click decides whether
        /// to skip a holiday, it reads CheckHoliday, not this box.
        /// </summary>
        private void CheckExcluteHoli_Checked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            calenderControl.WithoutHoli(true);
        }
        private void CheckExcluteHoli_Unchecked(object sender, RoutedEventArgs e)
        {
            // 親をCheckBoxクラスに指定しているかチェック
            if (!(sender is CheckBox))
            {
                return;
            }
            calenderControl.WithoutHoli(false);
        }

        /// <summary>
        /// Writes the selected daily pattern into the year schedule for every date chosen on the
        /// calendar, either by the repeat rule or by single picks. It then resets the selection and
        /// redraws the calendar only when at least one entry was added.
        /// </summary>
        private void SetPtn_Click(object sender, RoutedEventArgs e)
        {
            // 再描画をするかのフラグ
            int _reschedule = 0;

            // 366 slots hold every day of a leap year; GetRepeartDay and GetSelectDay fill the
            // slots from the start and return how many they used.
            DateInfo[] _Date = new DateInfo[366];

            // A SelectedIndex of -1 means no row is selected, so nothing is written.
            int _id = DataGridPatternList.SelectedIndex;
            if (_id == -1) return;
            if (DataGridPatternList.SelectedItem as DailyPattern == null) return;
            
            _id = ((DailyPattern)DataGridPatternList.SelectedItem).Id;
            // Ids below 1 are rejected. The decrement below is undone by the _id + 1 passed to
            // AddYearScheduleList: for example, Id 3 becomes _id 2 and is stored as pattern 3.
            if (_id < 1) return;
            _id = _id - 1;

            // Every date below is built in the year the calendar is showing.
            int _year = calenderControl.GetYear();
            // 繰り返し指定
            if (true == CheckRepeat.IsChecked)
            {
                // 期間指定か
                if (true == SelectDay.IsChecked)
                {
                    int _day = SelectNum.SelectedIndex;

                    // Day-of-month rule: tries the chosen day once in each of the twelve months.
                    for (int i = 0; i < 12; i++)
                    {
                        try
                        {
                            // The DateTime constructor throws for a day the month lacks. Choosing
                            // day 31 (index 30) throws for February, April, June, September and
                            // November, so only the seven 31-day months get an entry.
                            DateTime _time = new DateTime(_year, i + 1, _day + 1);
                            // 休日除く
                            if (true == CheckHoliday.IsChecked &&
                                1 == _MainVM.CheckHolidayExist(_time))
                            {
                                continue;
                            }
                            // Sundays are skipped only in this branch; the weekday branch below
                            // has no such check.
                            if (true == CheckExcluteSun.IsChecked &&
                                _time.DayOfWeek == DayOfWeek.Sunday)
                            {
                                continue;
                            }
                            // 配置の追加
                            YearSchedulePattern _yearschedulePattern = new YearSchedulePattern(_time, _id);
                            _MainVM.AddYearScheduleList(_time, _id + 1);
                            // The flag only turns on when a date actually reaches the view model.
                            // If every month is skipped or throws, the calendar is not refreshed.
                            _reschedule = 1;
                        }
                        catch (System.Exception exTrace)
                        {
                            // A failing month is logged, with the message at Warn and the stack
                            // trace at Info, and the loop moves on to the next month instead of
                            // stopping.
                            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.Warn, exTrace.Message);
                            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.Info, exTrace.StackTrace);
                        }
                    }
                }
                else
                {
                    // Weekday/week rule: the calendar returns the marked dates as DateInfo entries
                    // whose Month and Day are strings, parsed here with int.Parse.
                    int _rep_ct = calenderControl.GetRepeartDay(ref _Date);
                    for (int i = 0; i < _rep_ct; i++)
                    {
                        DateTime _time = new DateTime(_year, int.Parse(_Date[i].Month), int.Parse(_Date[i].Day));

                        // 休日除く
                        if (true == CheckHoliday.IsChecked &&
                            1 == _MainVM.CheckHolidayExist(_time))
                        {
                            // Holiday dates are dropped when CheckHoliday is ticked and
                            // CheckHolidayExist returns 1 for the date.
                            continue;
                        }

                        // 配置の追加
                        YearSchedulePattern _yearschedulePattern = new YearSchedulePattern(_time, _id);
                        _MainVM.AddYearScheduleList(_time, _id + 1);
                        _reschedule = 1;
                    }
                }

                // 繰り返し消去
                CheckRepeat.IsChecked = false;
                // After the entries are added, repeat mode is switched off and the calendar's
                // repeat days are cleared, so the next click starts from an empty selection.
                calenderControl.ClearRepeatDay();
            }
            else
            {
                // Without repeat, only the days picked one by one are used. Neither holidays nor
                // Sundays are filtered in this branch.
                int _ct = 0;
                // 期間指定か
                _ct = calenderControl.GetSelectDay(ref _Date);

                for (int i = 0; i < _ct; i++)
                {
                    DateTime _time = new DateTime(_year, int.Parse(_Date[i].Month), int.Parse(_Date[i].Day));

                    // 配置の追加
                    YearSchedulePattern _yearschedulePattern = new YearSchedulePattern(_time, _id);
                    _MainVM.AddYearScheduleList(_time, _id + 1);
                    _reschedule = 1;
                }

                // 期間消去
                calenderControl.ClearSelectDay();

                // Picking on the calendar is switched back on after the picked days are cleared.
                calenderControl.EnableSelect = true;
            }
            // Refresh runs once after all entries are added, not once per date.
            if (1 == _reschedule)
            {
                calenderControl.Refresh();
            }
        }

        // 祝日の登録
        private void HolidayAddBtnClick(object sender, RoutedEventArgs e)
        {
            // Without a picked date nothing is added; the name text may be empty and is passed as
            // it is.
            if (SetHolidayPicker.SelectedDate == null)
                return;

            DateTime holi = SetHolidayPicker.SelectedDate.Value;
            string name = SetHolidayTb.Text;
            
            // 休日リストへの追加
            Holiday _holiday = new Holiday(holi, name);
            // The date and name go to the view model's holiday list, which backs HoridayGrid1
            // through the binding made in UserControl_Loaded.
            _MainVM.AddHolidayList(holi, name);

            // 繰り返し消去
            CheckRepeat.IsChecked = false;
            // The text box is emptied after adding, and the calendar and allocation grid are
            // redrawn so the new holiday shows.
            SetHolidayTb.Text = "";
            calenderControl.DispHoliday();
            allocationGrid.Items.Refresh();
        }

        // 休日削除
        private void DelHoliBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the Holiday of its grid row; a Tag of any other type makes
            // the click do nothing.
            if(((System.Windows.Controls.Button)sender).Tag is Holiday _holiday)
            {
                DateTime _day = _holiday.HoliDate;
                _MainVM.DelHolidayList(_day);
                // Removes the mark for that single day from the calendar, then clears the repeat
                // marks, which may have been built with the deleted holiday still in place.
                calenderControl.ClearHolidayDay(_day.Year, _day.Month, _day.Day);
                calenderControl.ClearRepeat();
                allocationGrid.Items.Refresh();
            }
        }

        // 年の休日すべて削除
        private void DelYearHoliBtn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must be a boxed int holding the year; any other value makes this cast throw
            // InvalidCastException.
            int _year = (int)((System.Windows.Controls.Button)sender).Tag;

            _MainVM.DelHolidayYear(_year);
            // Called with month and day 0 after the whole year has been removed from the view
            // model.
            calenderControl.ClearHolidayDay(_year, 0, 0);
            calenderControl.ClearRepeat();
            allocationGrid.Items.Refresh();
        }

        // 毎年配置削除
        private void DelAllocBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the YearSchedulePattern of its row, and the entry is
            // removed by its Date.
            if(((System.Windows.Controls.Button)sender).Tag is YearSchedulePattern _YearSchedulePattern)
            { 
                DateTime _day = _YearSchedulePattern.Date;

                // A return value of -1 skips the calendar refresh; any other value redraws it.
                if( -1 != _MainVM.DelAlllocatePatternList(_day))
                {
                    calenderControl.Refresh();
                }
            }
        }

        // 1年分の配置削除
        private void DelYearAllocBtn_Click(object sender, RoutedEventArgs e)
        {
            // As with holidays, the Tag is expected to be the year as a boxed int.
            int _year = (int)((System.Windows.Controls.Button)sender).Tag;

            // Redraws only when the view model does not return -1 for the year removal.
            if (-1 != _MainVM.DelAllocatePatternYear(_year))
            {
                calenderControl.Refresh();
            }
        }

        // CSVファイル取り込みボタンクリック
        private void ImportCsvBtn_Click(object sender, RoutedEventArgs e)
        {
            // ファイル選択ダイアログインスタンス取得
            using (System.Windows.Forms.OpenFileDialog OpenCSVFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                // ファイルの種類
                OpenCSVFileDialog.Filter = "祝日ファイル(*.csv)|*.csv";
                // ダイアログのタイトル選択
                OpenCSVFileDialog.Title = "祝日取り込み";
                // ファイル名が存在しない場合、警告を表示
                OpenCSVFileDialog.CheckFileExists = true;
                // パスが存在しない場合、警告を表示
                OpenCSVFileDialog.CheckPathExists = true;

                // ダイアログの表示
                if (OpenCSVFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // 祝日登録年を取るため保存
                    DateTime _dt = DateTime.Now;

                    // ファイルパス
                    string _filepath = OpenCSVFileDialog.FileName;

                    // Shift_JISバイト数取るために必要
                    Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

                    // CSVの文字コードに合わせて StreamReaderクラスを生成
                    using (StreamReader Reader = new StreamReader(_filepath, Encoding.GetEncoding("shift-jis")))
                    {
                        // 行終了まで読み込む
                        while (Reader.EndOfStream == false)
                        {
                            // Each line is split on commas. The first field must parse as a date
                            // in the current year or later, and any other line is skipped without
                            // notice. The second field is cut to 8 by CheckMojiLength; a line with
                            // only a date gets an empty name.
                            string[] _reder_ary = Reader.ReadLine().Split(',');

                            // 年も相違ないか見ておく
                            if (DateTime.TryParse(_reder_ary[0], out DateTime _holiday_temp) &&
                                _dt.Year <= _holiday_temp.Year)
                            {
                                // 祝日文字列の文字数チェック
                                string _temp_holinm = CharacterCode.CheckMojiLength(
                                    _reder_ary.Length > 1 ? _reder_ary[1] : "", 8);

                                // 既存祝日チェック
                                if (1 == _MainVM.CheckHolidayExist(_holiday_temp))
                                {
                                    // 上書きしたいか確認メッセージを出す
                                    string _ov = _holiday_temp.ToString(
                                        "yyyy年MM月dd日 は既に祝日です。上書きしますか？");

                                    // Shown once for each imported date that is already a holiday.
                                    // When the window's Result is true, the stored name is
                                    // replaced; otherwise the existing holiday is left as it is.
                                    MessageWindow _MessageWindow = new MessageWindow
                                        ("エラー", _ov, (int)MESSAGE_BOX_TYPE.OK);
                                    // ShowDialog blocks until the window closes, so reading the
                                    // file pauses at each duplicate date.
                                    _MessageWindow.Owner = _MainVM.MainOwner;
                                    _MessageWindow.ShowDialog();

                                    // YES　上書き
                                    if (_MessageWindow.Result)
                                    {
                                        // DB更新
                                        _MainVM.UpdateHolidayName(_holiday_temp, _temp_holinm);
                                    }
                                }
                                else
                                {
                                    // DBの休日登録処理
                                    _MainVM.AddHolidayList(_holiday_temp, _temp_holinm);
                                }
                            }
                        }
                    }
                    // リスト再描画
                    HoridayGrid1.Items.Refresh();
                    // 祝日再描画
                    calenderControl.DispHoliday();
                    // 年間スケジュール再描画
                    allocationGrid.Items.Refresh();
                }
            }
        }

        // 休日入力テキストフォーカスロストイベント
        private void Holiday_LostFocus(object sender, RoutedEventArgs e)
        {
            // プレースホルダー対策して文字なしの場合処理しない
            if (SetHolidayTb.Text != "")
            {
                //入力された文字列取得
                string _holinm = SetHolidayTb.Text;

                // 入力文字数チェック
                _holinm = CharacterCode.CheckMojiLength(_holinm, 8);

                // 文字コードチェック
                if (CharacterCode.CheckMojiCode(_holinm))
                {
                    // 文字数チェックした結果セットする
                    SetHolidayTb.Text = _holinm;
                }
            }
        }

        private void Holiday_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Runs when the control loads: it marks this page in the step bar, binds the holiday and
        /// year schedule grids to the view model's lists with grouping and sorting, builds the
        /// display names of the schedule entries, and binds the daily pattern list.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ヘッダー情報を配置パターン編集クラスに引き渡す
            _MainVM.ShownPageType = "YEAR_SCHEDULE";
            // The step bar's radio button is set from the page type string set just above.
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);

            // 休日を表示
            // 休日
            this.HoridayGrid1.ItemsSource = _MainVM.HolidayList;

            // GetDefaultView returns the single view shared by every control bound to this same
            // collection, so this grouping and sorting also shows wherever HolidayList is shown
            // through its default view.
            ICollectionView holidayview = CollectionViewSource.GetDefaultView(HoridayGrid1.ItemsSource);

            // CanGroup is checked before grouping; if the view is null or cannot group, the grid
            // shows the list unsorted and ungrouped.
            if (holidayview != null && holidayview.CanGroup)
            {
                holidayview.GroupDescriptions.Clear();
                holidayview.GroupDescriptions.Add(new PropertyGroupDescription("Year"));

                // 年ごとに 祝日を昇順ソート  複数条件ならリストへ追加登録
                holidayview.SortDescriptions.Add(new SortDescription("HoliDate", ListSortDirection.Ascending));
            }

            // 何日が何番配置なのか保持しておく
            foreach (var yearschedulelist in _MainVM.YearScheduleList)
            {
                // Display text is the Id padded to three digits, a space, and the pattern name: Id
                // 7 becomes "007 " followed by the name that GetPatternName returns.
                yearschedulelist.Name = yearschedulelist.Id.ToString("000") + " " +
                    _MainVM.GetPatternName(yearschedulelist.Id);
            }
            // 年間スケジュールパターンを表示
            this.allocationGrid.ItemsSource = _MainVM.YearScheduleList;

            // Same approach as the holiday grid: entries are grouped by Year and sorted by Date
            // within each group.
            ICollectionView view = CollectionViewSource.GetDefaultView(allocationGrid.ItemsSource);

            if (view != null && view.CanGroup)
            {
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription("Year"));

                // 年ごとに 日にち順にソート 複数条件ならリストへ追加登録
                view.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Ascending));
            }

            // 日常スケジュールパターンを表示
            DataGridPatternList.ItemsSource = _MainVM.DailyPatternList;

            // 繰り返しチェックボックスは絶対に操作カレンダーと 同期するようにしておく
            CheckRepeat.DataContext = calenderControl.DataContext;
            // ログを出す
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.Trace, "年間スケジュール編集開始");
        }
        /// <summary>
        /// The explicit IOverlayDark implementation makes the overlay element visible over the
        /// page.
        /// </summary>
        void IOverlayDark.Show()
        {
            overlay.Visibility = Visibility.Visible;
        }

        void IOverlayDark.Hide()
        {
            // Collapsed, unlike Hidden, also removes the overlay from layout.
            overlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selection changes in combo boxes or
        /// grids inside the tab control can reach this handler too and start the wait cursor.
        /// </summary>
        private void YearOptTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AutoResetWaitCursor.Start();
        }

        /// <summary>
        /// SourceUpdated fires only for bindings with NotifyOnSourceUpdated set, after an edit in
        /// the holiday grid is written back to its item; the calendar then redraws holidays, but
        /// only in display type 1.
        /// </summary>
        private void HoridayGrid1_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // 祝日表示のときのみ
            if (1 == calenderControl.GetDispType())
            {
                calenderControl.DispHoliday();
            }
        }
    }

}
