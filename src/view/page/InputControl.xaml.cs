/*
 * Edits control-input rows for a main unit and two extension units. Three DataGrids are bound to
 * lists in the InputVewModel singleton. The code enables or disables each row's cells by input
 * type, fills per-row combo boxes, and keeps the terminal buttons in step with the btnCnt state
 * table. Loaded reads the trigger and priority modes, loads the lists, copies every row's 24
 * terminal values into btnCnt and lays out the main grid. Terminal clicks cycle a btnCnt value and
 * write it back to the row, and radio buttons choose which eight terminals are painted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using JKPILOG;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// 制御入力編集
    /// </summary>
    public partial class InputControl : UserControl, IOverlayDark
    {
        /// <summary>メインビューモデル</summary>
        private MainViewModel _MainVM = null;
        /// <summary>制御入力編集ビューモデル</summary>
        private InputVewModel _InputVM = null;
        /// <summary>出力制御番号</summary>
        private int DispCtrloutNum;
        /// <summary>出力制御配列</summary>
        private int[,] btnCnt;
        /// <summary>優先モード</summary>
        private int InputOrder;
        /// <summary>信号種別モード</summary>
        private int InputSignal;
        /// <summary>ラジオボタン切り替え時のパルスラジオボタンの有効有無</summary>
        private bool _EnablePalse;
        /// <summary>ラジオボタン切り替え時の順次記憶ラジオボタンの表示切り替え有無</summary>
        private bool _InputMemory;
        /// <summary>ラジオボタン切り替え時のパルスラジオボタンの変更有無</summary>
        private bool _InputPulse;
        #region Brush色定義
        /// <summary>グレー色</summary>
        private SolidColorBrush grayTextBrush;
        /// <summary>背景色</summary>
        private SolidColorBrush bgColorBrush;
        /// <summary>オレンジ色</summary>
        private SolidColorBrush orangeTextBrush;
        /// <summary>黒色</summary>
        private SolidColorBrush blackTextBrush;
        /// <summary>白色</summary>
        private SolidColorBrush whiteTextBrush;
        /// <summary>赤色</summary>
        private SolidColorBrush redTextBrush;
        #endregion

        /// <summary>パルスラジオボタンの切り替え管理</summary>
        public Boolean EnablePalse
        {
            // Plain CLR property with no change notification, so a binding sees only the value
            // present when it reads it. UserControl_Loaded sets it true for the pulse trigger and
            // false for the level trigger.
            set { _EnablePalse = value; }
            get { return _EnablePalse; }
        }
        /// <summary>順次記憶ラジオボタンの切り替え管理</summary>
        public Boolean InputMemory
        {
            // Set in UserControl_Loaded: false when the priority mode is FIRST or LAST, and true
            // for every other priority value.
            set { _InputMemory = value; }
            get { return _InputMemory; }
        }
        /// <summary>パルスラジオボタンの変更を管理</summary>
        public Boolean InputPulse
        {
            // Set in UserControl_Loaded together with EnablePalse and always to the same value:
            // true for the pulse trigger, false otherwise. Like the other two flags, it raises no
            // change notification.
            set { _InputPulse = value; }
            get { return _InputPulse; }
        }

        /// <summary>
        /// 時刻調整値
        /// </summary>
        public List<NameList> TimeAdjustList
        {
            // Filled in the constructor with 100 entries, codes 0 to 99, each labelled with its
            // number followed by 秒前.
            get;
            set;
        }

        /// <summary>
        /// 繰返し間隔
        /// </summary>
        public List<NameList> IntervalList
        {
            // Every code in this list is a count of seconds. The constructor adds 0 to 59 for the
            // second entries and multiples of 60 for the minute entries, so the two ranges never
            // share a code.
            get;
            set;
        }

        /// <summary>
        /// 時間長
        /// </summary>
        public List<NameList> FilePlayTimeList
        {
            get;
            set;
        }

        /// <summary>
        /// 時間長(パターン)
        /// </summary>
        public List<NameList> PatternTimeList
        {
            // Offered in column 4 for pattern rows under the pulse trigger. Its two codes, 1 and
            // 2, are the only PlayTime values such rows can keep, which is why
            // GridCellDisplaySetting lifts a PlayTime of 0 to 1.
            get;
            set;
        }

        /// <summary>
        /// 時間長(継続)
        /// </summary>
        public List<NameList> PatternTimeContinue
        {
            // Single entry with code 0, given to pattern rows under the level trigger.
            // GridCellDisplaySetting also forces PlayTime to 0 for those rows, so the stored value
            // always matches this one entry.
            get;
            set;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public InputControl()
        {
            //初期化
            this.InitializeComponent();
            // Both view models are taken from their singleton Instance properties, so any instance
            // of this control edits the same lists and reads the same SystemData.
            _MainVM = MainViewModel.Instance;
            _InputVM = InputVewModel.Instance;
            // With the control as its own DataContext, XAML bindings reach the lists and flags
            // defined here. The three command buttons are given MainViewModel instead, so their
            // bindings resolve against the main view model.
            this.DataContext = this;
            HomeBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;
            SaveBtn.DataContext = _MainVM;
            // Dark gray used to paint disabled toggles and terminal buttons. grayTextBrush below
            // serves two roles: the background of a terminal button in state 0 and the text color
            // of a disabled terminal button.
            object converBgColor = ColorConverter.ConvertFromString("#4D4D4D");
            bgColorBrush = new SolidColorBrush((Color)converBgColor);
            grayTextBrush = new SolidColorBrush(Colors.Gray);
            orangeTextBrush = new SolidColorBrush(Colors.Orange);
            blackTextBrush = new SolidColorBrush(Colors.Black);
            whiteTextBrush = new SolidColorBrush(Colors.White);
            redTextBrush = new SolidColorBrush(Colors.Red);
            TimeAdjustList = new List<NameList>();
            // Trace: i = 5 gives code 5 with the label 5秒前. No zero padding is applied here,
            // unlike the interval labels that follow.
            for (int i = 0; i < 100; i++)
            {
                String name = i.ToString() + "秒前";
                TimeAdjustList.Add(new NameList(i, name));
            }
            IntervalList = new List<NameList>();
            // Second entries come first: i = 7 produces code 7 labelled 07秒, padded to two digits
            // by the format string.
            for (int i = 0; i < 60; i++)
            {
                String name = i.ToString("00") + "秒";
                IntervalList.Add(new NameList(i, name));
            }
            // Minute entries start at 1 because zero is already code 0 above. i = 5 yields code
            // 300 labelled 05分, and the last entry is code 5940 for 99分. The list ends up with 60
            // + 99 = 159 entries.
            for (int i = 1; i < 100; i++)
            {
                String name = i.ToString("00") + "分";
                IntervalList.Add(new NameList(i * 60, name));
            }
            // Pattern duration choices for the pulse trigger; the code is the number of days shown
            // in the label.
            PatternTimeList = new List<NameList>();
            PatternTimeList.Add(new NameList(1, "1日"));
            PatternTimeList.Add(new NameList(2, "2日"));
            // The level-trigger counterpart has a single entry, so a pattern row under level can
            // only hold PlayTime 0.
            PatternTimeContinue = new List<NameList>();
            PatternTimeContinue.Add(new NameList(0, "継続"));
            // Sized 144 rows = 3 grids × 3 terminal groups × 16 rows, with 8 columns for the
            // terminals of a group. Row index = grid × 48 + group × 16 + row, so Sub1 grid, group
            // 2, row 3 lands in row 48 + 32 + 3 = 83. Cell values are button states 0, 1 or 2.
            btnCnt = new int[144, 8];
            // These delegates are stored on the shared view-model singleton. A later-constructed
            // InputControl overwrites them, and the view model then calls back into that newer
            // control.
            _InputVM.ViewsideAction = RenewGridView;                //一覧再表示のデリゲート設定
            _InputVM.ViewsideActionInterval = RenewIntervalView;    //繰り返し間隔再設定のデリゲート設定
            // 0, 1 or 2: which group of eight terminals (01–08, 11–18 or 21–28) the terminal
            // columns currently edit and display. The radio-button handlers change it, and the
            // click handlers pass it to ChangeOutputBtnColor.
            DispCtrloutNum = 0;
            // Runs on every change of visibility, including each return to this page, so the tab
            // sequence in the handler repeats each time the page is shown again.
            IsVisibleChanged += InputControl_IsVisibleChanged;
        }
        /// <summary>
        /// Visits the Sub1 tab, then the Sub2 tab, then the main tab, checking each tab's first
        /// output radio button. Each step is posted at Background priority, below layout and
        /// render. This lets the tab chosen by one step build its content before the next tab is
        /// selected. The mask stays visible through the whole chain and is collapsed only in the
        /// innermost callback, after the main tab has been restored.
        /// </summary>
        private void InputControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue carries the new IsVisible value; a change to hidden is ignored.
            if (!(bool)e.NewValue) return;
            this.mask.Visibility = Visibility.Visible;
            Dispatcher.BeginInvoke((Action)(() =>
            {
                this.Sub1Tab.IsSelected = true;
                this.OutputMain2.IsChecked = true;
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.Sub2Tab.IsSelected = true;
                    this.OutputMain3.IsChecked = true;
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Final tab step: ends on the main tab with OutputMain1 checked.
                        // UserControl_Loaded and SelectUnitBtn_Click_1 leave the selection in the
                        // same state.
                        this.MainTab.IsSelected = true;
                        this.OutputMain1.IsChecked = true;
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Runs last because each BeginInvoke is queued from inside the
                            // previous callback. The mask therefore disappears only after all
                            // three tab switches have been processed.
                            this.mask.Visibility = Visibility.Collapsed;
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// シングルトン
        /// </summary>
        public static InputControl Instance { get; private set; }
        /// <summary>
        /// 繰り返し間隔項目設定
        /// </summary>
        /// <param name="item">DataGridItem</param>
        /// <param name="cnt">表示順</param>
        /// <param name="LoadType">ロード時の判定(初期値なども別途設定)</param>
        private void GridCellDisplaySettingInterval(FunctionData item, int cnt, Boolean LoadType)
        {
            // Recomputes column 5 for one row with the same rule GridCellDisplaySetting applies to
            // that column. Unit 0 maps to InputSetting, 1 to InputSettingSub1, and any other value
            // to InputSettingSub2.
            DataGrid inputGrid;
            if (item.Unit == 0)
            {
                inputGrid = InputSetting;
            }
            else if (item.Unit == 1)
            {
                inputGrid = InputSettingSub1;
            }
            else
            {
                inputGrid = InputSettingSub2;
            }
            DataGridCell gridCell = null;
            // The row's cells must already be generated: GetCellContent returns null for a row
            // without a container, and reading Parent from it would throw.
            gridCell = inputGrid.Columns[5].GetCellContent(item).Parent as DataGridCell;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
            {
                // A PlayTime of 1 turns the column off. New audio rows get PlayTime 1 under the
                // pulse trigger, so their column 5 stays disabled until PlayTime changes to
                // another value.
                if (item.PlayTime != 1)
                    gridCell.IsEnabled = true;
                else
                    gridCell.IsEnabled = false;
            }
            else
            {
                //入力タイプが再生ファイル・再生リスト・連続再生リスト
                //繰り返し間隔を設定する場合のみ有効
                gridCell.IsEnabled = false;
            }
        }

        /// <summary>
        /// グリッド項目設定
        /// </summary>
        /// <param name="item">DataGridItem</param>
        /// <param name="cnt">表示順</param>
        /// <param name="LoadType">ロード時の判定(初期値なども別途設定)</param>
        private void GridCellDisplaySetting(FunctionData item, int cnt, Boolean LoadType)
        {
            // Keeps the incoming ChangeKeyFlg. The restore at the end of the method then hides
            // from callers whatever the item and cell updates below do to the flag.
            Boolean changeKeyFlg = _MainVM.ChangeKeyFlg;    //切替時操作キーのフラグ保持
            // btncnt keeps the raw row index for addressing btnCnt, because cnt itself is
            // rewritten into a combo-list index in the column 4 branch.
            int btncnt = cnt;
            DataGridCell gridCell = null;
            DataGrid inputGrid;
            // The grid comes from item.Unit, not from the selected tab, so a row is always laid
            // out in the grid that owns it, even when another tab is showing.
            if (item.Unit == 0)
            {
                inputGrid = InputSetting;
            }
            else if (item.Unit == 1)
            {
                inputGrid = InputSettingSub1;
            }
            else
            {
                inputGrid = InputSettingSub2;
            }
            //コンボボックス設定
            var combobox_0 = VisualTreeHelper.GetChild(inputGrid.Columns[2].GetCellContent(item), 0) as ComboBox;
            // Columns 2 to 4 are handled, and PlayNo, TmpPlayName and Priority reset, only when
            // column 2 already holds a ComboBox as its first visual child. Otherwise the whole
            // block is skipped and processing goes on with the output defaults below.
            if (combobox_0 != null)
            {
                //コンボボックスの有効化・無効化
                gridCell = inputGrid.Columns[2].GetCellContent(item).Parent as DataGridCell;
                // Column 2 is editable only for chime, announce and BGM rows.
                if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
                {
                    //入力タイプ：DIGITALPLAYER,ANALOGPLAYER_STA,ANALOGPLAYER_LIST
                    gridCell.IsEnabled = true;
                }
                else
                {
                    gridCell.IsEnabled = false;
                }
                //項目を読み込んだとき項目内容の更新はしない
                if (!LoadType)
                {
                    // Only non-load calls (LoadType false, as from RenewGridView) clear the
                    // previous selection: number 0, empty display name and priority 0. A load
                    // through GridCellDetermineValidSub keeps the stored values.
                    item.PlayNo = 0;
                    item.TmpPlayName = "";
                    item.Priority = 0;
                }
                //優先設定コンボボックス
                gridCell = inputGrid.Columns[3].GetCellContent(item).Parent as DataGridCell;
                // Priority in column 3 also accepts pattern rows, one more type than column 2
                // allows.
                if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM || item.InputType == (int)INPUT_SELECT.INPUT_PATTERN)
                    gridCell.IsEnabled = true;
                else
                    gridCell.IsEnabled = false;
                //コンボボックス 繰返時間長・時間長
                gridCell = inputGrid.Columns[4].GetCellContent(item).Parent as DataGridCell;
                // Column 4's item list depends on the input type and the trigger. Each branch sets
                // DisplayMemberPath, SelectedValuePath and ItemsSource together, so the paths
                // always match the list in use.
                var combobox_4 = VisualTreeHelper.GetChild(inputGrid.Columns[4].GetCellContent(item), 0) as ComboBox;
                if (combobox_4 != null)
                {
                    //入力タイプが設定しうてい・音声以外・アナログ待機中再生・パターン再生・表示領域クリア設定
                    if (item.InputType == (int)INPUT_SELECT.INPUT_NONE || item.InputType == (int)INPUT_SELECT.INPUT_STOP_AUDIO || item.InputType == (int)INPUT_SELECT.INPUT_MEM_CLEAR ||
                         item.InputType == (int)INPUT_SELECT.INPUT_CTRL || item.InputType == (int)INPUT_SELECT.INPUT_STOP_CTRL || item.InputType == (int)INPUT_SELECT.INPUT_STOP_PATTERN || item.InputType == (int)INPUT_SELECT.INPUT_TIME_CORRECT)
                    {
                        // Types without a duration get PlayTime 0, a disabled cell and an emptied
                        // combo box with both paths cleared.
                        item.PlayTime = 0;
                        gridCell.IsEnabled = false;
                        combobox_4.DisplayMemberPath = null;
                        combobox_4.SelectedValuePath = null;
                        combobox_4.ItemsSource = null;
                    }
                    else if (item.InputType == (int)INPUT_SELECT.INPUT_PATTERN || item.InputType == (int)INPUT_SELECT.INPUT_STOP_SCHEDULE)
                    {
                        //入力タイプ：パターン再生・スケジュールパターン再生
                        combobox_4.DisplayMemberPath = "Type";
                        // The pattern lists hold NameList entries, shown by Type and matched by
                        // Code against the row's bound value.
                        combobox_4.SelectedValuePath = "Code";
                        //パルスの場合
                        if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                        {
                            // PatternTimeList has only codes 1 and 2. A PlayTime of 0, carried
                            // over from the level trigger or from a cleared row, is lifted to 1,
                            // and values 1 and 2 are kept.
                            if (item.PlayTime == 0)
                            {
                                item.PlayTime = 1;
                            }
                            combobox_4.ItemsSource = PatternTimeList;
                            gridCell.IsEnabled = true;
                        }
                        //レベルの場合
                        else
                        {
                            // Under the level trigger the only option is code 0, so PlayTime is
                            // forced to 0 and the cell is locked.
                            combobox_4.ItemsSource = PatternTimeContinue;
                            item.PlayTime = 0;
                            gridCell.IsEnabled = false;
                        }
                    }
                    else
                    {
                        //入力タイプ：ON以外 Level再生制御リスト選択肢(制御1出力～制御48出力)
                        //1～16出力 19～34出力 37～52出力
                        cnt = item.Unit * 16 + cnt;  //項目総数込みの計算
                        IList ptrn;
                        // Each case n loads the resource for n + 1: a repeat list under the pulse
                        // trigger and an endless list otherwise. FindResource throws when a key is
                        // missing, so all 96 keys must be resolvable from this control.
                        switch (cnt)
                        {
                            case 0:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl1") as IList;
                                }
                                else
                                {
                                    // Level keys are zero-padded to two digits
                                    // (PlayEndlessCtrl01), while pulse keys are not
                                    // (PlayRepeatCtrl1). Any added key must follow the same
                                    // spelling.
                                    ptrn = this.FindResource("PlayEndlessCtrl01") as IList;
                                }
                                break;
                            case 1:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl2") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl02") as IList;
                                }
                                break;
                            case 2:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl3") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl03") as IList;
                                }
                                break;
                            case 3:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl4") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl04") as IList;
                                }
                                break;
                            case 4:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl5") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl05") as IList;
                                }
                                break;
                            case 5:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl6") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl06") as IList;
                                }
                                break;
                            case 6:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl7") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl07") as IList;
                                }
                                break;
                            case 7:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl8") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl08") as IList;
                                }
                                break;
                            case 8:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl9") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl09") as IList;
                                }
                                break;
                            case 9:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl10") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl10") as IList;
                                }
                                break;
                            case 10:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl11") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl11") as IList;
                                }
                                break;
                            case 11:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl12") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl12") as IList;
                                }
                                break;
                            case 12:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl13") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl13") as IList;
                                }
                                break;
                            case 13:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl14") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl14") as IList;
                                }
                                break;
                            case 14:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl15") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl15") as IList;
                                }
                                break;
                            case 15:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl16") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl16") as IList;
                                }
                                break;
                            case 16:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl17") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl17") as IList;
                                }
                                break;
                            case 17:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl18") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl18") as IList;
                                }
                                break;
                            case 18:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl19") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl19") as IList;
                                }
                                break;
                            case 19:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl20") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl20") as IList;
                                }
                                break;
                            case 20:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl21") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl21") as IList;
                                }
                                break;
                            case 21:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl22") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl22") as IList;
                                }
                                break;
                            case 22:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl23") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl23") as IList;
                                }
                                break;
                            case 23:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl24") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl24") as IList;
                                }
                                break;
                            case 24:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl25") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl25") as IList;
                                }
                                break;
                            case 25:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl26") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl26") as IList;
                                }
                                break;
                            case 26:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl27") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl27") as IList;
                                }
                                break;
                            case 27:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl28") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl28") as IList;
                                }
                                break;
                            case 28:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl29") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl29") as IList;
                                }
                                break;
                            case 29:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl30") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl30") as IList;
                                }
                                break;
                            case 30:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl31") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl31") as IList;
                                }
                                break;
                            case 31:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl32") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl32") as IList;
                                }
                                break;
                            case 32:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl33") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl33") as IList;
                                }
                                break;
                            case 33:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl34") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl34") as IList;
                                }
                                break;
                            case 34:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl35") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl35") as IList;
                                }
                                break;
                            case 35:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl36") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl36") as IList;
                                }
                                break;
                            case 36:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl37") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl37") as IList;
                                }
                                break;
                            case 37:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl38") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl38") as IList;
                                }
                                break;
                            case 38:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl39") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl39") as IList;
                                }
                                break;
                            case 39:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl40") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl40") as IList;
                                }
                                break;
                            case 40:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl41") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl41") as IList;
                                }
                                break;
                            case 41:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl42") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl42") as IList;
                                }
                                break;
                            case 42:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl43") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl43") as IList;
                                }
                                break;
                            case 43:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl44") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl44") as IList;
                                }
                                break;
                            case 44:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl45") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl45") as IList;
                                }
                                break;
                            case 45:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl46") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl46") as IList;
                                }
                                break;
                            case 46:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl47") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl47") as IList;
                                }
                                break;
                            case 47:
                                if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                                {
                                    ptrn = this.FindResource("PlayRepeatCtrl48") as IList;
                                }
                                else
                                {
                                    ptrn = this.FindResource("PlayEndlessCtrl48") as IList;
                                }
                                break;
                            // An index outside 0 to 47 falls back to the last repeat list,
                            // whatever the trigger type.
                            default:
                                ptrn = this.FindResource("PlayRepeatCtrl48") as IList;
                                break;
                        }
                        combobox_4.DisplayMemberPath = null;
                        // Resource lists are matched on each entry's Tag, and DisplayMemberPath is
                        // cleared so each entry is shown as it is. The NameList branches instead
                        // use Type and Code.
                        combobox_4.SelectedValuePath = "Tag";
                        combobox_4.ItemsSource = ptrn;
                        gridCell.IsEnabled = true;
                    }
                }
            }
            //音声出力リストは項目を読み込んだとき項目内容の更新はしない
            if (!LoadType)
            {
                // Fresh duration and volume for the four playing types: PlayTime 1 under pulse, 0
                // under level, and Volume 8 in both cases.
                if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM || item.InputType == (int)INPUT_SELECT.INPUT_PATTERN)
                {
                    if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
                    {
                        item.PlayTime = 1;
                    }
                    else
                    {
                        item.PlayTime = 0;
                    }
                    item.Volume = 8;
                }
                if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
                {
                    // Audio rows start from the system-wide defaults. Both audio channels and all
                    // 24 terminal states are copied from SystemData, and each CtrlState entry is
                    // converted to an int for its terminal property.
                    item.OutputAudio1ch = _MainVM.SystemData.AudioOut1ch;
                    item.OutputAudio2ch = _MainVM.SystemData.AudioOut2ch;
                    item.OutputTerminal01 = Convert.ToInt32(_MainVM.SystemData.CtrlState[0]);
                    item.OutputTerminal02 = Convert.ToInt32(_MainVM.SystemData.CtrlState[1]);
                    item.OutputTerminal03 = Convert.ToInt32(_MainVM.SystemData.CtrlState[2]);
                    item.OutputTerminal04 = Convert.ToInt32(_MainVM.SystemData.CtrlState[3]);
                    item.OutputTerminal05 = Convert.ToInt32(_MainVM.SystemData.CtrlState[4]);
                    item.OutputTerminal06 = Convert.ToInt32(_MainVM.SystemData.CtrlState[5]);
                    item.OutputTerminal07 = Convert.ToInt32(_MainVM.SystemData.CtrlState[6]);
                    item.OutputTerminal08 = Convert.ToInt32(_MainVM.SystemData.CtrlState[7]);
                    item.OutputTerminal11 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[0]);
                    item.OutputTerminal12 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[1]);
                    item.OutputTerminal13 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[2]);
                    item.OutputTerminal14 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[3]);
                    item.OutputTerminal15 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[4]);
                    item.OutputTerminal16 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[5]);
                    item.OutputTerminal17 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[6]);
                    item.OutputTerminal18 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[7]);
                    item.OutputTerminal21 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[0]);
                    item.OutputTerminal22 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[1]);
                    item.OutputTerminal23 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[2]);
                    item.OutputTerminal24 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[3]);
                    item.OutputTerminal25 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[4]);
                    item.OutputTerminal26 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[5]);
                    item.OutputTerminal27 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[6]);
                    item.OutputTerminal28 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[7]);
                }
                else
                {
                    // Every other type starts with both audio channels off and all 24 terminals at
                    // state 0.
                    item.OutputAudio1ch = false;
                    item.OutputAudio2ch = false;
                    item.OutputTerminal01 = 0;
                    item.OutputTerminal02 = 0;
                    item.OutputTerminal03 = 0;
                    item.OutputTerminal04 = 0;
                    item.OutputTerminal05 = 0;
                    item.OutputTerminal06 = 0;
                    item.OutputTerminal07 = 0;
                    item.OutputTerminal08 = 0;
                    item.OutputTerminal11 = 0;
                    item.OutputTerminal12 = 0;
                    item.OutputTerminal13 = 0;
                    item.OutputTerminal14 = 0;
                    item.OutputTerminal15 = 0;
                    item.OutputTerminal16 = 0;
                    item.OutputTerminal17 = 0;
                    item.OutputTerminal18 = 0;
                    item.OutputTerminal21 = 0;
                    item.OutputTerminal22 = 0;
                    item.OutputTerminal23 = 0;
                    item.OutputTerminal24 = 0;
                    item.OutputTerminal25 = 0;
                    item.OutputTerminal26 = 0;
                    item.OutputTerminal27 = 0;
                    item.OutputTerminal28 = 0;
                }
                // Mirrors the new terminal values into btnCnt so later repaints show them. The
                // rows are grid × 48 + row, then +16 and +32 for the second and third groups. For
                // example, Unit 2, row 5 writes rows 101, 117 and 133.
                btncnt = item.Unit * 48 + btncnt;    //項目総数込みの計算
                btnCnt[btncnt, 0] = item.OutputTerminal01;
                btnCnt[btncnt, 1] = item.OutputTerminal02;
                btnCnt[btncnt, 2] = item.OutputTerminal03;
                btnCnt[btncnt, 3] = item.OutputTerminal04;
                btnCnt[btncnt, 4] = item.OutputTerminal05;
                btnCnt[btncnt, 5] = item.OutputTerminal06;
                btnCnt[btncnt, 6] = item.OutputTerminal07;
                btnCnt[btncnt, 7] = item.OutputTerminal08;
                btncnt = btncnt + 16;    //項目総数込みの計算
                btnCnt[btncnt, 0] = item.OutputTerminal11;
                btnCnt[btncnt, 1] = item.OutputTerminal12;
                btnCnt[btncnt, 2] = item.OutputTerminal13;
                btnCnt[btncnt, 3] = item.OutputTerminal14;
                btnCnt[btncnt, 4] = item.OutputTerminal15;
                btnCnt[btncnt, 5] = item.OutputTerminal16;
                btnCnt[btncnt, 6] = item.OutputTerminal17;
                btnCnt[btncnt, 7] = item.OutputTerminal18;
                btncnt = btncnt + 16;    //項目総数込みの計算
                btnCnt[btncnt, 0] = item.OutputTerminal21;
                btnCnt[btncnt, 1] = item.OutputTerminal22;
                btnCnt[btncnt, 2] = item.OutputTerminal23;
                btnCnt[btncnt, 3] = item.OutputTerminal24;
                btnCnt[btncnt, 4] = item.OutputTerminal25;
                btnCnt[btncnt, 5] = item.OutputTerminal26;
                btnCnt[btncnt, 6] = item.OutputTerminal27;
                btnCnt[btncnt, 7] = item.OutputTerminal28;
            }
            // Column 5 reads the PlayTime updated above. A chime row just reset under pulse has
            // PlayTime 1 and gets a disabled column 5; under level, PlayTime 0 enables it.
            // GridCellDisplaySettingInterval repeats this rule for interval-only refreshes.
            gridCell = inputGrid.Columns[5].GetCellContent(item).Parent as DataGridCell;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
            {
                if (item.PlayTime != 1)
                    gridCell.IsEnabled = true;
                else
                    gridCell.IsEnabled = false;
            }
            else
            {
                //入力タイプが再生ファイル・再生リスト・連続再生リスト
                //繰り返し間隔を設定する場合のみ有効
                gridCell.IsEnabled = false;
            }
            // Column 6 is open to the three audio types and closed to every other type.
            gridCell = inputGrid.Columns[6].GetCellContent(item).Parent as DataGridCell;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
            {
                //入力タイプがファイル再生・リスト再生・連続再生リスト再生
                gridCell.IsEnabled = true;
            }
            else
            {
                gridCell.IsEnabled = false;
            }
            // Column 7 needs both an audio type and UsePlaylist equal to USE_LIST.
            gridCell = inputGrid.Columns[7].GetCellContent(item).Parent as DataGridCell;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
            {
                //入力タイプがファイル再生
                if (item.UsePlaylist == (int)UsePlayListType.USE_LIST)
                {
                    gridCell.IsEnabled = true;
                }
                else
                {
                    gridCell.IsEnabled = false;
                }
            }
            else
            {
                gridCell.IsEnabled = false;
            }
            // Column 8 leaves out BGM, so only chime and announce rows can edit it.
            gridCell = inputGrid.Columns[8].GetCellContent(item).Parent as DataGridCell;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE)
            {
                //入力タイプがファイル再生・リスト再生
                gridCell.IsEnabled = true;
            }
            else
            {
                gridCell.IsEnabled = false;
            }
            // Columns 9 and 10 share one rule and are enabled or disabled together.
            gridCell = inputGrid.Columns[9].GetCellContent(item).Parent as DataGridCell;
            DataGridCell gridCell10 = null;
            gridCell10 = inputGrid.Columns[10].GetCellContent(item).Parent as DataGridCell;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
            {
                gridCell.IsEnabled = true;
                gridCell10.IsEnabled = true;
            }
            else
            {
                FrameworkElement vel = inputGrid.Columns[9].GetCellContent(item);
                FrameworkElement vel10 = inputGrid.Columns[10].GetCellContent(item);
                // Disabled rows also get their toggles repainted with the dark background. Column
                // 10's toggle is looked for only after column 9's is found, so if column 9 has no
                // toggle, neither toggle is repainted.
                var toggle_9 = VisualTreeHelper.GetChild(vel, 0) as ToggleButton;
                if (toggle_9 != null)
                {
                    toggle_9.Background = bgColorBrush;
                    var toggle_10 = VisualTreeHelper.GetChild(vel10, 0) as ToggleButton;
                    if (toggle_10 != null)
                    {
                        toggle_10.Background = bgColorBrush;
                    }
                }
                gridCell.IsEnabled = false;
                gridCell10.IsEnabled = false;
            }
            // The terminal columns 11 to 18 also accept CTRL rows, a fourth type beyond the three
            // audio ones.
            Boolean execFlg = false;
            if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM || item.InputType == (int)INPUT_SELECT.INPUT_CTRL)
            {
                execFlg = true;
            }
            for (int outp = 0; outp < 8; outp++)
			{
                // Column 11 + outp carries terminal outp + 1 of the group currently shown.
                gridCell = inputGrid.Columns[11 + outp].GetCellContent(item).Parent as DataGridCell;
                //入力タイプが1～4の場合のみ有効
                gridCell.IsEnabled = execFlg;
                if (execFlg == false)
                {
                    // Disabled terminal buttons are painted dark with gray text here.
                    // LoadOutputBtnColor skips rows of these types, so this look is kept.
                    var btn = VisualTreeHelper.GetChild(inputGrid.Columns[11 + outp].GetCellContent(item), 0) as Button;
                    if (btn != null)
                    {
                        btn.Background = bgColorBrush;
                        btn.Foreground = grayTextBrush;
                    }
                }
			}
            // Repaints the enabled terminal buttons of the row's whole grid from btnCnt, using the
            // group whose radio button is checked on that unit's tab.
            LoadOutputBtnColor(item.Unit);
            // Puts back the flag value captured on entry.
            _MainVM.ChangeKeyFlg = changeKeyFlg;       //切替時操作キーのフラグ復元
        }

        /// <summary>
        /// 変更箇所の表示を再読み込みする
        /// </summary>
        private void RenewGridView()
        {
            // i counts the position in the unit's list and is passed on as the row index, so list
            // order must match grid order and the btnCnt row numbering. Every row whose No, parsed
            // as an integer, equals changeNo is laid out with LoadType false, which resets its
            // dependent fields. Int32.Parse throws if No is not a number.
            int i = 0;
            // changeUnit 0 walks the main list, 1 the Sub1 list, and any other value the Sub2
            // list. Inside the loop, a row must also have its own Unit equal to changeUnit.
            if (_InputVM.changeUnit == 0)
            {
                foreach (var item in _InputVM.CtrlInputMainList)
                {
                    if (Int32.Parse(item.No) == _InputVM.changeNo && item.Unit == _InputVM.changeUnit)
                    {
                        GridCellDisplaySetting(item, i, false);
                    }
                    i++;
                }
            }
            else if (_InputVM.changeUnit == 1)
            {
                foreach (var item in _InputVM.CtrlInputSub1List)
                {
                    if (Int32.Parse(item.No) == _InputVM.changeNo && item.Unit == _InputVM.changeUnit)
                    {
                        GridCellDisplaySetting(item, i, false);
                    }
                    i++;
                }
            }
            else
            {
                foreach (var item in _InputVM.CtrlInputSub2List)
                {
                    if (Int32.Parse(item.No) == _InputVM.changeNo && item.Unit == _InputVM.changeUnit)
                    {
                        GridCellDisplaySetting(item, i, false);
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// 変更箇所の表示を再読み込みする
        /// </summary>
        private void RenewIntervalView()
        {
            // Same search as RenewGridView, but only column 5 is recomputed, and no field of the
            // row is changed.
            int i = 0;
            if (_InputVM.changeUnit == 0)
            {
                foreach (var item in _InputVM.CtrlInputMainList)
                {
                    if (Int32.Parse(item.No) == _InputVM.changeNo && item.Unit == _InputVM.changeUnit)
                    {
                        GridCellDisplaySettingInterval(item, i, false);
                    }
                    i++;
                }
            }
            else if (_InputVM.changeUnit == 1)
            {
                foreach (var item in _InputVM.CtrlInputSub1List)
                {
                    if (Int32.Parse(item.No) == _InputVM.changeNo && item.Unit == _InputVM.changeUnit)
                    {
                        GridCellDisplaySettingInterval(item, i, false);
                    }
                    i++;
                }
            }
            else
            {
                foreach (var item in _InputVM.CtrlInputSub2List)
                {
                    if (Int32.Parse(item.No) == _InputVM.changeNo && item.Unit == _InputVM.changeUnit)
                    {
                        GridCellDisplaySettingInterval(item, i, false);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// 制御出力選択の切り替え処理
        /// </summary>
        private void RadioMainButton_Checked(object sender, RoutedEventArgs e)
        {
            // Guards against a Checked event arriving before the constructor has assigned
            // _InputVM, which can happen while InitializeComponent is still applying XAML values.
            if (_InputVM != null)
            {
                // Every branch selects group 0. The branch decides only which grid is repainted,
                // based on the selected tab: 0 for main, 1 for Sub1, 2 for Sub2.
                if (MainTab.IsSelected)
                {
                    DispCtrloutNum = 0;
                    LoadOutputBtnColor(0, 0);
                }
                else if (Sub1Tab.IsSelected)
                {
                    DispCtrloutNum = 0;
                    LoadOutputBtnColor(0, 1);
                }
                else
                {
                    DispCtrloutNum = 0;
                    LoadOutputBtnColor(0, 2);
                }
            }
        }

        /// <summary>
        /// 拡張ユニット1の制御出力選択の切り替え処理
        /// </summary>
        private void RadioSub1Button_Checked(object sender, RoutedEventArgs e)
        {
            // Selects terminal group 1 (terminals 11–18) for display and for later clicks, then
            // repaints the grid of the selected tab.
            if (_InputVM != null)
            {
                if (MainTab.IsSelected)
                {
                    DispCtrloutNum = 1;
                    LoadOutputBtnColor(1, 0);
                }
                else if (Sub1Tab.IsSelected)
                {
                    DispCtrloutNum = 1;
                    LoadOutputBtnColor(1, 1);
                }
                else
                {
                    DispCtrloutNum = 1;
                    LoadOutputBtnColor(1, 2);
                }
            }
        }

        /// <summary>
        /// 拡張ユニット2の制御出力選択の切り替え処理
        /// </summary>
        private void RadioSub2Button_Checked(object sender, RoutedEventArgs e)
        {
            // Group 2 (terminals 21–28), with the same tab-based choice of grid as the other two
            // radio handlers.
            if (_InputVM != null)
            {
                if (MainTab.IsSelected)
                {
                    DispCtrloutNum = 2;
                    LoadOutputBtnColor(2, 0);
                }
                else if (Sub1Tab.IsSelected)
                {
                    DispCtrloutNum = 2;
                    LoadOutputBtnColor(2, 1);
                }
                else
                {
                    DispCtrloutNum = 2;
                    LoadOutputBtnColor(2, 2);
                }
            }
        }

        /// <summary>
        /// 再読込処理
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // メインで表示しているページ
            _MainVM.ShownPageType = "INPUT_CONTROL";
            // The step bar follows the page type set just before.
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);
            //初期値設定
            InputOrder = _MainVM.SystemData.Priority;
            // Both modes must be read before any row layout. GridCellDisplaySetting consults
            // InputSignal for the column 4 list and for fresh PlayTime values.
            InputSignal = _MainVM.SystemData.Trigger;
            MainRadioBtn.IsChecked = true;
            OutputMain1.IsChecked = true;
            //信号有無判定
            if (InputSignal == (int)SystemData.TRIGGER_TYPE.PULSE)
            {
                // Label and flags move together. Pulse shows パルス and sets EnablePalse and
                // InputPulse to true; level shows レベル and sets both to false.
                InputSignalTextBlock.Text = "パルス";
                EnablePalse = true;
                InputPulse = true;
            }
            else
            {
                InputSignalTextBlock.Text = "レベル";
                EnablePalse = false;
                InputPulse = false;
            }
            //優先判定
            if (InputOrder == (int)SystemData.PRIO_TYPE.FIRST) 
            {
                InputOrderTextBlock.Text = "先優先";
                InputMemory = false;
            }
            else if (InputOrder == (int)SystemData.PRIO_TYPE.LAST)
            {
                InputOrderTextBlock.Text = "後優先";
                InputMemory = false;
            }else
            {
                // Any priority value other than FIRST or LAST lands here and enables InputMemory.
                InputOrderTextBlock.Text = "順次記憶";
                InputMemory = true;
            }
            //制御出力一覧読込
            _InputVM.LoadCtrlInput();
            // btnCnt must be filled before the grids get their items, because row layout calls
            // LoadOutputBtnColor, which paints straight from this table. btnnum1 walks the main
            // list's rows 0, 1, 2…, writing the three groups into rows r, r + 16 and r + 32 of the
            // first 48-row block.
            int btnnum1 = 0;
            int btnnum2 = 0;
            foreach (var item in _InputVM.CtrlInputMainList)
            {
                btnCnt[btnnum1, 0] = item.OutputTerminal01;
                btnCnt[btnnum1, 1] = item.OutputTerminal02;
                btnCnt[btnnum1, 2] = item.OutputTerminal03;
                btnCnt[btnnum1, 3] = item.OutputTerminal04;
                btnCnt[btnnum1, 4] = item.OutputTerminal05;
                btnCnt[btnnum1, 5] = item.OutputTerminal06;
                btnCnt[btnnum1, 6] = item.OutputTerminal07;
                btnCnt[btnnum1, 7] = item.OutputTerminal08;
                btnnum1 = btnnum1 + 16;
                btnCnt[btnnum1, 0] = item.OutputTerminal11;
                btnCnt[btnnum1, 1] = item.OutputTerminal12;
                btnCnt[btnnum1, 2] = item.OutputTerminal13;
                btnCnt[btnnum1, 3] = item.OutputTerminal14;
                btnCnt[btnnum1, 4] = item.OutputTerminal15;
                btnCnt[btnnum1, 5] = item.OutputTerminal16;
                btnCnt[btnnum1, 6] = item.OutputTerminal17;
                btnCnt[btnnum1, 7] = item.OutputTerminal18;
                btnnum1 = btnnum1 + 16;
                btnCnt[btnnum1, 0] = item.OutputTerminal21;
                btnCnt[btnnum1, 1] = item.OutputTerminal22;
                btnCnt[btnnum1, 2] = item.OutputTerminal23;
                btnCnt[btnnum1, 3] = item.OutputTerminal24;
                btnCnt[btnnum1, 4] = item.OutputTerminal25;
                btnCnt[btnnum1, 5] = item.OutputTerminal26;
                btnCnt[btnnum1, 6] = item.OutputTerminal27;
                btnCnt[btnnum1, 7] = item.OutputTerminal28;
                // Moves on to the next row: btnnum2 counts rows, so main row 3 writes btnCnt rows
                // 3, 19 and 35.
                btnnum1 = 0;
                btnnum2++;
                btnnum1 = btnnum2;
            }
            // Sub1 rows use the block starting at 48, so Sub1 row 3 writes rows 51, 67 and 83.
            btnnum2 = 0;
            btnnum1 = 48;
            foreach (var item in _InputVM.CtrlInputSub1List)
            {
                btnCnt[btnnum1, 0] = item.OutputTerminal01;
                btnCnt[btnnum1, 1] = item.OutputTerminal02;
                btnCnt[btnnum1, 2] = item.OutputTerminal03;
                btnCnt[btnnum1, 3] = item.OutputTerminal04;
                btnCnt[btnnum1, 4] = item.OutputTerminal05;
                btnCnt[btnnum1, 5] = item.OutputTerminal06;
                btnCnt[btnnum1, 6] = item.OutputTerminal07;
                btnCnt[btnnum1, 7] = item.OutputTerminal08;
                btnnum1 = btnnum1 + 16;
                btnCnt[btnnum1, 0] = item.OutputTerminal11;
                btnCnt[btnnum1, 1] = item.OutputTerminal12;
                btnCnt[btnnum1, 2] = item.OutputTerminal13;
                btnCnt[btnnum1, 3] = item.OutputTerminal14;
                btnCnt[btnnum1, 4] = item.OutputTerminal15;
                btnCnt[btnnum1, 5] = item.OutputTerminal16;
                btnCnt[btnnum1, 6] = item.OutputTerminal17;
                btnCnt[btnnum1, 7] = item.OutputTerminal18;
                btnnum1 = btnnum1 + 16;
                btnCnt[btnnum1, 0] = item.OutputTerminal21;
                btnCnt[btnnum1, 1] = item.OutputTerminal22;
                btnCnt[btnnum1, 2] = item.OutputTerminal23;
                btnCnt[btnnum1, 3] = item.OutputTerminal24;
                btnCnt[btnnum1, 4] = item.OutputTerminal25;
                btnCnt[btnnum1, 5] = item.OutputTerminal26;
                btnCnt[btnnum1, 6] = item.OutputTerminal27;
                btnCnt[btnnum1, 7] = item.OutputTerminal28;
                btnnum2++;
                btnnum1 = 48 + btnnum2;
            }
            // Sub2 rows use the block starting at 96, so Sub2 row 3 writes rows 99, 115 and 131.
            // Row 15 of group 2 reaches 143, the last row of the table.
            btnnum2 = 0;
            btnnum1 = 96;
            foreach (var item in _InputVM.CtrlInputSub2List)
            {
                btnCnt[btnnum1, 0] = item.OutputTerminal01;
                btnCnt[btnnum1, 1] = item.OutputTerminal02;
                btnCnt[btnnum1, 2] = item.OutputTerminal03;
                btnCnt[btnnum1, 3] = item.OutputTerminal04;
                btnCnt[btnnum1, 4] = item.OutputTerminal05;
                btnCnt[btnnum1, 5] = item.OutputTerminal06;
                btnCnt[btnnum1, 6] = item.OutputTerminal07;
                btnCnt[btnnum1, 7] = item.OutputTerminal08;
                btnnum1 = btnnum1 + 16;
                btnCnt[btnnum1, 0] = item.OutputTerminal11;
                btnCnt[btnnum1, 1] = item.OutputTerminal12;
                btnCnt[btnnum1, 2] = item.OutputTerminal13;
                btnCnt[btnnum1, 3] = item.OutputTerminal14;
                btnCnt[btnnum1, 4] = item.OutputTerminal15;
                btnCnt[btnnum1, 5] = item.OutputTerminal16;
                btnCnt[btnnum1, 6] = item.OutputTerminal17;
                btnCnt[btnnum1, 7] = item.OutputTerminal18;
                btnnum1 = btnnum1 + 16;
                btnCnt[btnnum1, 0] = item.OutputTerminal21;
                btnCnt[btnnum1, 1] = item.OutputTerminal22;
                btnCnt[btnnum1, 2] = item.OutputTerminal23;
                btnCnt[btnnum1, 3] = item.OutputTerminal24;
                btnCnt[btnnum1, 4] = item.OutputTerminal25;
                btnCnt[btnnum1, 5] = item.OutputTerminal26;
                btnCnt[btnnum1, 6] = item.OutputTerminal27;
                btnCnt[btnnum1, 7] = item.OutputTerminal28;
                btnnum2++;
                btnnum1 = 96 + btnnum2;
            }
            // Binding comes after the table fill, so the first layout pass already finds the
            // loaded terminal states.
            InputSetting.ItemsSource = _InputVM.CtrlInputMainList;     //画面上部にデータを紐づける
            InputSettingSub1.ItemsSource = _InputVM.CtrlInputSub1List; //画面上部にデータを紐づける
            InputSettingSub2.ItemsSource = _InputVM.CtrlInputSub2List; //画面上部にデータを紐づける
            // Only the main grid is laid out here. The extension grids are laid out when their
            // SelectUnitBtn handler runs.
            GridCellDetermineValid(0);
            MainTab.IsSelected = true;
            _MainVM.JkpiLog.OutputLog(LogLevel.INFORMATION, "制御入力編集開始");
        }

        /// <summary>
        /// 再生設定のボタン処理
        /// </summary>
        private void SelectParamBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the picker that suits the selected row of the active tab and writes the choice
            // back. Chime, announce and BGM rows get an audio file or a playlist, pattern rows get
            // a pattern, and other types get nothing. Each picker's result is read right after
            // DialogHelper.Show returns, and nothing changes unless IsOK is set.
            FunctionData fd;
            if (MainTab.IsSelected)
            {
                fd = InputSetting.SelectedItem as FunctionData;
            }
            else if (Sub1Tab.IsSelected)
            {
                fd = InputSettingSub1.SelectedItem as FunctionData;
            }
            else
            {
                fd = InputSettingSub2.SelectedItem as FunctionData;
            }
            if (fd != null)
            {
                if (fd.InputType == (int)INPUT_SELECT.INPUT_CHIME || fd.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || fd.InputType == (int)INPUT_SELECT.INPUT_BGM)
                {
                    //入力タイプが再生ファイル・再生リスト・連続再生リスト
                    Int32 type = fd.InputType - 1;  // 0: 音声ファイル, 1: 音声リスト
                    // UsePlaylist decides between a single file and a playlist. type, the input
                    // type minus 1, goes to both SelectAudio and the file lookup.
                    if (fd.UsePlaylist == (int)UsePlayListType.USE_FILE)
                    {
                        SelectAudio audioWin = new SelectAudio(type, 0, 1, 1, false, false);
                        audioWin.Owner = _MainVM.MainOwner;
                        DialogHelper.Show(audioWin);
                        if (audioWin.IsOK)
                        {
                            fd.Preset = audioWin.Preset;
                            fd.PlayNo = audioWin.selectFile;
                            fd.FileFolder = audioWin.FileFolder;
                            // The display name is rebuilt only if the lookup finds the file.
                            // Otherwise Preset, PlayNo and FileFolder are already updated, but
                            // TmpPlayName keeps its old text.
                            AudioFileList afl = AudioFileViewModel.Instance.GetFileInfo(type, fd.PlayNo, fd.Preset, fd.FileFolder, false); // instanceのデータから取得
                            if (afl != null)
                            {
                                // Three-digit number, a space, then the name: PlayNo 7 with name A
                                // becomes 007 A.
                                fd.TmpPlayName = fd.PlayNo.ToString("000") + " " + afl.Name;
                            }
                        }
                    }
                    else
                    {
                        int type2;
                        // BGM playlists use kind 2 and chime or announce playlists kind 0, and the
                        // same kind goes to the picker and to the name lookup.
                        if(fd.InputType == (int)INPUT_SELECT.INPUT_BGM)
                        {
                            type2 = 2;
                        }
                        else
                        {
                            type2 = 0;
                        }
                        // 音声リストの選択
                        SelectPlaylistWindow selectPlaylistWin = new SelectPlaylistWindow(type2, 0, false, false);
                        selectPlaylistWin.Owner = _MainVM.MainOwner;
                        DialogHelper.Show(selectPlaylistWin);
                        if (selectPlaylistWin.IsOK)
                        {
                            fd.PlayNo = selectPlaylistWin.SelectNo;
                            fd.TmpPlayName = fd.PlayNo.ToString("000") + " " + _MainVM.GetPLaylistName(type2, fd.PlayNo);
                        }
                    }
                }
                else if (fd.InputType == (int)INPUT_SELECT.INPUT_PATTERN)
                {
                    //入力タイプがパターン再生
                    // パターンの選択
                    SelectPatternWindow selectPatternWin = new SelectPatternWindow(0);
                    selectPatternWin.Owner = _MainVM.MainOwner;
                    DialogHelper.Show(selectPatternWin);
                    if (selectPatternWin.IsOK)
                    {
                        fd.PlayNo= selectPatternWin.SelectNo;
                        // Same 000 formatting as for files and playlists, with the name taken from
                        // the main view model's pattern lookup.
                        fd.TmpPlayName = selectPatternWin.SelectNo.ToString("000") + " " + _MainVM.GetPatternName(fd.PlayNo);
                    }
                }
            }
        }

        /// <summary>
        /// 繰返間隔画面切り替え
        /// </summary>
        private void IntervalBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hands the selected row's minutes and seconds to the view model's interval selector.
            // With no row selected on the active tab, it returns at once.
            FunctionData fd;
            if (MainTab.IsSelected)
            {
                if (InputSetting.SelectedItem != null)
                {
                    fd = InputSetting.SelectedItem as FunctionData;
                }
                else
                {
                    return;
                }
            }
            else if (Sub1Tab.IsSelected)
            {
                if (InputSettingSub1.SelectedItem != null)
                {
                    fd = InputSettingSub1.SelectedItem as FunctionData;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (InputSettingSub2.SelectedItem != null)
                {
                    fd = InputSettingSub2.SelectedItem as FunctionData;
                }
                else
                {
                    return;
                }
            }
            if (fd != null)
            {
                // SaveIntvlBtn_Click later copies the view model's IntervalMin and IntervalSec
                // back into whichever row is selected at that time.
                _InputVM.SelectInterval(fd.IntervalMin, fd.IntervalSec);
            }
        }
        /// <summary>
        /// 編集対象をメイン制御部にする
        /// </summary>
        /// <param name="sender">このメソッドを呼び出したオブジェクト</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void SelectUnitBtn_Click_1(object sender, RoutedEventArgs e)
        {
            // Switches to the main unit: its tab, its first output radio and group 0, then lays
            // out every row of the main grid.
            MainTab.IsSelected = true;
            OutputMain1.IsChecked = true;
            DispCtrloutNum = 0;
            GridCellDetermineValid(0);
        }
        /// <summary>
        /// 編集対象を拡張ユニット1にする
        /// </summary>
        /// <param name="sender">このメソッドを呼び出したオブジェクト</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void SelectUnitBtn_Click_2(object sender, RoutedEventArgs e)
        {
            Sub1Tab.IsSelected = true;
            OutputMain2.IsChecked = true;
            // DispCtrloutNum is also reset directly, because setting IsChecked on a radio that is
            // already checked raises no Checked event.
            DispCtrloutNum = 0;
            GridCellDetermineValid(1);
        }
        /// <summary>
        /// 編集対象を拡張ユニット2にする
        /// </summary>
        /// <param name="sender">このメソッドを呼び出したオブジェクト</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void SelectUnitBtn_Click_3(object sender, RoutedEventArgs e)
        {
            Sub2Tab.IsSelected = true;
            OutputMain3.IsChecked = true;
            DispCtrloutNum = 0;
            // GridCellDetermineValid(2) lays out each Sub2 row once its cells exist.
            GridCellDetermineValid(2);
        }
        /// <summary>
        /// グリッド有効無効判定
        /// </summary>
        /// <param name="unit">ユニット番号</param>
        private void GridCellDetermineValid(int unit)
        {
            // Starts one layout call per row of the chosen grid. The calls are async void, so this
            // loop returns before they finish, and rows may complete in any order.
            DataGrid Grid;
            if (unit == 0)
            {
                Grid = InputSetting;
            }
            else if (unit == 1)
            {
                Grid = InputSettingSub1;
            }
            else
            {
                Grid = InputSettingSub2;
            }
            int cnt = Grid.Items.Count;
            // An empty grid starts nothing.
            if (0 < cnt)
            {
                for (int i = 0; i < cnt; i++)
                {
                    GridCellDetermineValidSub(unit, i);
                }
            }
        }
        /// <summary>
        /// グリッド有効無効判定サブ
        /// </summary>
        /// <param name="unit">ユニット</param>
        /// <param name="no">行数</param>
        private async void GridCellDetermineValidSub(int unit, int no)
        {
            DataGrid inputGrid;
            if (unit == 0)
            {
                inputGrid = InputSetting;
            }
            else if (unit == 1)
            {
                inputGrid = InputSettingSub1;
            }
            else
            {
                inputGrid = InputSettingSub2;
            }
            // no serves both as the grid position and as the row index passed on, so it must agree
            // with the btnCnt row numbering used by Loaded.
            var item = inputGrid.Items[no] as FunctionData;
            if (item != null)
            {
                FrameworkElement vel = inputGrid.Columns[2].GetCellContent(item);
                // Polls every 100 ms until column 2 of the row has been generated. The await
                // resumes on the UI thread, so the grid is touched only there. The row is then
                // laid out with LoadType true, which keeps its stored values.
                while (vel == null)
                {
                    await Task.Delay(100);
                    vel = inputGrid.Columns[2].GetCellContent(item);
                }
                GridCellDisplaySetting(item, no, true);
            }
        }
        /// <summary>
        /// 制御出力のボタンの3ステート設定
        /// </summary>
        /// <param name="num">0:消灯,1:ON点灯,2:ON点滅</param>
        private void SetOutputBtnThreeState(Button setBtn, int num)
        {
            // 1 is orange with black text, 2 is red with white text, and any other value, 0
            // included, is gray with white text.
            if (num == 1)
            {
                setBtn.Background = orangeTextBrush;
                setBtn.Foreground = blackTextBrush;
            }
            else if(num == 2)
            {
                setBtn.Background = redTextBrush;
                setBtn.Foreground = whiteTextBrush;
            }
            else
            {
                setBtn.Background = grayTextBrush;
                setBtn.Foreground = whiteTextBrush;
            }
        }
        /// <summary>
        /// 制御出力のボタンを設定
        /// </summary>
        /// <param name="i">11だとすると1番目</param>
        /// <param name="index">0ベースのデータ取得番号</param>
        /// <param name="unit">ユニット番号</param>
        private void ChangeOutputBtnColor(int i, int index, int unit)
        {
            // Moves one terminal of one row to its next state, stores it in btnCnt and in the row,
            // and repaints the button. The grid and its 48-row block come from the selected tab,
            // the group from unit, and the terminal from column i.
            DataGrid inputGrid;
            Int32 plus = 0;
            if (MainTab.IsSelected)
            {
                inputGrid = InputSetting;
            }
            else if (Sub1Tab.IsSelected)
            {
                inputGrid = InputSettingSub1;
                plus = 1;
            }
            else
            {
                inputGrid = InputSettingSub2;
                plus = 2;
            }
            // Column 11 is terminal 0 of the group and column 18 is terminal 7.
            int btnLn = i - 11;
            // Example: Sub1 tab (plus 1), group 2, row 4 gives 2 × 16 + 4 + 48 = 84.
            int CtrlLn = unit * 16 + index + plus * 48;    //項目総数込みの計算
            // index is the position in the grid of the row whose button was clicked.
            var item = inputGrid.Items[index] as FunctionData;
            if (item != null)
            {
                var btn = VisualTreeHelper.GetChild(inputGrid.Columns[i].GetCellContent(item), 0) as Button;
                if (btn != null)
                {
                    // Audio rows cycle 0 → 1 → 2 → 0. Every other type cycles 0 → 1 → 0, so a
                    // click never produces state 2 for them.
                    btnCnt[CtrlLn, btnLn] = btnCnt[CtrlLn, btnLn] + 1;
                    if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM)
                    {
                        if (btnCnt[CtrlLn, btnLn] == 3)
                        {
                            btnCnt[CtrlLn, btnLn] = 0;
                        }
                    }
                    else
                    {
                        if (btnCnt[CtrlLn, btnLn] == 2)
                        {
                            btnCnt[CtrlLn, btnLn] = 0;
                        }
                    }
                    // The state goes to the property named by the group digit and terminal number:
                    // btnLn 2 in group 1 writes OutputTerminal13, and in group 0 OutputTerminal03.
                    if (btnLn == 0)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal01 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal11 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal21 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 1)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal02 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal12 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal22 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 2)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal03 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal13 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal23 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 3)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal04 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal14 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal24 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 4)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal05 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal15 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal25 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 5)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal06 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal16 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal26 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 6)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal07 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal17 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal27 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    else if (btnLn == 7)
                    {
                        if (unit == 0)
                        {
                            item.OutputTerminal08 = btnCnt[CtrlLn, btnLn];
                        }
                        else if (unit == 1)
                        {
                            item.OutputTerminal18 = btnCnt[CtrlLn, btnLn];
                        }
                        else
                        {
                            item.OutputTerminal28 = btnCnt[CtrlLn, btnLn];
                        }
                    }
                    // Repaints only the clicked button; the other buttons keep their colors.
                    SetOutputBtnThreeState(btn, btnCnt[CtrlLn, btnLn]);
                }
            }
        }
        /// <summary>
        /// 読み込んだ項目のボタン色を設定
        /// </summary>
        private void LoadOutputBtnColor(int unitNo)
        {
            // Finds which group radio is checked on the given unit's tab (first radio 0, A 1, B 2)
            // and repaints that grid for it. With none checked, the group stays 0. For example,
            // unitNo 1 with OutputSub2A checked repaints InputSettingSub1 for group 1.
            int tabNum = 0;
            if (unitNo == 0)
            {
                if(OutputMain1.IsChecked == true)
                {
                    tabNum = 0;
                }
                else if(OutputSub1A.IsChecked == true)
                {
                    tabNum = 1;
                }
                else if(OutputSub1B.IsChecked == true)
                {
                    tabNum = 2;
                }
            }
            else if(unitNo == 1)
            {
                if(OutputMain2.IsChecked == true)
                {
                    tabNum = 0;
                }
                else if(OutputSub2A.IsChecked == true)
                {
                    tabNum = 1;
                }
                else if(OutputSub2B.IsChecked == true)
                {
                    tabNum = 2;
                }
            }
            else
            {
                if(OutputMain3.IsChecked == true)
                {
                    tabNum = 0;
                }
                else if(OutputSub3A.IsChecked == true)
                {
                    tabNum = 1;
                }
                else if(OutputSub3B.IsChecked == true)
                {
                    tabNum = 2;
                }
            }
            LoadOutputBtnColor(tabNum, unitNo);
        }
        /// <summary>
        /// 読み込んだ項目のボタン色を設定
        /// </summary>
        private void LoadOutputBtnColor(int unit, int unitNo)
        {
            // Here unit is the terminal group (0–2), and unitNo picks both the grid and its 48-row
            // block in btnCnt.
            DataGrid inputGrid;
            Int32 plus = 0;
            if (unitNo == 0)
            {
                inputGrid = InputSetting;
            }
            else if (unitNo == 1)
            {
                inputGrid = InputSettingSub1;
                plus = 1;
            }
            else
            {
                inputGrid = InputSettingSub2;
                plus = 2;
            }
            // Visits the first 16 rows, matching the 16 row slots per group in btnCnt.
            for (int cnt = 0; cnt < 16; cnt++)
            {
                if (inputGrid.Items[cnt] != null)
                {
                    var item = inputGrid.Items[cnt] as FunctionData;
                    if (item != null)
                    {
                        // Only types whose terminal columns are enabled are repainted. Other rows
                        // keep the dark look set during layout.
                        if (item.InputType == (int)INPUT_SELECT.INPUT_CHIME || item.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || item.InputType == (int)INPUT_SELECT.INPUT_BGM || item.InputType == (int)INPUT_SELECT.INPUT_CTRL)
                        {
                            // Example: group 1 of the main grid, row 5 gives 16 + 5 + 0 = 21.
                            int CtrlLn = unit * 16 + cnt + plus * 48;       //項目総数込みの計算
                            for (int btnLn = 0; btnLn < 8; btnLn++)
                            {
                                // Cells not yet generated are skipped. They are painted by a later
                                // call, such as the one at the end of GridCellDisplaySetting for
                                // that grid.
                                FrameworkElement vel = inputGrid.Columns[11 + btnLn].GetCellContent(item);
                                if (vel != null)
                                {
                                    var btn = VisualTreeHelper.GetChild(vel, 0) as Button;
                                    if (btn != null)
                                    {
                                        SetOutputBtnThreeState(btn, btnCnt[CtrlLn, btnLn]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 1-1ボタン処理
        /// </summary>
        private void OutBtn1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 11 is terminal 1. The handlers below differ only in the column and in which
            // grid they read.
            ChangeOutputBtnColor(11, index, DispCtrloutNum);
        }
        /// <summary>
        /// 拡張ユニット1-1ボタン処理
        /// </summary>
        private void OutBtn1Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // The index comes from the Sub1 grid, and ChangeOutputBtnColor looks it up again in
            // the grid of the selected tab, so it refers to this grid while Sub1Tab is selected.
            ChangeOutputBtnColor(11, index, DispCtrloutNum);
        }
        /// <summary>
        /// 拡張ユニット2-1ボタン処理
        /// </summary>
        private void OutBtn1Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Same as the main-grid handler for column 11, with the index taken from the Sub2
            // grid.
            ChangeOutputBtnColor(11, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-2ボタン処理
        /// </summary>
        private void OutBtn2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 12 is the second terminal of the group in DispCtrloutNum, for example
            // OutputTerminal12 when group 1 is shown.
            ChangeOutputBtnColor(12, index,DispCtrloutNum);
        }
        /// <summary>
        /// Extension unit 1 counterpart of the column 12 handler.
        /// </summary>
        private void OutBtn2Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(12, index, DispCtrloutNum);
        }
        /// <summary>
        /// Extension unit 2 counterpart of the column 12 handler.
        /// </summary>
        private void OutBtn2Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(12, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-3ボタン処理
        /// </summary>
        private void OutBtn3_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 13 is the third terminal, for example OutputTerminal23 when group 2 is shown.
            ChangeOutputBtnColor(13, index, DispCtrloutNum);
        }
        private void OutBtn3Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(13, index, DispCtrloutNum);
        }
        private void OutBtn3Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(13, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-4ボタン処理
        /// </summary>
        private void OutBtn4_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 14 is the fourth terminal of the shown group.
            ChangeOutputBtnColor(14, index, DispCtrloutNum);
        }
        private void OutBtn4Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(14, index, DispCtrloutNum);
        }
        private void OutBtn4Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(14, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-5ボタン処理
        /// </summary>
        private void OutBtn5_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 15 is the fifth terminal of the shown group.
            ChangeOutputBtnColor(15, index, DispCtrloutNum);
        }
        private void OutBtn5Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(15, index, DispCtrloutNum);
        }
        private void OutBtn5Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(15, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-6ボタン処理
        /// </summary>
        private void OutBtn6_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 16 is the sixth terminal of the shown group.
            ChangeOutputBtnColor(16, index, DispCtrloutNum);
        }
        private void OutBtn6Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(16, index, DispCtrloutNum);
        }
        private void OutBtn6Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(16, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-7ボタン処理
        /// </summary>
        private void OutBtn7_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 17 is the seventh terminal of the shown group.
            ChangeOutputBtnColor(17, index, DispCtrloutNum);
        }
        private void OutBtn7Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(17, index, DispCtrloutNum);
        }
        private void OutBtn7Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(17, index, DispCtrloutNum);
        }
        /// <summary>
        /// 1-8ボタン処理
        /// </summary>
        private void OutBtn8_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSetting.Items.IndexOf(((FrameworkElement)sender).DataContext);
            // Column 18 is the eighth and last terminal, for example OutputTerminal08 when group 0
            // is shown.
            ChangeOutputBtnColor(18, index, DispCtrloutNum);
        }
        private void OutBtn8Sub1_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub1.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(18, index, DispCtrloutNum);
        }
        private void OutBtn8Sub2_Clicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //ボタンの色を設定
            int index = InputSettingSub2.Items.IndexOf(((FrameworkElement)sender).DataContext);
            ChangeOutputBtnColor(18, index, DispCtrloutNum);
        }

        /// <summary>
        /// 繰り返し間隔の保存
        /// </summary>
        private void SaveIntvlBtn_Click(object sender, RoutedEventArgs e)
        {
            // Writes the view model's interval into the selected row of the selected tab. With no
            // row selected, or none of the three tabs selected, nothing changes.
            if (MainTab.IsSelected)
            {
                if (InputSetting.SelectedItem != null)
                {
                    var fd = InputSetting.SelectedItem as FunctionData;
                    if (fd != null)
                    {
                        // Minutes and seconds are copied as a pair from the same view-model values
                        // that IntervalBtn_Click seeded.
                        fd.IntervalMin = _InputVM.IntervalMin;
                        fd.IntervalSec = _InputVM.IntervalSec;
                    }
                }
            }
            else if (Sub1Tab.IsSelected)
            {
                if (InputSettingSub1.SelectedItem != null)
                {
                    var fd = InputSettingSub1.SelectedItem as FunctionData;
                    if (fd != null)
                    {
                        fd.IntervalMin = _InputVM.IntervalMin;
                        fd.IntervalSec = _InputVM.IntervalSec;
                    }
                }
            }
            else if (Sub2Tab.IsSelected)
            {
                if (InputSettingSub2.SelectedItem != null)
                {
                    var fd = InputSettingSub2.SelectedItem as FunctionData;
                    if (fd != null)
                    {
                        fd.IntervalMin = _InputVM.IntervalMin;
                        fd.IntervalSec = _InputVM.IntervalSec;
                    }
                }
            }
        }
        /// <summary>
        /// 画像を暗くする
        /// </summary>
        void IOverlayDark.Show()
        {
            // Makes the overlay element visible over the page.
            overlay.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 画像を明るくする
        /// </summary>
        void IOverlayDark.Hide()
        {
            // Collapsed rather than Hidden, so the overlay stops taking part in layout while it is
            // not shown.
            overlay.Visibility = Visibility.Collapsed;
        }
    }
}
