/*
 * Drives a WPF page for editing chime and BGM playlist patterns held by MainViewModel. Picking a
 * pattern in a tab's list grid clones its steps into EditStepList, and the edit grid and delete
 * grid of that tab share this working copy. The add, delete, move, file and gap handlers change
 * only that copy and set ChangePlistFlg. The save paths (tab click, mouse entering the list area,
 * the name box losing focus or getting Enter, the Save button) build a new PlaylistPattern from
 * EditNo, EditName, EditVolume and EditStepList and pass it to SetPlaylist, with 0 for chime or 1
 * for BGM. Preview playback runs PlayTask on a thread-pool thread that walks EditStepList and
 * polls PlayInstruct, which the UI buttons set, so most edit handlers call PlayStop first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using DTDR_Next.model;
using DTDR_Next.Control;
using DTDR_Next.utl;
using DTDR_Next.vm;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// Playlist.xaml 
    /// </summary>
    public partial class Playlist : UserControl, INotifyPropertyChanged, IOverlayDark
    {
        /// <summary>
        /// Raised through NotifyPropertyChanged. The constructor makes this control its own
        /// DataContext, so bindings to EditName, EditVolume and EditNo refresh when their setters
        /// run.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name, so a call from the EditName setter
        /// raises the event for "EditName" without passing a string.
        /// </summary>
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region "プロパティ" -------------------------------------------

        /// <summary>
        /// Gap values for the blank-control editor. The BlankCtrl handlers copy a step's BlankMin,
        /// BlankSec and BlankMS here, and the SaveBlank handlers write them back. These are plain
        /// auto-properties, so setting them raises no PropertyChanged.
        /// </summary>
        public int EditMin { get; set; }
        public int EditSec { get; set; }
        public int EditMS { get; set; }

        /// <summary>
        /// Each constructor run overwrites this with the newest control.
        /// </summary>
        public static Playlist? Instance { get; private set; } = null;

        private MainViewModel _MainVM;          //メインViewModel
        private PlaylistViewModel _PlaylistVM;  //Playlist用ViewModel
        /// <summary>
        /// Created only by DispPlaylistInfo_Loaded, and only when the chime edit grid already has a
        /// nonzero height. Until then it stays null.
        /// </summary>
        private SyncDataGridScroll? ScrollSynchronizer = null;
        /// <summary>
        /// Working copy of the steps of the pattern being edited. The CurrentCellChanged handlers
        /// replace it with fresh clones each time another pattern is opened. They bind the same
        /// instance to both the edit grid and the delete grid of the tab, so a change made through
        /// one grid shows in the other. Saving copies its contents into a new PlaylistPattern.
        /// </summary>
        private ObservableCollection<PlaylistStep>? EditStepList;
        private string _EditName = "";
        private int _EditVolume = 0;
        /// <summary>
        /// Id of the pattern open in the edit area, where 0 means none. Handlers that write _EditNo
        /// directly raise no notification, while writes through EditNo do. SaveBgmPatternBtn_Click
        /// treats Id n as list row n - 1.
        /// </summary>
        private int _EditNo = 0;
        /// <summary>
        /// Copy state for chime paste, where -1 means nothing is copied. Only the source Id, name
        /// and volume are captured at copy time. The steps are read from the source pattern when
        /// paste runs, so step edits saved in between are carried over.
        /// </summary>
        private int ChimeCopyId = -1;
        private string ChimeCopyName = "";
        private int ChimeCopyVol = -1;
        /// <summary>
        /// BGM counterpart of the chime copy state, with the same -1 meaning and the same late read
        /// of steps.
        /// </summary>
        private int BgmCopyId = -1;
        private string BgmCopyName = "";
        private int BgmCopyVol = -1;
        /// <summary>
        /// Last tab index handled by TabControl_SelectionChanged. Starting at -1 makes the first
        /// call run its reset.
        /// </summary>
        private int SelectTab = -1;
        /// <summary>
        /// Shared output device. PlayTask replaces it with a new instance at start, PlaySubTask
        /// disposes it after each step, and PlayTask's finally block sets it to null, which
        /// PlayStop reads as no playback running.
        /// </summary>
        NAudio.Wave.WaveOut wout = new NAudio.Wave.WaveOut();
        /// <summary>
        /// Passed as int to SavePtnNoDialog, which maps SAVE_TYPE_CHIME to list 0 and SAVE_TYPE_BGM
        /// to list 1.
        /// </summary>
        private enum SAVE_TYPE
        {
            SAVE_TYPE_CHIME, SAVE_TYPE_BGM,
        }

        /// <summary>
        /// Name shown in the edit area's name box. The save paths check it with CheckMojiCode and
        /// restore the stored name through getPlistName when the check fails.
        /// </summary>
        public string EditName
        {
            get { return _EditName; }
            set { _EditName = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Volume of the open pattern, copied into each saved PlaylistPattern.
        /// </summary>
        public int EditVolume
        {
            get { return _EditVolume; }
            set { _EditVolume = value; NotifyPropertyChanged(); }
        }
        public int EditNo
        {
            get { return _EditNo; }
            set { _EditNo = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Commands for the playback thread, stored as int in PlayInstruct. INIT is only the value
        /// before the first Play, and PLAY means keep going. PlaySubTask resets NEXT and REVERSE
        /// back to PLAY once it has acted on them, while STOP is left in place.
        /// </summary>
        private enum PLAY_ACTION
        {
            INIT, PLAY, STOP, NEXT, REVERSE,
        }
        #endregion

        public Playlist()
        {
            InitializeComponent();
            Instance = this;

            _MainVM = MainViewModel.Instance;
            _PlaylistVM = PlaylistViewModel.Instance;
            // Both edit areas start hidden. The CurrentCellChanged handlers show the area for the
            // grid the user works in.
            CanvasBgmInfo.Visibility = Visibility.Hidden;
            CanvasChimeInfo.Visibility = Visibility.Hidden;

            // XAML bindings on this page resolve against the control's own properties. The
            // exceptions are the three header buttons, which are bound to the main view model.
            this.DataContext = this;

            HomeBtn.DataContext = _MainVM;
            SaveBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;

            // Lets the playlist view model call LoadAudioList on this view.
            _PlaylistVM.ViewsideAction = LoadAudioList;
            _EditNo = 0;
        }

        /// <summary>
        /// サブ画面から戻ってきた場合に一覧が最新になるように再設定する
        /// </summary>
        private void LoadAudioList()
        {
            // Stops preview playback before the working copy is touched, since the playback thread
            // reads EditStepList.
            PlayStop();
            PlaylistStep? tmp = null;
            if (TabChimeList.IsSelected)
            {
                tmp = DataGridPlayListEditChime.SelectedItem as PlaylistStep;
            }
            else
            {
                tmp = DataGridPlayListEditBgm.SelectedItem as PlaylistStep;
            }
            // Clears the file reference of the selected step in the active tab. With Id 0 and
            // TmpPlayName null, PlayTask treats the step as unset and skips it, and the grid shows
            // an empty file name. Nothing happens when no step is selected.
            if (tmp != null)
            {
                tmp.Id = 0;
                tmp.FileName = "";
                tmp.TmpPlayName = null;
            }
        }

        /// <summary>
        /// 編集領域ができたら、ﾌｫｰｸｽ制御
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispPlaylistInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // The four grids are synchronized only after the edit area has been laid out. A zero
            // height means the area is not shown yet, and no synchronizer is created.
            if (0 < DataGridPlayListEditChime.ActualHeight)
            {
                List<DataGrid> syncDataGrids = new List<DataGrid>();
                syncDataGrids.Add(DataGridPlayListEditChime);
                syncDataGrids.Add(DataGridPlayListDeleteChime);
                syncDataGrids.Add(DataGridPlayListEditBgm);
                syncDataGrids.Add(DataGridPlayListDeleteBgm);
                ScrollSynchronizer = new SyncDataGridScroll(syncDataGrids, Orientation.Vertical);
            }
        }

        /// <summary>
        /// プレイリスト編集開始時のデータ読み込みと編集対象プレイリスト名を表示する設定
        /// ※コントロールのDataContextをViewModelに設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks this page as the one shown and syncs the step bar's radio button to it.
            _MainVM.ShownPageType = "PLAYLIST";
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);
            // Refreshes FileName and TmpPlayName of every stored step from AudioFileViewModel.
            // Chime steps pass Type - 1 as the file kind, so Type 1 becomes 0 and Type 2 becomes
            // 1, the same codes SelectFileBtn_Click uses. BGM steps always pass 2. A step with no
            // matching file keeps the names it already had.
            foreach (PlaylistPattern p in _MainVM.PlaylistPatternListChime)
            {
                foreach (PlaylistStep s in p.StepList)
                {
                    AudioFileList? file = AudioFileViewModel.Instance.GetFileInfo(s.Type - 1, s.Id, s.Preset, s.SrcFolder, false);
                    //該当データがあれば、名前をセット
                    if (file != null)
                    {
                        s.FileName = file.Name;
                        s.TmpPlayName = file.FileName;
                    }
                }
            }
            foreach (PlaylistPattern p in _MainVM.PlaylistPatternListBgm)
            {
                foreach (PlaylistStep s in p.StepList)
                {
                    AudioFileList? file = AudioFileViewModel.Instance.GetFileInfo(2, s.Id, s.Preset, s.SrcFolder, false);
                    //該当データがあれば、名前をセット
                    if (file != null)
                    {
                        s.FileName = file.Name;
                        s.TmpPlayName = file.FileName;
                    }
                }
            }

            // Starts on the chime tab with no pattern open. EditNo is reset and both edit areas
            // are hidden, so the first CurrentCellChanged reloads the working copy.
            TabChimeList.IsSelected = true;
            DataGridChimePlayList.SelectedIndex = -1;
            _EditNo = 0;
            CanvasChimeInfo.Visibility = Visibility.Hidden;
            CanvasBgmInfo.Visibility = Visibility.Hidden;

            DataGridChimePlayList.ItemsSource = _MainVM.PlaylistPatternListChime;
            DataGridBgmPlayList.ItemsSource = _MainVM.PlaylistPatternListBgm;
            // Focus is set later through the dispatcher, after the grids have their items.
            InitDisp();
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト編集開始");
        }

        //画面初期化（フォーカス制御）
        private void InitDisp()
        {
            //DataGridはDispatcherPriority.Loadedだと挙動がおかしくなるのでApplicationIdleにしている
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Selects the first pattern row when nothing is selected, then puts keyboard focus
                // on the first selected cell.
                if (DataGridChimePlayList.SelectedIndex == -1)
                {
                    DataGridChimePlayList.SelectedIndex = 0;
                }
                DataGridUtility.SetFocusToCell(DataGridChimePlayList.SelectedCells[0]);
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// 音源/アナウンスファイルの選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectFileBtn_Click(object sender, RoutedEventArgs e)
        {
            int FileType = 0;              //0:effect, 1:announce, 2:bgm
            PlaylistStep? editTarget = null;
            // Stops preview before the dialog can change the step being played.
            PlayStop();
            //チャイムかアナウンスか
            if (TabChimeList.IsSelected)
            {
                FileType = 0;
                // Returns without opening the dialog when no step row is selected.
                if (DataGridPlayListEditChime.SelectedItem == null)
                {
                    return;
                }
                //選択中のステップを取得
                PlaylistStep? target = DataGridPlayListEditChime.SelectedItem as PlaylistStep;
                if (target != null)
                {
                    editTarget = target;
                    // A chime-tab step of Type 2 picks from announce files (kind 1). Any other
                    // chime-tab type keeps kind 0, effect files.
                    if (editTarget.Type == 2)
                    {
                        FileType = 1;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                // The BGM tab always uses kind 2.
                FileType = 2;
                //選択中のステップを取得
                if (DataGridPlayListEditBgm.SelectedItem == null)
                {
                    return;
                }
                editTarget = DataGridPlayListEditBgm.SelectedItem as PlaylistStep;
            }
            // IsOK is read right after Show returns, so the selection is applied only when the
            // dialog reports OK.
            SelectAudio selAudio = new SelectAudio(FileType, 0, 1, 1, false, false);
            selAudio.Owner = _MainVM.MainOwner;
            DialogHelper.Show(selAudio);
            if (selAudio.IsOK)
            {
                //変更されていたら保存
                if (editTarget != null)
                {
                    // Preset, Id and SrcFolder are written to the working-copy step as soon as the
                    // dialog reports OK. FileName, TmpPlayName and ChangePlistFlg are updated only
                    // when the file lookup finds the chosen file.
                    editTarget.Preset = selAudio.Preset;
                    editTarget.Id = selAudio.selectFile;
                    editTarget.SrcFolder = selAudio.FileFolder;
                    AudioFileList? selFile = AudioFileViewModel.Instance.GetFileInfo(FileType, editTarget.Id, editTarget.Preset, editTarget.SrcFolder, false);
                    if (selFile != null)
                    {
                        editTarget.FileName = selFile.Name;
                        editTarget.TmpPlayName = selFile.FileName;
                        _MainVM.ChangePlistFlg = true;
                    }
                }
            }
        }
        #region "プレイリスト編集" -------------------------------------------
        /// <summary>
        /// チャイムプレイリストのコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChimeListCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copy works on the list grid's CurrentItem, the row holding the current cell, and
            // records the source's Id, name and volume. With no current row, the copy state is
            // cleared.
            PlaylistPattern? target = DataGridChimePlayList.CurrentItem as PlaylistPattern;
            if (target != null)
            {
                ChimeCopyId = target.Id;
                ChimeCopyName = target.Name;
                ChimeCopyVol = target.Volume;
                _PlaylistVM.ChimeCopyFlgSet();
            }
            else
            {
                ChimeCopyId = -1;
            }
        }

        /// <summary>
        /// チャイムプレイリストの貼り付け
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChimeListPasteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Paste does nothing when nothing was copied, when no row is current, or when the
            // current row is the copied pattern itself.
            if (ChimeCopyId != -1)
            {
                PlaylistPattern? target = DataGridChimePlayList.CurrentItem as PlaylistPattern;
                if (target != null && target.Id != ChimeCopyId)
                {
                    // The target's stored steps are cleared first. A new pattern then keeps the
                    // target's Id but takes the copied name and volume. Each source step is
                    // rebuilt as a new PlaylistStep. Example: copying pattern 3 onto pattern 5
                    // gives pattern 5 the name and volume of pattern 3 and a rebuilt step for each
                    // of its steps.
                    _MainVM.GetPlaylistChimeStep(target.Id).Clear();
                    PlaylistPattern newInfo = new PlaylistPattern(target.Id, ChimeCopyName);
                    ObservableCollection<PlaylistStep> editStep = _MainVM.GetPlaylistChimeStep(ChimeCopyId);
                    newInfo.Volume = ChimeCopyVol;
                    newInfo.Id = target.Id;
                    foreach (PlaylistStep s in editStep)
                    {
                        PlaylistStep addStep = new PlaylistStep(s.No, s.Type, s.SrcFolder, s.Preset, s.Id, s.Volume,
                                                    s.BlankMin, s.BlankSec, s.BlankMS);
                        addStep.FileName = s.FileName;
                        addStep.TmpPlayName = s.TmpPlayName;
                        newInfo.AddStep(addStep);
                    }
                    // List 0 is the chime list. Resetting EditNo and hiding the edit area make the
                    // next CurrentCellChanged reload the working copy from the pasted data.
                    _MainVM.SetPlaylist(0, newInfo);
                    _MainVM.ChangePlistFlg = true;
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "チャイムプレイリストコピー");
                    EditNo = 0;
                    CanvasChimeInfo.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// チャイムプレイリストの削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChimeListDelBtn_Click(object sender, RoutedEventArgs e)
        {
            PlaylistPattern? target = DataGridChimePlayList.CurrentItem as PlaylistPattern;
            if (target != null)
            {
                // Deleting a pattern keeps its Id but empties its steps and name and sets volume
                // 8, the same defaults DelChimePatternBtn_Click writes.
                target.DelStep();
                target.Name = "";
                target.Volume = 8;
                _MainVM.SetPlaylist(0, target);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト削除C_" + target.Id);
                _MainVM.ChangePlistFlg = true;
                // With EditNo 0 and the area hidden, reopening any pattern reloads it from the
                // stored data.
                _EditNo = 0;
                CanvasChimeInfo.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// BGMプレイリストのコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgmListCopyBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // BGM copy, paste and delete are wired to PreviewMouseDown, so they run on the
            // tunneling mouse press rather than on Click. Otherwise they mirror the chime
            // handlers, using list 1.
            PlaylistPattern? target = DataGridBgmPlayList.CurrentItem as PlaylistPattern;
            if (target != null)
            {
                BgmCopyId = target.Id;
                BgmCopyName = target.Name;
                BgmCopyVol = target.Volume;
                _PlaylistVM.BgmCopyFlgSet();
            }
            else
            {
                BgmCopyId = -1;
            }
        }

        /// <summary>
        /// BGMプレイリストの貼り付け
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgmListPasteBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (BgmCopyId != -1)
            {
                PlaylistPattern? target = DataGridBgmPlayList.CurrentItem as PlaylistPattern;
                if (target != null && target.Id != BgmCopyId)
                {
                    // Same sequence as chime paste, stored with SetPlaylist list 1.
                    _MainVM.GetPlaylistBgmStep(target.Id).Clear();
                    PlaylistPattern newInfo = new PlaylistPattern(target.Id, BgmCopyName);
                    ObservableCollection<PlaylistStep> editStep = _MainVM.GetPlaylistBgmStep(BgmCopyId);
                    newInfo.Volume = BgmCopyVol;
                    newInfo.Id = target.Id;
                    foreach (PlaylistStep s in editStep)
                    {
                        PlaylistStep addStep = new PlaylistStep(s.No, s.Type, s.SrcFolder, s.Preset, s.Id, s.Volume,
                                                s.BlankMin, s.BlankSec, s.BlankMS);
                        addStep.FileName = s.FileName;
                        addStep.TmpPlayName = s.TmpPlayName;
                        newInfo.AddStep(addStep);
                    }
                    _MainVM.SetPlaylist(1, newInfo);
                    _MainVM.ChangePlistFlg = true;
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "BGMプレイリストコピー");
                    EditNo = 0;
                    CanvasBgmInfo.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// BGMプレイリストの削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgmListDelBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaylistPattern? target = DataGridBgmPlayList.CurrentItem as PlaylistPattern;
            if (target != null)
            {
                // Resets the BGM pattern in place to no steps, an empty name and volume 8.
                target.DelStep();
                target.Name = "";
                target.Volume = 8;
                _MainVM.SetPlaylist(1, target);
                _MainVM.ChangePlistFlg = true;
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト削除B_" + target.Id);
                CanvasBgmInfo.Visibility = Visibility.Hidden;
                _EditNo = 0;
            }
        }

        /// <summary>
        /// チャイムプレイリスト編集エリアの編集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridChime_CurrentCellChanged(object sender, EventArgs e)
        {
            string name;
            int vol;
            // Every current-cell change shows the chime edit area, hides the BGM one and stops
            // preview first.
            AutoResetWaitCursor.Start();
            // Captured before the area is made visible, so it tells whether the edit area was
            // closed before this call.
            Visibility tmpDispFlg = CanvasChimeInfo.Visibility;
            CanvasBgmInfo.Visibility = Visibility.Hidden;
            CanvasChimeInfo.Visibility = Visibility.Visible;
            PlayStop();
            PlaylistPattern? target = DataGridChimePlayList.CurrentItem as PlaylistPattern;
            if (target != null)
            {
                //編集ボタンを押した場面の場合と、NOが変わった場合と、編集領域開始時で変わっている場合を検出
                if (target.Id != EditNo || tmpDispFlg == Visibility.Hidden)
                {
                    // Reloads only when a different pattern became current or the area had been
                    // hidden. Moving between cells of the open pattern keeps the unsaved working
                    // copy.
                    name = target.Name;
                    vol = target.Volume;
                    // Steps are cloned into a new collection, so add, move and delete act on the
                    // clones. The stored pattern changes only when a save path calls SetPlaylist.
                    ObservableCollection<PlaylistStep> editStep = _MainVM.GetPlaylistChimeStep(target.Id);
                    EditStepList = new ObservableCollection<PlaylistStep>();
                    foreach (PlaylistStep s in editStep)
                    {
                        PlaylistStep addStep = new PlaylistStep(s.No, s.Type, s.SrcFolder, s.Preset, s.Id, s.Volume,
                                                    s.BlankMin, s.BlankSec, s.BlankMS);
                        addStep.FileName = s.FileName;
                        addStep.TmpPlayName = s.TmpPlayName;
                        EditStepList.Add(addStep);
                    }
                    DataGridPlayListEditChime.ItemsSource = EditStepList;
                    DataGridPlayListDeleteChime.ItemsSource = EditStepList;
                    // Set through the properties so the name box, volume and number bindings
                    // update.
                    EditNo = target.Id;
                    EditName = name;
                    EditVolume = vol;
                }
            }
        }

        /// <summary>
        /// BGMプレイリスト編集エリアの編集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridBgm_CurrentCellChanged(object sender, EventArgs e)
        {
            string name;
            int vol;
            AutoResetWaitCursor.Start();
            // BGM version of the same reload rule used by DataGridChime_CurrentCellChanged.
            Visibility tmpDispFlg = CanvasBgmInfo.Visibility;
            CanvasChimeInfo.Visibility = Visibility.Hidden;
            CanvasBgmInfo.Visibility = Visibility.Visible;
            PlayStop();
            PlaylistPattern? target = DataGridBgmPlayList.CurrentItem as PlaylistPattern;
            if (target != null)
            {
                //編集ボタンを押した場面の場合と、編集対象パターンが切り替わる場合と、編集領域開始時で変わっている場合を検出
                if (target.Id != EditNo || tmpDispFlg == Visibility.Hidden)
                {
                    name = target.Name;
                    vol = target.Volume;
                    // Clones from the BGM list and binds the clones to the BGM edit and delete
                    // grids.
                    ObservableCollection<PlaylistStep> editStep = _MainVM.GetPlaylistBgmStep(target.Id);
                    EditStepList = new ObservableCollection<PlaylistStep>();
                    foreach (PlaylistStep s in editStep)
                    {
                        PlaylistStep addStep = new PlaylistStep(s.No, s.Type, s.SrcFolder, s.Preset, s.Id, s.Volume,
                                                s.BlankMin, s.BlankSec, s.BlankMS);
                        addStep.FileName = s.FileName;
                        addStep.TmpPlayName = s.TmpPlayName;
                        EditStepList.Add(addStep);
                    }
                    DataGridPlayListEditBgm.ItemsSource = EditStepList;
                    DataGridPlayListDeleteBgm.ItemsSource = EditStepList;
                    EditNo = target.Id;
                    EditName = name;
                    EditVolume = vol;
                }
            }
        }

        /// <summary>
        /// プレイリストのステップ数を増やして再表示（保存前）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddChimeStepBtn_Click(object sender, RoutedEventArgs e)
        {
            // Adds a blank step, capped at 100 steps, and at the cap the click does nothing. The
            // new step has Type 1, SrcFolder 0, Preset 1, Id 0, volume 8 and no gap, so playback
            // skips it until a file is chosen.
            PlayStop();
            if (EditStepList.Count < 100)
            {
                int index = DataGridPlayListEditChime.SelectedIndex;
                PlaylistStep? addStep;
                //選択が行われていない場合は、最後尾に追加する
                if (index == -1)
                {
                    // With no selection the step is appended. No is 1-based, so a list of 4 steps
                    // gets No 5.
                    addStep = new PlaylistStep(EditStepList.Count + 1, 1, 0, 1, 0, 8, 0, 000, 0);
                    EditStepList.Add(addStep);
                    //スクロールしてフォーカス
                    DataGridUtility.FocusAndScrollToLastItem(DataGridPlayListEditChime);
                }
                //選択行の次に追加する
                else
                {
                    // Inserts after the selected row. Row index i holds No i + 1, so the new step
                    // gets index + 2, and every later step's No is raised by one. Example: with No
                    // 1 to 5 and row 1 selected, the new step goes to row 2 as No 3, and the old
                    // No 3 to 5 become 4 to 6.
                    addStep = new PlaylistStep(index + 2, 1, 0, 1, 0, 8, 0, 000, 0);
                    EditStepList.Insert(index + 1, addStep);
                    for (int i = index + 2; i < EditStepList.Count; i++)
                    {
                        EditStepList[i].No++;
                    }
                    //スクロールしてフォーカス
                    DataGridUtility.FocusAndScrollToItem(DataGridPlayListEditChime, index + 1);
                }
                _MainVM.ChangePlistFlg = true;
            }
        }

        /// <summary>
        /// プレイリストのステップ数を増やして再表示（保存前）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBgmStepBtn_Click(object sender, RoutedEventArgs e)
        {
            // BGM version of AddChimeStepBtn_Click. New steps get Type 3, which PlayTask maps to
            // the bgm folders.
            PlayStop();
            if (EditStepList.Count < 100)
            {
                int index = DataGridPlayListEditBgm.SelectedIndex;
                PlaylistStep? addStep;
                //選択が行われていない場合は、最後尾に追加する
                if (index == -1)
                {
                    addStep = new PlaylistStep(EditStepList.Count + 1, 3, 0, 1, 0, 8, 0, 000, 0);
                    EditStepList.Add(addStep);
                    //スクロールしてフォーカス
                    DataGridUtility.FocusAndScrollToLastItem(DataGridPlayListEditBgm);
                }
                else
                {
                    addStep = new PlaylistStep(index + 2, 3, 0, 1, 0, 8, 0, 000, 0);
                    EditStepList.Insert(index + 1, addStep);
                    for (int i = index + 2; i < EditStepList.Count; i++)
                    {
                        EditStepList[i].No++;
                    }
                    //スクロールしてフォーカス
                    DataGridUtility.FocusAndScrollToItem(DataGridPlayListEditBgm, index + 1);
                }
                _MainVM.ChangePlistFlg = true;
            }
        }

        /// <summary>
        /// BGMの編集中ファイルを保存
        /// </summary>
        private bool SaveBgmPatternBtn_Click()
        {
            // Called directly by TabPlaylist_PreviewMouseDown rather than as a button event. It
            // returns false only when the name fails CheckMojiCode: the stored name is restored,
            // an error window is shown modally and nothing is saved. With no pattern open (EditNo
            // 0), it returns true without saving.
            if (0 < _EditNo)
            {
                if (!CharacterCode.CheckMojiCode(_EditName))
                {
                    EditName = getPlistName();
                    MessageWindow wnd = new MessageWindow("エラー", "プレイリスト名に使用できない文字が含まれています。", (int)MESSAGE_BOX_TYPE.OK);
                    wnd.Owner = _MainVM.MainOwner;                                      //オーナー設定
                    wnd.ShowDialog();
                    return false;
                }
                // The field takes the value CheckMojiLength returns for a limit argument of 16.
                // Writing the field directly raises no notification.
                _EditName = CharacterCode.CheckMojiLength(_EditName, 16);
                PlaylistPattern newInfo = new PlaylistPattern(_EditNo, _EditName);
                newInfo.Volume = EditVolume;
                newInfo.Id = _EditNo;
                // Steps are added in working-copy order, so their No values are saved as edited.
                foreach (PlaylistStep step in EditStepList)
                {
                    newInfo.AddStep(step);
                }
                _MainVM.SetPlaylist(1, newInfo);
                // Re-selects the saved pattern in the BGM list, treating Id n as row n - 1, and
                // focuses its first cell.
                DataGridBgmPlayList.SelectedIndex = _EditNo - 1;
                DataGridUtility.SetFocusToCell(DataGridBgmPlayList.SelectedCells[0]);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト保存B_" + _EditNo);
            }
            return true;
        }

        /// <summary>
        /// BGMの編集中ファイルを削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelBgmPatternBtn_Click(object sender, RoutedEventArgs e)
        {
            // Kept before EditNo is reset so the log names the deleted pattern. The stored pattern
            // is replaced by one with the same Id, an empty name, volume 8 and no steps.
            int delNo = _EditNo;
            PlaylistPattern newInfo = new PlaylistPattern(_EditNo, "");
            newInfo.Volume = 8;
            newInfo.Id = _EditNo;
            _MainVM.SetPlaylist(1, newInfo);
            _MainVM.ChangePlistFlg = true;
            CanvasBgmInfo.Visibility = Visibility.Hidden;
            EditNo = 0;
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト削除B_" + delNo);
        }

        /// <summary>
        /// BGMプレイリストのステップを削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelBgmStepBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removes the step that is current in the delete grid, found by its No in the working
            // copy, then closes the gap in numbering. Example: deleting No 3 of 5 leaves No 1, 2,
            // 4, 5, and the loop turns 4 and 5 into 3 and 4.
            PlayStop();
            int flg = 0;
            if (DataGridPlayListDeleteBgm.CurrentItem != null)
            {
                PlaylistStep? selSte = DataGridPlayListDeleteBgm.CurrentItem as PlaylistStep;
                if (selSte != null)
                {
                    int delNo = selSte.No;
                    // The loop breaks right after Remove, so the collection is not enumerated
                    // after it changes.
                    foreach (PlaylistStep s in EditStepList)
                    {
                        if (s.No == delNo)
                        {
                            EditStepList.Remove(s);
                            flg = 1;
                            break;
                        }
                    }
                    // No step with that No means nothing changed, so ChangePlistFlg is left as it
                    // was.
                    if (flg == 0)
                    {
                        return;
                    }
                    //行番号更新
                    for (int i = 0; i < EditStepList.Count; i++)
                    {
                        if (delNo < EditStepList[i].No)
                        {
                            EditStepList[i].No--;
                        }
                    }
                    _MainVM.ChangePlistFlg = true;
                }
            }
        }

        /// <summary>
        /// BGMのステップを前に移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveUpBgmStemBtn_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected step one row up by swapping No values with its neighbour.
            // Example: selected row 2 holds No 3. The step with No 2 becomes No 3, the selected
            // step becomes No 2 and is reinserted at row 1, and the selection follows it. Row 0
            // cannot move up.
            PlayStop();
            if (DataGridPlayListEditBgm.SelectedItem != null)
            {
                PlaylistStep? selSte = DataGridPlayListEditBgm.SelectedItem as PlaylistStep;
                if (selSte != null)
                {
                    int idx = DataGridPlayListEditBgm.SelectedIndex;
                    if (0 < idx)
                    {
                        EditStepList.Remove(selSte);
                        foreach (PlaylistStep s in EditStepList)
                        {
                            if (s.No == selSte.No - 1)
                            {
                                s.No++;
                                break;
                            }
                        }
                        selSte.No--;
                        EditStepList.Insert(idx - 1, selSte);
                        DataGridPlayListEditBgm.SelectedIndex = idx - 1;
                        DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditBgm);
                        _MainVM.ChangePlistFlg = true;
                    }
                }
            }
        }

        /// <summary>
        /// BGMのステップを後ろに移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveDownBgmStemBtn_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the move-up handler. The step with the next No is lowered by one, the
            // selected step is raised by one and reinserted one row later. The last row cannot
            // move down.
            PlayStop();
            if (DataGridPlayListEditBgm.SelectedItem != null)
            {
                PlaylistStep? selSte = DataGridPlayListEditBgm.SelectedItem as PlaylistStep;
                if (selSte != null)
                {
                    int idx = DataGridPlayListEditBgm.SelectedIndex;
                    if ((idx + 1) < EditStepList.Count)
                    {
                        EditStepList.Remove(selSte);
                        foreach (PlaylistStep s in EditStepList)
                        {
                            if (s.No == (selSte.No + 1))
                            {
                                s.No--;
                                break;
                            }
                        }
                        selSte.No++;
                        EditStepList.Insert(idx + 1, selSte);
                        DataGridPlayListEditBgm.SelectedIndex = idx + 1;
                        DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditBgm);
                        _MainVM.ChangePlistFlg = true;
                    }
                }
            }
        }

        /// <summary>
        /// 無音制御ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgmBlankCtrlBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the selected step's gap into EditMin, EditSec and EditMS. With no selection
            // they keep their previous values.
            PlaylistStep? tmp = DataGridPlayListEditBgm.SelectedValue as PlaylistStep;
            if (tmp != null)
            {
                EditMin = tmp.BlankMin;
                EditSec = tmp.BlankSec;
                EditMS = tmp.BlankMS;
            }
        }

        /// <summary>
        /// 現在の無音制御を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveBgmBlankBtn_Click(object sender, RoutedEventArgs e)
        {
            // Writes the edited gap back into the working-copy step only. The stored pattern
            // changes when a save path runs.
            PlaylistStep? tmp = DataGridPlayListEditBgm.SelectedValue as PlaylistStep;
            if (tmp != null)
            {
                tmp.BlankMin = EditMin;
                tmp.BlankSec = EditSec;
                tmp.BlankMS = EditMS;
                _MainVM.ChangePlistFlg = true;
            }
        }

        /// <summary>
        /// チャイムの編集中ファイルを保存
        /// </summary>
        private bool SaveChimePatternBtn_Click()
        {
            // Chime counterpart of SaveBgmPatternBtn_Click, using list 0. It does not reselect the
            // list row afterwards.
            if (0 < _EditNo)
            {
                if (!CharacterCode.CheckMojiCode(_EditName))
                {
                    EditName = getPlistName();
                    MessageWindow wnd = new MessageWindow("エラー", "プレイリスト名に使用できない文字が含まれています。", (int)MESSAGE_BOX_TYPE.OK);
                    wnd.Owner = _MainVM.MainOwner;                                      //オーナー設定
                    wnd.ShowDialog();
                    return false;
                }
                _EditName = CharacterCode.CheckMojiLength(_EditName, 16);
                PlaylistPattern newInfo = new PlaylistPattern(_EditNo, _EditName);
                newInfo.Volume = EditVolume;
                newInfo.Id = _EditNo;
                foreach (PlaylistStep step in EditStepList)
                {
                    newInfo.AddStep(step);
                }
                _MainVM.SetPlaylist(0, newInfo);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト保存C_" + _EditNo);
            }
            return true;
        }

        /// <summary>
        /// チャイムの編集中ファイルを削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelChimePatternBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same reset as DelBgmPatternBtn_Click, applied to the chime list.
            int delNo = _EditNo;
            PlaylistPattern newInfo = new PlaylistPattern(_EditNo, "");
            newInfo.Volume = 8;
            newInfo.Id = _EditNo;
            _MainVM.SetPlaylist(0, newInfo);
            _MainVM.ChangePlistFlg = true;
            CanvasChimeInfo.Visibility = Visibility.Hidden;
            EditNo = 0;
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト削除C_" + delNo);
        }

        /// <summary>
        /// チャイムプレイリストのステップを削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelChimeStepBtn_Click(object sender, RoutedEventArgs e)
        {
            // Chime version of DelBgmStepBtn_Click. Delete-by-No and renumbering work the same
            // way.
            PlayStop();
            int flg = 0;
            PlaylistStep? selSte = DataGridPlayListDeleteChime.CurrentItem as PlaylistStep;
            if (selSte != null)
            {
                int delNo = selSte.No;
                foreach (PlaylistStep s in EditStepList)
                {
                    if (s.No == delNo)
                    {
                        EditStepList.Remove(s);
                        flg = 1;
                        break;
                    }
                }
                if (flg == 0)
                {
                    return;
                }
                //行番号更新
                for (int i = 0; i < EditStepList.Count; i++)
                {
                    if (delNo < EditStepList[i].No)
                    {
                        EditStepList[i].No--;
                    }
                }
                _MainVM.ChangePlistFlg = true;
            }
        }

        /// <summary>
        /// チャイムのステップを前に移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveUpChimeStemBtn_Click(object sender, RoutedEventArgs e)
        {
            // Chime version of the move-up swap in MoveUpBgmStemBtn_Click.
            PlayStop();
            PlaylistStep? selSte = DataGridPlayListEditChime.SelectedItem as PlaylistStep;
            if (selSte != null)
            {
                int idx = DataGridPlayListEditChime.SelectedIndex;
                if (0 < idx)
                {
                    EditStepList.Remove(selSte);
                    foreach (PlaylistStep s in EditStepList)
                    {
                        if (s.No == selSte.No - 1)
                        {
                            s.No++;
                            break;
                        }
                    }
                    selSte.No--;
                    EditStepList.Insert(idx - 1, selSte);
                    DataGridPlayListEditChime.SelectedIndex = idx - 1;
                    DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditChime);
                    _MainVM.ChangePlistFlg = true;
                }
            }
        }

        /// <summary>
        /// チャイムのステップを後ろに移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveDownChimeStemBtn_Click(object sender, RoutedEventArgs e)
        {
            // Chime version of the move-down swap, with the last row unable to move.
            PlayStop();
            PlaylistStep? selSte = DataGridPlayListEditChime.SelectedItem as PlaylistStep;
            if (selSte != null)
            {
                int idx = DataGridPlayListEditChime.SelectedIndex;
                if ((idx + 1) < EditStepList.Count)
                {
                    EditStepList.Remove(selSte);
                    foreach (PlaylistStep s in EditStepList)
                    {
                        if (s.No == (selSte.No + 1))
                        {
                            s.No--;
                            break;
                        }
                    }
                    selSte.No++;
                    EditStepList.Insert(idx + 1, selSte);
                    DataGridPlayListEditChime.SelectedIndex = idx + 1;
                    DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditChime);
                    _MainVM.ChangePlistFlg = true;
                }
            }
        }

        /// <summary>
        /// チャイム無音制御ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChimeBlankCtrlBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the gap of the selected chime step into the editor properties.
            PlaylistStep? tmp = DataGridPlayListEditChime.SelectedValue as PlaylistStep;
            if (tmp != null)
            {
                EditMin = tmp.BlankMin;
                EditSec = tmp.BlankSec;
                EditMS = tmp.BlankMS;
            }
        }

        /// <summary>
        /// チャイム無音制御保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveChimeBlankBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stores the editor gap into the selected chime step of the working copy and marks the
            // playlists as changed.
            PlaylistStep? tmp = DataGridPlayListEditChime.SelectedValue as PlaylistStep;
            if (tmp != null)
            {
                tmp.BlankMin = EditMin;
                tmp.BlankSec = EditSec;
                tmp.BlankMS = EditMS;
                _MainVM.ChangePlistFlg = true;
            }
        }

        /// <summary>
        /// チャイムとアナウンスタブの切り替わり検出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so selection changes in the DataGrids
            // inside the tabs also arrive here. Comparing with SelectTab lets only a real tab
            // switch run the reset.
            if (SelectTab != TabPlaylist.SelectedIndex)
            {
                // Copy state is cleared in both the view model and the local fields, so a pattern
                // copied in one tab cannot be pasted in the other.
                _PlaylistVM.ChimeCopyFlgClear();
                _PlaylistVM.BgmCopyFlgClear();
                _PlaylistVM.PasteFlg = false;
                ChimeCopyId = -1;
                BgmCopyId = -1;
                SelectTab = TabPlaylist.SelectedIndex;
                if (TabChimeList.IsSelected)
                {
                    //フォーカスが外れるとタブ切り替え時の背景色が変になるので、再検索で再選択
                    DataGridBgmPlayList.SelectedIndex = 0;
                    // ScrollIntoView runs only when the list has rows, since it needs the item at
                    // index 0.
                    if (!DataGridBgmPlayList.Items.IsEmpty)
                    {
                        DataGridBgmPlayList.ScrollIntoView(DataGridBgmPlayList.Items.GetItemAt(0));
                    }
                    // EditNo is reset through the field, so the next pattern opened in the new tab
                    // is reloaded from stored data.
                    _EditNo = 0;
                    DataGridChimePlayList.SelectedIndex = 0;
                }
                else
                {
                    DataGridChimePlayList.SelectedIndex = 0;
                    if (!DataGridChimePlayList.Items.IsEmpty)
                    {
                        DataGridChimePlayList.ScrollIntoView(DataGridChimePlayList.Items.GetItemAt(0));
                    }
                    _EditNo = 0;
                    DataGridBgmPlayList.SelectedIndex = 0;
                }
            }
        }
        #endregion
        #region "再生処理" -------------------------------------------

        /// <summary>
        /// 再生ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            // Nothing plays when the working copy is empty.
            if (EditStepList.Count == 0)
            {
                return;
            }
            // Playback starts at the selected step of the active tab, and the play button is
            // swapped for the stop button.
            if (TabChimeList.IsSelected)
            {
                PlaySelectListNo = DataGridPlayListEditChime.SelectedIndex;
                ChimePlayBtn.Visibility = Visibility.Hidden;
                ChimeStopBtn.Visibility = Visibility.Visible;
            }
            else
            {
                PlaySelectListNo = DataGridPlayListEditBgm.SelectedIndex;
                BgmPlayBtn.Visibility = Visibility.Hidden;
                BgmStopBtn.Visibility = Visibility.Visible;
            }
            // With nothing selected, SelectedIndex is -1, so playback starts at row 0.
            if (PlaySelectListNo < 0)
            {
                PlaySelectListNo = 0;
            }
            // PLAY is set before the thread starts, so a STOP left over from an earlier run does
            // not end the new one at once.
            PlayInstruct = (int)PLAY_ACTION.PLAY;
            //再生スレッドを開始（awaitにするとUIがロックされる）
            Task.Run(() =>
            {
                PlayTask();
            });
        }
        /// <summary>
        /// Start row and command shared with the playback thread. UI handlers write them, and
        /// PlaySubTask polls PlayInstruct about every 10 ms.
        /// </summary>
        private int PlaySelectListNo = 0;
        private int PlayInstruct = (int)PLAY_ACTION.INIT;

        /// <summary>
        /// 再生停止ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayStopBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only posts the command. The playback thread notices it at its next poll, and
            // PlayTask's finally block restores the buttons.
            PlayInstruct = (int)PLAY_ACTION.STOP;
        }

        /// <summary>
        /// シーク 次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayNextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Skips to the next step. During playback the current file stops, and during a gap the
            // wait ends early.
            PlayInstruct = (int)PLAY_ACTION.NEXT;
        }

        /// <summary>
        /// シーク 前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayBackBtn_Click(object sender, RoutedEventArgs e)
        {
            // Steps back. During playback or a gap the position moves one step back, or replays
            // the first step when already at row 0.
            PlayInstruct = (int)PLAY_ACTION.REVERSE;
        }

        /// <summary>
        /// 再生サブスレッド
        /// </summary>
        /// <param name="i"></param>
        /// <param name="num"></param>
        /// <param name="RevFlg"></param>
        /// <param name="blank"></param>
        /// <returns></returns>
        private int PlaySubTask(ref int i, ref int num, ref bool RevFlg, int blank)
        {
            // Plays the reader already loaded into wout and moves the position for PlayTask. It
            // returns -1 when STOP was seen. Otherwise it returns 0 after changing i and num
            // together by +1 (finished or NEXT), -1 (REVERSE) or 0 (REVERSE at row 0). SeekFlg
            // records that playback was cut short, which skips the gap; blank is the number of 100
            // ms gap waits.
            bool SeekFlg = false;
            wout.Play();
            while (true)
            {
                // Waits in 10 ms steps until the device reports Playing. A STOP during this wait
                // stops the device and marks the step as cut short.
                Thread.Sleep(10);
                //再生開始まで待機
                if (wout.PlaybackState == NAudio.Wave.PlaybackState.Playing)
                {
                    break;
                }
                if (PlayInstruct == (int)PLAY_ACTION.STOP)
                {
                    SeekFlg = true;
                    wout.Stop();
                }
            }
            //（再生開始している場合のみ）この間にシークや停止ボタンが押される場合があるので待機。曲はファイルの最後までで終了する
            if (!SeekFlg)
            {
                // Polls every 10 ms while the file plays. The loop ends when the file reaches its
                // end or one of the commands below stops the device.
                while (wout.PlaybackState == NAudio.Wave.PlaybackState.Playing)
                {
                    Thread.Sleep(10);
                    if (PlayInstruct == (int)PLAY_ACTION.NEXT)
                    {
                        SeekFlg = true;
                        PlayInstruct = (int)PLAY_ACTION.PLAY;
                        wout.Stop();
                    }
                    if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                    {
                        PlayInstruct = (int)PLAY_ACTION.PLAY;
                        wout.Stop();
                        RevFlg = true;
                        SeekFlg = true;
                    }
                    if (PlayInstruct == (int)PLAY_ACTION.STOP)
                    {
                        SeekFlg = true;
                        wout.Stop();
                    }
                }
            }
            // The device is released after every step.
            wout.Dispose();
            //再生停止ボタンにより終了の場合終わる
            if (PlayInstruct == (int)PLAY_ACTION.STOP)
            {
                // -1 tells PlayTask to end the whole run.
                return -1;
            }
            
            //前戻しの場合、再生バックする
            if (RevFlg)
            {
                // Clears the flag, which PlayTask passes by ref, so the next step starts without a
                // pending reverse.
                RevFlg = false;
                //ステップ位置を戻す。シーク位置−１、行位置−１
                if (i != 0)
                {
                    i = i - 1;
                    num = num - 1;
                }
            }
            else
            {
                //バックでも次でもなく曲が終わったら、無音区間待機
                if (!SeekFlg)
                {
                    // Gap after a step that played to its end. blank counts 100 ms waits, so blank
                    // 25 waits up to 2.5 s. NEXT ends the gap and resets the command to PLAY,
                    // REVERSE ends it and is handled just below, and STOP ends the run.
                    for (int s = 0; s < blank; s++)
                    {
                        Thread.Sleep(100);
                        if (PlayInstruct == (int)PLAY_ACTION.NEXT)
                        {
                            PlayInstruct = (int)PLAY_ACTION.PLAY;
                            break;
                        }
                        if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                        {
                            break;
                        }
                        if (PlayInstruct == (int)PLAY_ACTION.STOP)
                        {
                            return -1;
                        }
                    }
                }

                //バック指示ならば戻す
                if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                {
                    // A REVERSE seen during or right after the gap moves back one step, unless
                    // already at row 0, and normal play resumes.
                    PlayInstruct = (int)PLAY_ACTION.PLAY;
                    if (i != 0)
                    {
                        i = i - 1;
                        num = num - 1;
                    }
                }
                else
                //通常再生中、次順に移動
                {
                    // Normal advance to the next step.
                    num = num + 1;
                    i = i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// チャイムプレイリスト再生処理
        /// </summary>
        private void PlayTask()
        {
            // Runs on a thread-pool thread and plays EditStepList from PlaySelectListNo to the
            // end. stepIndex indexes EditStepList and num is the row selected in the grid. The
            // skip branch and PlaySubTask always change both by the same amount, so stepIndex ==
            // num holds on every pass. Grid changes go through Dispatcher.Invoke because the controls
            // belong to the UI thread.
            int num = PlaySelectListNo;
            // A fresh device for each run, because PlaySubTask disposes the previous one.
            wout = new NAudio.Wave.WaveOut();
            bool RevFlg = false;
            int stepIndex = num;

            //リスト位置へシーク
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The grids are UI-thread objects, so selection is set through Dispatcher.Invoke,
                // which blocks this thread until the UI thread has done it.
                if (TabChimeList.IsSelected)
                {
                    DataGridPlayListEditChime.SelectedIndex = num;
                    DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditChime);
                }
                else
                {
                    DataGridPlayListEditBgm.SelectedIndex = num;
                    DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditBgm);
                }
            }));

            // The finally block restores the play button for every way out of the loop. That
            // includes the early returns for a missing resource, an oversized resource or STOP.
            try
            {
                //リストが続く限りループ
                while (stepIndex < EditStepList.Count)
                {
                    // The count is read again on each pass, so the loop ends once the position
                    // moves past the last step.
                    PlaylistStep s = EditStepList[stepIndex];
                    if (stepIndex == num)
                    {
                        string path = "";
                        //非設定時無視
                        if (s.Id < 1 || s.TmpPlayName == null)
                        {
                            // An unset step (Id below 1 or no file name) is skipped, and the
                            // selection moves past it without playing it or waiting its gap.
                            stepIndex++;
                            num++;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (TabChimeList.IsSelected)
                                {
                                    DataGridPlayListEditChime.SelectedIndex = num;
                                }
                                else
                                {
                                    DataGridPlayListEditBgm.SelectedIndex = num;
                                }
                            }));
                            continue;
                        }
                        //プリセットの場合、Resourcesから読み込む
                        else if (s.Preset == (int)PresetType.PRESET)
                        {
                            // Preset audio is looked up in the embedded resources by the file name
                            // without its extension. A missing resource ends the run.
                            path = s.TmpPlayName;
                            path = Path.GetFileNameWithoutExtension(path);
                            UnmanagedMemoryStream? stream = Properties.Resources.ResourceManager.GetStream(path, Properties.Resources.Culture);
                            if (stream == null)
                            {
                                return;
                            }
                            //メモリデータへ展開し、リソースストリームを即クローズ
                            byte[] byteData = new byte[stream.Length];
                            // The resource is copied into a byte array and closed. A resource
                            // longer than 50,000,000 bytes ends the run instead of playing.
                            stream.Read(byteData, 0, byteData.Length);
                            stream.Close();
                            if (50000000 < byteData.Length)
                            {
                                return;
                            }
                            using (MemoryStream tmpStream = new MemoryStream(byteData))
                            {
                                using (NAudio.Wave.WaveStream reader = new NAudio.Wave.WaveFileReader(tmpStream))
                                {
                                    wout.Init(reader);
                                    // Gap in 100 ms units: a minute counts 600, a second counts
                                    // 10, and each BlankMS unit adds one. Example: 1 min 5 s and
                                    // BlankMS 3 gives 600 + 50 + 3 = 653 waits, about 65.3 s.
                                    int blank = s.BlankMin * 600 + s.BlankSec * 10 + s.BlankMS;
                                    // A nonzero result means STOP, which ends the run. The using
                                    // blocks dispose the reader and stream on the way out.
                                    if (PlaySubTask(ref stepIndex, ref num, ref RevFlg, blank) != 0)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //ユーザー音源はプロジェクトフォルダから読み込む
                            if (s.Type == 1)
                            {
                                // User files live under the project path. Type 1 uses the chime
                                // folder, Type 2 the announce folder and any other type the bgm
                                // folder, each with an internal and an sd branch chosen by
                                // SrcFolder.
                                if (s.SrcFolder == (int)FileFolderType.INTERNAL)
                                {
                                    path = _MainVM.prjPath + "\\audio\\user\\internal\\chime\\" + s.TmpPlayName;
                                }
                                else
                                {
                                    path = _MainVM.prjPath + "\\audio\\user\\sd\\chime\\" + s.TmpPlayName;
                                }
                            }
                            else if (s.Type == 2)
                            {
                                if (s.SrcFolder == (int)FileFolderType.INTERNAL)
                                {
                                    path = _MainVM.prjPath + "\\audio\\user\\internal\\announce\\" + s.TmpPlayName;
                                }
                                else
                                {
                                    path = _MainVM.prjPath + "\\audio\\user\\sd\\announce\\" + s.TmpPlayName;
                                }
                            }
                            else
                            {
                                if (s.SrcFolder == (int)FileFolderType.INTERNAL)
                                {
                                    path = _MainVM.prjPath + "\\audio\\user\\internal\\bgm\\" + s.TmpPlayName;
                                }
                                else
                                {
                                    path = _MainVM.prjPath + "\\audio\\user\\sd\\bgm\\" + s.TmpPlayName;
                                }
                            }
                            // Same gap formula as for presets.
                            int bl = s.BlankMin * 600 + s.BlankSec * 10 + s.BlankMS;
                            // Plain string equality, so only a lowercase ".wav" extension takes
                            // this branch. Such files are opened directly with AudioFileReader.
                            if (".wav" == Path.GetExtension(path))
                            {
                                using (NAudio.Wave.AudioFileReader reader = new NAudio.Wave.AudioFileReader(path))
                                {
                                    wout.Init(reader);
                                    if (PlaySubTask(ref stepIndex, ref num, ref RevFlg, bl) != 0)
                                    {
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Any other extension is read fully into memory. Its first four
                                // bytes are overwritten with fixed values before WaveFileReader
                                // parses the buffer from a MemoryStream.
                                using (FileStream tmpStream2 = new FileStream(path, FileMode.Open, FileAccess.Read))
                                {
                                    byte[] byteData = new byte[tmpStream2.Length];
                                    tmpStream2.Read(byteData, 0, byteData.Length);
                                    tmpStream2.Close();
                                    byteData[0] = 0x52;
                                    byteData[1] = 0x49;
                                    byteData[2] = 0x46;
                                    byteData[3] = 0x46;

                                    using (MemoryStream tmpStream = new MemoryStream(byteData))
                                    {
                                        using (NAudio.Wave.WaveStream reader = new NAudio.Wave.WaveFileReader(tmpStream))
                                        {
                                            wout.Init(reader);
                                            if (PlaySubTask(ref stepIndex, ref num, ref RevFlg, bl) != 0)
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // After a step ends, the grid selection follows num, which PlaySubTask has
                        // moved forward or back.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (TabChimeList.IsSelected)
                            {
                                DataGridPlayListEditChime.SelectedIndex = num;
                                DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditChime);
                            }
                            else
                            {
                                DataGridPlayListEditBgm.SelectedIndex = num;
                                DataGridUtility.ScrollToSelectedCell(DataGridPlayListEditBgm);
                            }
                        }));
                    }
                }
            }
            finally
            {
                // Clearing the device tells PlayStop that no playback is running, so later calls
                // take its button-restoring branch.
                wout = null;
                // The button pair restored belongs to the tab selected when the run ends.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (TabChimeList.IsSelected)
                    {
                        ChimePlayBtn.Visibility = Visibility.Visible;
                        ChimeStopBtn.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        BgmPlayBtn.Visibility = Visibility.Visible;
                        BgmStopBtn.Visibility = Visibility.Hidden;
                    }
                }));
            }
        }


        /// <summary>
        /// 再生中は停止ボタンを表示するよう変更
        /// </summary>
        private void PlayStop()
        {
            // Called before every list edit so that the playback thread, which indexes
            // EditStepList, is asked to stop first. While playback runs, a gap included, this only
            // posts STOP and leaves the button swap to PlayTask's finally block. Otherwise it
            // restores the play button at once.
            if (wout != null && (PlayInstruct != (int)PLAY_ACTION.INIT || wout.PlaybackState == NAudio.Wave.PlaybackState.Playing))
            {
                // Before the first Play, PlayInstruct is INIT and the field-initialized device is
                // idle, so the else branch runs. After a run, wout is null, which also selects the
                // else branch.
                PlayInstruct = (int)PLAY_ACTION.STOP;
            }
            else
            {
                if (TabChimeList.IsSelected)
                {
                    ChimePlayBtn.Visibility = Visibility.Visible;
                    ChimeStopBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    BgmPlayBtn.Visibility = Visibility.Visible;
                    BgmStopBtn.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion
        /// <summary>
        /// 編集中に表示が変わったら停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanvasInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Opening or closing either edit area stops preview playback.
            PlayStop();
        }

        void IOverlayDark.Show()
        {
            // The overlay is shown as Visible and hidden as Collapsed, so when hidden it takes no
            // layout space.
            this.overlay.Visibility = Visibility.Visible;
        }

        void IOverlayDark.Hide()
        {
            this.overlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 保存ボタンおされたら、保存して画面クローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveBtn_Click(object? sender, RoutedEventArgs? e)
        {
            // Saves the pattern open in either edit area. A name failing CheckMojiCode is replaced
            // by the stored name and an error window is shown, and the save then goes on with that
            // name. Nothing is saved when both areas are hidden, and ChangePlistFlg is not set
            // here.
            if (CanvasChimeInfo.Visibility == Visibility.Visible || CanvasBgmInfo.Visibility == Visibility.Visible)
            {
                if (!CharacterCode.CheckMojiCode(_EditName))
                {
                    EditName = getPlistName();
                    MessageWindow wnd = new MessageWindow("エラー", "プレイリスト名に使用できない文字が含まれています。", (int)MESSAGE_BOX_TYPE.OK);
                    wnd.Owner = _MainVM.MainOwner;                                      //オーナー設定
                    wnd.ShowDialog();
                }
                _EditName = CharacterCode.CheckMojiLength(_EditName, 16);
                PlaylistPattern newInfo = new PlaylistPattern(_EditNo, _EditName);
                newInfo.Volume = EditVolume;
                newInfo.Id = _EditNo;
                foreach (PlaylistStep step in EditStepList)
                {
                    newInfo.AddStep(step);
                }
                // A visible chime area means list 0. Otherwise the BGM area is the visible one,
                // and list 1 is used.
                if (CanvasChimeInfo.Visibility == Visibility.Visible)
                {
                    _MainVM.SetPlaylist(0, newInfo);
                    // A null sender marks the calls from the name box's LostFocus and Enter
                    // handlers, which keep the edit area open. A real button click closes it,
                    // which through IsVisibleChanged also stops preview.
                    if (sender != null)
                    {
                        CanvasChimeInfo.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    _MainVM.SetPlaylist(1, newInfo);
                    if (sender != null)
                    {
                        CanvasBgmInfo.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// プレイリスト名が選択されたら前の名前を保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabPlaylist_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Moving focus from the name box to SaveBtn makes the box's LostFocus queue its
                // own save before the click lands on the tabs.
                if (editPtnName.IsFocused || editPtnNameBgm.IsFocused)
                {
                    SaveBtn.Focus();
                };
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.TRACE, ex.StackTrace);
            }
            // Saves the open pattern of the current tab before the click changes anything. If the
            // name is rejected, the event is marked handled so the press goes no further and the
            // edit stays open.
            if (TabChimeList.IsSelected)
            {
                if (!SaveChimePatternBtn_Click())
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (TabBgmList.IsSelected)
            {
                if (!SaveBgmPatternBtn_Click())
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// True while the mouse is outside the list area. The next entry saves once and clears the
        /// flag, so moving within the area does not save again.
        /// </summary>
        bool _MemSaveFlg = true;
        /// <summary>
        /// マウスが一覧エリアから外れた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            _MemSaveFlg = true;
        }
        /// <summary>
        /// マウスが一覧エリアに入った
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Saves only when a pattern is open and the edit area of the current tab is visible.
            if (_MemSaveFlg)
            {
                _MemSaveFlg = false;
                if (0 < EditNo)
                {
                    if (TabChimeList.IsSelected)
                    {
                        if (CanvasChimeInfo.Visibility == Visibility.Visible)
                        {
                            SavePtnNoDialog((int)SAVE_TYPE.SAVE_TYPE_CHIME);
                        }
                    }
                    else if (TabBgmList.IsSelected)
                    {
                        if (CanvasBgmInfo.Visibility == Visibility.Visible)
                        {
                            SavePtnNoDialog((int)SAVE_TYPE.SAVE_TYPE_BGM);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プレイリストパターン名を保存する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool SavePtnNoDialog(int type)
        {
            // Save without a dialog. While a name box has focus it returns false and saves
            // nothing. A name failing CheckMojiCode is replaced by the stored name without a
            // message.
            if (0 < _EditNo)
            {
                try
                {
                    if (editPtnName.IsFocused || editPtnNameBgm.IsFocused)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.TRACE, ex.StackTrace);
                }
                if (!CharacterCode.CheckMojiCode(_EditName))
                {
                    EditName = getPlistName();
                }
                // Set through EditName, so the name box shows the value that is saved.
                EditName = CharacterCode.CheckMojiLength(_EditName, 16);
                PlaylistPattern newInfo = new PlaylistPattern(_EditNo, _EditName);
                newInfo.Volume = EditVolume;
                newInfo.Id = _EditNo;
                foreach (PlaylistStep step in EditStepList)
                {
                    newInfo.AddStep(step);
                }
                int saveType;
                string type_str;
                // Maps SAVE_TYPE to the SetPlaylist list number and the log tag: chime gives 0 and
                // C, BGM gives 1 and B.
                if (type == (int)SAVE_TYPE.SAVE_TYPE_CHIME)
                {
                    saveType = 0;
                    type_str = "C";
                }
                else
                {
                    saveType = 1;
                    type_str = "B";
                }
                _MainVM.SetPlaylist(saveType, newInfo);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "プレイリスト保存" + type_str + "_" + _EditNo);
            }
            return true;
        }

        /// <summary>
        /// プレイリスト名フォーカスがはずれたら、自動保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editPtnName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Queued at Background priority, so the save runs after the focus change and pending
            // input have been processed. The null sender keeps the edit area open.
            this.Dispatcher.InvokeAsync( () =>
            {
                SaveBtn_Click(null, null);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// プレイリスト名を現在のプレイリスト番号から割り出して返す
        /// </summary>
        /// <returns></returns>
        private string getPlistName()
        {
            // Returns the stored name of pattern EditNo from the list whose edit area is visible.
            // It returns an empty string when no pattern is open, neither area is visible, or no
            // Id matches.
            if (0 < EditNo)
            {
                if (CanvasChimeInfo.Visibility == Visibility.Visible)
                {
                    foreach (PlaylistPattern p in _MainVM.PlaylistPatternListChime)
                    {
                        if (p.Id == EditNo)
                        {
                            return p.Name;
                        }
                    }
                }
                else if (CanvasBgmInfo.Visibility == Visibility.Visible)
                {
                    foreach (PlaylistPattern p in _MainVM.PlaylistPatternListBgm)
                    {
                        if (p.Id == EditNo)
                        {
                            return p.Name;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// パターン名でEnterキーが押された際の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editPtnName_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter saves the open pattern the same way as leaving the box, without closing the
            // edit area.
            if (e.Key == Key.Enter)
            {
                SaveBtn_Click(null, null);
            }
        }
    }
}
