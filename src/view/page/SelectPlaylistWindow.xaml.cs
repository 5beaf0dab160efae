/*
 * A picker dialog for a chime/announcement or BGM playlist that can also play back the highlighted
 * playlist's steps. The constructor chooses the playlist collection, taken either from
 * MainViewModel or, for the external list, from UnitContViewModel. Play starts PlayTask on a pool
 * thread, which walks the step list and plays each step's audio through a local NAudio WaveOut.
 * For the external list it asks UnitContViewModel to play the file remotely instead. The UI and
 * the playback thread share the int PlayInstruct: button handlers write PLAY, STOP, NEXT or
 * REVERSE, and the playback loops poll it every 10 or 100 ms to stop, skip or step back.
 * Confirming a row stores its Id and play time in SelectNo and SelectLenght, sets IsOK and closes
 * the window.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using NAudio.Wave;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JKPILOG;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Timers;


namespace DTDR_Next.view.page
{
    /// <summary>
    /// SelectPlaylistWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectPlaylistWindow : Window,System.ComponentModel.INotifyPropertyChanged
    {
        #region プロパティ変更通知

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// When true, the playlists come from UnitContViewModel, file lookups pass the flag on, and
        /// non-preset steps are played remotely rather than from local files.
        /// </summary>
        private bool _ExtList = false;

        public bool IsOK = false;

        private MainViewModel _MainVM;

        private ObservableCollection<PlaylistPattern>? PlayList;

        /// <summary>
        /// Created anew on each Play click and disposed when playback ends. It toggles the
        /// headphone icons once per second.
        /// </summary>
        private System.Timers.Timer? _TestPlayIconSwitch;

        /// <summary>
        /// 選択したパターンのNO
        /// </summary>
        public int SelectNo { get; set; }

        /// <summary>
        /// 選択したプレイリストの再生時間
        /// </summary>
        public String SelectLenght { get; set; }

        /// <summary>
        /// A type of 0 or 1 selects the chime/announcement list and any other value selects BGM.
        /// "select" is the initial SelectNo, and "active" disables the Play button.
        /// </summary>
        public SelectPlaylistWindow(int type,int select, bool ext = false, bool active = false)
        {

            InitializeComponent();

            _ExtList = ext;

            _MainVM = MainViewModel.Instance;

            if (0 == type || 1 == type)
            {
                if (!_ExtList) { PlayList = _MainVM.PlaylistPatternListChime; }
                else { PlayList = UnitContViewModel.Instance.PlaylistPatternListChime; }
                
                Category = "チャイム／アナウンス";
                PlaylistType = 0;
            }
            else
            {
                if (!_ExtList) { PlayList = _MainVM.PlaylistPatternListBgm; }
                else { PlayList = UnitContViewModel.Instance.PlaylistPatternListBgm; }
                Category = "BGM";
                PlaylistType = 1;
            }

            // Each item's play time is refreshed before the grid shows it, with the argument being
            // the inverse of the ext flag.
            foreach (var item in PlayList)
            {
                item.CheckPlayTime(!ext);
            }

            this.DataContext = this;

            SelectNo = select;
            if (active) { this.PlayBtn.IsEnabled = false; }
            else { this.PlayBtn.IsEnabled = true; }

            this.PlaylistSelectList.ItemsSource = PlayList;
        }

        public String? Category
        {
            get { return _Category; }
            set
            {
                _Category = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// 0 for the chime/announcement list, 1 for BGM, set only by the constructor.
        /// </summary>
        public int PlaylistType {get; set;}

        public String? SelectName
        {
            get { return _SelectName; }
            set
            {
                _SelectName = value;
                NotifyPropertyChanged();
            }
        }
        public String? SelectNum
        {
            get { return _SelectNum; }
            set
            {
                _SelectNum = value;
                NotifyPropertyChanged();
            }
        }
        public String? SelectTime
        {
            get { return _SelectTime; }
            set
            {
                _SelectTime = value;
                NotifyPropertyChanged();
            }
        }
        private String? _Category;
        private String? _SelectName;
        private String? _SelectNum;
        private String? _SelectTime;



        /// <summary>
        /// 選択内容の登録処理
        /// </summary>
        private void SaveSelect()
        {
            // Shared by the OK button and double-click. With no row selected nothing happens and
            // the window stays open.
            PlaylistPattern? item = this.PlaylistSelectList.SelectedItem as PlaylistPattern;
            if (item == null) { return; }

            SelectNo = item.Id;

            SelectLenght = item.PlayTimeStr;
            // Play times under 600 seconds whose minute marker is at index 1 get a leading zero,
            // so a one-digit minute string such as "5分…" becomes "05分…".
            if (item.PlayTimeSec < 600 && 1 == SelectLenght.IndexOf("分")) { SelectLenght = "0" + SelectLenght; }
            

            IsOK = true;
            this.Close();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IsOK = false;

        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // For local playback STOP is only requested while WaveOut is playing. For remote
            // playback the device is told to stop directly.
            if (playLocalFile)
            {
                if (wout != null && wout.PlaybackState == PlaybackState.Playing)
                {
                    this.PlayInstruct = (int)PLAY_ACTION.STOP;
                }
            }
            else
            {
                UnitContViewModel.Instance.StopRemotePlay();
            }

            this.Close();
        }

        /// <summary>
        /// 保存ボタンの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveSelect();
        }




        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {

            PlaylistPattern? item = this.PlaylistSelectList.SelectedItem as PlaylistPattern;
            if (item == null) { return; }


            // These UI changes are undone either by PlayTask's finally block or by PlayStop.
            this.StopBtn.Visibility = Visibility.Visible;
            this.PlayBtn.Visibility = Visibility.Hidden;
            this.NextButton.IsEnabled = true;
            BackButton.IsEnabled = true;

            this.TestPlayText.Visibility = Visibility.Hidden;

            this.HeadPhone0.Visibility = Visibility.Hidden;
            this.HeadPhone1.Visibility = Visibility.Visible;
            this.HeadPhone2.Visibility = Visibility.Hidden;

            _TestPlayIconSwitch = new System.Timers.Timer(1000);
            _TestPlayIconSwitch.Elapsed += _TestPlayIconSwitch_Elapsed;
            _TestPlayIconSwitch.Start();

            PlayStepList = item.StepList;

            // PLAY must be set before the task starts, because a STOP left from an earlier run
            // would make PlaySubTask end playback right after the first step.
            this.PlayInstruct = (int)PLAY_ACTION.PLAY;
            Task.Run(() => PlayTask());

        }

        private void _TestPlayIconSwitch_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {

            // System.Timers.Timer raises Elapsed on a pool thread, so the icon swap is marshalled
            // to the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Visibility oneVis = this.HeadPhone1.Visibility;
                this.HeadPhone1.Visibility = this.HeadPhone2.Visibility;
                this.HeadPhone2.Visibility = oneVis;
            }));
        }


        /// <summary>
        /// PlayTask replaces this with a new instance when the step list is not empty, and
        /// PlaySubTaskLocal disposes it after a step finishes.
        /// </summary>
        WaveOut wout = new WaveOut();
        /// <summary>
        /// PlayTask sets this per step. It decides whether stop, next and back act on the local
        /// WaveOut or on UnitContViewModel's remote playback.
        /// </summary>
        bool playLocalFile = true;

        /// <summary>
        /// 停止ボタンの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            PlayStop();
        }

        /// <summary>
        /// During remote playback the remote audio is also stopped, which ends PlaySubTaskNetwork's
        /// wait so the loop can move on.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            this.PlayInstruct = (int)PLAY_ACTION.NEXT;

            if (!playLocalFile)
            {
                UnitContViewModel.Instance.StopRemotePlay();
            }

        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            this.PlayInstruct = (int)PLAY_ACTION.REVERSE;

            if (!playLocalFile)
            {
                UnitContViewModel.Instance.StopRemotePlay();
            }
        }



        /// <summary>
        /// 選択内容の登録処理
        /// </summary>
        private void AudioSelectList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SaveSelect();
        }

        /// <summary>
        /// An Id of 7 is shown as "007 " followed by the name. Changing the selection stops any
        /// playback that is running.
        /// </summary>
        private void AudioSelectList_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            PlaylistPattern? item = this.PlaylistSelectList.SelectedItem as PlaylistPattern;
            if (item == null)
            {
                return;
            }

            OkButton.IsEnabled = true;

            SelectName = item.Id.ToString("000") + " " + item.Name;
            SelectNum = item.StepList.Count.ToString();
            SelectTime = item.PlayTimeStr;

            if (PlayInstruct == (int)PLAY_ACTION.PLAY)
            {
                PlayStop();
            }

        }

        /// <summary>
        /// Values written to PlayInstruct. Only STOP stays set until playback ends; the loops reset
        /// NEXT and REVERSE to PLAY once they have acted on them.
        /// </summary>
        enum PLAY_ACTION
        {
            INIT = 0,
            PLAY,
            STOP,
            NEXT,
            REVERSE
        }

        /// <summary>
        /// Plays the WaveOut that PlayTask has already initialised and blocks until the step ends.
        /// skipFlg marks that the step ended early, so PlaySubTask skips the blank. RevFlg marks
        /// that the user asked to go back a step.
        /// </summary>
        private void PlaySubTaskLocal(ref bool RevFlg, ref bool skipFlg)
        {

            try
            {
                wout.Play();
                // First waits in 10 ms polls for WaveOut to report Playing. A STOP that arrives
                // meanwhile stops the output and marks the step as skipped.
                while (true)
                {
                    Thread.Sleep(10);
                    if (wout.PlaybackState == PlaybackState.Playing) { break; }
                    if (PlayInstruct == (int)PLAY_ACTION.STOP)
                    {
                        wout.Stop();
                        skipFlg = true;
                    }
                }


                if (!skipFlg)
                {
                    while (wout.PlaybackState == PlaybackState.Playing)
                    {
                        Thread.Sleep(10);
                        if (PlayInstruct == (int)PLAY_ACTION.NEXT)
                        {
                            PlayInstruct = (int)PLAY_ACTION.PLAY;
                            wout.Stop();
                            skipFlg = true;
                        }
                        if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                        {
                            PlayInstruct = (int)PLAY_ACTION.PLAY;
                            wout.Stop();
                            RevFlg = true;
                            skipFlg = true;
                        }
                        // STOP is not reset to PLAY here, so PlaySubTask sees it next and ends the
                        // whole run.
                        if (PlayInstruct == (int)PLAY_ACTION.STOP)
                        {
                            wout.Stop();
                            skipFlg = true;

                        }
                    }
                }

                if (wout != null) { wout.Dispose(); }

            }
            catch (System.Exception ex)
            {
                // Errors are logged rather than rethrown, so PlayTask goes on to PlaySubTask as if
                // the step had ended.
                _MainVM.JkpiLog.OutputLog(LogLevel.Error, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.Info, ex.StackTrace);
                if (wout != null) { wout.Dispose(); }
            }

        }

        /// <summary>
        /// Blocks while UnitContViewModel's WaveOut reports Playing, polling every 10 ms. NEXT and
        /// REVERSE are reset to PLAY here, and REVERSE also sets RevFlg. The loop ends only when
        /// remote output stops or its WaveOut is null.
        /// </summary>
        private void PlaySubTaskNetwork(ref bool RevFlg)
        {

            while (true)
            {
                if ((UnitContViewModel.Instance.WaveOut == null) ||
                    (UnitContViewModel.Instance.WaveOut.PlaybackState != PlaybackState.Playing))
                { break; }
                Thread.Sleep(10);
                if (PlayInstruct == (int)PLAY_ACTION.NEXT)
                {
                    PlayInstruct = (int)PLAY_ACTION.PLAY;
                }
                if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                {
                    PlayInstruct = (int)PLAY_ACTION.PLAY;
                    RevFlg = true;
                }
                if (PlayInstruct == (int)PLAY_ACTION.STOP)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Decides where the step loop goes next by adjusting the index i. It returns -1 to end
        /// playback on STOP and 0 otherwise. A back request made during playback (RevFlg) moves
        /// back one step at once, with no blank. Index 0 is never decremented, so going back from
        /// the first step replays it.
        /// </summary>
        private int PlaySubTask(ref int i, ref bool RevFlg,ref bool skipFlg, int blank)
        {
            if (PlayInstruct == (int)PLAY_ACTION.STOP)
            {
                return (-1);
            }


            if (RevFlg)
            {
                RevFlg = false;
                if (i != 0)
                {
                    i--;
                }
            }
            else
            {
                // すでに次へ指示がある場合は無音は飛ばす
                if (!skipFlg)
                {
                    // blank is in 100 ms units. A NEXT during the wait cuts it short and moves on,
                    // and a STOP ends playback.
                    for (int j = 0; j < blank; j++)
                    {
                        Thread.Sleep(100);
                        if (PlayInstruct == (int)PLAY_ACTION.NEXT)
                        {
                            PlayInstruct = (int)PLAY_ACTION.PLAY;
                            break;
                        }
                        if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                        {
                            // REVERSE is left set so the check below handles it and moves back a
                            // step.
                            break;
                        }
                        if (PlayInstruct == (int)PLAY_ACTION.STOP)
                        {
                            return (-1);
                        }
                    }
                }

                // 逆戻り
                if (PlayInstruct == (int)PLAY_ACTION.REVERSE)
                {
                    PlayInstruct = (int)PLAY_ACTION.PLAY;
                    if (i != 0)
                    {
                        i--;
                    }
                }
                else
                {
                    // This is the normal advance, also taken after a NEXT or STOP-free early skip.
                    i++;
                }




            }

            return (0);

        }


        private ObservableCollection<PlaylistStep>? PlayStepList;
        /// <summary>
        /// Written by the UI thread and read by the playback thread with no lock. INIT only before
        /// the first Play.
        /// </summary>
        private int PlayInstruct = (int)PLAY_ACTION.INIT;

        /// <summary>
        /// Runs on a pool thread. The index i advances only through the skip branches or
        /// PlaySubTask, so each branch that plays audio must end in PlaySubTask followed by
        /// continue. A return anywhere ends the run, and the finally block always restores the idle
        /// UI.
        /// </summary>
        private async Task PlayTask()
        {
            try
            {
                if (0 < PlayStepList.Count)
                {
                    wout = new WaveOut();
                }

                UnmanagedMemoryStream? stream = null;

                bool RevFlg = false;

                for (int i = 0; i < PlayStepList.Count;)
                {
                    // 必要なデータをローカルにコピー
                    PlaylistStep item = PlayStepList[i];
                    // Steps with an Id below 1 are treated as empty slots and skipped.
                    if (item.Id < 1)
                    {
                        i++;
                        continue;
                    }

                    // ファイル一覧に登録がない場合は再生をスキップ
                    // 音源種別をファイル種別変換：1＝チャイム、2＝アナウンス、3＝BGM
                    int convType = item.Type - 1;
                    // Step types 1, 2 and 3 map to file types 0, 1 and 2, and type 0 is also
                    // mapped to 2.
                    if (convType == -1) { convType = 2; }

                    AudioFileList? oneAudioFile = AudioFileViewModel.Instance.GetFileInfo(
                        convType, item.Id, item.Preset, item.SrcFolder, _ExtList);
                    // Steps whose file cannot be found are skipped rather than ending playback.
                    if (oneAudioFile == null)
                    {
                        i++;
                        continue;
                    }

                    item.TmpPlayName = oneAudioFile.FileName;
                    playLocalFile = true;

                    String? workPath = "";

                    //// プリセット音源の時
                    if (item.Preset == (int)PresetType.PRESET)
                    {
                        workPath = item.TmpPlayName;
                        workPath = Path.GetFileNameWithoutExtension(workPath);
                        // Preset audio is looked up as an embedded resource named after the file
                        // name without its extension. If no such resource exists, the whole run
                        // ends.
                        stream = DTDR_Next.Properties.Resources.ResourceManager.GetStream(workPath, DTDR_Next.Properties.Resources.Culture);

                        if (stream == null)
                        {
                            return;
                        }

                        //作業用に１回メモリーストリームにコピーして使用する
                        byte[] buffer = new byte[stream.Length];

                        stream.Read(buffer, 0, buffer.Length);
                        stream.Close();
                        // Preset data over 50,000,000 bytes ends the run without playing.
                        if(50000000 < buffer.Length)
                        {
                            return;
                        }

                        //作業用に１回メモリーストリームにコピーして使用する
                        using (MemoryStream ms = new MemoryStream(buffer))
                        {

                            using (WaveStream ws = new WaveFileReader(ms))
                            {
                                wout.Init(ws);


                                bool skipFlg = false;


                                // Minutes, seconds and the last field are summed into 100 ms
                                // units: 1 min, 5 s and 3 give 600 + 50 + 3 = 653, a 65.3 s wait.
                                int blank = item.BlankMin * 600 + item.BlankSec * 10 + item.BlankMS;

                                PlaySubTaskLocal(ref RevFlg, ref skipFlg);
                                if (PlaySubTask(ref i, ref RevFlg, ref skipFlg, blank) != 0) { return; }

                                continue;
                            }
                        }
                    }

                    // プリセット音源で無い場合は内部音源で再生
                    if (!_ExtList)
                    {


                        //// チャイムの時
                        if (item.Type == 1)
                        {
                            // 内部ストレージの時
                            if (item.SrcFolder == (int)FileFolderType.INTERNAL)
                            {
                                workPath = _MainVM.prjPath + "\\audio\\user\\internal\\chime\\" + item.TmpPlayName;
                            }
                            //　ＳＤカードの時
                            else
                            {
                                workPath = _MainVM.prjPath + "\\audio\\user\\sd\\chime\\" + item.TmpPlayName;
                            }
                        }
                        //　アナウンスの時
                        else if (item.Type == 2)
                        {
                            // 内部ストレージの時
                            if (item.SrcFolder == (int)FileFolderType.INTERNAL)
                            {
                                workPath = _MainVM.prjPath + "\\audio\\user\\internal\\announce\\" + item.TmpPlayName;
                            }
                            //　ＳＤカードの時
                            else
                            {
                                workPath = _MainVM.prjPath + "\\audio\\user\\sd\\announce\\" + item.TmpPlayName;
                            }
                        }
                        //　BGMの時
                        else
                        {
                            // 内部ストレージの時
                            if (item.SrcFolder == (int)FileFolderType.INTERNAL)
                            {
                                workPath = _MainVM.prjPath + "\\audio\\user\\internal\\bgm\\" + item.TmpPlayName;
                            }
                            //　ＳＤカードの時
                            else
                            {
                                workPath = _MainVM.prjPath + "\\audio\\user\\sd\\bgm\\" + item.TmpPlayName;
                            }
                        }

                        // Only a lower-case ".wav" extension is read directly from disk. Every
                        // other extension takes the in-memory branch below.
                        if ((System.IO.Path.GetExtension(workPath)) == ".wav")
                        {

                            using (AudioFileReader audioFile = new AudioFileReader(workPath))
                            {
                                wout.Init(audioFile);
                                bool skipFlg = false;


                                int blank = item.BlankMin * 600 + item.BlankSec * 10 + item.BlankMS;

                                PlaySubTaskLocal(ref RevFlg, ref skipFlg);

                                if (PlaySubTask(ref i, ref RevFlg, ref skipFlg, blank) != 0) { return; }

                                continue;

                            }
                        }
                        else
                        {
                            using (FileStream fs_src = new FileStream(workPath, FileMode.Open, FileAccess.Read))
                            {

                                //作業用に１回メモリーストリームにコピーして使用する
                                byte[] buffer = new byte[fs_src.Length];

                                fs_src.Read(buffer, 0, buffer.Length);
                                fs_src.Close();

                                // The first four bytes of the file copy are overwritten with fixed
                                // values before the buffer is parsed as a WAV stream. The file on
                                // disk is unchanged.
                                buffer[0] = 0x52;
                                buffer[1] = 0x49;
                                buffer[2] = 0x46;
                                buffer[3] = 0x46;

                                //作業用に１回メモリーストリームにコピーして使用する
                                using (MemoryStream ms = new MemoryStream(buffer))
                                {

                                    using (WaveStream ws = new WaveFileReader(ms))
                                    {
                                        wout.Init(ws);


                                        bool skipFlg = false;


                                        int blank = item.BlankMin * 600 + item.BlankSec * 10 + item.BlankMS;

                                        PlaySubTaskLocal(ref RevFlg, ref skipFlg);
                                        if (PlaySubTask(ref i, ref RevFlg, ref skipFlg, blank) != 0) { return; }

                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {

                        // ネットワークストリームに転送

                        playLocalFile = false;

                        // StorageType
                        string? media;
                        if (item.SrcFolder == (int)FileFolderType.INTERNAL) { media = "internal"; }
                        else { media = "sd"; }

                        // AudioType
                        string? type;
                        // Step types 1 and 2 both use the "chime" audio type for the remote
                        // request, and all other types use "bgm".
                        if (item.Type == 1) { type = "chime"; }
                        else if (item.Type == 2) { type = "chime"; }
                        else { type = "bgm"; }

                        var unitContVM = UnitContViewModel.Instance;
                        // The flag is cleared before the request so the wait below only sees
                        // readiness reported for this file.
                        unitContVM.PreparePlayFlg = false;

                        await unitContVM.ReadyRemotePlay("user", media, type, item.TmpPlayName);

                        // Polls every 100 ms with no time limit until UnitContViewModel reports
                        // the file ready, then tells it to start playing.
                        while (true)
                        {
                            if (unitContVM.PreparePlayFlg)
                            {
                                await unitContVM.SeverReadyPlayFile(item.TmpPlayName);
                                break;
                            }
                            await Task.Delay(100);
                        }
                        bool skipFlg = false;

                        int blank = item.BlankMin * 600 + item.BlankSec * 10 + item.BlankMS;


                        PlaySubTaskNetwork(ref RevFlg);
                        if (PlaySubTask(ref i, ref RevFlg, ref skipFlg, blank) != 0) { return; }
                        continue;

                    }

                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.Error, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.Info, ex.StackTrace);
            }
            finally
            {
                // Runs on every exit, including early returns and logged errors, and restores the
                // idle UI on the UI thread. It uses _TestPlayIconSwitch, which PlayBtn_Click
                // creates before starting this task.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.StopBtn.Visibility = Visibility.Hidden;
                    this.PlayBtn.Visibility = Visibility.Visible;
                    this.NextButton.IsEnabled = false;
                    this.BackButton.IsEnabled = false;
                    _TestPlayIconSwitch.Stop();
                    _TestPlayIconSwitch.Dispose();
                    this.TestPlayText.Visibility = Visibility.Visible;

                    this.HeadPhone0.Visibility = Visibility.Visible;
                    this.HeadPhone1.Visibility = Visibility.Hidden;
                    this.HeadPhone2.Visibility = Visibility.Hidden;
                   
                }));
            }

        }




        /// <summary>
        /// While local audio is playing it only sets STOP and leaves the UI reset to PlayTask's
        /// finally block. For remote playback it also stops the device. Otherwise, for example
        /// during a blank gap or when idle, it sets STOP and resets the UI itself.
        /// </summary>
        void PlayStop()
        {
            try
            {
                if (playLocalFile)
                {
                    if (wout != null && wout.PlaybackState == PlaybackState.Playing)
                    {
                        this.PlayInstruct = (int)PLAY_ACTION.STOP;
                        return;
                    }

                }
                else
                {
                    UnitContViewModel.Instance.StopRemotePlay();
                    this.PlayInstruct = (int)PLAY_ACTION.STOP;
                    return;
                }




                this.PlayInstruct = (int)PLAY_ACTION.STOP;
                this.StopBtn.Visibility = Visibility.Hidden;
                this.PlayBtn.Visibility = Visibility.Visible;
                this.NextButton.IsEnabled = false;
                this.BackButton.IsEnabled = false;
                if (_TestPlayIconSwitch != null)
                {
                    _TestPlayIconSwitch.Stop();
                    _TestPlayIconSwitch.Dispose();
                }
                this.TestPlayText.Visibility = Visibility.Visible;
                this.HeadPhone0.Visibility = Visibility.Visible;
                this.HeadPhone1.Visibility = Visibility.Hidden;
                this.HeadPhone2.Visibility = Visibility.Hidden;
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.Error, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.Info, ex.StackTrace);
            }
        }

        /// <summary>
        /// Setting STOP makes any running playback loop end at its next poll when the window closes
        /// by any route.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.PlayInstruct = (int)PLAY_ACTION.STOP;
            
        }
    }
}
