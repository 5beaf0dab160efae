/*
 * Draws one day of a pattern as three lanes (BGM, chime, announce) from bound lists of start and
 * end times. The constructor binds four dependency properties to the DataContext. A change to any
 * list runs one shared callback, which picks the matching Grid and rebuilds it with one Rectangle
 * per entry, placed by ten-minute row. A change to the rate only resizes the graph. Redraws happen
 * only when a property gets a different value, so a lane refreshes only when a new List instance
 * is assigned, not when the same list is edited in place.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using DTDR_Next.model;

namespace DTDR_Next.Control
{
    /// <summary>
    /// BroadcastGraph.xaml の相互作用ロジック
    /// 選択中の日課パターンのステップを1日の時間軸上に描画する (BroadcastGraphMini の1日版)
    /// </summary>
    public partial class BroadcastGraph : UserControl
    {
        public BroadcastGraph()
        {
            // This must run before the bindings, because the change callbacks use the named Grids
            // it creates, and those are null until then.
            InitializeComponent();

            // The pattern page sets MainViewModel as DataContext; PatternChartGraphRenew and
            // ChartGraphClear replace these lists, and the zoom buttons change the rate.
            SetBinding(BGMGraphProperty, new Binding("BGMGraph"));
            SetBinding(ChimeGraphProperty, new Binding("ChimeGraph"));
            SetBinding(AnnounceGraphProperty, new Binding("AnnounceGraph"));
            SetBinding(ExpansionRateProperty, new Binding("GraphExpansionRate"));

            // Loaded can fire again when the control re-enters the visual tree, so each such load
            // resets the scroll position.
            Loaded += InitScrollPosition;
        }

        /// <summary>
        /// 初期スクロール位置の制御
        /// </summary>
        public void InitScrollPosition(object sender, RoutedEventArgs e)
        {
            // The offset is measured from the top. A zoom change resizes the grid but never
            // touches this offset.
            scrollViewer.ScrollToVerticalOffset(425D);
        }

        #region プロパティー

        public static readonly DependencyProperty BGMGraphProperty =
                DependencyProperty.Register("BGMGraph",
                typeof(List<BroadcastGraphModel>),
                typeof(BroadcastGraph),
                new FrameworkPropertyMetadata(null, OnGraphChanged));

        public static readonly DependencyProperty ChimeGraphProperty =
                DependencyProperty.Register("ChimeGraph",
                typeof(List<BroadcastGraphModel>),
                typeof(BroadcastGraph),
                new FrameworkPropertyMetadata(null, OnGraphChanged));

        public static readonly DependencyProperty AnnounceGraphProperty =
                DependencyProperty.Register("AnnounceGraph",
                typeof(List<BroadcastGraphModel>),
                typeof(BroadcastGraph),
                new FrameworkPropertyMetadata(null, OnGraphChanged));

        public static readonly DependencyProperty ExpansionRateProperty =
                DependencyProperty.Register("ExpansionRate",
                typeof(int),
                typeof(BroadcastGraph),
                new FrameworkPropertyMetadata(0, OnExpansionRateChanged));

        public List<BroadcastGraphModel> BGMGraph
        {
            set => SetValue(BGMGraphProperty, value);
            get => (List<BroadcastGraphModel>)GetValue(BGMGraphProperty);
        }
        public List<BroadcastGraphModel> ChimeGraph
        {
            set => SetValue(ChimeGraphProperty, value);
            get => (List<BroadcastGraphModel>)GetValue(ChimeGraphProperty);
        }
        public List<BroadcastGraphModel> AnnounceGraph
        {
            set => SetValue(AnnounceGraphProperty, value);
            get => (List<BroadcastGraphModel>)GetValue(AnnounceGraphProperty);
        }
        public int ExpansionRate
        {
            set => SetValue(ExpansionRateProperty, value);
            get => (int)GetValue(ExpansionRateProperty);
        }
        #endregion

        #region プロパティー変更コールバック

        private static void OnGraphChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraph)obj;
            Grid bar = self.BGMBar;
            // One callback serves all three list properties; e.Property picks the lane, and BGMBar
            // is the fallback.
            if (e.Property == ChimeGraphProperty) bar = self.ChimeBar;
            else if (e.Property == AnnounceGraphProperty) bar = self.AnnounceBar;

            // null (no pattern selected) empties the lane.
            SetGraph(e.NewValue as List<BroadcastGraphModel>, bar);
        }

        /// <summary>
        /// Same height rule as BroadcastGraphMini: a larger rate gives a shorter graph.
        /// A rate of 0 (not yet set) leaves the height from the markup.
        /// </summary>
        private static void OnExpansionRateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = (BroadcastGraph)obj;
            if (0 < self.ExpansionRate)
            {
                // Integer division: rate 1 gives (18*4+1)*140 = 10220, rate 2 gives 37*140 = 5180,
                // and rate 4 gives 18/4 = 4, so 17*140 = 2380. Any rate above 18 gives 140.
                self.GraphGrid.Height = ((18 / self.ExpansionRate * 4 + 1) * 140);
            }
        }
        #endregion

        #region グラフ描画
        /// <summary>
        /// グラフの描画 (10分単位の行に矩形を置く)
        /// </summary>
        private static void SetGraph(List<BroadcastGraphModel> list, Grid bar)
        {
            // 一旦クリア
            bar.Children.Clear();
            if (list == null) return;

            foreach (var item in list)
            {
                // 開始、終了の位置を計算
                var startPosition = (item.StartPosition.Hours * 6) + item.StartPosition.Minutes / 10;
                // Row is hours*6 plus minutes/10 with integer division. For example, 08:25 gives
                // 48+2 = row 50 and 09:05 gives row 54. Results run from 0 to 143, because
                // TimeSpan.Hours is 0–23 and Minutes is 0–59.
                var endPosition = (item.EndPosition.Hours * 6) + item.EndPosition.Minutes / 10;
                // An end row before the start row draws nothing; for example, 23:50 to 00:10 gives
                // 143 and 1. Equal rows still draw one row.
                if (startPosition <= endPosition)
                {
                    // 矩形作成
                    var rectangle = new Rectangle();
                    Grid.SetRow(rectangle, startPosition);
                    // The span counts both end rows: rows 50 to 54 span 5, so an entry ending at
                    // 09:05 still fills the 09:00 row.
                    Grid.SetRowSpan(rectangle, (endPosition - startPosition) + 1);

                    bar.Children.Add(rectangle);
                }
            }
        }
        #endregion
    }
}
