/*
 * Draws an annual calendar for one of two selectable years, either as a 4×3 grid of month sheets
 * or as a wide list of twelve 31-row month columns, and lets the user mark days either one at a
 * time or through a repeat rule. Every option or view change takes the same path: clear the
 * containers, scroll both viewers home, zero dayCount and SelectRepeatDay, then rebuild all twelve
 * months with createYearsCalendar or createYearsCalendar2, chosen by DispType. While a month is
 * built, each day cell is styled from the holiday check, the Week/Day or MonthNum rule and the
 * schedule patterns read from the MainViewModel. Cells whose dates are already held in selectedRec
 * are re-linked by date, so individual picks survive redraws. EnableSelect switches modes: true
 * lets the click handler toggle picks, false lets the renderers collect rule matches into
 * SelectRepeatDay for GetRepeartDay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DTDR_Next.model;
using DTDR_Next.vm;
using System.Xml.Linq;

namespace DTDR_Next.Control
{
    /// <summary>
    /// Calender.xaml の相互作用ロジック
    /// </summary>
    public partial class Calender : UserControl, INotifyPropertyChanged
    {
        #region public field/event
        public event PropertyChangedEventHandler? PropertyChanged;
        #endregion
        #region private field
        /// <summary>
        /// Next free slot in SelectRepeatDay. The renderers write a rule match at this index and
        /// then advance it, so every caller that redraws zeroes it together with ClearRepeatDay to
        /// refill the array from slot 0.
        /// </summary>
        private int dayCount = 0;
        /// <summary>
        /// 0 while the month-grid view is shown, 1 for the wide list; set at the end of
        /// DispCalender1 and DispCalender2 and read everywhere a style or redraw routine must be
        /// chosen.
        /// </summary>
        private int DispType;
        /// <summary>
        /// Day of the month matched by the day-of-month rule (SelectType 1); 0 matches no day,
        /// which is how ClearRepeat switches that rule off.
        /// </summary>
        private int MonthNum;
        /// <summary>
        /// 0 selects the weekday-and-week-block rule driven by Day and Week; 1 selects the
        /// day-of-month rule driven by MonthNum.
        /// </summary>
        private int SelectType;
        /// <summary>
        /// Only consulted by the day-of-month rule: when set, a matching day that falls on a Sunday
        /// is not marked.
        /// </summary>
        private bool WithoutSunday;
        /// <summary>
        /// When set, holiday cells get the Sunday style and skip every repeat-rule check, so a
        /// holiday is never added to SelectRepeatDay.
        /// </summary>
        private bool WithoutHoliday;
        private MainViewModel _MainVM;
        /// <summary>
        /// Days picked one at a time, one slot per pick; null marks a free slot. A deselect nulls
        /// its slot, so live entries can have gaps, and a new pick takes the lowest free slot.
        /// Renderers swap in the newly built Rectangle for a slot whose date matches.
        /// </summary>
        private Rectangle[] selectedRec = new Rectangle[366];
        /// <summary>
        /// Parallel to selectedRec: the style the cell had before it was picked, so a deselect or
        /// ClearSelectDay can put it back.
        /// </summary>
        private Style[] selectedRecStyle = new Style[366];
        /// <summary>
        /// Every current-month day cell of the last render, in creation order (index RectangleCnt);
        /// ClearHolidayDay walks it to restyle cells.
        /// </summary>
        private Rectangle[] CreateRec = new Rectangle[366];
        /// <summary>
        /// Dates marked by the active repeat rule, written contiguously from index 0 through
        /// dayCount; GetRepeartDay stops at the first null.
        /// </summary>
        private DateInfo[] SelectRepeatDay = new DateInfo[366];
        /// <summary>
        /// Day-number text blocks of the last render, in creation order (index labelCnt); the click
        /// handler and ClearSelectDay search it by month and day to recolour a label.
        /// </summary>
        private TextBlock[] DateLabel = new TextBlock[366];
        /// <summary>
        /// Holiday-name text blocks of the wide list, indexed by GetDayNum so a date can find its
        /// label directly.
        /// </summary>
        private TextBlock[] HoliLabel = new TextBlock[366];
        /// <summary>
        /// One flag per weekday, index 0 = Sunday through 6 = Saturday, matching both the grid
        /// column and the wide-list weekday value.
        /// </summary>
        private bool[] Day = new bool[7];
        /// <summary>
        /// One flag per seven-day block of the month, index (day - 1) / 7: days 1–7 are block 0,
        /// 29–31 are block 4, so only indexes 0–4 are ever read. With Day, Week[1] and Day[2] mark
        /// the second Tuesday of every month.
        /// </summary>
        private bool[] Week = new bool[7];
        /// <summary>
        /// The schedule list last read from the view model during a render; ClearFuncBtn_Click
        /// removes entries from this same reference.
        /// </summary>
        private ObservableCollection<YearSchedulePattern> _ScheduleList;
        /// <summary>
        /// True for individual pick mode, false for repeat-rule mode.
        /// </summary>
        private bool _EnableSelect = true;
        /// <summary>
        /// Built in UserControl_Loaded from ListHeader and CalenderView with horizontal
        /// orientation; held here so it stays referenced while the control lives.
        /// </summary>
        private SyncDataGridScroll ScrollSynchronizer;

        /// <summary>
        /// Write index into DateLabel; reset to 0 at the start of each full redraw.
        /// </summary>
        private int labelCnt = 0;
        /// <summary>
        /// Write index into CreateRec; reset to 0 at the start of each full redraw.
        /// </summary>
        private int RectangleCnt = 0;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 日付の個別選択を有効にするかどうか
        /// </summary>
        public bool EnableSelect
        {
            get { return _EnableSelect; }
            set
            {
                // A plain store that raises no PropertyChanged; the new mode only takes effect at
                // the next click or the next redraw, which reads the field.
                _EnableSelect = value;
            }
        }
        #endregion

        #region Ctor
        public Calender()
        {
            InitializeComponent();
            // The shared view model supplies holiday checks, holiday names and the schedule list
            // used by every render.
            this._MainVM = MainViewModel.Instance;
            // Starts in the month-grid view with the current year selected, so DispType begins at
            // 0.
            this.DispCalender1();
        }
        #endregion
        #region public method
        /// <summary>
        /// 選択された日にちを配列にコピーする
        /// </summary>
        /// <param name="array"></param>
        public int GetSelectDay(ref DateInfo[] array)
        {
            // Slots in selectedRec can hold gaps after deselects, so the non-null entries are
            // packed into array from index 0 and the count is returned; the caller's array must
            // hold that many. Example: picks in slots 0 and 2 with slot 1 freed fill array[0] and
            // array[1] and return 2.
            int j = 0;
            for (int i = 0; i < 366; i++)
            {
                if (this.selectedRec[i] != null)
                {
                    array[j] = (DateInfo)this.selectedRec[i].Tag;
                    j++;
                }
            }
            return j;
        }
        /// <summary>
        /// 毎月の選択された日にちを配列にコピーする
        /// </summary>
        /// <param name="array"></param>
        public int GetRepeartDay(ref DateInfo[] array)
        {
            // Copies SelectRepeatDay up to its first null and returns how many were copied,
            // relying on the renderers filling it contiguously from slot 0; a completely full
            // array returns 366.
            for (int i = 0; i < 366; i++)
            {
                if (SelectRepeatDay[i] == null)
                {
                    return i;
                }

                array[i] = SelectRepeatDay[i];

                if (i == 365)
                {
                    return 366;
                }
            }
            return 0;
        }

        public void SetDay(bool set, int day)
        {
            // The weekday flag is stored, but the calendar is only redrawn when at least one Week
            // flag is set, because with no week block chosen the rule cannot mark any day.
            this.Day[day] = set;

            // The loop breaks on the first set Week flag; reaching index 6 without one returns
            // before any redraw.
            for (int i = 0; i < 7; i++)
            {
                if (this.Week[i] == true)
                    break;

                if (i == 6)
                    return;
            }
            dayCount = 0;
            ClearRepeatDay();

            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();
            InitScrollOffset();

            if (DispType == 0)
            {
                createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
            }
        }

        public void SetWeek(bool set, int week)
        {
            // Mirror of SetDay: the week-block flag is stored, and a redraw only happens once some
            // weekday flag in Day is set.
            this.Week[week] = set;

            for (int i = 0; i < 7; i++)
            {
                if (this.Day[i] == true)
                    break;

                if (i == 6)
                    return;
            }

            dayCount = 0;
            ClearRepeatDay();

            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();
            InitScrollOffset();

            if (DispType == 0)
            {
                createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
            }
        }

        public void SetMonth(int number)
        {
            // No explicit container clearing is needed here because both build routines clear the
            // containers and scroll home themselves.
            this.MonthNum = number;
            dayCount = 0;
            ClearRepeatDay();

            if (DispType == 0)
            {
                createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
            }
        }

        public void SetSelectType(int s)
        {
            // The rule type is only changed in repeat mode; in pick mode the call is ignored
            // entirely and SelectType keeps its old value.
            if (!EnableSelect)
            {
                this.SelectType = s;
                dayCount = 0;
                ClearRepeatDay();
                this.CalendarContainer1.Children.Clear();
                this.CalendarContainerHeader.Children.Clear();
                InitScrollOffset();

                if (DispType == 0)
                {
                    createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
                }
                else
                {
                    createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
                }
            }
        }

        public void WithoutSun(bool set)
        {
            // 録音一覧画面から戻った場合にスクロール位置を保持する
            double vposi = this.GetScrollPosi();
            double hposi = this.GetScrollPosiHori();

            // The rebuild below scrolls both viewers home, so the offsets are captured first and
            // put back afterwards.
            this.WithoutSunday = set;
            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();
            InitScrollOffset();
            dayCount = 0;
            ClearRepeatDay();

            // Only the wide list scrolls sideways (the grid view hides its horizontal bar), so the
            // horizontal offset is restored in that branch alone.
            if (DispType == 0)
            {
                createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
                this.SetScrollPosiHori(hposi);
            }
            // 縦方向のスクロール位置も保持する
            this.SetScrollPosi(vposi);
        }

        public void WithoutHoli(bool set)
        {
            // 録音一覧画面から戻った場合にスクロール位置を保持する
            double vposi = this.GetScrollPosi();
            double hposi = this.GetScrollPosiHori();

            // Same capture, rebuild and restore sequence as WithoutSun, with the holiday flag
            // changed instead.
            this.WithoutHoliday = set;
            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();
            InitScrollOffset();
            dayCount = 0;
            ClearRepeatDay();

            if (DispType == 0)
            {
                createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
                this.SetScrollPosiHori(hposi);
            }
            // 縦方向のスクロール位置も保持する
            this.SetScrollPosi(vposi);
        }

        public void ClearRepeatDay()
        {
            // Nulls every slot but leaves dayCount alone, so callers zero dayCount themselves
            // before the next render writes from slot 0.
            for (int i = 0; i < 366; i++)
            {
                if (SelectRepeatDay[i] != null)
                {
                    SelectRepeatDay[i] = null;
                }
            }
        }

        public void ClearSelectDay()
        {
            // For each pick, the matching day label and holiday label are put back to their
            // unpicked look before the cell style is restored and the slot freed.
            for (int i = 0; i <= 365; i++)
            {
                if (this.selectedRec[i] != null)
                {
                    DateInfo dateInfo = selectedRec[i].Tag as DateInfo;

                    //祝日の色塗り解除処理
                    if (dateInfo != null)
                    {
                        for (int j = 0; j < 366; j++)
                        {
                            if (DateLabel[j] != null)
                            {
                                DateInfo cmp_di = DateLabel[j].Tag as DateInfo;
                                if (cmp_di != null)
                                {
                                    // Labels are matched on month and day only, since DateLabel
                                    // holds the labels of the single year being shown.
                                    if (int.Parse(dateInfo.Month) == int.Parse(cmp_di.Month) &&
                                            int.Parse(dateInfo.Day) == int.Parse(cmp_di.Day))
                                    {
                                        if (DispType == 0)
                                        {
                                            DateLabel[j].Style = (Style)FindResource("txb-date");
                                        }
                                        else
                                        {
                                            DateLabel[j].Style = (Style)FindResource("txb-date-list");
                                        }
                                        // HoliLabel is indexed by GetDayNum of the picked date;
                                        // the entry is null unless the wide list created a holiday
                                        // label for that day.
                                        int k = this.GetDayNum(dateInfo.Date);
                                        if (HoliLabel[k] != null)
                                        {
                                            HoliLabel[k].Foreground = (Brush)FindResource("DefaultWhite");
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    //色クリア
                    this.selectedRec[i].Style = this.selectedRecStyle[i];
                    selectedRec[i] = null; //消した日付を削除
                }
            }
            // Clearing the picks leaves the control in repeat mode; callers that want to keep
            // picking set EnableSelect back to true.
            EnableSelect = false;
        }

        public void ClearRepeat()
        {
            double vposi = this.GetScrollPosi();
            double hposi = this.GetScrollPosiHori();

            // MonthNum 0 matches no day, and all-false Week and Day flags match nothing, so the
            // redraw below marks no repeat days.
            MonthNum = 0;
            Array.Clear(this.Week, 0, this.Week.Length);
            Array.Clear(this.Day, 0, this.Day.Length);

            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();

            InitScrollOffset();

            // The redraw runs before EnableSelect is set back to true, so it is drawn under
            // whatever mode was active with an empty rule.
            if (DispType == 0)
            {
                this.createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                this.createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
                this.SetScrollPosiHori(hposi);
            }
            // 縦方向のスクロール位置も保持する
            this.SetScrollPosi(vposi);
            // Picking becomes possible again only after the repeat rule has been wiped.
            EnableSelect = true;
        }

        /// <summary>
        /// 選択された年を取得する
        /// </summary>
        /// <returns></returns>
        public int GetYear()
        {
            YearInfo dateInfo = this.cbYear.SelectedItem as YearInfo;
            if (dateInfo != null)
            {
                // The year string is parsed as an int; with no selection -1 is returned, which
                // never equals a real year in ClearHolidayDay.
                return int.Parse(dateInfo.Year);
            }
            return -1;
        }
        #endregion

        #region private method
        private void DispCalender1()
        {
            List<YearInfo> list = new List<YearInfo>();
            DateTime _now = DateTime.Now;
            // AddYears(0) keeps today's date; the loop then offers this year and the next, each
            // formatted as four digits.
            DateTime _ymd = _now.AddYears(0);

            for (int i = 0; i < 2; i++)
            {
                list.Add(new YearInfo(_ymd.Year.ToString("0000")));
                _ymd = _ymd.AddYears(1);
            }
            this.cbYear.ItemsSource = list;
            this.cbYear.DisplayMemberPath = "YearJp";
            this.cbYear.SelectedIndex = 0;
            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();

            InitScrollOffset();
            this.CalendarContainer1.ColumnDefinitions.Clear();
            this.CalendarContainer1.RowDefinitions.Clear();
            // The grid view is 1000 wide with 4 rows by 3 columns, one cell per month, so twelve
            // months fill it exactly.
            this.CalendarContainer1.Width = 1000;
            this.setGridMatrix(this.CalendarContainer1, 4, 3);
            this.createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            this.CalenderView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.CalenderView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            // DispType is switched only after the grid is built, so the build runs with the
            // previous value; CreateCalendar1Sp does not read it.
            this.DispType = 0;
        }

        private void DispCalender2()
        {
            List<YearInfo> list = new List<YearInfo>();
            DateTime _now = DateTime.Now;
            DateTime _ymd = _now.AddYears(0);

            for (int i = 0; i < 2; i++)
            {
                list.Add(new YearInfo(_ymd.Year.ToString("0000")));
                _ymd = _ymd.AddYears(1);
            }
            this.cbYear.ItemsSource = list;
            this.cbYear.DisplayMemberPath = "YearJp";
            this.cbYear.SelectedIndex = 0;
            this.CalendarContainer1.Children.Clear();
            this.CalendarContainer1.ColumnDefinitions.Clear();
            this.CalendarContainer1.RowDefinitions.Clear();
            // 2960 wide with one row of twelve columns; the header grid gets the same width and
            // columns so each month title sits above its column while the two viewers scroll
            // together.
            this.CalendarContainer1.Width = 2960;
            this.setGridMatrix2(this.CalendarContainer1, 1, 12);

            this.CalendarContainerHeader.Children.Clear();
            this.CalendarContainerHeader.ColumnDefinitions.Clear();
            this.CalendarContainerHeader.RowDefinitions.Clear();
            this.CalendarContainerHeader.Width = 2960;
            this.setGridMatrix2(this.CalendarContainerHeader, 1, 12);

            InitScrollOffset();
            this.createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
            this.CalenderView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            this.CalenderView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            // From here on every redraw, click and restyle uses the wide-list styles.
            this.DispType = 1;
        }

        /// <summary>
        /// Changing the year drops individual picks and redraws the grid. ClearSelectDay turns pick
        /// mode off, so it is turned back on here. The repeat days are collected again
        /// from scratch.
        /// </summary>
        private void cbYear_SelectionChanged1(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbYear.SelectedItem != null)
            {
                if (EnableSelect)
                {
                    ClearSelectDay();
                    EnableSelect = true;
                }
                // Zeroing dayCount with ClearRepeatDay lets the new year's render refill
                // SelectRepeatDay from slot 0.
                dayCount = 0;
                ClearRepeatDay();

                if (DispType == 0)
                {
                    createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
                }
                else
                {
                    createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
                }
            }
        }

        private void createYearsCalendar(YearInfo yearInfo)
        {
            if (yearInfo == null)
            {
                return;
            }
            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();

            InitScrollOffset();

            // Both counters restart so CreateRec and DateLabel are refilled from index 0 by the
            // months built below.
            RectangleCnt = 0;
            labelCnt = 0;

            for (int index = 0; index < 12; index++)
            {
                // Months run left to right, three per row: index 4 (May) gives col 4 % 3 = 1 and
                // row 4 / 3 = 1, the middle of the second row.
                int col = index % 3;
                int row = index / 3;

                if (this.cbYear.SelectedItem != null)
                {
                    // The months are built from cbYear.SelectedItem, not from the yearInfo
                    // argument, which only decides whether anything is built.
                    YearInfo dateInfo = this.cbYear.SelectedItem as YearInfo;
                    if (dateInfo != null)
                    {
                        string Year = dateInfo.Year;
                        if (Year != null)
                        {
                            MonthInfo monthInfo = new MonthInfo(Year, (index + 1).ToString());
                            StackPanel newSp = this.CreateCalendar1Sp(monthInfo);
                            if (newSp != null)
                            {
                                this.CalendarContainer1.Children.Add(newSp);
                                newSp.SetValue(Grid.ColumnProperty, col);
                                newSp.SetValue(Grid.RowProperty, row);
                            }
                        }
                    }
                }
            }
        }

        public void Refresh()
        {
            // 録音一覧画面から戻った場合にスクロール位置を保持する
            double vposi = this.GetScrollPosi();
            double hposi = this.GetScrollPosiHori();

            // Picks in selectedRec are not cleared here; the renderers re-link them to the new
            // cells by date, so a refresh keeps them while repeat days are collected again.
            this.dayCount = 0;
            this.ClearRepeatDay();
            if (DispType == 0)
            {
                this.createYearsCalendar(this.cbYear.SelectedItem as YearInfo);
            }
            else
            {
                this.createYearsCalendar2(this.cbYear.SelectedItem as YearInfo);
                this.SetScrollPosiHori(hposi);
            }

            // 縦方向のスクロール位置も保持する
            this.SetScrollPosi(vposi);

        }

        private StackPanel CreateCalendar1Sp(MonthInfo monthInfo)
        {
            StackPanel _sp = new StackPanel();

            _sp.Style = (Style)FindResource("NmlCalenderListMonthPanel");

            Grid _grid = new Grid();

            // 9 rows by 7 columns: row 0 is the month title (18 high), row 1 the weekday names (20
            // high), rows 2–7 hold up to six weeks, and row 8 is a 2-high spacer.
            this.setGridMatrix(_grid, 9, 7);

            _grid.Style = (Style)FindResource("grid-calendar");
            _grid.RowDefinitions.First().Height = new GridLength(18);
            _grid.RowDefinitions[1].Height = new GridLength(20);
            _grid.RowDefinitions.Last().Height = new GridLength(2);

            Label _label = new Label();
            _label.Content = monthInfo.YearMonthWithKanji;
            _label.Style = (Style)FindResource("lb-month");
            _grid.Children.Add(_label);

            for (int j = 0; j < 7; j++)
            {
                Label _weekLabel = new Label();
                _weekLabel.Style = (Style)FindResource("lb-week");
                // Column 0 is Sunday, matching DayOfWeek numbering, so the weekday of a day equals
                // its column.
                _weekLabel.Content = "日月火水木金土".Substring(j, 1);
                _weekLabel.SetValue(Grid.ColumnProperty, j);
                _grid.Children.Add(_weekLabel);
            }

            _sp.Children.Add(_grid);


            DateTime baseDate = new DateTime(int.Parse(monthInfo.Year), int.Parse(monthInfo.Month), 1);
            // DayOfWeek of the 1st gives the count of leading cells taken by the previous month:
            // Sunday 0, Wednesday 3.
            int dow = (int)baseDate.DayOfWeek;

            // The month's length comes from stepping to the 1st of the next month and back one
            // day, which also handles February in leap years.
            DateTime baseDate2 = baseDate.AddMonths(1);
            baseDate2 = baseDate2.AddDays(-1);
            int lastDay = baseDate2.Day;

            // 前月分
            if (dow != 0)
            {
                // Leading cells show the previous month's last dow days: if the 1st is a Wednesday
                // and the previous month has 30 days, the cells read 28, 29, 30. They get no Tag
                // or click handler.
                baseDate2 = baseDate.AddDays(-dow);
                int prefixDay = baseDate2.Day;
                for (int i = 0; i < dow; i++)
                {
                    Rectangle _rec_other = new Rectangle();
                    _rec_other.Style = (Style)FindResource("rec-date-none");
                    _grid.Children.Add(_rec_other);
                    _rec_other.SetValue(Grid.ColumnProperty, i);
                    _rec_other.SetValue(Grid.RowProperty, 2);

                    TextBlock _date_other = new TextBlock();
                    _date_other.Text = string.Format("{0}", prefixDay);
                    _date_other.Style = (Style)FindResource("txb-date-other");
                    _grid.Children.Add(_date_other);
                    _date_other.SetValue(Grid.ColumnProperty, i);
                    _date_other.SetValue(Grid.RowProperty, 2);

                    prefixDay++;
                }
            }

            // 当月分
            for (int i = 1; i <= lastDay; i++)
            {
                // wk is the cell's offset from the top-left day cell. With the 1st on Wednesday
                // (dow 3), day 5 gives wk 7, column 0 (Sunday) and row 1, placed in grid row 3
                // after the two header rows.
                int wk = i - 1 + dow;
                int columnNumber = wk % 7;
                int rowNumber = wk / 7;
                int isClicked = 0; //選択色に変えた場合 = 1

                Rectangle _rec = new Rectangle();
                DateInfo dateInfo = new DateInfo(monthInfo.Year, monthInfo.Month, i.ToString());
                _rec.DataContext = dateInfo;

                // The block is based on the day number, not the calendar row: days 1–7 are block 0
                // whatever weekday the month starts on.
                int week_cnt = (i - 1) / 7; //Week選択時の配列用
                DateTime iDate = new DateTime(int.Parse(monthInfo.Year), int.Parse(monthInfo.Month), i);

                // Holidays hidden from the rule take the Sunday style and skip every rule check
                // below.
                if (_MainVM.CheckHolidayExist(iDate) == 1 && WithoutHoliday == true)
                {
                    _rec.Style = (Style)FindResource("rec-date-sun");
                }
                else
                {
                    // Weekday-and-block rule: marks the cell only in repeat mode, records it in
                    // SelectRepeatDay and flags the label for the selected style.
                    if (Week[week_cnt] == true && Day[columnNumber] == true && this.SelectType == 0 && EnableSelect == false)
                    {
                        _rec.Style = (Style)FindResource("rec-date-selected");
                        SelectRepeatDay[dayCount] = dateInfo;
                        // dayCount stops at 365, keeping the write index inside the 366-slot
                        // array; any further matches all write to slot 365.
                        if (dayCount < 365)
                        {
                            ++dayCount;
                        }
                        isClicked = 1;
                    }
                    else
                    {
                        // Day-of-month rule: only the day equal to MonthNum in each month is
                        // considered.
                        if (SelectType == 1 && i == MonthNum)
                        {
                            if (columnNumber == 0)
                            {
                                // With WithoutSunday set, a matching day in column 0 is left
                                // unmarked and falls through to the normal colouring below.
                                if ((this.WithoutSunday == true && columnNumber == 0))
                                {
                                    ;
                                }
                                else
                                {
                                    if (EnableSelect == false)
                                    {
                                        _rec.Style = (Style)FindResource("rec-date-selected");
                                        this.SelectRepeatDay[dayCount] = dateInfo;
                                        if (dayCount < 365)
                                        {
                                            ++dayCount;
                                        }
                                        isClicked = 1;
                                    }

                                }
                            }
                            else
                            {
                                if (EnableSelect == false)
                                {
                                    _rec.Style = (Style)FindResource("rec-date-selected");
                                    this.SelectRepeatDay[dayCount] = dateInfo;
                                    if (dayCount < 365)
                                    {
                                        ++dayCount;
                                    }
                                    isClicked = 1;
                                }
                            }
                        }

                        // Unmarked cells are coloured by precedence: holiday and Sunday share the
                        // Sunday style, then Saturday, then the plain style.
                        if (isClicked == 0)
                        {
                            if (_MainVM.CheckHolidayExist(iDate) == 1)
                            {
                                _rec.Style = (Style)FindResource("rec-date-sun");
                            }
                            else if (columnNumber == 0)
                            {
                                _rec.Style = (Style)FindResource("rec-date-sun");
                            }
                            else if (columnNumber == 6)
                            {
                                _rec.Style = (Style)FindResource("rec-date-sat");
                            }
                            else
                            {
                                _rec.Style = (Style)FindResource("rec-date");
                            }
                        }
                    }

                }

                //すでに選択されている日付かをチェック
                for (int j = 0; j <= 365; j++)
                {
                    // A date already picked keeps its pick across redraws: the slot is pointed at
                    // this new Rectangle, the style just chosen is saved as the one to restore on
                    // deselect, and the cell is shown selected.
                    if (this.selectedRec[j] != null)
                    {
                        DateInfo compDI = selectedRec[j].Tag as DateInfo;
                        if (compDI != null && compDI.Date == dateInfo.Date) //選択されている日付と一致
                        {
                            selectedRec[j] = _rec; //記憶配列を新オブジェクトに置き換え
                            this.selectedRecStyle[j] = _rec.Style; //記憶配列を新オブジェクトに置き換え
                            _rec.Style = (Style)FindResource("rec-date-selected");
                            isClicked = 1;
                            break;
                        }
                    }
                }

                // The Tag carries the DateInfo that the click handler, GetSelectDay and
                // ClearHolidayDay read back.
                _rec.Tag = dateInfo;
                _rec.MouseLeftButtonDown += new MouseButtonEventHandler(date_MouseLeftButtonDown);
                _grid.Children.Add(_rec);
                _rec.SetValue(Grid.ColumnProperty, columnNumber);
                _rec.SetValue(Grid.RowProperty, rowNumber + 2);
                // Only current-month cells are recorded in CreateRec; padding cells from
                // neighbouring months are not.
                CreateRec[RectangleCnt] = _rec;
                RectangleCnt++;

                TextBlock _date = new TextBlock();
                _date.Tag = dateInfo;
                _date.Text = string.Format("{0}", i);

                // isClicked is set by either a rule match or a re-linked pick, and decides the
                // label style.
                if (isClicked == 0)
                {
                    _date.Style = (Style)FindResource("txb-date");
                }
                else
                {
                    _date.Style = (Style)FindResource("txb-date-select");

                    //上の処理で選択
                }

                _grid.Children.Add(_date);
                _date.SetValue(Grid.ColumnProperty, columnNumber);
                _date.SetValue(Grid.RowProperty, rowNumber + 2);

                //当日枠の数字に色をつけるために配列に格納
                DateLabel[labelCnt] = _date;
                labelCnt++;

                //パターン番号を日付の上に表示する
                _ScheduleList = _MainVM.YearScheduleList;
                // The list is re-read from the view model for every day; the first entry with the
                // same day, month and year puts its Id on the cell, zero-padded to three digits
                // (Id 7 shows as "007").
                foreach (YearSchedulePattern yspi in _ScheduleList)
                {
                    if (yspi.Day == i) //日付を比較
                    {
                        int ym_month = int.Parse(dateInfo.Month);
                        int ym_year = int.Parse(dateInfo.Year);
                        if (ym_month == yspi.Month && ym_year == yspi.Year)
                        {
                            TextBlock PtnNum = new TextBlock();
                            PtnNum.Text = yspi.Id.ToString("000");
                            PtnNum.Style = (Style)FindResource("Txb-PatternNum");
                            _grid.Children.Add(PtnNum);
                            PtnNum.SetValue(Grid.ColumnProperty, columnNumber);
                            PtnNum.SetValue(Grid.RowProperty, rowNumber + 2);

                            break;
                        }
                    }
                }
            }
            // Trailing cells start just after the last day. For a 31-day month starting Wednesday,
            // lastWk = 33 (column 5, row 4), so filling starts at column 6, row 4.
            int lastWk = lastDay - 1 + dow;
            int lastColumn = lastWk % 7;
            int lastRow = lastWk / 7;

            // 翌月
            lastColumn++;
            // When the last day falls on a Saturday, filling starts at the beginning of the next
            // row.
            if (lastColumn == 7)
            {
                lastRow++;
                lastColumn = 0;
            }
            // Cells are added until the sixth week row is complete; in the Wednesday example that
            // is 1 cell plus a full row of 7. The 19-cell bound is above the most a month can
            // need, which is 14.
            for (int i = 1; i < 20; i++)
            {
                Rectangle _rec_other = new Rectangle();
                _rec_other.Style = (Style)FindResource("rec-date-none");
                _grid.Children.Add(_rec_other);
                _rec_other.SetValue(Grid.ColumnProperty, lastColumn);
                _rec_other.SetValue(Grid.RowProperty, lastRow + 2);

                TextBlock _date_other = new TextBlock();
                _date_other.Text = string.Format("{0}", i);
                _date_other.Style = (Style)FindResource("txb-date-other");
                _grid.Children.Add(_date_other);
                _date_other.SetValue(Grid.ColumnProperty, lastColumn);
                _date_other.SetValue(Grid.RowProperty, lastRow + 2);

                if (lastColumn != 6)
                {
                    lastColumn++;
                    continue;
                }

                ++lastRow;
                lastColumn = 0;
                // Reaching row 6 means grid rows 2–7 are full, so the month sheet always shows a
                // 6×7 block of days.
                if (lastColumn == 0 && lastRow == 6)
                {
                    return _sp;
                }
            }
            return _sp;

        }

        /// <summary>
        /// グリッドの行、列を設定する
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        private void setGridMatrix(Grid grid, int rowCount, int columnCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new System.Windows.GridLength(1, GridUnitType.Star)
                });
            }

            for (int j = 0; j < columnCount; j++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new System.Windows.GridLength(1, GridUnitType.Star)
                });
            }
        }

        private void date_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In repeat mode day cells ignore clicks; marking there comes only from the rule.
            if (EnableSelect == false)
            {
                return;
            }

            Rectangle _rectangle = sender as Rectangle;
            if (_rectangle == null)
            {
                return;
            }

            DateInfo dateInfo = _rectangle.Tag as DateInfo;
            if (dateInfo != null)
            {

                // A click on an already picked date toggles it off: the saved style is restored,
                // the slot freed, and the day and holiday labels returned to their unpicked look.
                for (int i = 0; i <= 365; i++)
                {
                    //既に選択済みの場合
                    if ((this.selectedRec[i] != null) && (this.selectedRec[i].Tag is DateInfo))
                    {
                        DateInfo compDI = this.selectedRec[i].Tag as DateInfo;
                        if (compDI != null)
                        {
                            if (dateInfo.Date == compDI.Date)
                            {
                                // The restored style is the one recorded when the date was picked
                                // or last re-linked during a redraw.
                                _rectangle.Style = this.selectedRecStyle[i]; //記憶配列の色（前の状態に戻す）
                                this.selectedRec[i] = null; //消した日付を削除，NULLにして範囲を空ける。

                                // Labels are found by month and day because DateLabel holds only
                                // the year on screen.
                                for (int j = 0; j < 366; j++)
                                {
                                    if (DateLabel[j] != null)
                                    {
                                        DateInfo cmp_di = DateLabel[j].Tag as DateInfo;
                                        if (cmp_di != null)
                                        {
                                            if (int.Parse(dateInfo.Month) == int.Parse(cmp_di.Month) &&
                                                    int.Parse(dateInfo.Day) == int.Parse(cmp_di.Day))
                                            {
                                                if (DispType == 0)
                                                {
                                                    DateLabel[j].Style = (Style)FindResource("txb-date");
                                                }
                                                else
                                                {
                                                    DateLabel[j].Style = (Style)FindResource("txb-date-list");
                                                }
                                                //祝日リストの色を元に戻す
                                                int k = this.GetDayNum(cmp_di.Date);
                                                if (HoliLabel[k] != null)
                                                {
                                                    HoliLabel[k].Foreground = (Brush)FindResource("DefaultWhite");
                                                }
                                                break;

                                            }
                                        }
                                    }
                                }

                                return;
                            }
                        }
                    }
                }
                //未選択の場合

                for (int i = 0; i <= 365; i++)
                {
                    // A new pick takes the lowest free slot; the cell's current style is saved
                    // first so a later deselect can restore it.
                    if (this.selectedRec[i] == null)
                    {
                        this.selectedRec[i] = _rectangle; //記憶配列
                        this.selectedRecStyle[i] = _rectangle.Style; //記憶配列
                        for (int j = 0; j < 366; j++)
                        {
                            if (DateLabel[j] != null && DateLabel[j].Tag is DateInfo)
                            {
                                DateInfo di = (DateInfo)DateLabel[j].Tag;
                                if (int.Parse(dateInfo.Month) == int.Parse(di.Month) &&
                                        int.Parse(dateInfo.Day) == int.Parse(di.Day))
                                {
                                    if (DispType == 0)
                                    {
                                        DateLabel[j].Style = (Style)FindResource("txb-date-select");
                                    }
                                    else
                                    {
                                        DateLabel[j].Style = (Style)FindResource("txb-date-list-select");
                                    }
                                    //祝日リストの色を選択色用に変化
                                    int k = this.GetDayNum(di.Date);
                                    // The holiday name turns black to stay readable on the
                                    // selected background; a deselect turns it white again.
                                    if (HoliLabel[k] != null)
                                    {
                                        HoliLabel[k].Foreground = (Brush)FindResource("DefaultBlack");
                                    }
                                    break;

                                }
                            }
                        }
                        break;
                    }
                }
            }
            //選択時の色
            if (DispType == 0)
            {
                // Reached after a new pick; the deselect path returns earlier, so this never
                // overrides a restored style.
                _rectangle.Style = (Style)FindResource("rec-date-selected");
            }
            else
            {
                _rectangle.Style = (Style)FindResource("rec-list-date-selected");
            }

        }

        private void ClearFuncBtn_Click(object sender, RoutedEventArgs e)
        {
            // Set to 1 once any schedule entry is removed, which decides whether the view model is
            // flagged and the calendar redrawn.
            int flag = 0;

            DateInfo currentDate1 = null;

            for (int i = 0; i <= 365; i++)
            {
                // In pick mode the picked dates are cleared, in repeat mode the dates marked by
                // the rule.
                if ((EnableSelect && this.selectedRec[i] != null) ||
                        (!EnableSelect && SelectRepeatDay[i] != null))
                {
                    if (EnableSelect)
                    {
                        DateInfo dateInfo = selectedRec[i].Tag as DateInfo;
                        if (dateInfo != null)
                        {
                            currentDate1 = dateInfo;
                        }
                    }
                    else
                    {
                        currentDate1 = SelectRepeatDay[i];
                    }

                    if (currentDate1 != null)
                    {
                        // The first pattern with the same year, month and day is removed; breaking
                        // out right after Remove keeps the foreach from stepping on through the
                        // collection it just changed, which would throw.
                        foreach (YearSchedulePattern pt_month in _ScheduleList)
                        {
                            if (pt_month.Month == int.Parse(currentDate1.Month) && pt_month.Day == int.Parse(currentDate1.Day)
                                    && pt_month.Year == int.Parse(currentDate1.Year))
                            {
                                _ScheduleList.Remove(pt_month); //対象行の削除
                                flag = 1;
                                break;

                            }
                        }
                    }
                }
            }
            if (flag == 1)
            {
                // The view model is told the year schedule changed, and the redraw drops the
                // removed pattern numbers from the cells.
                _MainVM.ChangeYearFlg = true;
                Refresh();
            }
        }

        /// <summary>
        /// 選択解除ボタン押下処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearSelectBtn_Click(object sender, RoutedEventArgs e)
        {
            // ClearSelectDay leaves pick mode off, so in pick mode it is switched back on to keep
            // picking possible.
            if (EnableSelect == true)
            {
                this.ClearSelectDay();
                EnableSelect = true;                
            }
            else
            {
                // In repeat mode only the view model's MonthRepeat flag is cleared; the calendar
                // itself is not redrawn here.
                _MainVM.MonthRepeat = false;                
            }
        }
        /// <summary>
        /// ワイドリストの表示作成
        /// </summary>
        /// <param name="yearInfo"></param>
        private void createYearsCalendar2(YearInfo yearInfo)
        {
            if (yearInfo == null)
            {
                return;
            }
            this.CalendarContainer1.Children.Clear();
            this.CalendarContainerHeader.Children.Clear();

            InitScrollOffset();

            RectangleCnt = 0;
            labelCnt = 0;

            for (int index = 0; index < 12; index++)
            {
                // Each month gets its own column in a single row, January at 0 through December at
                // 11, in both the body and the header grid.
                int col = index;
                int row = 0;

                if (this.cbYear.SelectedItem != null)
                {
                    YearInfo dateInfo = this.cbYear.SelectedItem as YearInfo;
                    if (dateInfo != null)
                    {
                        string Year = dateInfo.Year;
                        if (Year != null)
                        {
                            MonthInfo monthInfo = new MonthInfo(Year, (index + 1).ToString());
                            StackPanel newSp = this.CreateCalendar2Sp(monthInfo);
                            if (newSp != null)
                            {
                                this.CalendarContainer1.Children.Add(newSp);
                                newSp.SetValue(Grid.ColumnProperty, col);
                                newSp.SetValue(Grid.RowProperty, row);
                            }

                            //ヘッダーの作成
                            StackPanel header = CreateCalendar2SpHeader(monthInfo);
                            // The header is a separate grid in ListHeader so the month titles stay
                            // put while the body scrolls vertically, and line up with their
                            // columns through the shared horizontal offset.
                            CalendarContainerHeader.Children.Add(header);
                            header.SetValue(Grid.ColumnProperty, col);
                            header.SetValue(Grid.RowProperty, row);

                        }
                    }
                }

            }
        }
        private StackPanel CreateCalendar2Sp(MonthInfo monthInfo)
        {
            StackPanel _sp = new StackPanel();

            _sp.Style = (Style)FindResource("WideCalendarListMonthPanel");

            Grid _grid = new Grid();

            // 33 rows by 1 column: rows 0–30 hold days 1–31 and the last row is a 1-high spacer,
            // so every month column has the same height.
            this.setGridMatrix2(_grid, 33, 1);

            _grid.Style = (Style)FindResource("grid-calendar-mgn");
            _grid.RowDefinitions.Last().Height = new GridLength(1);

            _sp.Children.Add(_grid);

            //日付データの作成
            DateTime _baseDate = new DateTime(int.Parse(monthInfo.Year), int.Parse(monthInfo.Month), 1);
            int _dayOfWeek = (int)_baseDate.DayOfWeek;
            int _lastDay;

            DateTime baseDate2 = _baseDate.AddMonths(1);
            baseDate2 = baseDate2.AddDays(-1);
            _lastDay = baseDate2.Day;

            // 当月分
            for (int i = 1; i <= _lastDay; i++)
            {
                // In the list each day has its own row (day i at row i - 1); _wk only serves to
                // work out the weekday.
                int _wk = i - 1 + _dayOfWeek;
                int _columnNumber = 0;
                int _rowNumber = i - 1;

                int isClicked = 0; //選択色に変えた場合 = 1

                Rectangle _rec = new Rectangle();
                // The day is zero-padded here ("05"), unlike the grid view; comparisons elsewhere
                // go through int.Parse or Date, so both forms match the same date.
                DateInfo dateInfo
                    = new DateInfo(monthInfo.Year, monthInfo.Month, string.Format("{0:00}", i));
                DateTime Date_Time = new DateTime(int.Parse(monthInfo.Year), int.Parse(monthInfo.Month), i);
                _rec.DataContext = dateInfo;

                // tmp is the weekday, 0 = Sunday: with the 1st on a Friday (5), day 3 gives (2 +
                // 5) % 7 = 0.
                int tmp = _wk % 7;
                int week_cnt = (i - 1) / 7; //Week選択時の配列用

                if (_MainVM.CheckHolidayExist(Date_Time) == 1 && WithoutHoliday == true) //祝日非表示
                {
                    _rec.Style = (Style)FindResource("rec-list-date-sun");
                }
                else
                {
                    if (Week[week_cnt] == true && Day[tmp] == true && this.SelectType == 0 && EnableSelect == false)
                    {
                        _rec.Style = (Style)FindResource("rec-list-date-selected");
                        SelectRepeatDay[dayCount] = dateInfo;
                        if (dayCount < 365)
                        {
                            ++dayCount;
                        }
                        isClicked = 1;
                    }
                    else
                    {
                        // The repeat-mode check is part of the condition here, and a Sunday match
                        // is skipped only when WithoutSunday is set, giving the same result as the
                        // grid view's nested checks.
                        if (SelectType == 1 && i == MonthNum && (EnableSelect == false))
                        {
                            if ((this.WithoutSunday == false) || (tmp != 0 && this.WithoutSunday == true))
                            {
                                _rec.Style = (Style)FindResource("rec-list-date-selected");
                                this.SelectRepeatDay[dayCount] = dateInfo;
                                if (dayCount < 365)
                                {
                                    ++dayCount;
                                }
                                isClicked = 1;
                            }
                            else
                            {
                                ;
                            }
                        }

                        if (isClicked == 0)
                        {
                            if (_MainVM.CheckHolidayExist(Date_Time) == 1)
                            {
                                _rec.Style = (Style)FindResource("rec-list-date-sun");
                            }
                            else if (tmp == 0)
                            {
                                _rec.Style = (Style)FindResource("rec-list-date-sun");
                            }
                            else if (tmp == 6)
                            {
                                _rec.Style = (Style)FindResource("rec-list-date-sat");
                            }
                            else
                            {
                                _rec.Style = (Style)FindResource("rec-list-date");
                            }
                        }
                    }
                }

                //すでに選択されている日付かをチェック
                for (int j = 0; j <= 365; j++)
                {
                    if (this.selectedRec[j] != null)
                    {
                        DateInfo compDI = selectedRec[j].Tag as DateInfo;
                        if (compDI != null && compDI.Date == dateInfo.Date) //選択されている日付と一致
                        {
                            selectedRec[j] = _rec; //記憶配列を新オブジェクトに置き換え
                            this.selectedRecStyle[j] = _rec.Style; //記憶配列を新オブジェクトに置き換え
                            _rec.Style = (Style)FindResource("rec-list-date-selected");
                            isClicked = 1;
                            break;
                        }
                    }
                }

                _rec.Tag = dateInfo;
                _rec.MouseLeftButtonDown += new MouseButtonEventHandler(date_MouseLeftButtonDown);
                _grid.Children.Add(_rec);
                _rec.SetValue(Grid.ColumnProperty, _columnNumber);
                _rec.SetValue(Grid.RowProperty, _rowNumber);
                CreateRec[RectangleCnt] = _rec;
                RectangleCnt++;

                TextBlock _date = new TextBlock();
                _date.Text = i.ToString();
                // Single-digit days get an extra space so weekday characters line up: "5  水"
                // against "15 水".
                if (i < 10)
                {
                    _date.Text += " ";
                }
                switch (tmp)
                {
                    case 0:
                        _date.Text += " 日";
                        break;
                    case 1:
                        _date.Text += " 月";
                        break;
                    case 2:
                        _date.Text += " 火";
                        break;
                    case 3:
                        _date.Text += " 水";
                        break;
                    case 4:
                        _date.Text += " 木";
                        break;
                    case 5:
                        _date.Text += " 金";
                        break;
                    case 6:
                        _date.Text += " 土";
                        break;
                }
                if (isClicked == 0)
                {
                    _date.Style = (Style)FindResource("txb-date-list");
                }
                else
                {
                    _date.Style = (Style)FindResource("txb-date-list-select");
                }
                _grid.Children.Add(_date);
                _date.SetValue(Grid.ColumnProperty, _columnNumber);
                _date.SetValue(Grid.RowProperty, _rowNumber);
                _date.Tag = dateInfo;
                DateLabel[labelCnt] = _date;
                labelCnt++;
                // Set when a pattern name is shown, which suppresses the holiday name so the two
                // texts never share the cell.
                int holi_flg = 0;

                //パターン表示
                _ScheduleList = _MainVM.YearScheduleList;
                foreach (YearSchedulePattern yspi in _ScheduleList)
                {
                    if (yspi.Day == i) //日付を比較
                    {

                        int ym_month = int.Parse(dateInfo.Month);
                        int ym_year = int.Parse(dateInfo.Year);
                        if (ym_month == yspi.Month && ym_year == yspi.Year)
                        {
                            TextBlock PtnNum = new TextBlock();
                            // The list shows the pattern Name where the grid view shows the
                            // three-digit Id.
                            PtnNum.Text = yspi.Name;
                            PtnNum.Style = (Style)FindResource("Txb_Calender2_PtnDisp");
                            _grid.Children.Add(PtnNum);
                            PtnNum.SetValue(Grid.ColumnProperty, _columnNumber);
                            PtnNum.SetValue(Grid.RowProperty, _rowNumber);
                            holi_flg = 1;

                            break;
                        }
                    }
                }

                //祝日判定
                if (holi_flg == 0)
                {
                    // Only holidays get a name label, placed 50 to the right of the day text and
                    // hit-test invisible so clicks still reach the Rectangle underneath.
                    if (_MainVM.CheckHolidayExist(Date_Time) == 1)
                    {
                        string holi_name = _MainVM.GetHolidayName(Date_Time);

                        int k = this.GetDayNum(Date_Time.Date);
                        if (HoliLabel[k] != null)
                        {
                            // A label already stored for this day index is taken off this grid and
                            // dropped before the new one replaces it, so HoliLabel holds only the
                            // latest label.
                            _grid.Children.Remove(HoliLabel[k]);
                            HoliLabel[k] = null;
                        }

                        TextBlock Day_holiday = new TextBlock();
                        Day_holiday.Text = holi_name;
                        Day_holiday.Margin = new Thickness() { Left = 50, Top = 4 };
                        Day_holiday.IsHitTestVisible = false;
                        Day_holiday.TextTrimming = TextTrimming.CharacterEllipsis;

                        // Colour follows the selected state, the same black and white pair the
                        // click handler toggles.
                        if (isClicked == 1)
                        {
                            Day_holiday.Foreground = (Brush)FindResource("DefaultBlack");
                        }
                        else
                        {
                            Day_holiday.Foreground = (Brush)FindResource("DefaultWhite");
                        }
                        _grid.Children.Add(Day_holiday);
                        Day_holiday.SetValue(Grid.ColumnProperty, _columnNumber);
                        Day_holiday.SetValue(Grid.RowProperty, _rowNumber);

                        HoliLabel[this.GetDayNum(Date_Time)] = Day_holiday;

                    }
                }
            }

            //当月ブランク
            for (int i = _lastDay + 1; i <= 31; i++)
            {
                // Months shorter than 31 days get blank placeholder rows so all twelve columns
                // stay aligned row by row. These cells have no Tag or click handler, so clicks on
                // them do nothing.
                Rectangle _rec_other = new Rectangle();
                _rec_other.Style = (Style)FindResource("rec-date-null");
                // The placeholder DataContext always points at the 1st of the month; no day past
                // the month's end exists to use instead.
                DateInfo dateInfo = new DateInfo(monthInfo.Year, monthInfo.Month, string.Format("{0:00}", 1));
                _rec_other.DataContext = dateInfo;
                _grid.Children.Add(_rec_other);
                _rec_other.SetValue(Grid.ColumnProperty, 0);
                _rec_other.SetValue(Grid.RowProperty, i - 1);

                TextBlock _date = new TextBlock();
                _date.Text = "　"; //全角スペース
                _date.Style = (Style)FindResource("txb-date");
                _grid.Children.Add(_date);
                _date.SetValue(Grid.ColumnProperty, 0);
                _date.SetValue(Grid.RowProperty, i - 1);
            }

            return _sp;
        }

        /// <summary>
        /// ワイドリストのヘッダー作成
        /// </summary>
        private StackPanel CreateCalendar2SpHeader(MonthInfo monthInfo)
        {
            StackPanel _sp = new StackPanel() { Style = (Style)FindResource("WideCalendarListMonthPanelHeader") };

            Grid _grid = new Grid();

            // A single cell 28 high holding the month title, matching one body column in width.
            this.setGridMatrix2(_grid, 1, 1);

            _grid.Style = (Style)FindResource("grid-calendar-mgn");
            _grid.RowDefinitions.First().Height = new GridLength(28);

            Label _label = new Label();
            _label.Content = monthInfo.YearMonthWithKanji;
            _label.Style = (Style)FindResource("lb-month");
            _grid.Children.Add(_label);

            _sp.Children.Add(_grid);

            return _sp;
        }

        /// <summary>
        /// DateTime型を365日表記のintに変換
        /// </summary>
        /// <param name="time"></param>
        private int GetDayNum(DateTime time)
        {
            // Maps a date to a slot 0–365 on a fixed leap-year layout: February always counts 29
            // days, so March 1 is 0 + 31 + 29 = 60 and December 31 is 30 + 335 = 365 in every
            // year. In a common year slot 59 stays unused.
            int _DayData = 0;
            if (time.Month == 1)
            {
                _DayData = time.Day - 1;
            }
            else if (time.Month == 2)
            {
                _DayData = time.Day - 1 + 31;
            }
            else if (time.Month == 3)
            {
                _DayData = time.Day - 1 + 31 + 29;
            }
            else if (time.Month == 4)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31;
            }
            else if (time.Month == 5)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30;
            }
            else if (time.Month == 6)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31;
            }
            else if (time.Month == 7)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31 + 30;
            }
            else if (time.Month == 8)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31 + 30 + 31;
            }
            else if (time.Month == 9)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31 + 30 + 31 + 31;
            }
            else if (time.Month == 10)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31 + 30 + 31 + 31 + 30;
            }
            else if (time.Month == 11)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31 + 30 + 31 + 31 + 30 + 31;
            }
            else if (time.Month == 12)
            {
                _DayData = time.Day - 1 + 31 + 29 + 31 + 30 + 31 + 30 + 31 + 31 + 30 + 31 + 30;
            }
            return _DayData;
        }

        /// <summary>
        /// グリッドの行、列を設定する
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        private void setGridMatrix2(Grid grid, int rowCount, int columnCount)
        {
            // Same equal-share rows and columns as setGridMatrix; callers then resize the first or
            // last row where a header or spacer is needed.
            for (int i = 0; i < rowCount; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new System.Windows.GridLength(1, GridUnitType.Star)
                });
            }

            for (int j = 0; j < columnCount; j++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new System.Windows.GridLength(1, GridUnitType.Star)
                });
            }
        }

        //----押下処理
        private void SelectCaleBtn_Click(object sender, RoutedEventArgs e)
        {
            // Switching view rebuilds the year list too, so the selection goes back to the current
            // year.
            if (this.CalendarContainer1 != null)
            {
                this.CalendarContainer1.Children.Clear();
                this.CalendarContainerHeader.Children.Clear();
                InitScrollOffset();
                DispCalender1();
                // Forces a layout pass so the new grid's size is known before anything reads
                // scroll offsets.
                UpdateLayout();
            }
        }

        private void SelectListBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.CalendarContainer1 != null)
            {
                this.CalendarContainer1.Children.Clear();
                this.CalendarContainerHeader.Children.Clear();

                InitScrollOffset();
                DispCalender2();
                UpdateLayout();

            }
        }

        /// <summary>
        /// ロード処理 ScrollViewer同期の設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Redraws with the view model's data now available; Refresh puts back the earlier
            // scroll offsets, which are then reset to home.
            this.Refresh();
            InitScrollOffset();

            List<ScrollViewer> list = new List<ScrollViewer>();
            list.Add(ListHeader);
            list.Add(CalenderView);
            // Only horizontal scrolling is tied together: the header follows the body sideways but
            // not vertically.
            ScrollSynchronizer = new SyncDataGridScroll(list, Orientation.Horizontal);
        }

        //ワイドリストヘッダー同期表示のためスクロール位置を初期化する
        private void InitScrollOffset()
        {
            // Both viewers go to the top-left together; otherwise a rebuilt header and body could
            // start at different horizontal offsets and misalign.
            ListHeader.ScrollToHome();
            CalenderView.ScrollToHome();
        }

        /// <summary>
        /// 祝日の表示を消すメソッド
        /// </summary>
        public void ClearHolidayDay(int year, int month = 0, int day = 0)
        {
            // Nothing happens unless the given year is the one on screen, since CreateRec holds
            // only that year's cells.
            if (this.GetYear() == year)
            {
                // With no month and day given, every day cell is reset to its weekday style
                // (Sunday, Saturday or plain), removing holiday colouring and any picked or
                // rule-marked look along with it.
                if (month == 0 && day == 0) //保持年の祝日色をすべて初期化
                {
                    for (int i = 0; i < 366; i++)
                    {
                        if (CreateRec[i] != null)
                        {
                            DateInfo cmp_di = CreateRec[i].Tag as DateInfo;
                            if (cmp_di != null)
                            {
                                if (cmp_di.Date.DayOfWeek == DayOfWeek.Sunday)
                                {
                                    if (DispType == 0)
                                    {
                                        CreateRec[i].Style = (Style)FindResource("rec-date-sun");
                                    }
                                    else
                                    {
                                        CreateRec[i].Style = (Style)FindResource("rec-list-date-sun");
                                    }
                                }

                                else if (cmp_di.Date.DayOfWeek == DayOfWeek.Saturday)
                                {
                                    if (DispType == 0)
                                    {
                                        CreateRec[i].Style = (Style)FindResource("rec-date-sat");
                                    }
                                    else
                                    {
                                        CreateRec[i].Style = (Style)FindResource("rec-list-date-sat");
                                    }
                                }

                                else
                                {
                                    if (DispType == 0)
                                    {
                                        CreateRec[i].Style = (Style)FindResource("rec-date");
                                    }
                                    else
                                    {
                                        CreateRec[i].Style = (Style)FindResource("rec-list-date");
                                    }

                                }
                            }
                        }
                    }
                }
                else //指定された日付の祝日色をすべて初期化
                {
                    for (int i = 0; i < 366; i++)
                    {
                        if (CreateRec[i] != null)
                        {
                            DateInfo this_di = CreateRec[i].Tag as DateInfo;
                            if (this_di != null)
                            {
                                // A DateInfo built from the arguments is compared field by field
                                // with each cell's Month and Day, and its Date supplies the
                                // weekday for the style.
                                DateInfo cmp_di = new DateInfo(year.ToString(), month.ToString("00"), day.ToString());
                                if (this_di.Month == cmp_di.Month)
                                {
                                    if (this_di.Day == cmp_di.Day)
                                    {
                                        if (cmp_di.Date.DayOfWeek == DayOfWeek.Sunday)
                                        {
                                            if (DispType == 0)
                                            {
                                                CreateRec[i].Style = (Style)FindResource("rec-date-sun");
                                            }
                                            else
                                            {
                                                CreateRec[i].Style = (Style)FindResource("rec-list-date-sun");
                                            }
                                            // Only the first matching cell is restyled; the method
                                            // returns right after it.
                                            return;
                                        }

                                        else if (cmp_di.Date.DayOfWeek == DayOfWeek.Saturday)
                                        {
                                            if (DispType == 0)
                                            {
                                                CreateRec[i].Style = (Style)FindResource("rec-date-sat");
                                            }
                                            else
                                            {
                                                CreateRec[i].Style = (Style)FindResource("rec-list-date-sat");
                                            }
                                            return;
                                        }

                                        else
                                        {
                                            if (DispType == 0)
                                            {
                                                CreateRec[i].Style = (Style)FindResource("rec-date");
                                            }
                                            else
                                            {
                                                CreateRec[i].Style = (Style)FindResource("rec-list-date");
                                            }
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void DispHoliday()
        {
            // Redrawing through ClearRepeat clears the repeat rule, restores scroll positions and
            // turns pick mode back on.
            ClearRepeat();
        }

        /// <summary>
        /// 現在表示がどちらの形態かを教える
        /// 通常表示: 0
        /// ワイドリスト: 1
        /// </summary>
        public int GetDispType()
        {
            return DispType;
        }
        /// <summary>
        /// スクロール位置取得
        /// </summary>
        public double GetScrollPosi()
        {
            // The vertical offset of the body viewer; the header has no vertical scrolling of its
            // own.
            return CalenderView.VerticalOffset;
        }
        /// <summary>
        /// スクロール位置設定
        /// </summary>
        public void SetScrollPosi(double param)
        {
            CalenderView.ScrollToVerticalOffset(param);
        }

        /// <summary>
        /// 横スクロール取得
        /// </summary>
        public double GetScrollPosiHori()
        {
            return CalenderView.HorizontalOffset;
        }
        /// <summary>
        /// 横スクロール設定
        /// </summary>
        public void SetScrollPosiHori(double param)
        {
            // Both viewers are moved so the header stays aligned with the body columns.
            ListHeader.ScrollToHorizontalOffset(param); //ヘッダー部をスクロール
            CalenderView.ScrollToHorizontalOffset(param); //表下部をスクロール
        }
        #endregion
    }
}
