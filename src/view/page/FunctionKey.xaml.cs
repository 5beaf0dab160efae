/*
 * Edits the eight function-key slots in _MainVM.FunctionKeyList through one scratch FunctionData,
 * tempFunc, which the edit canvas binds to. Picking a slot saves the previous one, copies the
 * chosen slot into tempFunc and shows the canvas. After that, tabs, dialogs, radio buttons and the
 * 24 port buttons change only tempFunc. SaveFuncBtn_Click checks tempFunc and writes it back
 * through CopyToOrigData, which raises ChangeKeyFlg on any difference; LoadFuncParam then rebuilds
 * that slot's summary text. Saves come from slot switches, focus loss, Enter, mouse entry, the
 * combo box and the view model's ViewsideAction, and every write-back indexes FunctionList with
 * SelectFuncNo.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DTDR_Next.model;
using DTDR_Next.vm;
using System.Diagnostics;
using DTDR_Next.utl;
using System.ComponentModel;
using MaterialDesignThemes.Wpf;
using System.Windows.Threading;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// FunctionKey.xaml の相互作用ロジック
    /// </summary>
    public partial class FunctionKey : UserControl, INotifyPropertyChanged, IOverlayDark
    {
        /// <summary>
        /// Taken from the singleton in the constructor. It supplies the slot list, the owner window
        /// for every dialog opened here, playlist and pattern name lookups, SystemData for the
        /// unit-wide output defaults, the logger, and the ChangeKeyFlg that CopyToOrigData and the
        /// delete handlers raise.
        /// </summary>
        private MainViewModel _MainVM = null;
        /// <summary>
        /// Serves as the page's DataContext and supplies the OutputName01–OutputName28 labels that
        /// LoadFuncParam reads for control-output slots. The constructor also hands it FuncMemSave
        /// as ViewsideAction, so the view model can ask this page to save.
        /// </summary>
        private FunctionViewModel _FuncVM = null;

        /// <summary>
        /// Null until UserControl_Loaded assigns _MainVM.FunctionKeyList. ComboBox_SelectionChanged
        /// and CopyToTempData test for null before indexing it. The slot items are then edited in
        /// place through this reference, and the grids bind to them directly.
        /// </summary>
        ObservableCollection<FunctionData> FunctionList = null;
        /// <summary>
        /// One scratch object serves every slot: a slot switch overwrites its fields rather than
        /// creating a new one. Key is set to 1 in the constructor and nothing here changes it or
        /// copies it either way, so it is never written into a stored slot.
        /// </summary>
        FunctionData tempFunc = null;

        // イベント定義 ----------------------------
        public event PropertyChangedEventHandler? PropertyChanged;

        // プロパティを更新したことを通知する
        private void NotifyPropertyChanged(string propertyName = "")
        {
            // The property setters call this with no argument, so the event carries an empty
            // property name. WPF bindings treat an empty name as a change to every property of
            // this object, so all bindings on the control refresh.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        // 変更時の通知 ----------------------------

        private int SelectFuncNo = -1;

        private int _EditNo = 0;
        /// <summary>
        /// One-based number of the slot on the canvas. Each SelectFuncN handler sets it to
        /// SelectFuncNo + 1, so index 4 gives 5. The constructor sets 1 before any slot is chosen,
        /// and the setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public int EditNo
        {
            get { return _EditNo; }
            set
            {
                _EditNo = value;
                NotifyPropertyChanged();
            }
        }

        private string _PlayName = "";
        /// <summary>
        /// Label for the chosen sound. For a file it is the three-digit PlayNo, a space and the
        /// file name, so PlayNo 7 gives "007 " followed by the name. For a playlist it is the name
        /// from _MainVM.GetPLaylistName, and it is empty when nothing valid is chosen.
        /// </summary>
        public string PlayName
        {
            get { return _PlayName; }
            set
            {
                _PlayName = value;
                NotifyPropertyChanged();
            }
        }

        private string _PlayInfo = "";
        /// <summary>
        /// Second label for the chosen sound. For a file it is the channel text, a space, then
        /// two-digit minutes with 分 and two-digit seconds with 秒, so 3 min 5 s ends in "03分05秒".
        /// For a playlist it is _MainVM.GetPLaylistTime's string.
        /// </summary>
        public string PlayInfo
        {
            get { return _PlayInfo; }
            set
            {
                _PlayInfo = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Runs once when the control is built and binds everything to tempFunc or the view models.
        /// The grid bindings made here are replaced when the page loads.
        /// </summary>
        public FunctionKey()
        {
            InitializeComponent();

            _MainVM = MainViewModel.Instance;
            _FuncVM = FunctionViewModel.Instance;
            // The view model can now trigger a save. FuncMemSave saves at most once until the
            // pointer leaves the grid, because it shares _MemSaveFlg with the mouse handlers.
            _FuncVM.ViewsideAction = new Action(FuncMemSave);

            tempFunc = new FunctionData();
            // Set once here; CopyToTempData and CopyToOrigData never touch Key, so it stays 1
            // whichever slot is being edited.
            tempFunc.Key = 1;
            EditNo = 1;

            this.DataContext = _FuncVM;
            CanvasFuncEdit.DataContext = tempFunc;
            HomeBtn.DataContext = _MainVM;
            SaveBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;
            // These eight grid bindings to tempFunc are temporary. UserControl_Loaded rebinds
            // GridFunc1..8 to FunctionList[0..7], after which each grid shows its stored slot
            // rather than the edit buffer.
            GridFunc1.DataContext = tempFunc;
            GridFunc2.DataContext = tempFunc;
            GridFunc3.DataContext = tempFunc;
            GridFunc4.DataContext = tempFunc;
            GridFunc5.DataContext = tempFunc;
            GridFunc6.DataContext = tempFunc;
            GridFunc7.DataContext = tempFunc;
            GridFunc8.DataContext = tempFunc;
        }

        /// <summary>
        /// Chooses the settings tab for the combo index, recolours the port buttons, resets or
        /// reloads tempFunc for that index, and saves. The SelectFuncN handlers also call it
        /// directly with null arguments after loading a slot, so it must never read sender or e.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Position of the selected item in the combo's item view. It is -1 when nothing is
            // selected; that case shows the empty tab and returns before recolouring, resetting or
            // saving.
            int NoSelect = ((System.Windows.Data.CollectionView)SelectFuncComboBox.Items).IndexOf(SelectFuncComboBox.SelectedItem);
      
            if (NoSelect == -1)
            {
                SetNoneTab.IsSelected = true;
                return;
            }

            // Indices 0, 1 and 2 all select the chime tab plus the play-settings tab. Index 3
            // selects the control-output tab, 4 the pattern tab, 5 the stop tab and 6 the empty
            // tab. An index above 6 changes no tab but still runs the steps below.
            if (NoSelect == 0)
            {
                SetChimeTab.IsSelected = true;
                PlaySetTab.IsSelected = true;
            }
            else if (NoSelect == 1)
            {
                SetChimeTab.IsSelected = true;
                PlaySetTab.IsSelected = true;
            }
            else if (NoSelect == 2)
            {
                SetChimeTab.IsSelected = true;
                PlaySetTab.IsSelected = true;
            }
            else if (NoSelect == 3)
            {
                SetCtrlOutTab.IsSelected = true;
            }
            else if (NoSelect == 4)
            {
                SetPatternTab.IsSelected = true;
            }
            else if (NoSelect == 5)
            {
                SetActStopTab.IsSelected = true;
            }
            else if (NoSelect == 6)
            {
                SetNoneTab.IsSelected = true;
            }

            // Recolours from tempFunc's current values first. Each branch of InitTempData
            // recolours again after changing the ports, through OutputClear,
            // ReflectUnitSetBtn_Click or CopyToTempDataSub.
            LoadAudioCtrlBtn();

            // Before the page has loaded, or with no slot chosen, there is no stored slot to
            // compare with, so tempFunc is left untouched and only the save below runs.
            if (FunctionList != null && SelectFuncNo != -1)
            {
                // The combo index is passed as the type. InitTempData compares it with the stored
                // slot's Type to decide between resetting and reloading.
                InitTempData(NoSelect);
            }

            // Saves with select=false, so only the name check and the write-back run; the
            // audio-output and sound checks do not. While the canvas is hidden the call returns at
            // once.
            SaveFuncBtn_Click(false);
        }

        /// <summary>
        /// Opens the file selector or the playlist selector, depending on which radio button is
        /// checked, then stores the choice in tempFunc and refreshes PlayName and PlayInfo. It
        /// saves at the end whether or not the user confirmed.
        /// </summary>
        private void SelectAudioBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelectFileRBtn.IsChecked == true)
            {
                // The file dialog starts from tempFunc's type, folder, preset and current number.
                // On OK all three of number, preset and folder are read back.
                SelectAudio setFunc = new SelectAudio(
                        tempFunc.Type, tempFunc.FileFolder, tempFunc.Preset, tempFunc.PlayNo);
                setFunc.Owner = this._MainVM.MainOwner;
                DialogHelper.Show(setFunc);

                // On cancel tempFunc and both labels are left as they were.
                if (setFunc.IsOK)
                {

                    tempFunc.PlayNo = setFunc.selectFile;
                    tempFunc.Preset = setFunc.Preset;
                    tempFunc.FileFolder = setFunc.FileFolder;

                    // ファイル情報確認
                    AudioFileList info = AudioFileViewModel.Instance.GetFileInfo(tempFunc.Type, tempFunc.PlayNo, tempFunc.Preset, tempFunc.FileFolder);

                    // A null lookup result blanks both labels instead of keeping text that belongs
                    // to the previous choice.
                    if (info != null)
                    {
                        // Example: PlayNo 12 with a file named "X" gives "012 X".
                        PlayName = tempFunc.PlayNo.ToString("000") + " " + info.Name;
                        PlayInfo = info.Channel + " " + info.minute.ToString("00") + "分" + info.second.ToString("00") + "秒";
                    }
                    else
                    {
                        PlayName = "";
                        PlayInfo = "";
                    }
                }
            }
            else
            {
                // The playlist dialog gets tempFunc.Type, 0 and false. Only SelectNo is read back,
                // so Preset and FileFolder keep whatever values they had.
                SelectPlaylistWindow setFunc = new SelectPlaylistWindow(tempFunc.Type, 0, false);
                setFunc.Owner = this._MainVM.MainOwner;
                DialogHelper.Show(setFunc);

                if (setFunc.IsOK)
                {
                    tempFunc.PlayNo = setFunc.SelectNo;

                    PlayName = _MainVM.GetPLaylistName(tempFunc.Type, tempFunc.PlayNo);
                    PlayInfo = _MainVM.GetPLaylistTime(tempFunc.Type, tempFunc.PlayNo);
                }
            }

            // Saves even when the dialog was cancelled; with select=false, PlayNo 0 is not
            // rejected here.
            SaveFuncBtn_Click(false);
        }

        // タブ切り替え時仮作成データを初期化 ---------------------------------------------------------------------------
        private void InitTempData(int type)
        {
            // When the stored slot's Type differs from the given index, tempFunc is reset to
            // defaults. These are file mode, volume 8, priority 0, no sound (PlayNo 0), play time
            // 1, normal shuffle, internal folder, preset, zero sync and interval, stop type 0 and
            // stop parameter 1. When the type matches, the stored settings are reloaded instead.
            if (FunctionList[SelectFuncNo].Type != type)
            {
                SelectFileRBtn.IsChecked = true;
                tempFunc.UsePlaylist = (int)UsePlayListType.USE_FILE;
                tempFunc.Volume = 8;
                tempFunc.Priority = 0;
                // PlayNo 0 is the value SaveFuncBtn_Click rejects for chime, BGM and announce when
                // select is true. After a type change, a sound must therefore be chosen before
                // another slot can be selected.
                tempFunc.PlayNo = 0;
                tempFunc.PlayTime = 1;
                tempFunc.Shuffle = (int)ShuffleType.NORMAL;
                tempFunc.SyncTime = 0;
                tempFunc.FileFolder = (int)FileFolderType.INTERNAL;
                tempFunc.Preset = (int)PresetType.PRESET;
                // Output, FileLength and FileCh are taken from the stored slot rather than reset,
                // so they survive a type change.
                tempFunc.Output = FunctionList[SelectFuncNo].Output;
                tempFunc.FileLength = FunctionList[SelectFuncNo].FileLength;
                tempFunc.FileCh = FunctionList[SelectFuncNo].FileCh;
                tempFunc.IntervalMin = 0;
                tempFunc.IntervalSec = 0;
                tempFunc.StopType = 0;
                tempFunc.StopParam = 1;
                // Both labels are cleared to match PlayNo 0.
                PlayName = "";
                PlayInfo = "";

                //コントロール出力は出力ポート初期化
                if (type == 3)
                {
                    // Index 3 is the control-output entry. Its audio outputs and all 24 ports
                    // start off, and the buttons repaint grey.
                    OutputClear();
                }
                // コントロール出力、それ以外で比較
                else
                {
                    // Every other index takes the unit-wide audio outputs and port states from
                    // SystemData. The handler ignores its null arguments.
                    ReflectUnitSetBtn_Click(null, null);
                }
            }
            else
            {
                // Same type: brings back the stored values, the radio button and both labels. Name
                // and Type in tempFunc are not touched.
                CopyToTempDataSub();
            }
        }

        // 一時データを格納クラスにコピーして更新フラグを立てる ---------------------------------------------------------------------------
        private void CopyToOrigData()
        {
            // 変更部分をコピー
            if (FunctionList[SelectFuncNo].Name != tempFunc.Name) { _MainVM.ChangeKeyFlg = true; }
            // Each field that differs between the stored slot and tempFunc raises ChangeKeyFlg.
            // All comparisons run before any copy, so they see the old stored values. Nothing in
            // this method clears the flag, so a save with no differences leaves it as it was.
            if (FunctionList[SelectFuncNo].Type != tempFunc.Type) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].UsePlaylist != tempFunc.UsePlaylist) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].Preset != tempFunc.Preset) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].Volume != tempFunc.Volume) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].Priority != tempFunc.Priority) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].PlayNo != tempFunc.PlayNo) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].PlayTime != tempFunc.PlayTime) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].Shuffle != tempFunc.Shuffle) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputAudio1ch != tempFunc.OutputAudio1ch) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputAudio2ch != tempFunc.OutputAudio2ch) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal01 != tempFunc.OutputTerminal01) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal02 != tempFunc.OutputTerminal02) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal03 != tempFunc.OutputTerminal03) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal04 != tempFunc.OutputTerminal04) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal05 != tempFunc.OutputTerminal05) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal06 != tempFunc.OutputTerminal06) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal07 != tempFunc.OutputTerminal07) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal08 != tempFunc.OutputTerminal08) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal11 != tempFunc.OutputTerminal11) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal12 != tempFunc.OutputTerminal12) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal13 != tempFunc.OutputTerminal13) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal14 != tempFunc.OutputTerminal14) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal15 != tempFunc.OutputTerminal15) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal16 != tempFunc.OutputTerminal16) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal17 != tempFunc.OutputTerminal17) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal18 != tempFunc.OutputTerminal18) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal21 != tempFunc.OutputTerminal21) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal22 != tempFunc.OutputTerminal22) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal23 != tempFunc.OutputTerminal23) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal24 != tempFunc.OutputTerminal24) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal25 != tempFunc.OutputTerminal25) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal26 != tempFunc.OutputTerminal26) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal27 != tempFunc.OutputTerminal27) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].OutputTerminal28 != tempFunc.OutputTerminal28) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].SyncTime != tempFunc.SyncTime) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].FileFolder != tempFunc.FileFolder) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].Output != tempFunc.Output) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].FileLength != tempFunc.FileLength) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].FileCh != tempFunc.FileCh) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].IntervalMin != tempFunc.IntervalMin) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].IntervalSec != tempFunc.IntervalSec) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].StopType != tempFunc.StopType) { _MainVM.ChangeKeyFlg = true; }
            if (FunctionList[SelectFuncNo].StopParam != tempFunc.StopParam) { _MainVM.ChangeKeyFlg = true; }

            // The name is stored as returned by CharacterCode.CheckMojiLength with 14.
            // PlaceholderTextBox_LostFocus later copies that stored result back into tempFunc.
            FunctionList[SelectFuncNo].Name = CharacterCode.CheckMojiLength(tempFunc.Name, 14);

            // Type and every setting below are copied as they are. Key, TmpPlayName and FuncParam
            // are not copied back; FuncParam is rebuilt by LoadFuncParam right after this call.
            FunctionList[SelectFuncNo].Type = tempFunc.Type;
            FunctionList[SelectFuncNo].UsePlaylist = tempFunc.UsePlaylist;
            FunctionList[SelectFuncNo].Preset = tempFunc.Preset;
            FunctionList[SelectFuncNo].Volume = tempFunc.Volume;
            FunctionList[SelectFuncNo].Priority = tempFunc.Priority;
            FunctionList[SelectFuncNo].PlayNo = tempFunc.PlayNo;
            FunctionList[SelectFuncNo].PlayTime = tempFunc.PlayTime;
            FunctionList[SelectFuncNo].Shuffle = tempFunc.Shuffle;
            // The two audio outputs are bools. The 24 terminals are ints that the port buttons
            // cycle through 0, 1 and 2.
            FunctionList[SelectFuncNo].OutputAudio1ch = tempFunc.OutputAudio1ch;
            FunctionList[SelectFuncNo].OutputAudio2ch = tempFunc.OutputAudio2ch;
            FunctionList[SelectFuncNo].OutputTerminal01 = tempFunc.OutputTerminal01;
            FunctionList[SelectFuncNo].OutputTerminal02 = tempFunc.OutputTerminal02;
            FunctionList[SelectFuncNo].OutputTerminal03 = tempFunc.OutputTerminal03;
            FunctionList[SelectFuncNo].OutputTerminal04 = tempFunc.OutputTerminal04;
            FunctionList[SelectFuncNo].OutputTerminal05 = tempFunc.OutputTerminal05;
            FunctionList[SelectFuncNo].OutputTerminal06 = tempFunc.OutputTerminal06;
            FunctionList[SelectFuncNo].OutputTerminal07 = tempFunc.OutputTerminal07;
            FunctionList[SelectFuncNo].OutputTerminal08 = tempFunc.OutputTerminal08;
            FunctionList[SelectFuncNo].OutputTerminal11 = tempFunc.OutputTerminal11;
            FunctionList[SelectFuncNo].OutputTerminal12 = tempFunc.OutputTerminal12;
            FunctionList[SelectFuncNo].OutputTerminal13 = tempFunc.OutputTerminal13;
            FunctionList[SelectFuncNo].OutputTerminal14 = tempFunc.OutputTerminal14;
            FunctionList[SelectFuncNo].OutputTerminal15 = tempFunc.OutputTerminal15;
            FunctionList[SelectFuncNo].OutputTerminal16 = tempFunc.OutputTerminal16;
            FunctionList[SelectFuncNo].OutputTerminal17 = tempFunc.OutputTerminal17;
            FunctionList[SelectFuncNo].OutputTerminal18 = tempFunc.OutputTerminal18;
            FunctionList[SelectFuncNo].OutputTerminal21 = tempFunc.OutputTerminal21;
            FunctionList[SelectFuncNo].OutputTerminal22 = tempFunc.OutputTerminal22;
            FunctionList[SelectFuncNo].OutputTerminal23 = tempFunc.OutputTerminal23;
            FunctionList[SelectFuncNo].OutputTerminal24 = tempFunc.OutputTerminal24;
            FunctionList[SelectFuncNo].OutputTerminal25 = tempFunc.OutputTerminal25;
            FunctionList[SelectFuncNo].OutputTerminal26 = tempFunc.OutputTerminal26;
            FunctionList[SelectFuncNo].OutputTerminal27 = tempFunc.OutputTerminal27;
            FunctionList[SelectFuncNo].OutputTerminal28 = tempFunc.OutputTerminal28;
            FunctionList[SelectFuncNo].SyncTime = tempFunc.SyncTime;
            FunctionList[SelectFuncNo].FileFolder = tempFunc.FileFolder;
            FunctionList[SelectFuncNo].Output = tempFunc.Output;
            FunctionList[SelectFuncNo].FileLength = tempFunc.FileLength;
            FunctionList[SelectFuncNo].FileCh = tempFunc.FileCh;
            FunctionList[SelectFuncNo].IntervalMin = tempFunc.IntervalMin;
            FunctionList[SelectFuncNo].IntervalSec = tempFunc.IntervalSec;
            FunctionList[SelectFuncNo].StopType = tempFunc.StopType;
            FunctionList[SelectFuncNo].StopParam = tempFunc.StopParam;
        }

        // 格納クラスのデータを一時データに展開 ---------------------------------------------------------------------------
        private void CopyToTempDataSub()
        {
            // Copies every field except Name, Type and Key from the selected slot into tempFunc.
            // CopyToTempData sets Name and Type before calling this, while InitTempData keeps the
            // type just chosen. SelectFuncNo must be a valid index here.
            tempFunc.UsePlaylist = FunctionList[SelectFuncNo].UsePlaylist;
            tempFunc.Volume = FunctionList[SelectFuncNo].Volume;
            tempFunc.Priority = FunctionList[SelectFuncNo].Priority;
            tempFunc.PlayNo = FunctionList[SelectFuncNo].PlayNo;
            tempFunc.PlayTime = FunctionList[SelectFuncNo].PlayTime;
            tempFunc.Shuffle = FunctionList[SelectFuncNo].Shuffle;
            tempFunc.OutputAudio1ch = FunctionList[SelectFuncNo].OutputAudio1ch;
            tempFunc.OutputAudio2ch = FunctionList[SelectFuncNo].OutputAudio2ch;
            tempFunc.OutputTerminal01 = FunctionList[SelectFuncNo].OutputTerminal01;
            tempFunc.OutputTerminal02 = FunctionList[SelectFuncNo].OutputTerminal02;
            tempFunc.OutputTerminal03 = FunctionList[SelectFuncNo].OutputTerminal03;
            tempFunc.OutputTerminal04 = FunctionList[SelectFuncNo].OutputTerminal04;
            tempFunc.OutputTerminal05 = FunctionList[SelectFuncNo].OutputTerminal05;
            tempFunc.OutputTerminal06 = FunctionList[SelectFuncNo].OutputTerminal06;
            tempFunc.OutputTerminal07 = FunctionList[SelectFuncNo].OutputTerminal07;
            tempFunc.OutputTerminal08 = FunctionList[SelectFuncNo].OutputTerminal08;
            tempFunc.OutputTerminal11 = FunctionList[SelectFuncNo].OutputTerminal11;
            tempFunc.OutputTerminal12 = FunctionList[SelectFuncNo].OutputTerminal12;
            tempFunc.OutputTerminal13 = FunctionList[SelectFuncNo].OutputTerminal13;
            tempFunc.OutputTerminal14 = FunctionList[SelectFuncNo].OutputTerminal14;
            tempFunc.OutputTerminal15 = FunctionList[SelectFuncNo].OutputTerminal15;
            tempFunc.OutputTerminal16 = FunctionList[SelectFuncNo].OutputTerminal16;
            tempFunc.OutputTerminal17 = FunctionList[SelectFuncNo].OutputTerminal17;
            tempFunc.OutputTerminal18 = FunctionList[SelectFuncNo].OutputTerminal18;
            tempFunc.OutputTerminal21 = FunctionList[SelectFuncNo].OutputTerminal21;
            tempFunc.OutputTerminal22 = FunctionList[SelectFuncNo].OutputTerminal22;
            tempFunc.OutputTerminal23 = FunctionList[SelectFuncNo].OutputTerminal23;
            tempFunc.OutputTerminal24 = FunctionList[SelectFuncNo].OutputTerminal24;
            tempFunc.OutputTerminal25 = FunctionList[SelectFuncNo].OutputTerminal25;
            tempFunc.OutputTerminal26 = FunctionList[SelectFuncNo].OutputTerminal26;
            tempFunc.OutputTerminal27 = FunctionList[SelectFuncNo].OutputTerminal27;
            tempFunc.OutputTerminal28 = FunctionList[SelectFuncNo].OutputTerminal28;
            tempFunc.SyncTime = FunctionList[SelectFuncNo].SyncTime;
            tempFunc.FileFolder = FunctionList[SelectFuncNo].FileFolder;
            tempFunc.Preset = FunctionList[SelectFuncNo].Preset;
            tempFunc.Output = FunctionList[SelectFuncNo].Output;

            tempFunc.FileLength = FunctionList[SelectFuncNo].FileLength;
            tempFunc.FileCh = FunctionList[SelectFuncNo].FileCh;
            tempFunc.IntervalMin = FunctionList[SelectFuncNo].IntervalMin;
            tempFunc.IntervalSec = FunctionList[SelectFuncNo].IntervalSec;
            tempFunc.StopType = FunctionList[SelectFuncNo].StopType;
            tempFunc.StopParam = FunctionList[SelectFuncNo].StopParam;
            // TmpPlayName flows from the slot into tempFunc here, but CopyToOrigData does not copy
            // it back.
            tempFunc.TmpPlayName = FunctionList[SelectFuncNo].TmpPlayName;

            // ファイル/プレイリスト選択
            if (tempFunc.UsePlaylist == (int)UsePlayListType.USE_LIST)
            {
                // UsePlaylist was copied first. If the radio handlers run on this change, they
                // find it already equal and skip their reset of PlayNo and the labels.
                SelectPlaylistRBtn.IsChecked = true;

                // For a playlist the labels come from _MainVM using the type and the playlist
                // number held in PlayNo.
                PlayName = _MainVM.GetPLaylistName(tempFunc.Type, tempFunc.PlayNo);
                PlayInfo = _MainVM.GetPLaylistTime(tempFunc.Type, tempFunc.PlayNo);
            }
            else
            {
                SelectFileRBtn.IsChecked = true;

                // ファイル情報確認
                AudioFileList info = AudioFileViewModel.Instance.GetFileInfo(tempFunc.Type, tempFunc.PlayNo, tempFunc.Preset, tempFunc.FileFolder);

                if (info != null)
                {
                    // Same label format as in SelectAudioBtn_Click, using the stored preset and
                    // folder for the lookup.
                    PlayName = tempFunc.PlayNo.ToString("000") + " " + info.Name;
                    PlayInfo = info.Channel + " " + info.minute.ToString("00") + "分" + info.second.ToString("00") + "秒";
                }
                else
                {
                    PlayName = "";
                    PlayInfo = "";
                }
            }

            // Repaints the port buttons for the values just loaded.
            LoadAudioCtrlBtn();
        }

        // 出力ボタンの色設定 -----
        private void LoadAudioCtrlBtn()
        {
            // 機能対象か
            if (tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
            {
                // Only chime, BGM and announce show their stored port states on the 24 buttons,
                // numbered 01–08, 11–18 and 21–28.
                OutputBtnColor(tempFunc.OutputTerminal01, CtrlOutBtn01);
                OutputBtnColor(tempFunc.OutputTerminal02, CtrlOutBtn02);
                OutputBtnColor(tempFunc.OutputTerminal03, CtrlOutBtn03);
                OutputBtnColor(tempFunc.OutputTerminal04, CtrlOutBtn04);
                OutputBtnColor(tempFunc.OutputTerminal05, CtrlOutBtn05);
                OutputBtnColor(tempFunc.OutputTerminal06, CtrlOutBtn06);
                OutputBtnColor(tempFunc.OutputTerminal07, CtrlOutBtn07);
                OutputBtnColor(tempFunc.OutputTerminal08, CtrlOutBtn08);
                OutputBtnColor(tempFunc.OutputTerminal11, CtrlOutBtn11);
                OutputBtnColor(tempFunc.OutputTerminal12, CtrlOutBtn12);
                OutputBtnColor(tempFunc.OutputTerminal13, CtrlOutBtn13);
                OutputBtnColor(tempFunc.OutputTerminal14, CtrlOutBtn14);
                OutputBtnColor(tempFunc.OutputTerminal15, CtrlOutBtn15);
                OutputBtnColor(tempFunc.OutputTerminal16, CtrlOutBtn16);
                OutputBtnColor(tempFunc.OutputTerminal17, CtrlOutBtn17);
                OutputBtnColor(tempFunc.OutputTerminal18, CtrlOutBtn18);
                OutputBtnColor(tempFunc.OutputTerminal21, CtrlOutBtn21);
                OutputBtnColor(tempFunc.OutputTerminal22, CtrlOutBtn22);
                OutputBtnColor(tempFunc.OutputTerminal23, CtrlOutBtn23);
                OutputBtnColor(tempFunc.OutputTerminal24, CtrlOutBtn24);
                OutputBtnColor(tempFunc.OutputTerminal25, CtrlOutBtn25);
                OutputBtnColor(tempFunc.OutputTerminal26, CtrlOutBtn26);
                OutputBtnColor(tempFunc.OutputTerminal27, CtrlOutBtn27);
                OutputBtnColor(tempFunc.OutputTerminal28, CtrlOutBtn28);
            }
            else
            {
                // Every other type paints all buttons with value 0, the light-grey look. Only the
                // colours change; the terminal values stay in tempFunc and are still saved.
                OutputBtnColor(0, CtrlOutBtn01);
                OutputBtnColor(0, CtrlOutBtn02);
                OutputBtnColor(0, CtrlOutBtn03);
                OutputBtnColor(0, CtrlOutBtn04);
                OutputBtnColor(0, CtrlOutBtn05);
                OutputBtnColor(0, CtrlOutBtn06);
                OutputBtnColor(0, CtrlOutBtn07);
                OutputBtnColor(0, CtrlOutBtn08);
                OutputBtnColor(0, CtrlOutBtn11);
                OutputBtnColor(0, CtrlOutBtn12);
                OutputBtnColor(0, CtrlOutBtn13);
                OutputBtnColor(0, CtrlOutBtn14);
                OutputBtnColor(0, CtrlOutBtn15);
                OutputBtnColor(0, CtrlOutBtn16);
                OutputBtnColor(0, CtrlOutBtn17);
                OutputBtnColor(0, CtrlOutBtn18);
                OutputBtnColor(0, CtrlOutBtn21);
                OutputBtnColor(0, CtrlOutBtn22);
                OutputBtnColor(0, CtrlOutBtn23);
                OutputBtnColor(0, CtrlOutBtn24);
                OutputBtnColor(0, CtrlOutBtn25);
                OutputBtnColor(0, CtrlOutBtn26);
                OutputBtnColor(0, CtrlOutBtn27);
                OutputBtnColor(0, CtrlOutBtn28);
            }
        }

        // 格納クラスのデータを一時データに展開 ---------------------------------------------------------------------------
        private void CopyToTempData()
        {
            // Guards against a call before the page has loaded or while no slot is selected;
            // tempFunc is then left as it is.
            if (FunctionList == null || SelectFuncNo == -1)
            {
                return;
            }

            // Name and Type are loaded here rather than in CopyToTempDataSub, because InitTempData
            // reuses that routine while keeping the type from the combo.
            tempFunc.Name = FunctionList[SelectFuncNo].Name;
            tempFunc.Type = FunctionList[SelectFuncNo].Type;

            CopyToTempDataSub();
        }

        /// <summary>
        /// Applies the choice from slot 1's type dialog to tempFunc. The first checked radio button
        /// in the order BGM, chime, announce, control, pattern, stop decides the type; if none is
        /// checked, the type stays. Nothing is saved here; the value reaches the stored slot on a
        /// later save.
        /// </summary>
        private void FuncBtn_Click(object sender, RoutedEventArgs e)
        {
            // The old type is kept so that re-picking the same type does not force the audio
            // outputs on.
            int BkType = tempFunc.Type;

            if (BgmBtn1.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn1.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn1.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn1.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn1.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn1.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    // A change to an audio type turns both audio outputs on. When select is true,
                    // SaveFuncBtn_Click requires at least one of them.
                    tempFunc.OutputAudio1ch = true; 
                    tempFunc.OutputAudio2ch = true;
                }
            }
            // A choice closes the dialog; nothing else in it closes it.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 2's type dialog with its own radio buttons; otherwise the same as
        /// FuncBtn_Click, and it also writes to tempFunc.
        /// </summary>
        private void FuncBtn2_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn2.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn2.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn2.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn2.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn2.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn2.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            // With a null target, the routed command starts from the element that has keyboard
            // focus.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 3's type dialog; same rules as FuncBtn_Click.
        /// </summary>
        private void FuncBtn3_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn3.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn3.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn3.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn3.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn3.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn3.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 4's type dialog; same rules as FuncBtn_Click.
        /// </summary>
        private void FuncBtn4_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn4.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn4.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn4.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn4.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn4.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn4.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 5's type dialog; same rules as FuncBtn_Click.
        /// </summary>
        private void FuncBtn5_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn5.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn5.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn5.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn5.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn5.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn5.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 6's type dialog; same rules as FuncBtn_Click.
        /// </summary>
        private void FuncBtn6_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn6.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn6.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn6.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn6.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn6.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn6.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 7's type dialog; same rules as FuncBtn_Click.
        /// </summary>
        private void FuncBtn7_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn7.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn7.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn7.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn7.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn7.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn7.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
        /// <summary>
        /// Handles slot 8's type dialog; same rules as FuncBtn_Click.
        /// </summary>
        private void FuncBtn8_Click(object sender, RoutedEventArgs e)
        {
            int BkType = tempFunc.Type;

            if (BgmBtn8.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_BGM; }
            else if (ChimeBtn8.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CHIME; }
            else if (AnaBtn8.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE; }
            else if (CtrloutBtn8.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_CTRL; }
            else if (PtnBtn8.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_PATTERN; }
            else if (StopBtn8.IsChecked == true) { tempFunc.Type = (int)FUNC_TYPE.FUNC_STOP; }

            if (BkType != tempFunc.Type)
            {
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM || tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    tempFunc.OutputAudio1ch = true;
                    tempFunc.OutputAudio2ch = true;
                }
            }
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        // ページ表示 ---------------------------------------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks the page as shown and syncs the step bar. It hides the canvas, which makes
            // saves no-ops until a slot is chosen, binds the grids to the stored slots, loads port
            // labels and builds every summary. Indices 0–7 are read, so FunctionKeyList needs at
            // least eight items. SelectFuncNo and tempFunc are not reset here.
            _MainVM.ShownPageType = "FUNCTION_KEY";
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);

            // CanvasFuncEdit.IsVisible is the first thing SaveFuncBtn_Click checks.
            CanvasFuncEdit.Visibility = Visibility.Hidden;
            FunctionList = _MainVM.FunctionKeyList;
            GridFunc1.DataContext = FunctionList[0];
            GridFunc2.DataContext = FunctionList[1];
            GridFunc3.DataContext = FunctionList[2];
            GridFunc4.DataContext = FunctionList[3];
            GridFunc5.DataContext = FunctionList[4];
            GridFunc6.DataContext = FunctionList[5];
            GridFunc7.DataContext = FunctionList[6];
            GridFunc8.DataContext = FunctionList[7];
            // Called before the loop, whose control-output branch reads _FuncVM.OutputName01–28.
            _FuncVM.LoadCtrlOutName();

            for (int i = 0; i < 8; i++)
            {
                // Summaries are built from the stored slots, so any unsaved edits in tempFunc do
                // not appear in them.
                LoadFuncParam(i);
            }

            //画面遷移ログを記録
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "機能ボタン編集開始");
        }

        /// <summary>
        /// Sets FuncParam for slot no from its stored data, not from tempFunc. The result is empty
        /// for none, a fixed label for stop, the pattern name for patterns, and the playlist or
        /// file name for audio types. For control output it is the first active port's label. Any
        /// other type value leaves FuncParam unchanged.
        /// </summary>
        private void LoadFuncParam(int no)
        {
            if (FunctionList[no].Type == (int)FUNC_TYPE.FUNC_NONE)
            {
                FunctionList[no].FuncParam = "";
            }
            else if (FunctionList[no].Type == (int)FUNC_TYPE.FUNC_STOP)
            {
                FunctionList[no].FuncParam = "スケジュール停止";
            }
            else if(FunctionList[no].Type == (int)FUNC_TYPE.FUNC_PATTERN)
            {
                var data = _MainVM.GetPatternName(FunctionList[no].PlayNo);
                FunctionList[no].FuncParam = data;
                // Patterns also set TmpPlayName, looking up the same name a second time.
                FunctionList[no].TmpPlayName = _MainVM.GetPatternName(FunctionList[no].PlayNo);

            }
            else if (FunctionList[no].Type == (int)FUNC_TYPE.FUNC_CHIME || FunctionList[no].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE || FunctionList[no].Type == (int)FUNC_TYPE.FUNC_BGM)
            {
                if (FunctionList[no].UsePlaylist == (int)UsePlayListType.USE_LIST)
                {
                    FunctionList[no].FuncParam = _MainVM.GetPLaylistName(FunctionList[no].Type, FunctionList[no].PlayNo);
                }
                else
                {
                    // The file lookup uses the slot's type, number, preset and folder. A null
                    // result gives an empty summary.
                    AudioFileList info = AudioFileViewModel.Instance.GetFileInfo(FunctionList[no].Type, FunctionList[no].PlayNo, FunctionList[no].Preset, FunctionList[no].FileFolder);

                    if (info != null)
                    {
                        FunctionList[no].FuncParam = info.Name;
                    }
                    else
                    {
                        FunctionList[no].FuncParam = "";
                    }
                }
            }
            else if (FunctionList[no].Type == (int)FUNC_TYPE.FUNC_CTRL)
            {
                // 制御出力
                int output = 0;
                string outputName = "";
                // Ports are scanned in the fixed order 01–08, 11–18, 21–28, and only value 1
                // counts. A port at 2, shown red, neither names the summary nor adds to the count.
                // The first match supplies the label; later matches only raise output.
                if (FunctionList[no].OutputTerminal01 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName01;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal02 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName02;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal03 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName03;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal04 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName04;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal05 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName05;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal06 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName06;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal07 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName07;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal08 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName08;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal11 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName11;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal12 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName12;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal13 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName13;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal14 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName14;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal15 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName15;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal16 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName16;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal17 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName17;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal18 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName18;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal21 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName21;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal22 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName22;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal23 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName23;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal24 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName24;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal25 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName25;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal26 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName26;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal27 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName27;
                        output = 1;
                    }
                    else { output += 1; }
                }
                if (FunctionList[no].OutputTerminal28 == 1)
                {
                    if (output == 0)
                    {
                        outputName = _FuncVM.OutputName28;
                        output = 1;
                    }
                    else { output += 1; }
                }

                // Two or more matching ports append "...". For example, ports 03 and 12 both at 1
                // give OutputName03 followed by "...". With no match the summary is empty.
                if (2 <= output)
                {
                    outputName += "...";
                }
                FunctionList[no].FuncParam = outputName;

            }

            return;
        }

        /// <summary>
        /// Checks tempFunc and writes it into the selected slot. It returns 0 on success or when
        /// the canvas is hidden, and -1 when a check stops the save. select=true adds the audio
        /// checks used before leaving a slot; del=true suppresses the audio error dialogs and makes
        /// a bad name return -1.
        /// </summary>
        private int SaveFuncBtn_Click(bool select, bool del = false)
        {
            // A hidden canvas means no slot is on screen, so nothing is checked or written. This
            // also keeps CopyToOrigData from indexing with SelectFuncNo -1 after a delete, since
            // every delete hides the canvas.
            if (CanvasFuncEdit.IsVisible == false)
            {
                return 0;
            }

            // 再生選択か
            if (select)
            {
                // 音源関係？
                if (tempFunc.Type == (int)FUNC_TYPE.FUNC_CHIME || tempFunc.Type == (int)FUNC_TYPE.FUNC_ANNOUNCE || tempFunc.Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    // 有効な出力ポートがあるか？
                    if (tempFunc.OutputAudio1ch == false && tempFunc.OutputAudio2ch == false)
                    {
                        // The open type dialog is closed before the message window is shown.
                        if (!del)
                        {
                            DialogHost.CloseDialogCommand.Execute(null, null);
                            MessageWindow msgWindow = new MessageWindow("エラー", "有効な音声出力がありません。");
                            msgWindow.Owner = _MainVM.MainOwner;
                            msgWindow.ShowDialog();
                        }
                        // On -1 neither tempFunc nor the slot changes, so the SelectFuncN and
                        // DelFuncN callers keep the current slot selected.
                        return -1;
                    }
                    else
                    {
                        // PlayNo 0 is the "nothing chosen" value set by InitTempData, File_Checked
                        // and Playlist_Checked.
                        if (tempFunc.PlayNo == 0)
                        {
                            if (!del)
                            {
                                DialogHost.CloseDialogCommand.Execute(null, null);

                                MessageWindow msgWindow = new MessageWindow("エラー", "有効な音源選択がありません。");
                                msgWindow.Owner = _MainVM.MainOwner;
                                msgWindow.ShowDialog();
                            }
                            return -1;

                        }
                    }
                }
            }

            // The name check runs on every save, whatever select is. On failure with del set, the
            // method returns -1. With select only, the name falls back to the slot default and the
            // save goes on. Otherwise it returns -1, and PlaceholderTextBox_LostFocus resets the
            // name itself.
            if (CharacterCode.CheckMojiCode(tempFunc.Name) == false)
            {
                MessageWindow msgWindow = new MessageWindow("エラー", "機能ボタン名に使用できない文字が含まれています。");
                msgWindow.Owner = _MainVM.MainOwner;
                msgWindow.ShowDialog();
                if (del)
                {
                    return -1;
                }
                else if (select)
                {
                    InitName();
                }
                else
                {
                    return -1;
                }
            }
            

            // The write-back comes before LoadFuncParam, which reads the stored slot, so the
            // summary shows the values just saved.
            CopyToOrigData();

            LoadFuncParam(SelectFuncNo);

            return 0;
        }

        private void InitName()
        {
            // Default name is 機能ボタン plus SelectFuncNo + 1, so index 2 gives 機能ボタン3. For -1 or any
            // other value, tempFunc.Name is left unchanged.
            if (SelectFuncNo == 0)
            {
                tempFunc.Name = "機能ボタン1";
            }
            else if (SelectFuncNo == 1)
            {
                tempFunc.Name = "機能ボタン2";
            }
            else if (SelectFuncNo == 2)
            {
                tempFunc.Name = "機能ボタン3";
            }
            else if (SelectFuncNo == 3)
            {
                tempFunc.Name = "機能ボタン4";
            }
            else if (SelectFuncNo == 4)
            {
                tempFunc.Name = "機能ボタン5";
            }
            else if (SelectFuncNo == 5)
            {
                tempFunc.Name = "機能ボタン6";
            }
            else if (SelectFuncNo == 6)
            {
                tempFunc.Name = "機能ボタン7";
            }
            else if (SelectFuncNo == 7)
            {
                tempFunc.Name = "機能ボタン8";
            }
        }

        /// <summary>
        /// Opens the pattern selector with 0. On OK it stores the pattern number and its name in
        /// tempFunc, then saves either way. The TmpPlayName set here is not copied to the slot;
        /// LoadFuncParam sets the slot's own value from PlayNo during that save.
        /// </summary>
        private void SelectPtnBtn_Click(object sender, RoutedEventArgs e)
        {
            //パターン編集
            SelectPatternWindow selectWindow = new SelectPatternWindow(0);
            selectWindow.Owner = this._MainVM.MainOwner;
            DialogHelper.Show(selectWindow);

            if (selectWindow.IsOK)
            {
                tempFunc.PlayNo = selectWindow.SelectNo;
                tempFunc.TmpPlayName = _MainVM.GetPatternName(tempFunc.PlayNo);
            }
            SaveFuncBtn_Click(false);
        }
        /// <summary>
        /// Clears slot 1 to type none with its default name and an empty summary, then deselects
        /// and hides the canvas. Only Type, Name and FuncParam change; the slot's other fields keep
        /// their values. ChangeKeyFlg is raised first when the slot had a type, even if the save
        /// below then fails.
        /// </summary>
        private void DelFunc1Btn_Click(object sender, RoutedEventArgs e)
        {
            if(FunctionList[0].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            // While another slot is on the canvas, that slot is saved first with select and del
            // both true, so a failing check cancels the delete without a message. With no slot
            // selected the canvas is hidden, the save returns 0 and the delete goes ahead.
            if (SelectFuncNo != 0)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[0].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[0].Name = "機能ボタン1";
                    FunctionList[0].FuncParam = "";
                    // Deleting any slot deselects whatever was being edited, including a different
                    // slot, and later saves do nothing until a slot is chosen again.
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // This slot is the one on the canvas, so no save is attempted and its unsaved
                // edits in tempFunc are dropped.
                FunctionList[0].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[0].Name = "機能ボタン1";
                FunctionList[0].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 2 (index 1); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc2Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[1].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 1)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[1].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[1].Name = "機能ボタン2";
                    FunctionList[1].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[1].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[1].Name = "機能ボタン2";
                FunctionList[1].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 3 (index 2); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc3Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[2].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 2)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[2].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[2].Name = "機能ボタン3";
                    FunctionList[2].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[2].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[2].Name = "機能ボタン3";
                FunctionList[2].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 4 (index 3); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc4Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[3].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 3)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[3].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[3].Name = "機能ボタン4";
                    FunctionList[3].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[3].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[3].Name = "機能ボタン4";
                FunctionList[3].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 5 (index 4); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc5Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[4].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 4)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[4].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[4].Name = "機能ボタン5";
                    FunctionList[4].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[4].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[4].Name = "機能ボタン5";
                FunctionList[4].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 6 (index 5); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc6Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[5].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 5)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[5].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[5].Name = "機能ボタン6";
                    FunctionList[5].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[5].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[5].Name = "機能ボタン6";
                FunctionList[5].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 7 (index 6); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc7Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[6].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 6)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[6].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[6].Name = "機能ボタン7";
                    FunctionList[6].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[6].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[6].Name = "機能ボタン7";
                FunctionList[6].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Deletes slot 8 (index 7); same flow as DelFunc1Btn_Click.
        /// </summary>
        private void DelFunc8Btn_Click(object sender, RoutedEventArgs e)
        {
            if (FunctionList[7].Type != (int)FUNC_TYPE.FUNC_NONE)
            {
                _MainVM.ChangeKeyFlg = true;
            }

            if (SelectFuncNo != 7)
            {
                // 別機能ボタンを編集後選択した場合ここを通る
                if (SaveFuncBtn_Click(true, true) == 0)
                {
                    FunctionList[7].Type = (int)FUNC_TYPE.FUNC_NONE;
                    FunctionList[7].Name = "機能ボタン8";
                    FunctionList[7].FuncParam = "";
                    SelectFuncNo = -1;
                    CanvasFuncEdit.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                FunctionList[7].Type = (int)FUNC_TYPE.FUNC_NONE;
                FunctionList[7].Name = "機能ボタン8";
                FunctionList[7].FuncParam = "";
                SelectFuncNo = -1;
                CanvasFuncEdit.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// After a refused switch, re-checks the toggle of the slot still being edited. With
        /// SelectFuncNo -1, no toggle is changed.
        /// </summary>
        private void FuncBtnReSelect()
        {
            switch(SelectFuncNo)
            {
                case 0: BtnFunc1.IsChecked = true; break;
                case 1: BtnFunc2.IsChecked = true; break;
                case 2: BtnFunc3.IsChecked = true; break;
                case 3: BtnFunc4.IsChecked = true; break;
                case 4: BtnFunc5.IsChecked = true; break;
                case 5: BtnFunc6.IsChecked = true; break;
                case 6: BtnFunc7.IsChecked = true; break;
                case 7: BtnFunc8.IsChecked = true; break;
                default: return;
            }
            
        }

        /// <summary>
        /// Saves the current slot with the select checks before switching to slot 1. On success it
        /// sets the index and EditNo, loads the slot into tempFunc, shows the canvas and runs the
        /// combo handler. On failure this toggle is unchecked and the previous one restored, so the
        /// user stays on the slot that failed.
        /// </summary>
        private void SelectFunc1Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc1.IsChecked = true;
                SelectFuncNo = 0;
                EditNo = 1;
                // CopyToTempData needs SelectFuncNo already set. The canvas must be visible before
                // the combo handler, or that handler's closing save would be skipped.
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc1.IsChecked = false;
                FuncBtnReSelect();
            }

        }
        /// <summary>
        /// Switches to slot 2 (index 1, EditNo 2); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc2Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc2.IsChecked = true;
                SelectFuncNo = 1;
                EditNo = 2;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc2.IsChecked = false;
                FuncBtnReSelect();
            }
        }
        /// <summary>
        /// Switches to slot 3 (index 2, EditNo 3); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc3Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc3.IsChecked = true;
                SelectFuncNo = 2;
                EditNo = 3;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc3.IsChecked = false;
                FuncBtnReSelect();
            }
        }
        /// <summary>
        /// Switches to slot 4 (index 3, EditNo 4); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc4Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc4.IsChecked = true;
                SelectFuncNo = 3;
                EditNo = 4;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc4.IsChecked = false;
                FuncBtnReSelect();
            }
        }
        /// <summary>
        /// Switches to slot 5 (index 4, EditNo 5); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc5Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc5.IsChecked = true;
                SelectFuncNo = 4;
                EditNo = 5;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc5.IsChecked = false;
                FuncBtnReSelect();
            }
        }
        /// <summary>
        /// Switches to slot 6 (index 5, EditNo 6); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc6Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc6.IsChecked = true;
                SelectFuncNo = 5;
                EditNo = 6;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc6.IsChecked = false;
                FuncBtnReSelect();
            }
        }
        /// <summary>
        /// Switches to slot 7 (index 6, EditNo 7); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc7Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc7.IsChecked = true;
                SelectFuncNo = 6;
                EditNo = 7;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc7.IsChecked = false;
                FuncBtnReSelect();
            }
        }
        /// <summary>
        /// Switches to slot 8 (index 7, EditNo 8); same sequence as SelectFunc1Btn_Click.
        /// </summary>
        private void SelectFunc8Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveFuncBtn_Click(true) == 0)
            {
                BtnFunc8.IsChecked = true;
                SelectFuncNo = 7;
                EditNo = 8;
                CopyToTempData();
                CanvasFuncEdit.Visibility = Visibility.Visible;
                ComboBox_SelectionChanged(null, null);
            }
            else
            {
                BtnFunc8.IsChecked = false;
                FuncBtnReSelect();
            }
        }

        /// <summary>
        /// Loads the interval editor with tempFunc's minutes and seconds. SaveTimeBtn_Click reads
        /// them back into tempFunc.
        /// </summary>
        private void EditTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            IntervalInput.Set(tempFunc.IntervalMin, tempFunc.IntervalSec);
        }

        /// <summary>
        /// No save is made here, so the new interval reaches the stored slot only on the next save.
        /// </summary>
        private void SaveTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            tempFunc.IntervalMin = IntervalInput.GetMinute();
            tempFunc.IntervalSec = IntervalInput.GetSecond();
        }

        private void PatternInfoBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Switching to file mode drops the current number to 0, clears both labels and saves
        /// without the select checks. When the mode already matches, nothing happens. The null test
        /// covers a call before the constructor has created tempFunc.
        /// </summary>
        private void File_Checked(object sender, RoutedEventArgs e)
        {
            if (tempFunc != null)
            {
                if (tempFunc.UsePlaylist != (int)UsePlayListType.USE_FILE)
                {
                    tempFunc.UsePlaylist = (int)UsePlayListType.USE_FILE;
                    tempFunc.PlayNo = 0;
                    PlayName = "";
                    PlayInfo = "";
                    SaveFuncBtn_Click(false);
                }
            }
        }

        /// <summary>
        /// Same as File_Checked for playlist mode; the previous file number is cleared rather than
        /// reused as a playlist number.
        /// </summary>
        private void Playlist_Checked(object sender, RoutedEventArgs e)
        {
            if (tempFunc != null)
            {
                if (tempFunc.UsePlaylist != (int)UsePlayListType.USE_LIST)
                {
                    tempFunc.UsePlaylist = (int)UsePlayListType.USE_LIST;
                    tempFunc.PlayNo = 0;
                    PlayName = "";
                    PlayInfo = "";
                    SaveFuncBtn_Click(false);
                }
            }
        }

        // 出力指定ボタン ---------------------------------------------------------------------------

        private void OutputBtnColor(int cnt, object obj)
        {
            // Maps a port value to colours: 1 gives orange with black text, 2 gives red with white
            // text, and 0 or any other value gives light grey with black. An object that is not a
            // Button is left unchanged.
            var buttonTest = obj as System.Windows.Controls.Button;
            if (cnt == 1)
            {
                SolidColorBrush backgroundBrush = new SolidColorBrush(Colors.Orange);
                SolidColorBrush foregroundBrush = new SolidColorBrush(Colors.Black);
                if (buttonTest != null)
                {
                    buttonTest.Background = backgroundBrush;
                    buttonTest.Foreground = foregroundBrush;
                }
            }
            else if (cnt == 2)
            {
                SolidColorBrush backgroundBrush = new SolidColorBrush(Colors.Red);
                SolidColorBrush foregroundBrush = new SolidColorBrush(Colors.White);
                if (buttonTest != null)
                {
                    buttonTest.Background = backgroundBrush;
                    buttonTest.Foreground = foregroundBrush;
                }
            }
            else
            {
                SolidColorBrush backgroundBrush = new SolidColorBrush(Colors.LightGray);
                SolidColorBrush foregroundBrush = new SolidColorBrush(Colors.Black);
                if (buttonTest != null)
                {
                    buttonTest.Background = backgroundBrush;
                    buttonTest.Foreground = foregroundBrush;
                }
            }
        }

        /// <summary>
        /// Advances a port value through 0, 1, 2 and back to 0, repaints the button and returns the
        /// new value. For example 2 becomes 3, which wraps to 0. A value outside that range only
        /// increments, so 5 becomes 6 and paints grey.
        /// </summary>
        private int ChangeOutputBtnColor(int cnt, object obj)
        {
            cnt++;
            if (cnt == 3) { cnt = 0; }

            OutputBtnColor(cnt, obj);
            return cnt;
        }

        /// <summary>
        /// Each port button writes its cycled value straight into tempFunc. The sender is the
        /// button that gets repainted, and no save is triggered.
        /// </summary>
        private void OutBtn1_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal01 = ChangeOutputBtnColor(tempFunc.OutputTerminal01, sender);
        }
        private void OutBtn2_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal02 = ChangeOutputBtnColor(tempFunc.OutputTerminal02, sender);
        }
        private void OutBtn3_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal03 = ChangeOutputBtnColor(tempFunc.OutputTerminal03, sender);
        }
        private void OutBtn4_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal04 = ChangeOutputBtnColor(tempFunc.OutputTerminal04, sender);
        }
        private void OutBtn5_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal05 = ChangeOutputBtnColor(tempFunc.OutputTerminal05, sender);
        }
        private void OutBtn6_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal06 = ChangeOutputBtnColor(tempFunc.OutputTerminal06, sender);
        }
        private void OutBtn7_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal07 = ChangeOutputBtnColor(tempFunc.OutputTerminal07, sender);
        }
        private void OutBtn8_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal08 = ChangeOutputBtnColor(tempFunc.OutputTerminal08, sender);
        }
        private void OutBtn11_Clicked(object sender, RoutedEventArgs e)
        {
            // Buttons 11–18 map to OutputTerminal11–18, which ReflectUnitSetBtn_Click fills from
            // CtrlStateSub1[0..7].
            tempFunc.OutputTerminal11 = ChangeOutputBtnColor(tempFunc.OutputTerminal11, sender);
        }
        private void OutBtn12_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal12 = ChangeOutputBtnColor(tempFunc.OutputTerminal12, sender);
        }
        private void OutBtn13_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal13 = ChangeOutputBtnColor(tempFunc.OutputTerminal13, sender);
        }
        private void OutBtn14_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal14 = ChangeOutputBtnColor(tempFunc.OutputTerminal14, sender);
        }
        private void OutBtn15_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal15 = ChangeOutputBtnColor(tempFunc.OutputTerminal15, sender);
        }
        private void OutBtn16_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal16 = ChangeOutputBtnColor(tempFunc.OutputTerminal16, sender);
        }
        private void OutBtn17_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal17 = ChangeOutputBtnColor(tempFunc.OutputTerminal17, sender);
        }
        private void OutBtn18_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal18 = ChangeOutputBtnColor(tempFunc.OutputTerminal18, sender);
        }
        private void OutBtn21_Clicked(object sender, RoutedEventArgs e)
        {
            // Buttons 21–28 map to OutputTerminal21–28, which ReflectUnitSetBtn_Click fills from
            // CtrlStateSub2[0..7].
            tempFunc.OutputTerminal21 = ChangeOutputBtnColor(tempFunc.OutputTerminal21, sender);
        }
        private void OutBtn22_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal22 = ChangeOutputBtnColor(tempFunc.OutputTerminal22, sender);
        }
        private void OutBtn23_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal23 = ChangeOutputBtnColor(tempFunc.OutputTerminal23, sender);
        }
        private void OutBtn24_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal24 = ChangeOutputBtnColor(tempFunc.OutputTerminal24, sender);
        }
        private void OutBtn25_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal25 = ChangeOutputBtnColor(tempFunc.OutputTerminal25, sender);
        }
        private void OutBtn26_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal26 = ChangeOutputBtnColor(tempFunc.OutputTerminal26, sender);
        }
        private void OutBtn27_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal27 = ChangeOutputBtnColor(tempFunc.OutputTerminal27, sender);
        }
        private void OutBtn28_Clicked(object sender, RoutedEventArgs e)
        {
            tempFunc.OutputTerminal28 = ChangeOutputBtnColor(tempFunc.OutputTerminal28, sender);
        }

        /// <summary>
        /// Copies the unit-wide audio outputs and three rows of eight control states from
        /// SystemData into tempFunc, then repaints. Each state goes through Convert.ToInt32, so a
        /// bool becomes 1 or 0. InitTempData also calls this with null arguments, which are never
        /// read.
        /// </summary>
        private void ReflectUnitSetBtn_Click(object sender, RoutedEventArgs e)
        {
            //音声出力
            tempFunc.OutputAudio1ch = _MainVM.SystemData.AudioOut1ch;
            // Indices 0–7 of CtrlState, CtrlStateSub1 and CtrlStateSub2 are read, so each needs at
            // least eight entries.
            tempFunc.OutputAudio2ch = _MainVM.SystemData.AudioOut2ch;

            //メイン制御ポート
            tempFunc.OutputTerminal01 = Convert.ToInt32(_MainVM.SystemData.CtrlState[0]);
            tempFunc.OutputTerminal02 = Convert.ToInt32(_MainVM.SystemData.CtrlState[1]);
            tempFunc.OutputTerminal03 = Convert.ToInt32(_MainVM.SystemData.CtrlState[2]);
            tempFunc.OutputTerminal04 = Convert.ToInt32(_MainVM.SystemData.CtrlState[3]);
            tempFunc.OutputTerminal05 = Convert.ToInt32(_MainVM.SystemData.CtrlState[4]);
            tempFunc.OutputTerminal06 = Convert.ToInt32(_MainVM.SystemData.CtrlState[5]);
            tempFunc.OutputTerminal07 = Convert.ToInt32(_MainVM.SystemData.CtrlState[6]);
            tempFunc.OutputTerminal08 = Convert.ToInt32(_MainVM.SystemData.CtrlState[7]);

            //サブ１制御ポート
            tempFunc.OutputTerminal11 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[0]);
            tempFunc.OutputTerminal12 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[1]);
            tempFunc.OutputTerminal13 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[2]);
            tempFunc.OutputTerminal14 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[3]);
            tempFunc.OutputTerminal15 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[4]);
            tempFunc.OutputTerminal16 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[5]);
            tempFunc.OutputTerminal17 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[6]);
            tempFunc.OutputTerminal18 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub1[7]);

            //サブ２制御ポート
            tempFunc.OutputTerminal21 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[0]);
            tempFunc.OutputTerminal22 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[1]);
            tempFunc.OutputTerminal23 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[2]);
            tempFunc.OutputTerminal24 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[3]);
            tempFunc.OutputTerminal25 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[4]);
            tempFunc.OutputTerminal26 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[5]);
            tempFunc.OutputTerminal27 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[6]);
            tempFunc.OutputTerminal28 = Convert.ToInt32(_MainVM.SystemData.CtrlStateSub2[7]);

            // Only repaints; the values reach the stored slot on the next save.
            LoadAudioCtrlBtn();
        }

        /// <summary>
        /// Turns both audio outputs and all 24 ports off in tempFunc and repaints. InitTempData
        /// uses it when the control-output entry is chosen with a type change.
        /// </summary>
        private void OutputClear()
        {
            //音声出力
            tempFunc.OutputAudio1ch = false;
            tempFunc.OutputAudio2ch = false;

            //メイン制御ポート
            tempFunc.OutputTerminal01 = 0;
            tempFunc.OutputTerminal02 = 0;
            tempFunc.OutputTerminal03 = 0;
            tempFunc.OutputTerminal04 = 0;
            tempFunc.OutputTerminal05 = 0;
            tempFunc.OutputTerminal06 = 0;
            tempFunc.OutputTerminal07 = 0;
            tempFunc.OutputTerminal08 = 0;

            //サブ１制御ポート
            tempFunc.OutputTerminal11 = 0;
            tempFunc.OutputTerminal12 = 0;
            tempFunc.OutputTerminal13 = 0;
            tempFunc.OutputTerminal14 = 0;
            tempFunc.OutputTerminal15 = 0;
            tempFunc.OutputTerminal16 = 0;
            tempFunc.OutputTerminal17 = 0;
            tempFunc.OutputTerminal18 = 0;

            //サブ２制御ポート
            tempFunc.OutputTerminal21 = 0;
            tempFunc.OutputTerminal22 = 0;
            tempFunc.OutputTerminal23 = 0;
            tempFunc.OutputTerminal24 = 0;
            tempFunc.OutputTerminal25 = 0;
            tempFunc.OutputTerminal26 = 0;
            tempFunc.OutputTerminal27 = 0;
            tempFunc.OutputTerminal28 = 0;

            LoadAudioCtrlBtn();
        }

        // 暗幕 ---------------------------------------------------------------------------
        void IOverlayDark.Show() { this.overlay.Visibility = Visibility.Visible; }
        /// <summary>
        /// Collapsed rather than Hidden, so the overlay takes no layout space while it is off.
        /// </summary>
        void IOverlayDark.Hide() { this.overlay.Visibility = Visibility.Collapsed; }

        // 信号待ち手動保存用
        private bool _MemSaveFlg = true;
        /// <summary>
        /// Entering the grid saves once. _MemSaveFlg then stays false until the pointer leaves, so
        /// calls through ViewsideAction in between do not save again.
        /// </summary>
        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FuncMemSave();
        }
        /// <summary>
        /// Re-arms the one-shot save for the next entry or ViewsideAction call.
        /// </summary>
        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _MemSaveFlg = true;
        }
        /// <summary>
        /// Public so the view model can call it through ViewsideAction. The flag starts true, so
        /// the first call saves, and the result of SaveFuncBtn_Click is ignored.
        /// </summary>
        public void FuncMemSave()
        {
            if (_MemSaveFlg == true)
            {
                _MemSaveFlg = false;
                SaveFuncBtn_Click(false);
            }
        }

        #region "ダイアログホストの初期化"
        private void DialogHost_Loaded(object sender, RoutedEventArgs e)
        {
            // Unchecks all eight slot toggles when the dialog host loads; SelectFuncNo is not
            // changed here.
            BtnFunc1.IsChecked = false;
            BtnFunc2.IsChecked = false;
            BtnFunc3.IsChecked = false;
            BtnFunc4.IsChecked = false;
            BtnFunc5.IsChecked = false;
            BtnFunc6.IsChecked = false;
            BtnFunc7.IsChecked = false;
            BtnFunc8.IsChecked = false;
        }
        #endregion

        /// <summary>
        /// Presets slot 1's type radio buttons from the stored slot, not tempFunc, then opens its
        /// type dialog with the button's CommandParameter. A type picked earlier but not yet saved
        /// is therefore not shown. A slot of type none or any unknown type gets all six buttons
        /// unchecked.
        /// </summary>
        private void ShowDialog1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[0].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn1.IsChecked = true;
                }
                else if (FunctionList[0].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn1.IsChecked = true;
                }
                else if (FunctionList[0].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn1.IsChecked = true;
                }
                else if (FunctionList[0].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn1.IsChecked = true;
                }
                else if (FunctionList[0].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn1.IsChecked = true;
                }
                else if (FunctionList[0].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn1.IsChecked = true;
                }
                else
                {
                    ChimeBtn1.IsChecked = false;
                    AnaBtn1.IsChecked = false;
                    BgmBtn1.IsChecked = false;
                    PtnBtn1.IsChecked = false;
                    CtrloutBtn1.IsChecked = false;
                    StopBtn1.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog1.CommandParameter, null);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, message as error and stack trace as debug, and are not
                // rethrown.
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 2's dialog, preset from FunctionList[1]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[1].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn2.IsChecked = true;
                }
                else if (FunctionList[1].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn2.IsChecked = true;
                }
                else if (FunctionList[1].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn2.IsChecked = true;
                }
                else if (FunctionList[1].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn2.IsChecked = true;
                }
                else if (FunctionList[1].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn2.IsChecked = true;
                }
                else if (FunctionList[1].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn2.IsChecked = true;
                }
                else
                {
                    ChimeBtn2.IsChecked = false;
                    AnaBtn2.IsChecked = false;
                    BgmBtn2.IsChecked = false;
                    PtnBtn2.IsChecked = false;
                    CtrloutBtn2.IsChecked = false;
                    StopBtn2.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog2.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 3's dialog, preset from FunctionList[2]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[2].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn3.IsChecked = true;
                }
                else if (FunctionList[2].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn3.IsChecked = true;
                }
                else if (FunctionList[2].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn3.IsChecked = true;
                }
                else if (FunctionList[2].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn3.IsChecked = true;
                }
                else if (FunctionList[2].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn3.IsChecked = true;
                }
                else if (FunctionList[2].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn3.IsChecked = true;
                }
                else
                {
                    ChimeBtn3.IsChecked = false;
                    AnaBtn3.IsChecked = false;
                    BgmBtn3.IsChecked = false;
                    PtnBtn3.IsChecked = false;
                    CtrloutBtn3.IsChecked = false;
                    StopBtn3.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog3.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 4's dialog, preset from FunctionList[3]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[3].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn4.IsChecked = true;
                }
                else if (FunctionList[3].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn4.IsChecked = true;
                }
                else if (FunctionList[3].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn4.IsChecked = true;
                }
                else if (FunctionList[3].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn4.IsChecked = true;
                }
                else if (FunctionList[3].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn4.IsChecked = true;
                }
                else if (FunctionList[3].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn4.IsChecked = true;
                }
                else
                {
                    ChimeBtn4.IsChecked = false;
                    AnaBtn4.IsChecked = false;
                    BgmBtn4.IsChecked = false;
                    PtnBtn4.IsChecked = false;
                    CtrloutBtn4.IsChecked = false;
                    StopBtn4.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog4.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 5's dialog, preset from FunctionList[4]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[4].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn5.IsChecked = true;
                }
                else if (FunctionList[4].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn5.IsChecked = true;
                }
                else if (FunctionList[4].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn5.IsChecked = true;
                }
                else if (FunctionList[4].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn5.IsChecked = true;
                }
                else if (FunctionList[4].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn5.IsChecked = true;
                }
                else if (FunctionList[4].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn5.IsChecked = true;
                }
                else
                {
                    ChimeBtn5.IsChecked = false;
                    AnaBtn5.IsChecked = false;
                    BgmBtn5.IsChecked = false;
                    PtnBtn5.IsChecked = false;
                    CtrloutBtn5.IsChecked = false;
                    StopBtn5.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog5.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 6's dialog, preset from FunctionList[5]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog6_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[5].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn6.IsChecked = true;
                }
                else if (FunctionList[5].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn6.IsChecked = true;
                }
                else if (FunctionList[5].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn6.IsChecked = true;
                }
                else if (FunctionList[5].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn6.IsChecked = true;
                }
                else if (FunctionList[5].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn6.IsChecked = true;
                }
                else if (FunctionList[5].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn6.IsChecked = true;
                }
                else
                {
                    ChimeBtn6.IsChecked = false;
                    AnaBtn6.IsChecked = false;
                    BgmBtn6.IsChecked = false;
                    PtnBtn6.IsChecked = false;
                    CtrloutBtn6.IsChecked = false;
                    StopBtn6.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog6.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 7's dialog, preset from FunctionList[6]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog7_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[6].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn7.IsChecked = true;
                }
                else if (FunctionList[6].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn7.IsChecked = true;
                }
                else if (FunctionList[6].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn7.IsChecked = true;
                }
                else if (FunctionList[6].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn7.IsChecked = true;
                }
                else if (FunctionList[6].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn7.IsChecked = true;
                }
                else if (FunctionList[6].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn7.IsChecked = true;
                }
                else
                {
                    ChimeBtn7.IsChecked = false;
                    AnaBtn7.IsChecked = false;
                    BgmBtn7.IsChecked = false;
                    PtnBtn7.IsChecked = false;
                    CtrloutBtn7.IsChecked = false;
                    StopBtn7.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog7.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Slot 8's dialog, preset from FunctionList[7]; same as ShowDialog1_Click.
        /// </summary>
        private void ShowDialog8_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FunctionList[7].Type == (int)FUNC_TYPE.FUNC_CHIME)
                {
                    ChimeBtn8.IsChecked = true;
                }
                else if (FunctionList[7].Type == (int)FUNC_TYPE.FUNC_ANNOUNCE)
                {
                    AnaBtn8.IsChecked = true;
                }
                else if (FunctionList[7].Type == (int)FUNC_TYPE.FUNC_BGM)
                {
                    BgmBtn8.IsChecked = true;
                }
                else if (FunctionList[7].Type == (int)FUNC_TYPE.FUNC_PATTERN)
                {
                    PtnBtn8.IsChecked = true;
                }
                else if (FunctionList[7].Type == (int)FUNC_TYPE.FUNC_CTRL)
                {
                    CtrloutBtn8.IsChecked = true;
                }
                else if (FunctionList[7].Type == (int)FUNC_TYPE.FUNC_STOP)
                {
                    StopBtn8.IsChecked = true;
                }
                else
                {
                    ChimeBtn8.IsChecked = false;
                    AnaBtn8.IsChecked = false;
                    BgmBtn8.IsChecked = false;
                    PtnBtn8.IsChecked = false;
                    CtrloutBtn8.IsChecked = false;
                    StopBtn8.IsChecked = false;
                }
                DialogHost.OpenDialogCommand.Execute(ShowDialog8.CommandParameter, null);
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads FunctionList[SelectFuncNo] when the queued work runs, if a slot is still
        /// selected at that moment.
        /// </summary>
        private void PlaceholderTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // タブ移動時のボタン表示の更新が、テキスト変更後だとなかなか表示されなかったので、遅延させる。
            this.Dispatcher.InvokeAsync(() =>
            {
                // 保存できないとき(名前が)は元に戻す
                if (SaveFuncBtn_Click(false) == -1)
                {
                    // A rejected name is replaced by the slot's default and saved again. The
                    // second save's result is not checked. With no slot selected, InitName leaves
                    // the name as it is.
                    InitName();
                    SaveFuncBtn_Click(false);
                }
                if (SelectFuncNo != -1)
                {
                    tempFunc.Name = FunctionList[SelectFuncNo].Name; // 保存時切り詰め文字列を登録
                }
                }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Saves at Background priority, so the save runs only after the dispatcher has handled the
        /// click's higher-priority work, such as bindings and rendering.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // タブ移動時のボタン表示の更新が、テキスト変更後だとなかなか表示されなかったので、遅延させる。
            this.Dispatcher.InvokeAsync(() =>
            {
                SaveFuncBtn_Click(false);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Only Enter triggers a save, and it runs the name check and write-back but not the audio
        /// checks.
        /// </summary>
        private void KeyName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SaveFuncBtn_Click(false);
            }
        }
    }
}
