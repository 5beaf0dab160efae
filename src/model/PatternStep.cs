/*
 * Holds the editable settings of one pattern step (timing, end condition, sound choice, volume,
 * and audio and control outputs) and reports changes through INotifyPropertyChanged. Most setters
 * also set the shared MainViewModel.Instance.ChangePtnFlg; display-only values such as RunTime,
 * Name, FileLength and TmpPlayName do not. Construction runs InitStep, which fills defaults, takes
 * output defaults from LoadOutputDefault and restores the change flag. Only after that does the
 * constructor subscribe to the start time's own change events. Changing the step type, end
 * condition or playlist mode cascades into resetting or recomputing dependent values such as
 * RunTime, PlayNo and the file name fields.
 */
using System.Text.Json;
using System.Text.Unicode;
using DTDR_Next.vm;
using NAudio.Dsp;
using System.ComponentModel;

namespace DTDR_Next.model
{
    /// <summary>
    /// Each instance reads the singletons MainViewModel.Instance and PatternViewModel.Instance
    /// during construction and in many setters, so both must exist before a step is created or
    /// edited.
    /// </summary>
    public class PatternStep : INotifyPropertyChanged
    {
        #region メンバ変数
        /// <summary>
        /// Cached in InitStep from PatternViewModel.Instance. LoadOutputDefault reads its output
        /// mode and writes its Disable1ch and Disable2ch, so this must be set before that call.
        /// </summary>
        private PatternViewModel _PatternVM;
        #endregion

        #region プロパティ
        private bool _SelectStep;
        /// <summary>
        /// 選択ステップ
        /// </summary>
        public bool SelectStep
        {
            get { return _SelectStep; }
            set
            {
                // Notifies only on a real change and leaves ChangePtnFlg untouched, so toggling
                // selection does not mark the pattern as changed.
                if (_SelectStep != value)
                {
                    _SelectStep = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _OverlapFlg;
        /// <summary>
        /// 重なり警告
        /// </summary>
        public bool OverlapFlg
        {
            get
            {
                return _OverlapFlg;
            }
            set
            {
                // Unlike SelectStep, this notifies even when the value is unchanged, and it never
                // touches ChangePtnFlg.
                _OverlapFlg = value;
                NotifyPropertyChanged();
            }
        }

        private int _UsePlayList;
        /// <summary>
        /// プレイリストの使用有無
        /// </summary>
        public int UsePlayList
        {
            get { return _UsePlayList; }
            set
            {
                // Switching between playlist and single-file mode clears the cached display name
                // and length, since they describe the previous source; assigning the same value
                // keeps them.
                if (_UsePlayList != value)
                {
                    _UsePlayList = value;
                    TmpPlayName = "";
                    FileLength = "";
                }
                // Notification and the change flag fire on every assignment, including one that
                // repeats the current value.
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private int _StepNo;
        /// <summary>
        /// ステップ番号
        /// </summary>
        public int StepNo
        {
            get { return _StepNo; }
            set
            {
                _StepNo = value;
                NotifyPropertyChanged();
            }
        }

        private string _EndType;
        /// <summary>
        /// ステップ終了条件
        /// </summary>
        public string EndType
        {
            get { return _EndType; }
            set
            {
                _EndType = value;
                // The string and _BoolEndType are kept in step here: "time" gives false and any
                // other string gives true. The value goes to the backing field so BoolEndType's
                // setter does not run and rewrite _EndType. Example: EndType = "time" with both
                // times set yields RunTime as start, "～", end; "repeat" yields the start string
                // alone.
                if (_EndType == "time")
                {
                    _BoolEndType = false;
                    // RunTime is null until first assigned. During InitStep, which sets EndType
                    // before RunTime, this refresh is therefore skipped, and InitStep recomputes
                    // RunTime at its end.
                    if ((RunTime != null) && (StepStartTime != null) && (StepEndTime != null))
                    {
                        RunTime = StepStartTime.Str + "～" + StepEndTime.Str;
                    }
                }
                else
                {
                    _BoolEndType = true;
                    if ((RunTime != null) && (StepStartTime != null))
                    {
                        RunTime = StepStartTime.Str;
                    }
                }
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;

            }
        }

        private StepTime _StepStartTime;
        /// <summary>
        /// ステップ開始時刻
        /// </summary>
        public StepTime StepStartTime
        {
            get { return _StepStartTime; }
            set
            {
                _StepStartTime = value;
                // Recomputes RunTime from the new start. While StepEndTime is still null, as on
                // the first assignment in InitStep, a time-ended step keeps its old RunTime.
                RefreshRunTime();
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
                // Hands the new start to the end time's Correct. The null-conditional matters
                // during InitStep, where the start is assigned before any end time exists.
                _StepEndTime?.Correct(_StepStartTime);
            }
        }
        /// <summary>
        /// Runs on changes inside the StepTime object subscribed at construction and passes the
        /// start to the end time's Correct each time. It is attached only to the start time present
        /// when RegistPropertyChangedEventHandler ran; a StepTime assigned later through
        /// StepStartTime gets no subscription. _StepEndTime is used without a null check, relying
        /// on InitStep having set it.
        /// </summary>
        private void _StepStartTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _StepEndTime.Correct(_StepStartTime);
        }

        private StepTime _StepEndTime;
        /// <summary>
        /// ステップ終了時刻
        /// </summary>
        public StepTime StepEndTime
        {
            get { return _StepEndTime; }
            set
            {
                _StepEndTime = value;
                // Refreshes RunTime, but the end only appears in it when BoolEndType is false; a
                // repeat step shows the start alone.
                RefreshRunTime();
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private int _StepType;
        /// <summary>
        /// ステップタイプ
        /// </summary>
        public int StepType
        {
            get { return _StepType; }
            set
            {
                // The field is written and notified first. The branches then reset dependent
                // fields through their setters, so one type change raises several notifications
                // and sets ChangePtnFlg repeatedly. InitStep writes _StepType directly to avoid
                // all of this.
                _StepType = value;
                NotifyPropertyChanged();
                // A CTRLOUT step always ends by time range and disables sound items; every other
                // type ends by repeat with sound items enabled. Going through EndType also
                // refreshes RunTime.
                if (value == (int)PatternStepType.CTRLOUT)
                {
                    EndType = "time";
                    ItemEnableSound = false;
                }
                else
                {
                    EndType = "repeat";
                    ItemEnableSound = true;
                }
                // Any type assignment clears the chosen file information and returns to
                // single-file mode with PlayNo 1, even when the new type equals the old one.
                FileLength = "";
                TmpPlayName = "";
                UsePlayList = (int)UsePlayListType.USE_FILE;
                PlayNo = 1;
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        /// <summary>
        /// InitStep starts every step at volume 8.
        /// </summary>
        private int _Volume;
        /// <summary>
        /// 音量
        /// </summary>
        public int Volume
        {
            get { return _Volume; }
            set
            {
                _Volume = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        /// <summary>
        /// A new step keeps 0 from InitStep, but any later StepType assignment sets it to 1.
        /// </summary>
        private int _PlayNo;
        /// <summary>
        /// 再生ファイル
        /// </summary>
        public int PlayNo
        {
            get { return _PlayNo; }
            set
            {
                _PlayNo = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private int _PlayTime;
        /// <summary>
        /// 再生時間
        /// </summary>
        public int PlayTime
        {
            get { return _PlayTime; }
            set
            {
                _PlayTime = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        /// <summary>
        /// Display text derived from the start and end times by EndType, RefreshRunTime and
        /// InitStep; setting it never marks the pattern changed.
        /// </summary>
        private string _RunTime;
        /// <summary>
        /// ステップ実行時刻
        /// </summary>
        public string RunTime
        {
            get { return _RunTime; }
            set
            {
                _RunTime = value;
                NotifyPropertyChanged();
            }
        }

        private int _Shuffle;
        /// <summary>
        /// シャッフル
        /// </summary>
        public int Shuffle
        {
            get { return _Shuffle; }
            set
            {
                _Shuffle = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private string _Name;
        /// <summary>
        /// ファイル名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged();
            }
        }

        // オーディオ出力端子（２ｃｈ時は指定不可）
        private bool _OutputAudio1ch;
        /// <summary>
        /// 1CH端子
        /// </summary>
        public bool OutputAudio1ch
        {
            get { return _OutputAudio1ch; }
            set
            {
                _OutputAudio1ch = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }
        private bool _OutputAudio2ch;
        /// <summary>
        /// 2CH端子
        /// </summary>
        public bool OutputAudio2ch
        {
            get { return _OutputAudio2ch; }
            set
            {
                _OutputAudio2ch = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        // 制御出力
        // 0・1データリレー
        private bool _OutputTerminal01;
        /// <summary>
        /// 本体制御出力（接点1A）１
        /// </summary>
        public bool OutputTerminal01
        {
            get { return _OutputTerminal01; }
            set
            {
                _OutputTerminal01 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal02;
        /// <summary>
        /// 本体制御出力（接点1A）２
        /// </summary>
        public bool OutputTerminal02
        {
            get { return _OutputTerminal02; }
            set
            {
                _OutputTerminal02 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal03;
        /// <summary>
        /// 本体制御出力（接点1A）３
        /// </summary>
        public bool OutputTerminal03
        {
            get { return _OutputTerminal03; }
            set
            {
                _OutputTerminal03 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal04;
        /// <summary>
        /// 本体制御出力（接点1A）４
        /// </summary>
        public bool OutputTerminal04
        {
            get { return _OutputTerminal04; }
            set
            {
                _OutputTerminal04 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal05;
        /// <summary>
        /// 本体制御出力（接点1A）５
        /// </summary>
        public bool OutputTerminal05
        {
            get { return _OutputTerminal05; }
            set
            {
                _OutputTerminal05 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal06;
        /// <summary>
        /// 本体制御出力（接点1A）6
        /// </summary>
        public bool OutputTerminal06
        {
            get { return _OutputTerminal06; }
            set
            {
                _OutputTerminal06 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal07;
        /// <summary>
        /// 本体制御出力（接点1A）7
        /// </summary>
        public bool OutputTerminal07
        {
            get { return _OutputTerminal07; }
            set
            {
                _OutputTerminal07 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal08;
        /// <summary>
        /// 本体制御出力（接点1A）8
        /// </summary>
        public bool OutputTerminal08
        {
            get { return _OutputTerminal08; }
            set
            {
                _OutputTerminal08 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        // 10・11データリレー
        private bool _OutputTerminal11;
        /// <summary>
        /// 子機１制御出力（接点1A）１
        /// </summary>
        public bool OutputTerminal11
        {
            get { return _OutputTerminal11; }
            set
            {
                _OutputTerminal11 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal12;
        /// <summary>
        /// 子機１制御出力（接点1A）２
        /// </summary>
        public bool OutputTerminal12
        {
            get { return _OutputTerminal12; }
            set
            {
                _OutputTerminal12 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal13;
        /// <summary>
        /// 子機１制御出力（接点1A）３
        /// </summary>
        public bool OutputTerminal13
        {
            get { return _OutputTerminal13; }
            set
            {
                _OutputTerminal13 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal14;
        /// <summary>
        /// 子機１制御出力（接点1A）４
        /// </summary>
        public bool OutputTerminal14
        {
            get { return _OutputTerminal14; }
            set
            {
                _OutputTerminal14 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal15;
        /// <summary>
        /// 子機１制御出力（接点1A）５
        /// </summary>
        public bool OutputTerminal15
        {
            get { return _OutputTerminal15; }
            set
            {
                _OutputTerminal15 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal16;
        /// <summary>
        /// 子機１制御出力（接点1A）6
        /// </summary>
        public bool OutputTerminal16
        {
            get { return _OutputTerminal16; }
            set
            {
                _OutputTerminal16 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal17;
        /// <summary>
        /// 子機１制御出力（接点1A）7
        /// </summary>
        public bool OutputTerminal17
        {
            get { return _OutputTerminal17; }
            set
            {
                _OutputTerminal17 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal18;
        /// <summary>
        /// 子機１制御出力（接点1A）8
        /// </summary>
        public bool OutputTerminal18
        {
            get { return _OutputTerminal18; }
            set
            {
                _OutputTerminal18 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        // 20・21データリレー
        private bool _OutputTerminal21;
        /// <summary>
        /// 子機２制御出力（接点1A）１
        /// </summary>
        public bool OutputTerminal21
        {
            get { return _OutputTerminal21; }
            set
            {
                _OutputTerminal21 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal22;
        /// <summary>
        /// 子機２制御出力（接点1A）２
        /// </summary>
        public bool OutputTerminal22
        {
            get { return _OutputTerminal22; }
            set
            {
                _OutputTerminal22 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal23;
        /// <summary>
        /// 子機２制御出力（接点1A）３
        /// </summary>
        public bool OutputTerminal23
        {
            get { return _OutputTerminal23; }
            set
            {
                _OutputTerminal23 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal24;
        /// <summary>
        /// 子機２制御出力（接点1A）４
        /// </summary>
        public bool OutputTerminal24
        {
            get { return _OutputTerminal24; }
            set
            {
                _OutputTerminal24 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal25;
        /// <summary>
        /// 子機２制御出力（接点1A）５
        /// </summary>
        public bool OutputTerminal25
        {
            get { return _OutputTerminal25; }
            set
            {
                _OutputTerminal25 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal26;
        /// <summary>
        /// 子機２制御出力（接点1A）6
        /// </summary>
        public bool OutputTerminal26
        {
            get { return _OutputTerminal26; }
            set
            {
                _OutputTerminal26 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal27;
        /// <summary>
        /// 子機２制御出力（接点1A）7
        /// </summary>
        public bool OutputTerminal27
        {
            get { return _OutputTerminal27; }
            set
            {
                _OutputTerminal27 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _OutputTerminal28;
        /// <summary>
        /// 子機２制御出力（接点1A）8
        /// </summary>
        public bool OutputTerminal28
        {
            get { return _OutputTerminal28; }
            set
            {
                _OutputTerminal28 = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }
        // ここまで制御出力

        // ステップ毎のパターン出力の有効／無効
        private bool _EnableCast1;
        /// <summary>
        /// 1CHのパターン出力／無出力切り変え
        /// </summary>
        public bool EnableCast1
        {
            get { return _EnableCast1; }
            set
            {
                _EnableCast1 = value;
                NotifyPropertyChanged();
            }
        }

        private bool _EnableCast2;
        /// <summary>
        /// 2CHのパターン出力／無出力切り変え
        /// </summary>
        public bool EnableCast2
        {
            get { return _EnableCast2; }
            set
            {
                _EnableCast2 = value;
                NotifyPropertyChanged();
            }
        }



        private int _FileFolder;
        /// <summary>
        /// 内蔵／外部選択
        /// </summary>
        public int FileFolder
        {
            get { return _FileFolder; }
            set
            {
                _FileFolder = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }

        }

        private int _Preset;
        /// <summary>
        /// プリセット選択
        /// </summary>
        public int Preset
        {
            get { return _Preset; }
            set
            {
                _Preset = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }

        }

        /// <summary>
        /// InitStep sets "2" when its multioutput argument is "2" and "1" for any other value.
        /// </summary>
        private string _Output;
        /// <summary>
        /// 出力chを表す文字列
        /// </summary>
        public string Output
        {
            get { return _Output; }
            set
            {
                _Output = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }
        /// <summary>
        /// ステップ終了条件（boolean）
        /// </summary>
        private bool _BoolEndType;

        /// <summary>
        /// ステップ終了条件（boolean）
        /// </summary>
        public bool BoolEndType
        {
            get { return _BoolEndType; }
            set
            {
                _BoolEndType = value;
                // Mirrors EndType in reverse: true writes "repeat" and false writes "time"
                // straight to _EndType. EndType's setter and its RunTime refresh therefore do not
                // run here, and RunTime keeps its old text until RefreshRunTime runs.
                if (value == true)
                {
                    _EndType = "repeat";
                }
                else
                {
                    _EndType = "time";
                }
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private bool _ItemEnableSound;
        /// <summary>
        /// 音種別が「音楽」以外かどうか
        /// </summary>
        public bool ItemEnableSound
        {
            get { return _ItemEnableSound; }
            set
            {
                _ItemEnableSound = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// 間隔入力が有効かどうか
        /// （終了条件が「時刻」または再生回数が１回以外で、かつ音種別が「音楽」以外の場合）
        /// </summary>
        public bool ItemEnableInterval
        {
            // True when the step ends by time, or when it repeats with a PlayTime other than 1,
            // and sound items are enabled. Example: repeat with PlayTime 1 gives false; repeat
            // with PlayTime 3 and ItemEnableSound true gives true; a CTRLOUT step gives false
            // because StepType sets ItemEnableSound false. It has no notification of its own and
            // relies on the empty-name notifications of the properties it reads.
            get { return (BoolEndType == false || PlayTime != 1) && ItemEnableSound; }
        }

        /// <summary>
        /// Cleared whenever StepType is assigned or UsePlayList actually changes; assigning it
        /// never marks the pattern changed.
        /// </summary>
        private string _FileLength;

        public string FileLength
        {
            get { return _FileLength; }
            set
            {
                _FileLength = value;
                NotifyPropertyChanged();
            }
        }

        private int _IntervalMin;
        /// <summary>
        /// 再生間隔の分
        /// </summary>
        public int IntervalMin
        {
            get { return _IntervalMin; }
            set
            {
                _IntervalMin = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        private int _IntervalSec;
        /// <summary>
        /// 再生間隔の秒
        /// </summary>
        public int IntervalSec
        {
            get { return _IntervalSec; }
            set
            {
                _IntervalSec = value;
                NotifyPropertyChanged();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }
        private string _TmpPlayName;
        /// <summary>
        /// プレイリストではない場合の名称
        /// </summary>
        public string TmpPlayName
        {
            get { return _TmpPlayName; }
            // Cleared together with FileLength on type or playlist-mode changes, and it never sets
            // ChangePtnFlg.
            set { _TmpPlayName = value; NotifyPropertyChanged(); }
        }
        #endregion

        /// <summary>
        /// プロパティ変更通知イベント
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Rebuilds RunTime from the current end condition. Time-ended steps get start, "～", end
        /// only when both times exist, and repeat steps get the start alone. If a needed time is
        /// null, RunTime keeps its previous value rather than being cleared.
        /// </summary>
        public void RefreshRunTime()
        {
            if (BoolEndType == false)
            {
                if ((StepStartTime != null) && (StepEndTime != null))
                {
                    RunTime = StepStartTime.Str + "～" + StepEndTime.Str;
                }
            }
            else
            {
                if ((StepStartTime != null))
                {
                    RunTime = StepStartTime.Str;
                }
            }
        }

        /// <summary>
        /// プロパティ変更通知処理
        /// </summary>
        /// <param name="propertyName">プロパティ名称</param>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            // Every caller passes no argument, so each event carries an empty property name, which
            // WPF bindings treat as a change of all properties. Checking for subscribers first
            // avoids invoking a null delegate.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets every default for a new step. The caller's ChangePtnFlg is saved first and restored
        /// last, so the many setter calls in between do not leave the pattern marked changed.
        /// </summary>
        private void InitStep(int no, int type, string multioutput)
        {

            bool tmp = MainViewModel.Instance.ChangePtnFlg;
            // Must come before LoadOutputDefault, which dereferences _PatternVM.
            _PatternVM = PatternViewModel.Instance;

            SelectStep = false;

            // Written straight to the field; StepNo's setter would only add a notification.
            _StepNo = no;
            // Repeats the branch from StepType's setter, because _StepType is assigned directly
            // below and that setter never runs. RunTime is still null here, so EndType skips its
            // refresh.
            if (type == (int)PatternStepType.CTRLOUT)
            {
                EndType = "time";
                ItemEnableSound = false;
            }
            else
            {
                EndType = "repeat";
                ItemEnableSound = true;
            }
            RunTime = "";

            PlayNo = 0;
            // The start is assigned before the end. Its setter's Correct call is therefore
            // skipped, and its RunTime refresh sees no end time yet.
            StepStartTime = new StepTime(0, 0, 0);

            // Once this setter runs, both times exist and RunTime can include the end.
            StepEndTime = new StepTime(0, 1, 0);

            PlayTime = 1;

            Volume = 8;
            Shuffle = (int)ShuffleType.NORMAL;
            if (multioutput == "2")
            {
                Output = "2";
            }
            else
            {
                Output = "1";
            }

            IntervalSec = 0;
            IntervalMin = 0;

            // _StepType and _UsePlayList are written directly so their setters do not run. Those
            // setters would reset PlayNo to 1, clear fields set above and reassign EndType, so
            // PlayNo stays 0 for a new step.
            _StepType = type;
            _UsePlayList = (int)UsePlayListType.USE_FILE;
            Preset = 1;
            this.FileLength = "";
            // Fills the output flags from system settings; their setters set ChangePtnFlg, which
            // the restore at the end undoes.
            LoadOutputDefault();
            // runtime再表示
            if (_BoolEndType == false)
            {
                // Recomputed once more because the earlier EndType and StepStartTime refreshes ran
                // before both times existed. Example: a CTRLOUT step shows start, "～", end; any
                // other type shows only the start.
                RunTime = StepStartTime.Str + "～" + StepEndTime.Str;
            }
            else
            {
                RunTime = StepStartTime.Str;
            }
            // Restores the saved flag; the three-argument constructor then sets it true
            // explicitly.
            MainViewModel.Instance.ChangePtnFlg = tmp;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PatternStep(int no, string multi)
        {
            // Passes type 0 and leaves ChangePtnFlg as it was before construction. The
            // subscription is registered after InitStep because the start time only exists once
            // InitStep has run.
            InitStep(no, 0, multi);
            RegistPropertyChangedEventHandler();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PatternStep(int no, string multi, int type)
        {
            // Unlike the two-argument constructor, this one marks the pattern changed after
            // initialization.
            InitStep(no, type, multi);
            MainViewModel.Instance.ChangePtnFlg = true;
            RegistPropertyChangedEventHandler();
        }

        private void RegistPropertyChangedEventHandler() 
        {
            // Subscribes to the StepStartTime instance present now; InitStep guarantees it is
            // non-null.
            _StepStartTime.PropertyChanged += new PropertyChangedEventHandler(_StepStartTime_PropertyChanged);
        }

        /// <summary>
        /// Sets output defaults from MainViewModel.Instance.SystemData according to _PatternVM's
        /// output mode, and also writes Disable1ch and Disable2ch on the shared PatternViewModel.
        /// Each CtrlState array is read at indices 0 to 7, so each needs at least eight entries.
        /// Called outside InitStep, its setters leave ChangePtnFlg set.
        /// </summary>
        public void LoadOutputDefault()
        {


            // PatternMultiOutput 2 splits the outputs. Channel 1 owns terminals 1 to 4 of each
            // bank (indices 0 to 3) and channel 2 owns terminals 5 to 8 (indices 4 to 7); the
            // other half is forced off. Any other mode copies all eight of each bank from system
            // settings.
            if (_PatternVM.PatternMultiOutput == 2)
            {
                // SelectOutput 1 selects channel 1; every other value falls to the channel 2
                // branch.
                if (_PatternVM.SelectOutput == 1)
                {
                    // The cast flags are written to their fields without setters, so they raise no
                    // notification of their own.
                    _EnableCast1 = true;
                    _EnableCast2 = false;
                    _PatternVM.Disable1ch = false;
                    _PatternVM.Disable2ch = true;
                    OutputAudio1ch = MainViewModel.Instance.SystemData.AudioOut1ch;
                    OutputAudio2ch = false;
                    OutputTerminal01 = MainViewModel.Instance.SystemData.CtrlState[0];
                    OutputTerminal02 = MainViewModel.Instance.SystemData.CtrlState[1];
                    OutputTerminal03 = MainViewModel.Instance.SystemData.CtrlState[2];
                    OutputTerminal04 = MainViewModel.Instance.SystemData.CtrlState[3];
                    OutputTerminal05 = false;
                    OutputTerminal06 = false;
                    OutputTerminal07 = false;
                    OutputTerminal08 = false;

                    OutputTerminal11 = MainViewModel.Instance.SystemData.CtrlStateSub1[0];
                    OutputTerminal12 = MainViewModel.Instance.SystemData.CtrlStateSub1[1];
                    OutputTerminal13 = MainViewModel.Instance.SystemData.CtrlStateSub1[2];
                    OutputTerminal14 = MainViewModel.Instance.SystemData.CtrlStateSub1[3];
                    OutputTerminal15 = false;
                    OutputTerminal16 = false;
                    OutputTerminal17 = false;
                    OutputTerminal18 = false;

                    OutputTerminal21 = MainViewModel.Instance.SystemData.CtrlStateSub2[0];
                    OutputTerminal22 = MainViewModel.Instance.SystemData.CtrlStateSub2[1];
                    OutputTerminal23 = MainViewModel.Instance.SystemData.CtrlStateSub2[2];
                    OutputTerminal24 = MainViewModel.Instance.SystemData.CtrlStateSub2[3];
                    OutputTerminal25 = false;
                    OutputTerminal26 = false;
                    OutputTerminal27 = false;
                    OutputTerminal28 = false;

                }
                else
                {
                    _EnableCast1 = false;
                    _EnableCast2 = true;
                    _PatternVM.Disable1ch = true;
                    _PatternVM.Disable2ch = false;
                    OutputAudio1ch = false;
                    OutputAudio2ch = MainViewModel.Instance.SystemData.AudioOut2ch;
                    // Example for channel 2: CtrlState[4] lands in OutputTerminal05, while
                    // OutputTerminal01 is false whatever CtrlState[0] holds.
                    OutputTerminal01 = false;
                    OutputTerminal02 = false;
                    OutputTerminal03 = false;
                    OutputTerminal04 = false;
                    OutputTerminal05 = MainViewModel.Instance.SystemData.CtrlState[4];
                    OutputTerminal06 = MainViewModel.Instance.SystemData.CtrlState[5];
                    OutputTerminal07 = MainViewModel.Instance.SystemData.CtrlState[6];
                    OutputTerminal08 = MainViewModel.Instance.SystemData.CtrlState[7];

                    OutputTerminal11 = false;
                    OutputTerminal12 = false;
                    OutputTerminal13 = false;
                    OutputTerminal14 = false;
                    OutputTerminal15 = MainViewModel.Instance.SystemData.CtrlStateSub1[4];
                    OutputTerminal16 = MainViewModel.Instance.SystemData.CtrlStateSub1[5];
                    OutputTerminal17 = MainViewModel.Instance.SystemData.CtrlStateSub1[6];
                    OutputTerminal18 = MainViewModel.Instance.SystemData.CtrlStateSub1[7];

                    OutputTerminal21 = false;
                    OutputTerminal22 = false;
                    OutputTerminal23 = false;
                    OutputTerminal24 = false;
                    OutputTerminal25 = MainViewModel.Instance.SystemData.CtrlStateSub2[4];
                    OutputTerminal26 = MainViewModel.Instance.SystemData.CtrlStateSub2[5];
                    OutputTerminal27 = MainViewModel.Instance.SystemData.CtrlStateSub2[6];
                    OutputTerminal28 = MainViewModel.Instance.SystemData.CtrlStateSub2[7];


                }



            }
            else
            {
                // Not split: both casts and both audio outputs follow system settings, and neither
                // channel is disabled in the view model.
                _EnableCast1 = true;
                _EnableCast2 = true;
                _PatternVM.Disable1ch = false;
                _PatternVM.Disable2ch = false;
                OutputAudio1ch = MainViewModel.Instance.SystemData.AudioOut1ch;
                OutputAudio2ch = MainViewModel.Instance.SystemData.AudioOut2ch;
                OutputTerminal01 = MainViewModel.Instance.SystemData.CtrlState[0];
                OutputTerminal02 = MainViewModel.Instance.SystemData.CtrlState[1];
                OutputTerminal03 = MainViewModel.Instance.SystemData.CtrlState[2];
                OutputTerminal04 = MainViewModel.Instance.SystemData.CtrlState[3];
                OutputTerminal05 = MainViewModel.Instance.SystemData.CtrlState[4];
                OutputTerminal06 = MainViewModel.Instance.SystemData.CtrlState[5];
                OutputTerminal07 = MainViewModel.Instance.SystemData.CtrlState[6];
                OutputTerminal08 = MainViewModel.Instance.SystemData.CtrlState[7];

                OutputTerminal11 = MainViewModel.Instance.SystemData.CtrlStateSub1[0];
                OutputTerminal12 = MainViewModel.Instance.SystemData.CtrlStateSub1[1];
                OutputTerminal13 = MainViewModel.Instance.SystemData.CtrlStateSub1[2];
                OutputTerminal14 = MainViewModel.Instance.SystemData.CtrlStateSub1[3];
                OutputTerminal15 = MainViewModel.Instance.SystemData.CtrlStateSub1[4];
                OutputTerminal16 = MainViewModel.Instance.SystemData.CtrlStateSub1[5];
                OutputTerminal17 = MainViewModel.Instance.SystemData.CtrlStateSub1[6];
                OutputTerminal18 = MainViewModel.Instance.SystemData.CtrlStateSub1[7];

                OutputTerminal21 = MainViewModel.Instance.SystemData.CtrlStateSub2[0];
                OutputTerminal22 = MainViewModel.Instance.SystemData.CtrlStateSub2[1];
                OutputTerminal23 = MainViewModel.Instance.SystemData.CtrlStateSub2[2];
                OutputTerminal24 = MainViewModel.Instance.SystemData.CtrlStateSub2[3];
                OutputTerminal25 = MainViewModel.Instance.SystemData.CtrlStateSub2[4];
                OutputTerminal26 = MainViewModel.Instance.SystemData.CtrlStateSub2[5];
                OutputTerminal27 = MainViewModel.Instance.SystemData.CtrlStateSub2[6];
                OutputTerminal28 = MainViewModel.Instance.SystemData.CtrlStateSub2[7];

            }
        }

    }

}
