/*
 * Draws a week of broadcast timelines as a WPF user control, with three lanes per day (BGM, Chime,
 * Announce) and one detail button per weekday. Callers bind a list of BroadcastGraphModel items to
 * each of the 21 list properties. Each property's change callback reads its list back and passes
 * it to SetGraph with the day's bar Grid. SetGraph turns every item's start and end into grid rows
 * at ten-minute steps and places a Rectangle over them. ExpansionRate sets the height of
 * GraphGrid, the day buttons open a StepWindow for a schedule code taken from the shared
 * MainViewModel, and the scroll viewer is scrolled once when the control first loads.
 */
using DTDR_Next.utl;
using DTDR_Next.view.page;
using DTDR_Next.vm;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using static DTDR_Next.model.BroadcastGraphModel;

namespace DTDR_Next.Control
{
    /// <summary>
    /// BroadcastGraphMini.xaml の相互作用ロジック
    /// </summary>
    public partial class BroadcastGraphMini : UserControl
    {
        #region MainViewModel
        /// <summary>
        /// Shared view model used by the day buttons both to look up a day's schedule code and to
        /// supply the owner window of the StepWindow they open.
        /// </summary>
        MainViewModel _MainVM;
        #endregion

        public BroadcastGraphMini()
        {
            // Builds the markup-defined elements (scrollViewer, GraphGrid and the bar grids). The
            // handlers and callbacks below use these elements, so this call must come before
            // anything touches them.
            InitializeComponent();

            // Holds the singleton rather than the control's DataContext, so the buttons reach the
            // same view model wherever the control is placed.
            this._MainVM = MainViewModel.Instance;

            // The scroll offset is applied on Loaded rather than in the constructor, so that it is
            // applied once the control is part of the window being shown.
            Loaded += InitScrollPosition;
        }

        /// <summary>
        /// 初期スクロール位置の制御
        /// </summary>
        private void InitScrollPosition(object sender, RoutedEventArgs e)
        {
            // Starts the view 425 device-independent pixels down instead of at the top of
            // GraphGrid.
            scrollViewer.ScrollToVerticalOffset(425D);
            // Loaded can fire again whenever the control re-enters the visual tree. Unsubscribing
            // here keeps a later Loaded from jumping the user's scroll position back to 425.
            Loaded -= InitScrollPosition;
        }


        #region ボタンクリック
        /// <summary>
        /// 月_詳細ボタン
        /// </summary>
        private void MonInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Asks for Monday's schedule with index 1. The seven handlers pass 0 for Sunday
            // through 6 for Saturday, the same numbering as System.DayOfWeek.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(1);
            // A code of 0 is treated as "no schedule for this day", and the click then does
            // nothing.
            if (weeklyScheduleCode != 0)
            {
                // Setting Owner to the main window ties the StepWindow to it. The window is built
                // with the looked-up code so it opens on that day's schedule.
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        /// <summary>
        /// 火_詳細ボタン
        /// </summary>
        private void TueInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tuesday uses index 2 and otherwise behaves exactly like the Monday handler.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(2);
            if (weeklyScheduleCode != 0)
            {
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        /// <summary>
        /// 水_詳細ボタン
        /// </summary>
        private void WedInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Wednesday uses index 3, with the same zero check and StepWindow flow.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(3);
            if (weeklyScheduleCode != 0)
            {
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        /// <summary>
        /// 木_詳細ボタン
        /// </summary>
        private void ThuInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Thursday uses index 4, with the same zero check and StepWindow flow.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(4);
            if (weeklyScheduleCode != 0)
            {
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        /// <summary>
        /// 金_詳細ボタン
        /// </summary>
        private void FriInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Friday uses index 5, with the same zero check and StepWindow flow.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(5);
            if (weeklyScheduleCode != 0)
            {
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        /// <summary>
        /// 土_詳細ボタン
        /// </summary>
        private void SatInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Saturday uses index 6, with the same zero check and StepWindow flow.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(6);
            if (weeklyScheduleCode != 0)
            {
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        /// <summary>
        /// 日_詳細ボタン
        /// </summary>
        private void SunInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sunday uses index 0, not 7, so it matches the DayOfWeek-style numbering used by the
            // other handlers.
            var weeklyScheduleCode = _MainVM.GetWeekSchedule(0);
            if (weeklyScheduleCode != 0)
            {
                var window = new StepWindow(weeklyScheduleCode) { Owner = _MainVM.MainOwner };

                DialogHelper.Show(window);
            }
        }
        #endregion

        /// <summary>
        /// ボタン上のホイール操作をグラフへ渡す
        /// </summary>
        private void Btn_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-raises the same wheel event arguments on GraphGrid. Scrolling with the pointer
            // over a day button therefore reaches the graph's handlers as if the wheel had been
            // turned over the graph.
            GraphGrid.RaiseEvent(e);
        }

        #region プロパティー

        /// <summary>
        /// The seven BGM lane properties are registered as object with a string default. The typed
        /// CLR wrappers below read them with "as List", so the default (or any value that is not a
        /// list) reads back as null, and the change callback then draws nothing.
        /// </summary>
        public static readonly DependencyProperty BGMGraphPropertyMon =
                DependencyProperty.Register("BGMGraphMon",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphMon", OnBGMGraphChangedMon));

        public static readonly DependencyProperty BGMGraphPropertyTue =
                DependencyProperty.Register("BGMGraphTue",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphTue", OnBGMGraphChangedTue));

        public static readonly DependencyProperty BGMGraphPropertyWed =
                DependencyProperty.Register("BGMGraphWed",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphWed", OnBGMGraphChangedWed));

        public static readonly DependencyProperty BGMGraphPropertyThu =
                DependencyProperty.Register("BGMGraphThu",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphThu", OnBGMGraphChangedThu));

        public static readonly DependencyProperty BGMGraphPropertyFri =
                DependencyProperty.Register("BGMGraphFri",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphFri", OnBGMGraphChangedFri));

        public static readonly DependencyProperty BGMGraphPropertySat =
                DependencyProperty.Register("BGMGraphSat",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphSat", OnBGMGraphChangedSat));

        public static readonly DependencyProperty BGMGraphPropertySun =
                DependencyProperty.Register("BGMGraphSun",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("BGMGraphSun", OnBGMGraphChangedSun));


        /// <summary>
        /// The Chime lane properties follow the same pattern as the BGM ones: each day has its own
        /// property and its own callback that redraws only that day's Chime bar.
        /// </summary>
        public static readonly DependencyProperty ChimeGraphPropertyMon =
                DependencyProperty.Register("ChimeGraphMon",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphMon", OnChimeGraphChangedMon));

        public static readonly DependencyProperty ChimeGraphPropertyTue =
                DependencyProperty.Register("ChimeGraphTue",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphTue", OnChimeGraphChangedTue));

        public static readonly DependencyProperty ChimeGraphPropertyWed =
                DependencyProperty.Register("ChimeGraphWed",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphWed", OnChimeGraphChangedWed));

        public static readonly DependencyProperty ChimeGraphPropertyThu =
                DependencyProperty.Register("ChimeGraphThu",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphThu", OnChimeGraphChangedThu));

        public static readonly DependencyProperty ChimeGraphPropertyFri =
                DependencyProperty.Register("ChimeGraphFri",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphFri", OnChimeGraphChangedFri));

        public static readonly DependencyProperty ChimeGraphPropertySat =
                DependencyProperty.Register("ChimeGraphSat",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphSat", OnChimeGraphChangedSat));

        public static readonly DependencyProperty ChimeGraphPropertySun =
                DependencyProperty.Register("ChimeGraphSun",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ChimeGraphSun", OnChimeGraphChangedSun));


        /// <summary>
        /// The Announce lane properties follow the same pattern, with one property and one callback
        /// per day feeding that day's Announce bar.
        /// </summary>
        public static readonly DependencyProperty AnnounceGraphPropertyMon =
                DependencyProperty.Register("AnnounceGraphMon",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphMon", OnAnnounceGraphChangedMon));

        public static readonly DependencyProperty AnnounceGraphPropertyTue =
                DependencyProperty.Register("AnnounceGraphTue",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphTue", OnAnnounceGraphChangedTue));

        public static readonly DependencyProperty AnnounceGraphPropertyWed =
                DependencyProperty.Register("AnnounceGraphWed",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphWed", OnAnnounceGraphChangedWed));

        public static readonly DependencyProperty AnnounceGraphPropertyThu =
                DependencyProperty.Register("AnnounceGraphThu",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphThu", OnAnnounceGraphChangedThu));

        public static readonly DependencyProperty AnnounceGraphPropertyFri =
                DependencyProperty.Register("AnnounceGraphFri",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphFri", OnAnnounceGraphChangedFri));

        public static readonly DependencyProperty AnnounceGraphPropertySat =
                DependencyProperty.Register("AnnounceGraphSat",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphSat", OnAnnounceGraphChangedSat));

        public static readonly DependencyProperty AnnounceGraphPropertySun =
                DependencyProperty.Register("AnnounceGraphSun",
                typeof(object),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("AnnounceGraphSun", OnAnnounceGraphChangedSun));


        /// <summary>
        /// ExpansionRate is kept as a string and parsed to an int in its callback. The default text
        /// does not parse, so the graph height stays as laid out until a numeric string is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty ExpansionRateProperty =
                DependencyProperty.Register("ExpansionRate",
                typeof(string),
                typeof(BroadcastGraphMini),
                new FrameworkPropertyMetadata("ExpansionRate", OnExpansionRateChanged));


        /// <summary>
        /// The wrapper goes through SetValue/GetValue, so bindings and direct assignment both raise
        /// OnBGMGraphChangedMon. The change callback fires only when a different list instance is
        /// assigned, so editing the same list in place does not redraw the lane.
        /// </summary>
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphMon
        {
            set => SetValue(BGMGraphPropertyMon, value);
            get => GetValue(BGMGraphPropertyMon) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphTue
        {
            set => SetValue(BGMGraphPropertyTue, value);
            get => GetValue(BGMGraphPropertyTue) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphWed
        {
            set => SetValue(BGMGraphPropertyWed, value);
            get => GetValue(BGMGraphPropertyWed) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphThu
        {
            set => SetValue(BGMGraphPropertyThu, value);
            get => GetValue(BGMGraphPropertyThu) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphFri
        {
            set => SetValue(BGMGraphPropertyFri, value);
            get => GetValue(BGMGraphPropertyFri) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphSat
        {
            set => SetValue(BGMGraphPropertySat, value);
            get => GetValue(BGMGraphPropertySat) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> BGMGraphSun
        {
            set => SetValue(BGMGraphPropertySun, value);
            get => GetValue(BGMGraphPropertySun) as List<DTDR_Next.model.BroadcastGraphModel>;
        }

        /// <summary>
        /// Chime lists use the same BroadcastGraphModel items as BGM. Only the target Grid chosen
        /// in the callback tells the lanes apart.
        /// </summary>
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphMon
        {
            set => SetValue(ChimeGraphPropertyMon, value);
            get => GetValue(ChimeGraphPropertyMon) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphTue
        {
            set => SetValue(ChimeGraphPropertyTue, value);
            get => GetValue(ChimeGraphPropertyTue) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphWed
        {
            set => SetValue(ChimeGraphPropertyWed, value);
            get => GetValue(ChimeGraphPropertyWed) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphThu
        {
            set => SetValue(ChimeGraphPropertyThu, value);
            get => GetValue(ChimeGraphPropertyThu) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphFri
        {
            set => SetValue(ChimeGraphPropertyFri, value);
            get => GetValue(ChimeGraphPropertyFri) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphSat
        {
            set => SetValue(ChimeGraphPropertySat, value);
            get => GetValue(ChimeGraphPropertySat) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> ChimeGraphSun
        {
            set => SetValue(ChimeGraphPropertySun, value);
            get => GetValue(ChimeGraphPropertySun) as List<DTDR_Next.model.BroadcastGraphModel>;
        }

        /// <summary>
        /// Announce lists likewise share the model type, and each is drawn into its day's Announce
        /// bar.
        /// </summary>
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphMon
        {
            set => SetValue(AnnounceGraphPropertyMon, value);
            get => GetValue(AnnounceGraphPropertyMon) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphTue
        {
            set => SetValue(AnnounceGraphPropertyTue, value);
            get => GetValue(AnnounceGraphPropertyTue) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphWed
        {
            set => SetValue(AnnounceGraphPropertyWed, value);
            get => GetValue(AnnounceGraphPropertyWed) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphThu
        {
            set => SetValue(AnnounceGraphPropertyThu, value);
            get => GetValue(AnnounceGraphPropertyThu) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphFri
        {
            set => SetValue(AnnounceGraphPropertyFri, value);
            get => GetValue(AnnounceGraphPropertyFri) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphSat
        {
            set => SetValue(AnnounceGraphPropertySat, value);
            get => GetValue(AnnounceGraphPropertySat) as List<DTDR_Next.model.BroadcastGraphModel>;
        }
        public List<DTDR_Next.model.BroadcastGraphModel> AnnounceGraphSun
        {
            set => SetValue(AnnounceGraphPropertySun, value);
            get => GetValue(AnnounceGraphPropertySun) as List<DTDR_Next.model.BroadcastGraphModel>;
        }

        /// <summary>
        /// ExpansionRate is a string; OnExpansionRateChanged parses it and only acts when it parses
        /// as an integer.
        /// </summary>
        public string ExpansionRate
        {
            set => SetValue(ExpansionRateProperty, value);
            get => GetValue(ExpansionRateProperty) as string;
        }
        #endregion

        #region プロパティー変更コールバック

        /// <summary>
        /// Each of the 21 list callbacks casts the sender to this control, reads the new value back
        /// through the typed wrapper and redraws one Grid. They differ only in which property and
        /// which bar they pair.
        /// </summary>
        private static void OnBGMGraphChangedMon(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            // A null list, or a value that is not a List of BroadcastGraphModel, skips the redraw.
            // Clearing happens only inside SetGraph, so the rectangles drawn from the previous
            // list stay on screen.
            if ((obj != null) && (self.BGMGraphMon != null))
            {
                // Pairs Monday's BGM list with the Grid named BGMBarMon. Changing this pairing
                // moves the drawing to a different lane or day.
                SetGraph(self.BGMGraphMon, self.BGMBarMon);
            }
        }
        private static void OnBGMGraphChangedTue(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.BGMGraphTue != null))
            {
                SetGraph(self.BGMGraphTue, self.BGMBarTue);
            }
        }
        private static void OnBGMGraphChangedWed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.BGMGraphWed != null))
            {
                SetGraph(self.BGMGraphWed, self.BGMBarWed);
            }
        }
        private static void OnBGMGraphChangedThu(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.BGMGraphThu != null))
            {
                SetGraph(self.BGMGraphThu, self.BGMBarThu);
            }
        }
        private static void OnBGMGraphChangedFri(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.BGMGraphFri != null))
            {
                SetGraph(self.BGMGraphFri, self.BGMBarFri);
            }
        }
        private static void OnBGMGraphChangedSat(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.BGMGraphSat != null))
            {
                SetGraph(self.BGMGraphSat, self.BGMBarSat);
            }
        }
        private static void OnBGMGraphChangedSun(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.BGMGraphSun != null))
            {
                SetGraph(self.BGMGraphSun, self.BGMBarSun);
            }
        }

        /// <summary>
        /// Chime callbacks pair each day's ChimeGraph list with that day's ChimeBar grid, with the
        /// same null handling as the BGM callbacks.
        /// </summary>
        private static void OnChimeGraphChangedMon(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphMon != null))
            {
                SetGraph(self.ChimeGraphMon, self.ChimeBarMon);
            }
        }
        private static void OnChimeGraphChangedTue(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphTue != null))
            {
                SetGraph(self.ChimeGraphTue, self.ChimeBarTue);
            }
        }
        private static void OnChimeGraphChangedWed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphWed != null))
            {
                SetGraph(self.ChimeGraphWed, self.ChimeBarWed);
            }
        }
        private static void OnChimeGraphChangedThu(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphThu != null))
            {
                SetGraph(self.ChimeGraphThu, self.ChimeBarThu);
            }
        }
        private static void OnChimeGraphChangedFri(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphFri != null))
            {
                SetGraph(self.ChimeGraphFri, self.ChimeBarFri);
            }
        }
        private static void OnChimeGraphChangedSat(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphSat != null))
            {
                SetGraph(self.ChimeGraphSat, self.ChimeBarSat);
            }
        }
        private static void OnChimeGraphChangedSun(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.ChimeGraphSun != null))
            {
                SetGraph(self.ChimeGraphSun, self.ChimeBarSun);
            }
        }

        /// <summary>
        /// Announce callbacks pair each day's AnnounceGraph list with that day's AnnounceBar grid,
        /// with the same null handling.
        /// </summary>
        private static void OnAnnounceGraphChangedMon(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphMon != null))
            {
                SetGraph(self.AnnounceGraphMon, self.AnnounceBarMon);
            }
        }
        private static void OnAnnounceGraphChangedTue(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphTue != null))
            {
                SetGraph(self.AnnounceGraphTue, self.AnnounceBarTue);
            }
        }
        private static void OnAnnounceGraphChangedWed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphWed != null))
            {
                SetGraph(self.AnnounceGraphWed, self.AnnounceBarWed);
            }
        }
        private static void OnAnnounceGraphChangedThu(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphThu != null))
            {
                SetGraph(self.AnnounceGraphThu, self.AnnounceBarThu);
            }
        }
        private static void OnAnnounceGraphChangedFri(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphFri != null))
            {
                SetGraph(self.AnnounceGraphFri, self.AnnounceBarFri);
            }
        }
        private static void OnAnnounceGraphChangedSat(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphSat != null))
            {
                SetGraph(self.AnnounceGraphSat, self.AnnounceBarSat);
            }
        }
        private static void OnAnnounceGraphChangedSun(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            if ((obj != null) && (self.AnnounceGraphSun != null))
            {
                SetGraph(self.AnnounceGraphSun, self.AnnounceBarSun);
            }
        }


        /// <summary>
        /// Recomputes GraphGrid's height whenever ExpansionRate changes. All seven days share
        /// GraphGrid, so one rate scales every lane together.
        /// </summary>
        private static void OnExpansionRateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraphMini)obj;
            // A string that does not parse as an int leaves the current height unchanged.
            if ((obj != null) && int.TryParse(self.ExpansionRate, out int x))
            {
                // 18 / x is integer division, so the result moves in coarse steps. For example,
                // x=1 gives (72+1)*140 = 10220, x=2 gives (36+1)*140 = 5180, x=3 gives (24+1)*140
                // = 3500, and x=4 gives 18/4=4, so (16+1)*140 = 2380. Any x above 18 makes 18/x
                // zero and leaves a single 140 unit.
                self.GraphGrid.Height = ((18 / x * 4 + 1) * 140);
            }
        }
        #endregion

        #region グラフ描画
        /// <summary>
        /// グラフの描画
        /// </summary>
        private static void SetGraph(List<DTDR_Next.model.BroadcastGraphModel> list, Grid bar)
        {
            // 一旦クリア
            bar.Children.Clear();

            // The bar is emptied just before this loop, so each call replaces the lane's drawing
            // rather than adding to it. An empty list leaves the lane blank.
            foreach (var item in list)
            {
                // 開始、終了の位置を計算
                var startPosition = (item.StartPosition.Hours * 6) + item.StartPosition.Minutes / 10;
                // A row is hours*6 plus whole ten-minute blocks, so each hour spans six rows and
                // minutes are truncated. For example, 09:25 gives 54+2 = 56 and 10:00 gives 60.
                var endPosition = (item.EndPosition.Hours * 6) + item.EndPosition.Minutes / 10;
                // Items whose start row is after their end row are skipped and draw nothing. Equal
                // rows are kept and draw one row.
                if (startPosition <= endPosition)
                {
                    // 矩形作成
                    var Rectangle = new Rectangle();
                    // Only the row placement is set on the Rectangle here; column, size and fill
                    // are left to the bar Grid and any style that applies.
                    Grid.SetRow(Rectangle, startPosition);
                    // The span includes both end rows. In the 09:25–10:00 example, rows 56 to 60
                    // give a span of 60-56+1 = 5, so the end block is filled too.
                    Grid.SetRowSpan(Rectangle, (endPosition - startPosition) + 1);

                    // A Rectangle is added for every item that passed the order check, and
                    // overlapping items just stack in the same rows.
                    bar.Children.Add(Rectangle);
                }
            }
        }
        #endregion

        /// <summary>
        /// Exposes the control's scroll viewer so other code can read or set the graph's scroll
        /// position, for example after the initial 425 offset.
        /// </summary>
        public ScrollViewer GetScrollViewer()
        {
            return scrollViewer;
        }
    }
}
