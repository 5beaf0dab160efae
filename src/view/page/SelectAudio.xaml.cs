/*
 * Implements a modal picker that lets the user choose one chime, announce or BGM audio entry,
 * preview it, and hand back the chosen entry's Number in selectFile with IsOK set. The constructor
 * picks a starting list from the AudioFileViewModel singleton by step type, preset flag and
 * ExternalList. The preset, user-file, internal-memory and SD radio handlers then swap the
 * DataGrid's ItemsSource and update Preset and FileFolder to match. Previews play locally through
 * the shared NAudio WaveOut in wout, or, for user files on an external list, on the unit through
 * UnitContViewModel. Every list switch, selection change and close first stops whichever preview
 * is running.
 */
using DTDR_Next.Properties;
using DTDR_Next.vm;
using NAudio.Wave;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DTDR_Next.model;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// Interaction logic for SelectAudio.xaml
    /// </summary>
    public partial class SelectAudio : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Source folder of the current list: 0 for internal memory, 1 for SD. SdBtn_Click sets 1
        /// and the other list handlers set 0.
        /// </summary>
        public int FileFolder;
        /// <summary>
        /// 1 while the preset list is shown, 0 for user files. PlayBtn_Click and the handlers read
        /// the radio buttons rather than this field.
        /// </summary>
        public int Preset;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        public int filePlace;
        /// <summary>
        /// Holds the constructor's select argument until an item is confirmed, then holds that
        /// item's Number.
        /// </summary>
        public int selectFile;
        /// <summary>
        /// Becomes true only in SaveBtn_Click or a row double-click, just before Close;
        /// Window_Loaded resets it to false.
        /// </summary>
        public bool IsOK;
        AudioFileViewModel _AudioVM;
        /// <summary>
        /// The list currently bound to AudioSelectList. It is one of the view model's shared
        /// collections and is not a copy, so changes the view model makes to it show up in the
        /// grid.
        /// </summary>
        ObservableCollection<AudioFileList> AudioList;
        /// <summary>
        /// Shared local preview player. PlaySubTask disposes it and sets it to null when playback
        /// ends, so PlayBtn_Click creates a fresh WaveOut before each local preview, and every
        /// other user checks for null first.
        /// </summary>
        WaveOut wout = new WaveOut();
        /// <summary>
        /// True when the lists shown are the external-device ones. In that case user-file previews
        /// are played remotely on the unit rather than through wout.
        /// </summary>
        bool ExternalList;
        /// <summary>
        /// When true, UserFileRBtn_Checked disables the Play button for user files.
        /// </summary>
        bool UnitActive;
        private string _Category;
        private string _SelectName;
        private string _SelectCh;
        private string _SelectTime;
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Each setter below calls this without an argument, so the event carries the default name
        /// rather than the property's own name.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 0 = chime, 1 = announce, 2 = bgm
        /// </summary>
        public int StepType { get; set; }

        /// <summary>
        /// Label text for the window. The constructor sets it before InitializeComponent and before
        /// the DataContext is assigned.
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set
            {
                _Category = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// SelectName, SelectCh and SelectTime describe the highlighted row.
        /// AudioSelectList_SelectedCellsChanged fills them, and every list switch clears all three.
        /// </summary>
        public string SelectName
        {
            get { return _SelectName; }
            set
            {
                _SelectName = value;
                NotifyPropertyChanged();
            }
        }
        public string SelectCh
        {
            get { return _SelectCh; }
            set
            {
                _SelectCh = value;
                NotifyPropertyChanged();
            }
        }
        public string SelectTime
        {
            get { return _SelectTime; }
            set
            {
                _SelectTime = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type1">チャイム = 0, アナウンス = 1, BGM = 2</param>
        /// <param name="internalSd">機器内 = 0, SD = 1</param>
        /// <param name="ext">外付け = true</param>
        public SelectAudio(int type1,int internalSd,int preset,int select, bool ext = false, bool active = false)
        {
            // The doc comment above lists the type1 and internalSd codes. Any type1 other than 0
            // or 1 is labelled BGM here, but no list is chosen below for values outside 0 to 2.
            ExternalList = ext;
            UnitActive = active;
            if (type1 == 0)
            {
                Category = "チャイム";
            }
            else if (type1 == 1)
            {
                Category = "アナウンス";
            }
            else
            {
                Category = "BGM";
            }
            InitializeComponent();
            // Binding to the window itself lets the XAML read Category and the Select* properties
            // directly.
            this.DataContext = this;
            StepType = type1;
            FileFolder = internalSd;
            Preset = preset;
            selectFile = select;
            // All lists come from this one shared view model. The handlers below do nothing while
            // it is still null, so any radio events raised before this assignment change nothing.
            _AudioVM = AudioFileViewModel.Instance;

            // リストの生成
            if (type1 == 0 )
            {
                // Preset lists take priority when preset is 1; otherwise ExternalList chooses
                // between the internal and external memory lists. The internalSd argument only
                // sets FileFolder, so the first user-file list shown is always a memory list,
                // never an SD one.
                if (Preset == 1)
                {
                    AudioList = _AudioVM.InternalPresetChimeList;
                }
                else if (!ExternalList)
                {
                    AudioList = _AudioVM.InternalMemChimeList;
                }
                else     // 外付け機器だけ
                {
                    AudioList = _AudioVM.ExternalMemChimeList;
                }
            }
            // アナウンス
            else if (type1 == 1)
            {
                if (Preset == 1)
                {
                    AudioList = _AudioVM.InternalPresetAnnounceList;
                }
                else if (!ExternalList)
                {
                    AudioList = _AudioVM.InternalMemAnnounceList;
                }
                else     // 外付け機器だけ
                {
                    AudioList = _AudioVM.ExternalMemAnnounceList;
                }
            }
            // BGM
            else if (type1 == 2)
            {
                // BGM has no preset list on this path, so Preset is forced to 0. A caller passing
                // preset 1 for BGM therefore gets the user-file radio checked below.
                Preset = 0;
                if (!ExternalList)
                {
                    AudioList = _AudioVM.InternalMemBgmList;
                }
                else     // 外付け機器だけ
                {
                    AudioList = _AudioVM.ExternalMemBgmList;
                }
            }

            // プリセット or User file & 機器内 or SDのみ選択可能
            if (Preset == 1 )
            {
                // The radio state mirrors Preset after the BGM override, and the initial list is
                // bound afterwards.
                SelectPreset.IsChecked = true;
            }
            else
            {
                SelectUserFile.IsChecked = true;
            }

            AudioSelectList.ItemsSource = AudioList;

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each time the window loads, the result starts as "not chosen", so closing by any
            // other route leaves IsOK false.
            this.IsOK = false;
        }

        /// <summary>
        /// Cancels without setting IsOK. The remote stop runs only while wout is non-null;
        /// Window_Closed stops remote playback again in any case.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // 再生停止
            if (this.wout != null)
            {
                if (this.wout.PlaybackState == PlaybackState.Playing)
                {
                    this.wout.Stop();
                }
                UnitContViewModel.Instance.StopRemotePlay();
            }
            this.Close();
        }

        /// <summary>
        /// SELECT button
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing without a selection, so the window stays open.
            AudioFileList? item = this.AudioSelectList.SelectedItem as AudioFileList;
            if (item != null)
            {
                // 再生停止
                if (this.wout != null)
                {
                    // Stops the local preview before closing so that wout is not left playing
                    // after the window has gone.
                    if (this.wout.PlaybackState == PlaybackState.Playing || this.wout.PlaybackState != PlaybackState.Paused)
                    {
                        this.wout.Stop();
                    }
                }
                UnitContViewModel.Instance.StopRemotePlay();
                // The caller's result is the entry's Number, not its file name or row index.
                this.selectFile = item.Number;
                this.IsOK = true;
                this.Close();
            }
        }

        /// <summary>
        /// A remote preview (user file on an external list) is stopped on the unit, and the idle
        /// icons are restored here.
        /// </summary>
        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            // 無線式レシーバーがアサインされているリストは外付け機器内中が該当
            if ((this.ExternalList && (this.SelectPreset.IsChecked != true)))
            {
                // プリセット音声はアサインされなし
                UnitContViewModel.Instance.StopRemotePlay();
                this.TestPlayText.Visibility = Visibility.Visible;
                this.HeadPhone0.Visibility = Visibility.Visible;
                this.HeadPhone2.Visibility = Visibility.Hidden;
                this.HeadPhone1.Visibility = Visibility.Hidden;
            }
            else
            {
                // For a local preview, stopping wout makes PlaySubTask's loop end, and that loop
                // restores the buttons itself, hence the early return. If nothing was playing, the
                // buttons are reset below instead.
                if (this.wout != null)
                {
                    if (this.wout.PlaybackState == PlaybackState.Playing)
                    {
                        this.wout.Stop();
                        return;
                    }
                }
            }
            this.StopBtn.Visibility = Visibility.Hidden;
            this.PlayBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 試聴再生のsubTask
        /// </summary>
        /// <returns></returns>
        async Task PlaySubTask()
        {
            wout.Play();
            TestPlayText.Visibility = Visibility.Hidden;
            HeadPhone0.Visibility = Visibility.Hidden;
            HeadPhone2.Visibility = Visibility.Visible;
            HeadPhone1.Visibility = Visibility.Hidden;
            this.StopBtn.Visibility = Visibility.Visible;
            this.PlayBtn.Visibility = Visibility.Hidden;
            // The loop waits at least 10 ms per pass. At c = 100 HeadPhone1 is shown, and at c =
            // 200 HeadPhone2 comes back and c resets, so the two icons swap roughly every 100
            // passes.
            int c = 0;
            // タイマー処理
            while (wout.PlaybackState == PlaybackState.Playing)
            {
                c = c + 1;
                if (c == 100)
                {
                    HeadPhone1.Visibility = Visibility.Visible;
                    HeadPhone2.Visibility = Visibility.Hidden;
                }
                else if (c == 200)
                {
                    c = 0;
                    HeadPhone2.Visibility = Visibility.Visible;
                    HeadPhone1.Visibility = Visibility.Hidden;
                }
                await Task.Delay(10);
            }
            TestPlayText.Visibility = Visibility.Visible;
            HeadPhone0.Visibility = Visibility.Visible;
            HeadPhone2.Visibility = Visibility.Hidden;
            HeadPhone1.Visibility = Visibility.Hidden;
            wout.Dispose();
            wout = null;
            this.StopBtn.Visibility = Visibility.Hidden;
            this.PlayBtn.Visibility = Visibility.Visible;
        }
       
        /// <summary>
        /// 試聴のハンドラ
        /// </summary>
        private async void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
              
                // 無線式レシーバーがアサインされているリストは外付け機器内中が該当
                if (this.ExternalList && (this.SelectPreset.IsChecked != true))
                {
                    // 外付け機器の音声は機器側で再生
                    string place;
                    if (this.SelectInMem.IsChecked == true)
                    {
                        place = "internal";
                    }
                    else
                    {
                        place = "sd";
                    }
                    string kind;
                    if (StepType == 0)
                    {
                        kind = "chime";
                    }
                    else if (StepType == 1)
                    {
                        kind = "announce";
                    }
                    else
                    {
                        kind = "bgm";
                    }
                    AudioFileList? remoteItem = this.AudioSelectList.SelectedItem as AudioFileList;
                    if (remoteItem != null)
                    {
                        // The flag is cleared before the request so that the polling loop below
                        // only proceeds once it is set to true again after ReadyRemotePlay.
                        UnitContViewModel.Instance.PreparePlayFlg = false;
                        await UnitContViewModel.Instance.ReadyRemotePlay("user", place, kind, remoteItem.FileName);
                        TestPlayText.Visibility = Visibility.Hidden;
                        HeadPhone0.Visibility = Visibility.Hidden;
                        HeadPhone2.Visibility = Visibility.Visible;
                        HeadPhone1.Visibility = Visibility.Hidden;
                        this.StopBtn.Visibility = Visibility.Visible;
                        this.PlayBtn.Visibility = Visibility.Hidden;
                        // 再生準備完了待ち
                        while (true)
                        {
                            if (UnitContViewModel.Instance.PreparePlayFlg)
                            {
                                await UnitContViewModel.Instance.SeverReadyPlayFile(remoteItem.FileName);
                                break;
                            }
                            await Task.Delay(100);
                        }
                    }
                    // Also reached when no row is selected, in which case the UI is simply reset
                    // without any request being sent.
                    TestPlayText.Visibility = Visibility.Visible;
                    HeadPhone0.Visibility = Visibility.Visible;
                    HeadPhone2.Visibility = Visibility.Hidden;
                    HeadPhone1.Visibility = Visibility.Hidden;
                    this.StopBtn.Visibility = Visibility.Hidden;
                    this.PlayBtn.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    // 既に再生中だったらリターン
                    if (this.wout != null)
                    {
                        // A second click during local playback is ignored. Otherwise a new WaveOut
                        // replaces the old one, which PlaySubTask will already have disposed and
                        // nulled.
                        if (this.wout.PlaybackState == PlaybackState.Playing)
                        {
                            return;
                        }
                    }
                    this.wout = new WaveOut();
                }

                UnmanagedMemoryStream? s = null;
                byte[] buffer;
                string filename;

                // プリセット音声以外の時に機器内？外付け？の判断
                AudioFileList? item = this.AudioSelectList.SelectedItem as AudioFileList;
                if (item == null) { return; }
                if (item.FileName == null) { return; }
                // Preset sounds are embedded resources keyed by name without extension, for
                // example an entry "chime1.wav" is looked up as "chime1". The whole stream is
                // copied to memory.
                if (this.SelectPreset.IsChecked == true)
                {
                    filename = item.FileName;
                    filename = Path.GetFileNameWithoutExtension(filename); // 効果音が.wavの拡張子含むので
                    s = DTDR_Next.Properties.Resources.ResourceManager.GetStream(filename, DTDR_Next.Properties.Resources.Culture);
                    if (s == null)
                    {
                        return;
                    }
                    buffer = new byte[s.Length];
                    s.Read(buffer, 0, buffer.Length);
                    s.Close();
                    // Resources larger than 50,000,000 bytes are not played.
                    if (50000000 < buffer.Length)
                    {
                        return;
                    }
                    using (MemoryStream strm = new MemoryStream(buffer))
                    using (WaveStream pcm = new WaveFileReader(strm))
                    {
                        wout.Init(pcm);
                        await this.PlaySubTask();
                        return;
                    }
                }
                // 機器内
                else if (this.SelectInMem.IsChecked == true)
                {
                    if (StepType == 0)
                    {
                        filename = MainViewModel.Instance.prjPath + @"\audio\user\internal\chime\" + item.FileName;
                    }
                    else if (StepType == 1)
                    {
                        filename = MainViewModel.Instance.prjPath + @"\audio\user\internal\announce\" + item.FileName;
                    }
                    else
                    {
                        filename = MainViewModel.Instance.prjPath + @"\audio\user\internal\bgm\" + item.FileName;
                    }
                }
                // SD
                else
                {
                    if (StepType == 0)
                    {
                        filename = MainViewModel.Instance.prjPath + @"\audio\user\sd\chime\" + item.FileName;
                    }
                    else if (StepType == 1)
                    {
                        filename = MainViewModel.Instance.prjPath + @"\audio\user\sd\announce\" + item.FileName;
                    }
                    else
                    {
                        filename = MainViewModel.Instance.prjPath + @"\audio\user\sd\bgm\" + item.FileName;
                    }
                }
                // ヘッダがRIFFでないと再生できない
                if (Path.GetExtension(filename) == ".wav")
                {
                    using (var reader = new AudioFileReader(filename))
                    {
                        wout.Init(reader);
                        await this.PlaySubTask();
                        return;
                    }
                }
                // The whole file is loaded, and its first four bytes are overwritten with the
                // ASCII RIFF tag so that WaveFileReader accepts it. The file on disk is not
                // changed.
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    fs.Close();
                    buffer[0] = (byte)0x52;
                    buffer[1] = (byte)0x49;
                    buffer[2] = (byte)0x46;
                    buffer[3] = (byte)0x46;
                    using (MemoryStream strm = new MemoryStream(buffer))
                    using (WaveStream pcm = new WaveFileReader(strm))
                    {
                        wout.Init(pcm);
                        await this.PlaySubTask();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                DTDR_Next.vm.MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Error, $"{ex.Message}");
                DTDR_Next.vm.MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Debug, $"{ex.StackTrace}");
            }
        }

        /// <summary>
        /// 行をダブルクリックでもSelectと同じ動作をさせる
        /// </summary>
        private void AudioSelectList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same result as SaveBtn_Click: stop any preview, record the Number, set IsOK and
            // close.
            var item = this.AudioSelectList.SelectedItem as AudioFileList;
            if (item != null)
            {
                // 再生停止
                if (this.wout != null)
                {
                    if (this.wout.PlaybackState == PlaybackState.Playing || this.wout.PlaybackState != PlaybackState.Paused)
                    {
                        this.wout.Stop();
                    }
                }
                UnitContViewModel.Instance.StopRemotePlay();
                this.selectFile = item.Number;
                this.IsOK = true;
                this.Close();
            }
        }

        /// <summary>
        /// プリセットとユーザーデータの切替時に試聴を停止
        /// </summary>
        private void TabChangePlayStop(bool preset)
        {
            if (this.StopBtn.Visibility == Visibility.Visible)
            {
                // 無線式レシーバーがアサインされているリストは外付け機器内中が該当
                if (!this.ExternalList || preset)
                {
                    // Local preview: stopping wout lets PlaySubTask restore the icons and buttons
                    // on its own.
                    if (this.wout != null)
                    {
                        if (this.wout.PlaybackState == PlaybackState.Playing || this.wout.PlaybackState != PlaybackState.Paused)
                        {
                            this.wout.Stop();
                        }
                    }
                }
                else
                {
                    // 再生ボタン
                    if (this.StopBtn.Visibility == Visibility.Visible)
                    {
                        // Remote preview: the unit is told to stop, and the buttons are reset here
                        // because no local loop exists to do it.
                        UnitContViewModel.Instance.StopRemotePlay();
                        this.HeadPhone2.Visibility = Visibility.Hidden;
                        this.HeadPhone1.Visibility = Visibility.Hidden;
                        this.StopBtn.Visibility = Visibility.Hidden;
                        this.PlayBtn.Visibility = Visibility.Visible;
                    }
                }
            }

        }
        /// <summary>
        /// Runs on every selection change. It enables OK, stops any preview so that the sound never
        /// belongs to a different row, and shows the new row's details.
        /// </summary>
        private void AudioSelectList_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            AudioFileList? item = this.AudioSelectList.SelectedItem as AudioFileList;
            if (item != null)
            {
                this.OkButton.IsEnabled = true;

                // 無線式レシーバーがアサインされているリストは外付け機器内中が該当
                if (this.ExternalList && (this.SelectPreset.IsChecked != true))
                {
                    // 再生ボタン
                    if (this.StopBtn.Visibility == Visibility.Visible)
                    {
                        UnitContViewModel.Instance.StopRemotePlay();
                        this.HeadPhone2.Visibility = Visibility.Hidden;
                        this.HeadPhone1.Visibility = Visibility.Hidden;
                        this.StopBtn.Visibility = Visibility.Hidden;
                        this.PlayBtn.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // For lists other than external user files, the local player is stopped.
                    if (this.wout != null)
                    {
                        if (this.wout.PlaybackState == PlaybackState.Playing || this.wout.PlaybackState != PlaybackState.Paused)
                        {
                            this.wout.Stop();
                        }
                    }
                }

                if (item.Name != null)
                {
                    this.SelectName = item.Name;
                    this.SelectCh = item.Channel;
                    // Minutes and seconds are zero-padded, so minute 3 and second 7 display as
                    // 03分07秒.
                    this.SelectTime = item.minute.ToString("00") + "分" + item.second.ToString("00") + "秒";
                }
                else
                {
                    this.SelectName = "";
                    this.SelectCh = "";
                    this.SelectTime = "";
                }
            }
        }

        /// <summary>
        /// Reloads the internal-memory user list, but only while SelectSd is enabled, which is only
        /// in user-file mode. In preset mode this therefore just stops the preview.
        /// </summary>
        private void MemBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (_AudioVM != null)
            {
                TabChangePlayStop(false);

                // enableの時だけ
                if (this.SelectSd.IsEnabled == true)
                {
                    // 機器内フォルダから
                    // 外部入力音源メモリ書込みに合わせて、本体と外付けの選択変更
                    if (StepType == 0)
                    {
                        if (!ExternalList)
                        {
                            AudioList = _AudioVM.InternalMemChimeList;
                        }
                        else
                        {
                            AudioList = _AudioVM.ExternalMemChimeList;
                        }
                    }
                    else if (StepType == 1)
                    {
                        if (!ExternalList)
                        {
                            AudioList = _AudioVM.InternalMemAnnounceList;
                        }
                        else
                        {
                            AudioList = _AudioVM.ExternalMemAnnounceList;
                        }
                    }
                    else if (StepType == 2)
                    {
                        if (!ExternalList)
                        {
                            AudioList = _AudioVM.InternalMemBgmList;
                        }
                        else
                        {
                            AudioList = _AudioVM.ExternalMemBgmList;
                        }
                    }
                    // The new list has no selection yet, so the details are cleared and OK is
                    // disabled until a row is picked.
                    this.AudioSelectList.ItemsSource = AudioList;
                    this.SelectName = "";
                    this.SelectCh = "";
                    this.SelectTime = "";
                    this.Preset = (int)PresetType.USER;
                    this.FileFolder = (int)FileFolderType.INTERNAL;
                    this.OkButton.IsEnabled = false;
                }
            }
        }


        /// <summary>
        /// Switches to the SD user list for the current step type and external flag. Unlike
        /// MemBtn_Checked, it does not test SelectSd.IsEnabled.
        /// </summary>
        private void SdBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_AudioVM != null)
            {
                TabChangePlayStop(false);

                //SDメモリカード
                //チャイム、アナウンス、BGMのデータ数でリストを選択

                // 外部入力音源メモリ書込みに合わせて、本体と外付けの選択変更
                if (StepType == 0)
                {
                    if (!ExternalList)
                    {
                        AudioList = _AudioVM.InternalSdChimeList;
                    }
                    else
                    {
                        AudioList = _AudioVM.ExternalSdChimeList;
                    }
                }
                else if (StepType == 1)
                {
                    if (!ExternalList)
                    {
                        AudioList = _AudioVM.InternalSdAnnounceList;
                    }
                    else
                    {
                        AudioList = _AudioVM.ExternalSdAnnounceList;
                    }
                }
                else if (StepType == 2)
                {
                    if (!ExternalList)
                    {
                        AudioList = _AudioVM.InternalSdBgmList;
                    }
                    else
                    {
                        AudioList = _AudioVM.ExternalSdBgmList;
                    }
                }
                this.AudioSelectList.ItemsSource = AudioList;
                this.SelectName = "";
                this.SelectCh = "";
                this.SelectTime = "";
                // SD is only ever a user-file source, so Preset is 0 and FileFolder is 1.
                Preset = 0;
                FileFolder = 1;
                this.OkButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// プリセット音源チェックイベント
        /// </summary>
        private void PresetRBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (_AudioVM != null)
            {
                try
                {
                    TabChangePlayStop(false);

                    // プリセット音源と機器内ファイルを選択
                    this.SelectSd.IsEnabled = false;
                    this.SelectInMem.IsChecked = true;

                    // 外部入力音源メモリ書込みに合わせて、本体と外付けの選択変更
                    if (StepType == 0)
                    {
                        AudioList = _AudioVM.InternalPresetChimeList;
                    }
                    else if (StepType == 1)
                    {
                        AudioList = _AudioVM.InternalPresetAnnounceList;
                    }
                    else if (StepType == 2)
                    {
                        AudioList = _AudioVM.InternalPresetBgmList;
                    }
                    // Preset sounds always play locally, so Play is always enabled here, whatever
                    // UnitActive is.
                    this.PlayBtn.IsEnabled = true;
                    this.AudioSelectList.ItemsSource = AudioList;
                    this.SelectName = "";
                    this.SelectCh = "";
                    this.SelectTime = "";
                    Preset = 1;
                    FileFolder = 0;
                    this.OkButton.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    DTDR_Next.vm.MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Error, $"{ex.Message}");
                    DTDR_Next.vm.MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Debug, $"{ex.StackTrace}");
                }
            }
        }

        /// <summary>
        /// ユーザーファイルのチェックイベント
        /// </summary>
        private void UserFileRBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (_AudioVM != null)
            {
                try
                {
                    TabChangePlayStop(true);

                    // ユーザーファイルのSDを有効にする
                    this.SelectSd.IsEnabled = true;


                    // 外部入力音源メモリ書込みに合わせて、本体と外付けの選択変更
                    if (StepType == 0)
                    {
                        if (!ExternalList)
                        {
                            AudioList = _AudioVM.InternalMemChimeList;
                        }
                        else
                        {
                            AudioList = _AudioVM.ExternalMemChimeList;
                        }
                    }
                    else if (StepType == 1)
                    {
                        if (!ExternalList)
                        {
                            AudioList = _AudioVM.InternalMemAnnounceList;
                        }
                        else
                        {
                            AudioList = _AudioVM.ExternalMemAnnounceList;
                        }
                    }
                    else if (StepType == 2)
                    {
                        if (!ExternalList)
                        {
                            AudioList = _AudioVM.InternalMemBgmList;
                        }
                        else
                        {
                            AudioList = _AudioVM.ExternalMemBgmList;
                        }
                    }
                    // While UnitActive is true, user files cannot be previewed from this window.
                    if (!UnitActive)
                    {
                        this.PlayBtn.IsEnabled = true;
                    }
                    else
                    {
                        this.PlayBtn.IsEnabled = false;
                    }
                        this.AudioSelectList.ItemsSource = AudioList;
                    this.SelectName = "";
                    this.SelectCh = "";
                    this.SelectTime = "";
                    Preset = 0;
                    FileFolder = 0;
                    // SelectInMem is checked last, after SelectSd is re-enabled, so a
                    // MemBtn_Checked raised by it passes its guard and rebinds the same memory
                    // list.
                    this.SelectInMem.IsChecked = true;
                    this.OkButton.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    DTDR_Next.vm.MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Error, $"{ex.Message}");
                    DTDR_Next.vm.MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Debug, $"{ex.StackTrace}");
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closed also fires for the title-bar close button, so playback is stopped here as
            // well. The remote preview is stopped even when wout is null, as it is after a local
            // preview has ended.
            if (this.wout != null)
            {
                if (this.wout.PlaybackState == PlaybackState.Playing)
                {
                    this.wout.Stop();
                }
            }
            UnitContViewModel.Instance.StopRemotePlay();
        }
    }
}
