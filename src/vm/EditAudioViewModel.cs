/*
 * Loads one audio file into a working copy in the user's temp folder, edits that copy in up to
 * seven chained steps, plays it back, and copies the result into the project's audio folders.
 * DoAnalyze converts the input, when needed, into 16-bit 48 kHz WAV in temp.wav; FileEditSub then
 * runs each selected step from that file and renames the step's output back to temp.wav. The field
 * TempOldFile holds the path of the current working file, and every stage after analysis reads it,
 * so AnalyzeAudio or AnalyzeAudioNoDialog has to run before FileEdit, FilePlay or the save
 * methods. The dialog variants start the work on a Task, block on a modal WaitProcess window, and
 * get the outcome back through analyzeResult, editResult or copyErrFlg once the worker closes that
 * window through its dispatcher. A .jav input gets its first four bytes overwritten with RIFF on
 * load, and a .jav output gets a different four-byte header written on save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using DTDR_Next.model;
using DTDR_Next.view.page;
using DTDR_Next.Control;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace DTDR_Next.vm
{
    /// <summary>
    /// Each edit step N is a pair of properties: ComboValueN picks the step type by its
    /// EditTypeList id (0 to 7), and ComboParamN picks an entry in the parameter list that the type
    /// swaps into ParamListN. The constructor also publishes the instance through the static
    /// Instance.
    /// </summary>
    class EditAudioViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from the static Instance properties when this object is constructed. They supply
        /// the project path, the owner window, the log and the list type. If either view model is
        /// created later, the field here stays null.
        /// </summary>
        MainViewModel _MainVM;
        AudioFileViewModel _AudioVM;

        /// <summary>
        /// The parameter list shown for each step. The ComboValue setters replace it through
        /// GetParamList, and it is null while the step's type is 0.
        /// </summary>
        private List<NameList> _ParamList1;
        private List<NameList> _ParamList2;
        private List<NameList> _ParamList3;
        private List<NameList> _ParamList4;
        private List<NameList> _ParamList5;
        private List<NameList> _ParamList6;
        private List<NameList> _ParamList7;

        /// <summary>
        /// Step type codes, read by DoEdit directly from these fields, in order from 1 to 7.
        /// </summary>
        private int _ComboValue1;
        private int _ComboValue2;
        private int _ComboValue3;
        private int _ComboValue4;
        private int _ComboValue5;
        private int _ComboValue6;
        private int _ComboValue7;

        /// <summary>
        /// A step's parameter as an entry of its list, not the final value. FileEditSub maps it to
        /// a frequency, or adds one, before it calls Riffmgr.
        /// </summary>
        private int _ComboParam1;
        private int _ComboParam2;
        private int _ComboParam3;
        private int _ComboParam4;
        private int _ComboParam5;
        private int _ComboParam6;
        private int _ComboParam7;

        /// <summary>
        /// Display values filled by ReadFileInfo and UpdateFileSize.
        /// </summary>
        private string _FileChannel;
        private string _FileTime;
        private int _FileMin;
        private int _FileSec;
        private long _FileSize;
        /// <summary>
        /// One player and one reader are shared by ReadFileInfo, FilePlay, PlayStop and FileEdit's
        /// playback check. ReadFileInfo leaves them disposed but still assigned.
        /// </summary>
        private WaveOutEvent woe = null;
        private AudioFileReader reader = null;
        /// <summary>
        /// OriginalFilePath is the file the user chose. TempOldFile is the file the next edit or
        /// the save reads from. TempNewFile is where one edit step writes before its output is
        /// renamed to temp.wav.
        /// </summary>
        private string OriginalFilePath;
        private string TempFolder;
        private string TempNewFile;
        private string TempOldFile;

        /// <summary>
        /// jav2wavPath is the copy of a .jav input in tempNew2.wav with a RIFF header. It is empty
        /// when the input is not a .jav file.
        /// </summary>
        private string javOrigPath;
        private string jav2wavPath;

        /// <summary>
        /// editFlg is 1 when DoAnalyze had to convert or resample the input, and the .jav save
        /// branches check it. copyErrFlg is set by DoFileCopy. analyzeResult and editResult carry
        /// the worker threads' outcomes back to the methods that waited on the dialog.
        /// </summary>
        private int editFlg;
        private bool copyErrFlg;
        private int analyzeResult;
        private int editResult;

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. Most setters in this class call it
        /// with no specific name.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Points to the most recently constructed instance, because the constructor assigns it
        /// first.
        /// </summary>
        public static EditAudioViewModel Instance { get; private set; }

        /// <summary>
        /// Lowercase hex SHA-1 digests of 40 characters each. hashCheck rejects any file whose
        /// digest equals one of these entries.
        /// </summary>
        private string[] origHash = new string[] {"31a8c28efbf63a1a8f121ff979d9397e5ab32fb1",
            "97433c2b1e6992b5e76d6629432d042613c1fd82",
            "51bdfa3b89a962667c7bed16c4dd481d27806598",
            "791dccd937cd2745319dcb01212415a0827ed184",
            "29181abb4ad5f7ef02c6dae58de6c2e32a5c406e",
            "118f7a90e4548df8590171d09a4147c72ff57034",
            "cf3238b55f1dfb5df56beabf2c58d752bece2c48",
            "6a9b6621b92a4df430b87066b4cc339c82516840",
            "302bc3ec31b19e97083240bf24696ed5401955b8",
            "b0884d5d09eb99b27c0360d559ec607b9f1510b8",
            "3582ccfc1dbfa1449720f38586d5896755efac43",
            "dcb44ab45ac53b92141fee8e0ae30d9f63afc6d2",
            "4ee77ff9cc160bbed752390191b274dacf944929",
            "4889f16c0d25d904ddb31307bfd8fefccc8456c9",
            "231e29b60201504008fa0a5950f6a168dbd6e8a4",
            "874de1e9427005917f2e0e4a60eb395d253e9128",
            "c5a4980c9504ca8cf04b99e6a5b3213a4a16f189",
            "8c6aa894d66a2bcf1b736892c1bb24f5a3d7181a",
            "f547f2825afdf9591508d3c3a8bedf989da6bbaa",
            "be68e2d6025e716af672e18382a20ef2244ac53f",
            "15bc0f25359bd4fd9c865063848e18829b669af9",
            "c7113a1f8db6e93bc3899f78b4d3492e822567c4",
            "3a0766afd7806942f93379580aa2f3eadad823a7",
            "7b1bf00e7dccef6b9f07daaa930b47e7e9715c28",
            "caf3be9865e81a477a17c182d79255d9b61bfdbc",
            "8db83e6fb3cc7fd1055c06382b7573af634cae99",
            "866baec90eb151ec060f00e927e79f22b22333c1",
            "6df174dffedf7af6ac4f982c36e649c025b9b4d4",
            "f64c2d5798d6aa36cffbdec3dfddb7443c8db993",
            "492c8c672f335d7e943e1a172c7b51feca05e424",
            "645c855f7d728f1e8c240f642945e974e7a3fb95",
            "d2595e95b536f7c9c47065085a449e1d9c790231",
            "cd9864ecebed0a059effadeed0dcc3cdbf6351c9",
            "38756acfe20bab3a969bf9647f971aca7a0cc4c6",
            "002fa815a45ef61604c3b15bde32f18ea9f251bb",
            "49512709c493f557ca596d05c3cc86991d1fe015",
            "f34bd9ed5b9925ce10d2cf79e93356e8f0d825f0",
            "17e42f6154499291e012cbca33a7de470fb49ce9",
            "66a5783251ca84aa8be07c63fe697614abfb3acf",
            "5ce1abd08d90830c3766fe5ff5e3d79f8ac40459",
            "cdba2bcbb314f148e0737d395b529eb85e85e5b5",
            "5b6d32c2e9a80aab9497e08df1c0f4f83e58bca0",
            "c3c01b7c5f78c0c402b2046d427d06f57e4f8c92",
            "08e49c1a3876b9100628fbfb59e1f9a1c78fb95e",
            "a7a94a16fa3b0600e97a120110c2f60b92987703",
            "32fab5e07393ff6ff39f8a96c507c82a8afa9799"
        };

        //--------------------------------------
        //  コンストラクタ
        //--------------------------------------
        public EditAudioViewModel()
        {
            // Assigned before the lists are built, so other code can reach this object through
            // Instance right away.
            Instance = this;
            _MainVM = MainViewModel.Instance;
            _AudioVM = AudioFileViewModel.Instance;

            // These ids are the select codes that GetParamList and FileEditSub switch on. The ids
            // here and those branches have to change together.
            EditTypeList = new List<NameList>();
            EditTypeList.Add(new NameList(0, "処理しない"));
            EditTypeList.Add(new NameList(1, "チャンネル変更"));
            EditTypeList.Add(new NameList(2, "ローパスフィルタ"));
            EditTypeList.Add(new NameList(3, "ハイパスフィルタ"));
            EditTypeList.Add(new NameList(4, "前後無音部切り出し"));
            EditTypeList.Add(new NameList(5, "ゲイン補正"));
            EditTypeList.Add(new NameList(6, "ノイズゲート処理"));
            EditTypeList.Add(new NameList(7, "Dレンジ圧縮"));

            // A single option, so the channel step always sends parameter index 0. FileEditSub
            // ignores the value for this step and calls Stereo2Mono.
            ParamChannel = new List<NameList>();
            ParamChannel.Add(new NameList(0, "モノラル"));

            // Index i here and in GetLowPassParam must describe the same cutoff. For example,
            // index 7 shows "10k", and GetLowPassParam(7) returns 10000.
            ParamLowPass = new List<NameList>();
            ParamLowPass.Add(new NameList(0, "2k"));
            ParamLowPass.Add(new NameList(1, "3k"));
            ParamLowPass.Add(new NameList(2, "4k"));
            ParamLowPass.Add(new NameList(3, "5k"));
            ParamLowPass.Add(new NameList(4, "6k"));
            ParamLowPass.Add(new NameList(5, "7k"));
            ParamLowPass.Add(new NameList(6, "8k"));
            ParamLowPass.Add(new NameList(7, "10k"));
            ParamLowPass.Add(new NameList(8, "12k"));
            ParamLowPass.Add(new NameList(9, "16k"));

            // Kept in step with GetHighPassParam. For example, index 8 shows "315", and
            // GetHighPassParam(8) returns 315 Hz.
            ParamHighPass = new List<NameList>();
            ParamHighPass.Add(new NameList(0, "50"));
            ParamHighPass.Add(new NameList(1, "63"));
            ParamHighPass.Add(new NameList(2, "80"));
            ParamHighPass.Add(new NameList(3, "100"));
            ParamHighPass.Add(new NameList(4, "125"));
            ParamHighPass.Add(new NameList(5, "160"));
            ParamHighPass.Add(new NameList(6, "200"));
            ParamHighPass.Add(new NameList(7, "250"));
            ParamHighPass.Add(new NameList(8, "315"));
            ParamHighPass.Add(new NameList(9, "400"));
            ParamHighPass.Add(new NameList(10, "500"));

            // The id starts at 0 and the label at 1. FileEditSub sends value + 1 to CutBlankPart,
            // so the entry with id 0, labeled "1", passes 1.
            ParamCut = new List<NameList>();
            for (int i = 0; i < 10; i++)
            {
                string iName = (i + 1).ToString();
                ParamCut.Add(new NameList(i, iName));
            }

            // Unlike the other lists, ids run from -10 to 10 and equal their labels. FileEditSub
            // passes this step's parameter to SetAmplitude unchanged.
            ParamGain = new List<NameList>();
            for (int i = -10; i <= 10; i++)
            {
                string iName = (i).ToString();
                ParamGain.Add(new NameList(i, iName));
            }

            // Same 0-based id and 1-based label as ParamCut. SetNoiseGate receives value + 1.
            ParamNoise = new List<NameList>();
            for (int i = 0; i < 10; i++)
            {
                string iName = (i+1).ToString();
                ParamNoise.Add(new NameList(i, iName));
            }

            // Same layout again. SetDRange receives value + 1.
            ParamRange = new List<NameList>();
            for (int i = 0; i < 10; i++)
            {
                string iName = (i+1).ToString();
                ParamRange.Add(new NameList(i, iName));
            }

            // A single command toggles playback, because FilePlay stops the player when it is
            // already playing.
            EditFilePlayCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    FilePlay();
                }
            };

            // Path.GetTempPath returns a path that ends in a separator, so the file names below
            // are appended with plain string concatenation.
            TempFolder = Path.GetTempPath();

            // Clears leftover working files from an earlier session. File.Delete does not throw
            // for a missing file. The later File.Move calls into temp.wav fail if the target still
            // exists.
            System.IO.File.Delete(TempFolder + "temp.wav");
            System.IO.File.Delete(TempFolder + "tempNew.wav");
        }

        /// <summary>
        /// Every ParamList setter stores the list and raises a change notification. The ComboValue
        /// setters assign through these setters.
        /// </summary>
        public List<NameList> ParamList1
        {
            get { return _ParamList1; }
            set
            {
                _ParamList1 = value;
                NotifyPropertyChanged("");
            }
        }
        public List<NameList> ParamList2
        {
            get { return _ParamList2; }
            set
            {
                _ParamList2 = value;
                NotifyPropertyChanged("");
            }
        }
        public List<NameList> ParamList3
        {
            get { return _ParamList3; }
            set
            {
                _ParamList3 = value;
                NotifyPropertyChanged("");
            }
        }
        public List<NameList> ParamList4
        {
            get { return _ParamList4; }
            set
            {
                _ParamList4 = value;
                NotifyPropertyChanged("");
            }
        }
        public List<NameList> ParamList5
        {
            get { return _ParamList5; }
            set
            {
                _ParamList5 = value;
                NotifyPropertyChanged("");
            }
        }
        public List<NameList> ParamList6
        {
            get { return _ParamList6; }
            set
            {
                _ParamList6 = value;
                NotifyPropertyChanged("");
            }
        }
        public List<NameList> ParamList7
        {
            get { return _ParamList7; }
            set
            {
                _ParamList7 = value;
                NotifyPropertyChanged("");
            }
        }

        public List<NameList> EditTypeList { get; set; }
        public List<NameList> ParamChannel { get; set; }
        public List<NameList> ParamLowPass { get; set; }
        public List<NameList> ParamHighPass { get; set; }
        public List<NameList> ParamCut { get; set; }
        public List<NameList> ParamGain { get; set; }
        public List<NameList> ParamNoise { get; set; }
        public List<NameList> ParamRange { get; set; }

        /// <summary>
        /// Changing a step's type swaps its list and resets the parameter to 0, so an index valid
        /// only in the old list is not carried over. Without the reset, switching from high-pass
        /// entry 10 to low-pass would leave index 10, and GetLowPassParam would turn it into 0 Hz.
        /// </summary>
        public int ComboValue1
        {
            get { return _ComboValue1; }
            set
            {
                _ComboValue1 = value;
                ParamList1 = GetParamList(value);
                ComboParam1 = 0;
                NotifyPropertyChanged("");
            }
        }
        /// <summary>
        /// Same as ComboValue1, except that this setter notifies before the list swap. The
        /// ParamList and ComboParam setters notify again afterwards.
        /// </summary>
        public int ComboValue2
        {
            get { return _ComboValue2; }
            set
            {
                _ComboValue2 = value;
                NotifyPropertyChanged("");
                ParamList2 = GetParamList(value);
                ComboParam2 = 0;
            }
        }
        public int ComboValue3
        {
            get { return _ComboValue3; }
            set
            {
                _ComboValue3 = value;
                NotifyPropertyChanged("");
                ParamList3 = GetParamList(value);
                ComboParam3 = 0;
            }
        }
        public int ComboValue4
        {
            get { return _ComboValue4; }
            set
            {
                _ComboValue4 = value;
                NotifyPropertyChanged("");
                ParamList4 = GetParamList(value);
                ComboParam4 = 0;
            }
        }
        public int ComboValue5
        {
            get { return _ComboValue5; }
            set
            {
                _ComboValue5 = value;
                NotifyPropertyChanged("");
                ParamList5 = GetParamList(value);
                ComboParam5 = 0;
            }
        }
        public int ComboValue6
        {
            get { return _ComboValue6; }
            set
            {
                _ComboValue6 = value;
                NotifyPropertyChanged("");
                ParamList6 = GetParamList(value);
                ComboParam6 = 0;
            }
        }
        public int ComboValue7
        {
            get { return _ComboValue7; }
            set
            {
                _ComboValue7 = value;
                NotifyPropertyChanged("");
                ParamList7 = GetParamList(value);
                ComboParam7 = 0;
            }
        }

        /// <summary>
        /// Stored without any range check against ParamList1.
        /// </summary>
        public int ComboParam1
        {
            get { return _ComboParam1; }
            set
            {
                _ComboParam1 = value;
                NotifyPropertyChanged("");
            }
        }
        public int ComboParam2
        {
            get { return _ComboParam2; }
            set
            {
                _ComboParam2 = value;
                NotifyPropertyChanged("");
            }
        }
        public int ComboParam3
        {
            get { return _ComboParam3; }
            set
            {
                _ComboParam3 = value;
                NotifyPropertyChanged("");
            }
        }
        public int ComboParam4
        {
            get { return _ComboParam4; }
            set
            {
                _ComboParam4 = value;
                NotifyPropertyChanged("");
            }
        }
        public int ComboParam5
        {
            get { return _ComboParam5; }
            set
            {
                _ComboParam5 = value;
                NotifyPropertyChanged("");
            }
        }
        public int ComboParam6
        {
            get { return _ComboParam6; }
            set
            {
                _ComboParam6 = value;
                NotifyPropertyChanged("");
            }
        }
        public int ComboParam7
        {
            get { return _ComboParam7; }
            set
            {
                _ComboParam7 = value;
                NotifyPropertyChanged("");
            }
        }

        public string FileChannel
        {
            get { return _FileChannel; }
            set
            {
                _FileChannel = value;
                NotifyPropertyChanged("");
            }
        }
        /// <summary>
        /// Also raises FileTimeAndSize, because that property is computed and has no setter of its
        /// own to announce changes.
        /// </summary>
        public string FileTime
        {
            get { return _FileTime; }
            set
            {
                _FileTime = value;
                NotifyPropertyChanged("");
                NotifyPropertyChanged("FileTimeAndSize");
            }
        }
        public int FileMin
        {
            get { return _FileMin; }
            set
            {
                _FileMin = value;
                NotifyPropertyChanged("");
            }
        }
        public int FileSec
        {
            get { return _FileSec; }
            set
            {
                _FileSec = value;
                NotifyPropertyChanged("");
            }
        }
        /// <summary>
        /// Write-only. The value can be read back only through FileTimeAndSize.
        /// </summary>
        public long FileSize
        {
            set
            {
                _FileSize = value;
                NotifyPropertyChanged("FileTimeAndSize");
            }
        }

        public string FileTimeAndSize
        {
            get { return String.Format("{0}　(サイズ：{1:F2}MB)", FileTime, _FileSize / 1000000.0); }
        }

        /// <summary>
        /// Read-only, and assigned once in the constructor.
        /// </summary>
        public DelegateCommand EditFilePlayCommand { get; }

        /// <summary>
        /// DoAnalyze sets this path before its try block, so it holds the last analyzed path even
        /// when that analysis failed.
        /// </summary>
        public string GetOrigPath()
        {
            return OriginalFilePath;
        }

        /// <summary>
        /// DoAnalyze sets JavFileFlg when the extension is .jav in any letter case, and resets
        /// IsConvToJav to false. When either flag is true, both save methods write a .jav file.
        /// </summary>
        public bool JavFileFlg { get; set; }
        public bool IsConvToJav { get; set; }

        //--------------------------------------
        //  ハッシュ値チェック
        //--------------------------------------
        public int hashCheck(string path)
        {
            // Hashes the whole file and compares the digest with every entry in origHash. A match
            // is logged and returns -1, and no match returns 0. An exception, such as a missing or
            // locked file, is logged and also returns 0.
            try
            {
                byte[] hash;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (SHA1 sha1 = SHA1.Create())
                    {
                        hash = sha1.ComputeHash(fs);
                    }
                }
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // The "x2" format gives two lowercase hex digits per byte, matching the case
                    // of origHash. With "X2", the comparison would never match.
                    sb.Append(b.ToString("x2"));
                }

                string check_hash = sb.ToString();
                for(int i = 0; i < origHash.Length; i++)
                {
                    if (check_hash == origHash[i])
                    {
                        //ハッシュ値NG
                        _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, "ハッシュ値NG");
                        return -1;
                    }
                }
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.FATAL, e.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
                return 0;
            }
            return 0;
        }

        //--------------------------------------
        //  読み込んだファイル情報(チャンネル数、時間を更新)
        //--------------------------------------
        private WaveFormat ReadFileInfo(string path)
        {
            // Opens the file only to read its format and length, and updates the display
            // properties. It disposes the player and reader before returning, and returns null
            // after logging any failure.
            try
            {
                woe = new WaveOutEvent();
                reader = new AudioFileReader(path);
                woe.Init(reader);
                //読み込んだファイルの情報
                WaveFormat format = woe.OutputWaveFormat;
                int channel = format.Channels;
                TimeSpan length = reader.TotalTime;
                if(channel == 1)
                {
                    FileChannel = "モノラル";
                }
                else
                {
                    FileChannel = "ステレオ";
                }

                // Files of one hour or more show h:mm:ss, and shorter ones show m:ss. For example,
                // 1 h 2 min 5 s gives "1:02:05" with FileMin 62, and 3 min 7 s gives "3:07".
                if (0 < length.Hours)
                {
                    FileTime = length.Hours.ToString() + ":" + length.Minutes.ToString("00") + ":" + length.Seconds.ToString("00");
                }
                else
                {
                    FileTime = length.Minutes.ToString() + ":" + length.Seconds.ToString("00");
                }
                FileMin = length.Hours * 60 + length.Minutes;
                FileSec = length.Seconds;
                reader.Dispose();
                woe.Dispose();

                return format;
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.FATAL, e.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
                // DoAnalyze treats null as an unreadable file and fails the analysis.
                return null;
            }
        }

        //--------------------------------------
        //  音声解析
        //--------------------------------------
        private void DoAnalyze(string analyzePath, bool registed, WaitProcess process = null)
        {
            // Resets the per-file state, so flags from a previously analyzed .jav or converted
            // file do not affect this one.
            editFlg = 0;
            JavFileFlg = false;
            IsConvToJav = false;
            jav2wavPath = "";

            OriginalFilePath = analyzePath;
            try
            {
                string ext = Path.GetExtension(analyzePath);
                //拡張子がjavのときは、Windowsメディアプレイヤーで読み込めるファイルに変換する。
                if (Path.GetExtension(analyzePath).ToLower() == ".jav")
                {
                    // NAudio reads a copy of the .jav file in tempNew2.wav. The file the user
                    // chose is never written to here.
                    JavFileFlg = true;

                    javOrigPath = analyzePath;
                    File.Copy(analyzePath, TempFolder + "tempNew2.wav", true);
                    jav2wavPath = TempFolder + "tempNew2.wav";
                    // FileMode.Open starts at offset 0 and does not truncate, so only the first
                    // four bytes change and the file length stays the same.
                    using (BinaryWriter bw = new BinaryWriter(new FileStream(jav2wavPath, FileMode.Open)))
                    {
                        //先頭4バイトをRIFF(0x52,0x49,0x46,0x46)に変換
                        byte[] data = { 0x52, 0x49, 0x46, 0x46 };
                        bw.Write(data);
                    }
                }

                // A .jav input is measured through its RIFF copy, because the original keeps its
                // own header.
                WaveFormat format;
                if (!JavFileFlg)
                {
                    format = ReadFileInfo(analyzePath);
                }
                else
                {
                    format = ReadFileInfo(jav2wavPath);
                }

                // The window has to be closed before returning on every failure path. Otherwise
                // the modal ShowDialog in AnalyzeAudio would never return. process is null when
                // the caller is AnalyzeAudioNoDialog.
                if (format == null)
                {
                    analyzeResult = -1;
                    if (process != null) { process.Dispatcher.Invoke((Action)(() => { process.Close(); })); }
                    return;
                }
                // The working file starts as the input itself, or its RIFF copy. FileEditSub
                // compares TempOldFile with OriginalFilePath so that it never deletes the user's
                // file.
                if (!JavFileFlg) { TempOldFile = OriginalFilePath; }
                else { TempOldFile = jav2wavPath; }
                analyzeResult = 0;

                // With registed true, the method skips conversion, resampling and the size limit,
                // and the working file stays as set above.
                if (!registed)
                {
                    //PCM、IEEE Float以外のフォーマットは変換して対応
                    if (format.Encoding != WaveFormatEncoding.Pcm &&
                        format.Encoding != WaveFormatEncoding.IeeeFloat)
                    {
                        // MP3 is decoded by AudioFileReader and written as 16-bit PCM to temp.wav.
                        if (format.Encoding == WaveFormatEncoding.MpegLayer3)
                        {
                            //mp3なら16bitPCMに変換してから
                            var reader = new AudioFileReader(TempOldFile);
                            WaveFileWriter.CreateWaveFile16(TempFolder + "temp.wav", reader);
                            reader.Dispose();
                            TempOldFile = TempFolder + "temp.wav";
                            editFlg = 1;
                        }
                        else if(format.Encoding == WaveFormatEncoding.MuLaw)
                        {
                            //MuLawなら16bitPCMに変換してから
                            using (var reader = new WaveFileReader(TempOldFile))
                            using (var fileStream = File.OpenRead(TempOldFile))
                            {
                                // The raw mu-law samples start after the header. For example, a
                                // non-PCM header with ExtraSize 0 gives offset 46, and ExtraSize 2
                                // gives 48. The bytes read from there are decoded with the file's
                                // sample rate and channel count.
                                int fileOffset = 44; // Standard size of wav header.
                                if (reader.WaveFormat.Encoding != WaveFormatEncoding.Pcm)
                                {
                                    fileOffset += 2; // Only if its not a PCM header.
                                    if (reader.WaveFormat.ExtraSize > 0)
                                    {
                                        fileOffset += reader.WaveFormat.ExtraSize;
                                    }
                                }
                                fileStream.Seek(fileOffset, SeekOrigin.Begin);
                                using (var reader2 = new RawSourceWaveStream(fileStream, WaveFormat.CreateMuLawFormat(reader.WaveFormat.SampleRate, reader.WaveFormat.Channels)))
                                using (var pcmStream = WaveFormatConversionStream.CreatePcmStream(reader2))
                                {
                                    WaveFileWriter.CreateWaveFile(TempFolder + "temp.wav", pcmStream);
                                }
                                fileStream.Close();
                                reader.Dispose();
                                editFlg = 1;
                            }
                        }
                        else
                        {
                            // Any other non-PCM, non-float encoding fails the analysis.
                            analyzeResult = -1;
                            if (process != null) { process.Dispatcher.Invoke((Action)(() => { process.Close(); })); }
                            return;
                        }
                    }
                    // The working file is resampled to 48000 Hz and written as 16-bit. Windows
                    // file names ignore case, so TempNew.wav and tempNew.wav name the same file.
                    if (format.SampleRate != 48000)
                    {
                        //48kHzに変更
                        int resampleRate = 0;
                        resampleRate = 48000;
                        using (AudioFileReader src = new AudioFileReader(TempOldFile))
                        {
                            var sampler = new WdlResamplingSampleProvider(src, resampleRate);
                            WaveFileWriter.CreateWaveFile16(TempFolder + "TempNew.wav", sampler);
                            src.Dispose();
                            // src is disposed before temp.wav is deleted, because temp.wav may be
                            // the file src still has open. The delete must come before File.Move,
                            // which fails when the target exists.
                            File.Delete(TempFolder + "temp.wav");
                            File.Move(TempFolder + "tempNew.wav", TempFolder + "temp.wav");
                            TempOldFile = TempFolder + "temp.wav";
                        }
                        editFlg = 1;
                    }
                    // editFlg 0 means the input was PCM or float at 48 kHz. It is still rewritten
                    // into temp.wav: an .mp3 path is re-encoded, a .jav copy is moved, and
                    // anything else is passed through the resampler. For example, a 48 kHz 24-bit
                    // WAV becomes 16-bit.
                    if (editFlg == 0)
                    {
                        //editFlgが1じゃない場合は、
                        //mp3, MuLaw, SampleRate48以外のファイル未確認なので、変換しておく。
                        if (Path.GetExtension(TempOldFile) == ".mp3")
                        {
                            var reader = new AudioFileReader(TempOldFile);
                            WaveFileWriter.CreateWaveFile16(TempFolder + "temp.wav", reader);
                            reader.Dispose();
                            TempOldFile = TempFolder + "temp.wav";
                        }
                        else if (JavFileFlg)
                        {
                            //RIFFに変換済みのファイルを移動
                            System.IO.File.Move(jav2wavPath, TempFolder + "temp.wav");
                            // The .jav copy was moved rather than copied, so tempNew2.wav no
                            // longer exists and the cleanup below finds nothing to delete.
                            TempOldFile = TempFolder + "temp.wav";
                        }
                        else
                        {
                            int resampleRate = 0;
                            resampleRate = 48000;
                            using (AudioFileReader src = new AudioFileReader(TempOldFile))
                            {
                                var sampler = new WdlResamplingSampleProvider(src, resampleRate);
                                WaveFileWriter.CreateWaveFile16(TempFolder + "TempNew.wav", sampler);
                                src.Dispose();
                                File.Delete(TempFolder + "temp.wav");
                                File.Move(TempFolder + "tempNew.wav", TempFolder + "temp.wav");
                                TempOldFile = TempFolder + "temp.wav";
                            }
                        }
                    }

                    // Removes the .jav RIFF copy when a conversion branch produced temp.wav from
                    // it instead of moving it.
                    if (JavFileFlg && System.IO.File.Exists(jav2wavPath))
                    {
                        File.Delete(jav2wavPath);
                    }

                    //ファイルサイズが上限を超えた場合は、登録不可。
                    long length = new System.IO.FileInfo(TempOldFile).Length;
                    // A working file of 1,036,800,000 bytes or more is deleted, and the analysis
                    // fails.
                    if (1036800000 <= length)
                    {
                        if (System.IO.File.Exists(TempOldFile)) { System.IO.File.Delete(TempOldFile); }
                        analyzeResult = -1;
                    }
                }

                UpdateFileSize();

                // Closing the wait window on the UI thread releases the ShowDialog call in
                // AnalyzeAudio, which then reads analyzeResult.
                if (process != null) { process.Dispatcher.Invoke((Action)(() => { process.Close(); })); }
            }
            catch (Exception e)
            {
                // Any exception fails the analysis and still closes the window, so the modal
                // dialog does not stay open.
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.FATAL, e.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
                analyzeResult = -1;
                if (process != null) { process.Dispatcher.Invoke((Action)(() => { process.Close(); })); }
            }

        }

        /// <summary>
        /// Reads the size of the current working file into FileSize, which refreshes the
        /// FileTimeAndSize display. It throws if TempOldFile does not exist.
        /// </summary>
        private void UpdateFileSize()
        {
            System.IO.FileInfo tempOldInfo = new System.IO.FileInfo(TempOldFile);
            FileSize = tempOldInfo.Length;
        }

        //--------------------------------------
        //  音声解析
        //--------------------------------------
        public int AnalyzeAudio(string path, bool registed = false)
        {
            //一時ファイルがあれば削除しておく
            if (File.Exists(TempFolder + "temp.wav")) { File.Delete(TempFolder + "temp.wav"); }
            // Removes leftover working files before analysis, so that the moves into temp.wav
            // inside DoAnalyze have a free target name.
            if (File.Exists(TempFolder + "tempNew.wav")) { File.Delete(TempFolder + "tempNew.wav"); }

            // The wait window is owned by the main window, so it stays in front of it while modal.
            WaitProcess wind = new WaitProcess();
            wind.Owner = _MainVM.MainOwner;

            // The task starts before ShowDialog blocks this thread. DoAnalyze runs on a pool
            // thread and closes the window through its Dispatcher, after which analyzeResult is
            // read.
            Task task1 = new Task(() => {
                //処理待ち表示
                DoAnalyze(path, registed, wind);
            });
            task1.Start();

            wind.ShowDialog();

            // 0 means the file is ready in the working copy, and -1 means it was rejected or
            // failed.
            return analyzeResult;
        }

        /// <summary>
        /// Maps a step type to its option list. Type 0, or any code outside 1 to 7, gives null,
        /// which leaves that step's parameter list empty.
        /// </summary>
        private List<NameList> GetParamList(int select)
        {
            if (select == 1) { return ParamChannel; }
            else if (select == 2) { return ParamLowPass; }
            else if (select == 3) { return ParamHighPass; }
            else if (select == 4) { return ParamCut; }
            else if (select == 5) { return ParamGain; }
            else if (select == 6) { return ParamNoise; }
            else if (select == 7) { return ParamRange; }
            return null;
        }

        /// <summary>
        /// Maps a list index to a cutoff in Hz, for example 3 to 100. An index outside 0 to 10
        /// gives 0.
        /// </summary>
        private int GetHighPassParam(int param)
        {
            int hpParam = 0;
            if (param == 0) { hpParam = 50; }
            else if (param == 1) { hpParam = 63; }
            else if (param == 2) { hpParam = 80; }
            else if (param == 3) { hpParam = 100; }
            else if (param == 4) { hpParam = 125; }
            else if (param == 5) { hpParam = 160; }
            else if (param == 6) { hpParam = 200; }
            else if (param == 7) { hpParam = 250; }
            else if (param == 8) { hpParam = 315; }
            else if (param == 9) { hpParam = 400; }
            else if (param == 10) { hpParam = 500; }
            return hpParam;
        }

        /// <summary>
        /// Same mapping for low-pass, for example 4 to 6000 Hz. An index outside 0 to 9 gives 0.
        /// </summary>
        private int GetLowPassParam(int param)
        {
            int lpParam = 0;
            if (param == 0) { lpParam = 2000; }
            else if (param == 1) { lpParam = 3000; }
            else if (param == 2) { lpParam = 4000; }
            else if (param == 3) { lpParam = 5000; }
            else if (param == 4) { lpParam = 6000; }
            else if (param == 5) { lpParam = 7000; }
            else if (param == 6) { lpParam = 8000; }
            else if (param == 7) { lpParam = 10000; }
            else if (param == 8) { lpParam = 12000; }
            else if (param == 9) { lpParam = 16000; }
            return lpParam;
        }

        /// <summary>
        /// Runs one edit step from TempOldFile to tempNew.wav, then makes the output the new
        /// temp.wav for the next step. Type 0 returns init unchanged, so a skipped step passes on
        /// the previous outcome. For example, with types [0, 2, 0, …] the results run 0, 1, 1, … to
        /// the end.
        /// </summary>
        private int FileEditSub(int select, int value, int init)
        {
            int result = init;
            if (select == 0) { return result; }

            //編集
            TempNewFile = TempFolder + "tempNew.wav";

            // Each branch calls one Riffmgr routine. Cut, noise gate and D-range receive the index
            // plus one, and gain receives its value as is.
            if (select == 1)
            {
                //チャンネル変更
                result = Riffmgr.Stereo2Mono(TempOldFile, TempNewFile);
            }
            else if (select == 2)
            {
                //ローパスフィルタ
                int lpParam = GetLowPassParam(value);
                result = Riffmgr.SetLowPassFilter(TempOldFile, TempNewFile, lpParam);
            }
            else if (select == 3)
            {
                //ハイパスフィルタ
                int hpParam = GetHighPassParam(value);
                result = Riffmgr.SetHighPassFilter(TempOldFile, TempNewFile, hpParam);
            }
            else if (select == 4)
            {
                //無音カット
                result = Riffmgr.CutBlankPart(TempOldFile, TempNewFile, value + 1);
            }
            else if (select == 5)
            {
                //ゲインコントロール
                result = Riffmgr.SetAmplitude(TempOldFile, TempNewFile, value);
            }
            else if (select == 6)
            {
                //ノイズゲート
                result = Riffmgr.SetNoiseGate(TempOldFile, TempNewFile, value + 1);
            }
            else if (select == 7)
            {
                //Dレンジ圧縮
                result = Riffmgr.SetDRange(TempOldFile, TempNewFile, value + 1);
            }


            // Riffmgr results of 0 or below both count as failure. Success is normalized to 1.
            if (result <= -1 || result == 0) { return -1; }

            //前のは削除
            if (TempOldFile != OriginalFilePath) { System.IO.File.Delete(TempOldFile); }
            else { TempOldFile = TempFolder + "temp.wav"; }
            // The branch above deletes the previous intermediate, but never the user's original.
            // When the original was the working file, TempOldFile is pointed at temp.wav instead.
            // Deleting temp.wav before File.Move keeps the move from failing on an existing
            // target.
            System.IO.File.Delete(TempFolder + "temp.wav");
            System.IO.File.Move(TempNewFile, TempFolder + "temp.wav");

            return 1;
        }

        //--------------------------------------
        //  ファイルコピー実行
        //--------------------------------------
        private void DoFileCopy(WaitProcess process, string src, string dst)
        {
            // Runs on the worker task. A copy onto the same path is skipped, because File.Copy
            // throws when the source and destination are the same file.
            try
            {
                if (src != dst)
                {
                    System.IO.File.Copy(src, dst, true);
                }
                process.Dispatcher.Invoke((Action)(() => { process.Close(); }));
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.FATAL, e.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
                // FileSave checks this flag after ShowDialog returns. The window is closed on the
                // failure path as well.
                copyErrFlg = true;
                process.Dispatcher.Invoke((Action)(() => { process.Close(); }));
            }
        }

        //--------------------------------------
        //  ファイル保存
        //--------------------------------------
        public string FileSave(int no, bool regist)
        {
            // Builds the destination from the project path. regist false places it under a temp
            // subfolder.
            string fildPath = _MainVM.prjPath;

            string srvName = "";

            if (!regist) { fildPath += "\\temp"; }

            switch (_AudioVM.ListType)
            {
                case (int)AudioFileViewModel.LIST_TYPE.INTERNAL_ANNOUNCE:
                    fildPath += "\\audio\\user\\internal\\announce";
                    srvName = "user_int_anc";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME:
                    fildPath += "\\audio\\user\\internal\\chime";
                    srvName = "user_int_chm";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.INTERNAL_BGM:
                    fildPath += "\\audio\\user\\internal\\bgm";
                    srvName = "user_int_bgm";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.SD_ANNOUNCE:
                    fildPath += "\\audio\\user\\sd\\announce";
                    srvName = "user_sd_anc";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.SD_CHIME:
                    fildPath += "\\audio\\user\\sd\\chime";
                    srvName = "user_sd_chm";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.SD_BGM:
                    fildPath += "\\audio\\user\\sd\\bgm";
                    srvName = "user_sd_bgm";
                    break;
                default: break;
            }

            WaitProcess wind = new WaitProcess();
            wind.Owner = _MainVM.MainOwner;

            string createName = "";
            // Cleared before any copy starts, so a failure from an earlier save is not reported
            // again.
            copyErrFlg = false;

            // A non-.jav save copies the working file to a .wav name. During registration, a
            // working file that already is the destination is not copied.
            if (!JavFileFlg && !IsConvToJav)
            {
                srvName += no.ToString("000") + ".wav";
                createName = fildPath + "\\" + srvName;

                //登録時に編集中のファイルが保存先と同じ場合はコピーしない。
                if ((!regist) || (TempOldFile != createName))
                {
                    // Same pattern as AnalyzeAudio: the copy runs on a task while the modal wait
                    // window blocks until DoFileCopy closes it.
                    Task task1 = new Task(() => {
                        //処理待ち表示
                        DoFileCopy(wind, TempOldFile, createName);
                    });
                    task1.Start();

                    wind.ShowDialog();
                }
            }
            else
            {
                // A .jav save uses the .jav extension with the same prefix and three-digit number.
                srvName += no.ToString("000") + ".jav";
                createName = fildPath + "\\" + srvName;

                // When the input was converted, or IsConvToJav is set, the working file is copied
                // and its header is rewritten. An unconverted .jav input is copied byte for byte
                // from the original further below.
                if (editFlg == 1 || IsConvToJav)
                {
                    Task task1 = new Task(() => {
                        //処理待ち表示
                        DoFileCopy(wind, TempOldFile, createName);
                    });
                    task1.Start();

                    wind.ShowDialog();
                    // Returns before the header rewrite, because the destination may not exist
                    // after a failed copy.
                    if (copyErrFlg) { return null; }

                    // Overwrites only the first four bytes in place, like the RIFF rewrite in
                    // DoAnalyze.
                    using (BinaryWriter bw = new BinaryWriter(new FileStream(createName, FileMode.Open)))
                    {
                        //RIFF(0x52,0x49,0x46,0x46)をjav形式のヘッダに変換
                        byte[] data = { 0x6a, 0x76, 0x63, 0x66 };
                        bw.Write(data);
                    }
                }
                else
                {
                    // The original .jav file already has its own header, so it is copied
                    // unchanged.
                    Task task1 = new Task(() => {
                        //処理待ち表示
                        DoFileCopy(wind, OriginalFilePath, createName);
                    });
                    task1.Start();

                    wind.ShowDialog();
                }

            }
            // A failed copy gives null, so the caller registers nothing.
            return copyErrFlg ? null : createName;
        }

        //--------------------------------------
        //  WAVファイル停止
        //--------------------------------------
        public void PlayStop()
        {
            // Only stops the player. A running FilePlay loop then sees that playback ended, and
            // disposes the player and clears woe.
            if (woe != null)
            {
                woe.Stop();
            }
        }

        //--------------------------------------
        //  WAVファイル試聴
        //--------------------------------------
        private async void FilePlay()
        {
            try
            {
                // A second call while playback runs stops and disposes the player instead of
                // starting a new one.
                if ((woe != null) && (woe.PlaybackState == PlaybackState.Playing))
                {
                    //試聴中なら停止する。
                    woe.Stop();
                    reader.Dispose();
                    woe.Dispose();
                    return;
                }

                // The view is told before the player opens. The finally block sends the stop
                // callback on every exit, including the toggle-off return and exceptions.
                ViewsideAvtionPlayStart?.Invoke();

                woe = new WaveOutEvent();
                reader = new AudioFileReader(TempOldFile);
                woe.Init(reader);
                woe.Play();
                // Polls every 10 ms. The await hands control back to the caller between polls, and
                // the loop ends when playback finishes or PlayStop stops the player.
                while (woe.PlaybackState == PlaybackState.Playing)
                {
                    await Task.Delay(10);
                }
                woe.Stop();
                reader.Dispose();
                woe.Dispose();
                // Clearing woe lets FileEdit's playback check and PlayStop see that no player is
                // active.
                woe = null;
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.FATAL, e.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
            }
            finally
            {
                ViewsideAvtionPlayStop?.Invoke();
            }
        }

        //--------------------------------------
        //  編集実行
        //--------------------------------------
        private void DoEdit(WaitProcess process, int edited)
        {
            // Runs steps 1 to 7 in order. Each step runs only if no earlier step returned -1. For
            // example, if step 3 fails, steps 4 to 7 are skipped, but the file info and size are
            // still refreshed.
            int result = 0;
            try
            {
            result = FileEditSub(_ComboValue1, _ComboParam1, 0);
            if (result != -1)
            {
                result = FileEditSub(_ComboValue2, _ComboParam2, result);
            }
            if (result != -1)
            {
                result = FileEditSub(_ComboValue3, _ComboParam3, result);
            }
            if (result != -1)
            {
                result = FileEditSub(_ComboValue4, _ComboParam4, result);
            }
            if (result != -1)
            {
                result = FileEditSub(_ComboValue5, _ComboParam5, result);
            }
            if (result != -1)
            {
                result = FileEditSub(_ComboValue6, _ComboParam6, result);
            }
            if (result != -1)
            {
                result = FileEditSub(_ComboValue7, _ComboParam7, result);
            }

            // Refreshes the channel and length labels from the edited working file. For example,
            // after a channel step they show mono.
            ReadFileInfo(TempOldFile);

            //ファイルサイズを算出
            UpdateFileSize();

            // 1 means at least one step ran and none failed, 0 means every step was type 0, and -1
            // means a step or an exception failed.
            editResult = result;

            process.Dispatcher.Invoke((Action)(() => { process.Close(); }));
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.FATAL, e.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
                editResult = -1;
                process.Dispatcher.Invoke((Action)(() => { process.Close(); }));
            }
        }

        public int FileEdit(int edited)
        {
            //音声試聴中の場合は、エラー
            if ((woe != null) && (woe.PlaybackState == PlaybackState.Playing))
            {
                // The warning is modal, and the method returns 0, the same value as an edit with
                // no steps selected.
                MessageWindow msg = new MessageWindow("警告", "試聴中です。", (int)MESSAGE_BOX_TYPE.OK);
                msg.Owner = _MainVM.MainOwner;
                msg.ShowDialog();


                return 0;
            }

            if (edited != 0)
            {
                // A non-zero edited re-runs the analysis from the original file, so the edit chain
                // starts from unedited audio. With 0, the chain is applied on top of the current
                // temp.wav and the edits stack.
                AnalyzeAudio(OriginalFilePath);
            }

            // A separate wait window for the edit, because AnalyzeAudio above shows and closes its
            // own.
            WaitProcess wind2 = new WaitProcess();
            wind2.Owner = _MainVM.MainOwner;

            // DoEdit runs on the task while wind2 blocks. editResult is read after DoEdit closes
            // the window.
            Task task2 = new Task(() => {
                //処理待ち表示
                DoEdit(wind2, edited);
            });
            task2.Start();

            wind2.ShowDialog();

            return editResult;
        }

        public void initComboParam()
        {
            // Each ComboValue setter also sets its ParamList to null and its ComboParam to 0, so
            // this clears all seven steps.
            ComboValue1 = 0;
            ComboValue2 = 0;
            ComboValue3 = 0;
            ComboValue4 = 0;
            ComboValue5 = 0;
            ComboValue6 = 0;
            ComboValue7 = 0;
        }

        public string ImportAudioWithoutGui(string filepath, int type, int no)
        {
            // Importing without windows: hash check, then analysis, then a registered save. Each
            // failure returns null.
            if (-1 == hashCheck(filepath))
            {
                return null;
            }

            if (-1 == AnalyzeAudioNoDialog(filepath))
            {
                return null;
            }

            if (type == 0)
            {
                // Writes raw ListType values directly. FileSaveNoDialog then matches them against
                // AudioFileViewModel.LIST_TYPE.
                AudioFileViewModel.Instance.ListType = 7;
            }
            else
            {
                AudioFileViewModel.Instance.ListType = 9;
            }

            return FileSaveNoDialog(no, true);
        }

        public int AnalyzeAudioNoDialog(string path, bool registed = false)
        {
            //一時ファイルがあれば削除しておく
            if (File.Exists(TempFolder + "temp.wav")) { File.Delete(TempFolder + "temp.wav"); }
            if (File.Exists(TempFolder + "tempNew.wav")) { File.Delete(TempFolder + "tempNew.wav"); }

            // Runs DoAnalyze on the calling thread with no window, so DoAnalyze's window-closing
            // branches are skipped.
            DoAnalyze(path, registed);

            return analyzeResult;
        }

        //--------------------------------------
        //  ファイル保存(ダイアログ非表示)
        //--------------------------------------
        public string FileSaveNoDialog(int no, bool regist)
        {
            // Same path and name rules as FileSave, with the copies made synchronously. Copy or
            // header errors propagate to the caller, because copyErrFlg is neither used nor reset
            // here.
            string fildPath = _MainVM.prjPath;

            string srvName = "";

            if (!regist) { fildPath += "\\temp"; }

            switch (_AudioVM.ListType)
            {
                case (int)AudioFileViewModel.LIST_TYPE.INTERNAL_ANNOUNCE:
                    fildPath += "\\audio\\user\\internal\\announce";
                    srvName = "user_int_anc";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME:
                    fildPath += "\\audio\\user\\internal\\chime";
                    srvName = "user_int_chm";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.INTERNAL_BGM:
                    fildPath += "\\audio\\user\\internal\\bgm";
                    srvName = "user_int_bgm";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.SD_ANNOUNCE:
                    fildPath += "\\audio\\user\\sd\\announce";
                    srvName = "user_sd_anc";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.SD_CHIME:
                    fildPath += "\\audio\\user\\sd\\chime";
                    srvName = "user_sd_chm";
                    break;
                case (int)AudioFileViewModel.LIST_TYPE.SD_BGM:
                    fildPath += "\\audio\\user\\sd\\bgm";
                    srvName = "user_sd_bgm";
                    break;
                default: break;
            }

            string createName = "";

            if (!JavFileFlg && !IsConvToJav)
            {
                srvName += no.ToString("000") + ".wav";
                createName = fildPath + "\\" + srvName;

                //登録時に編集中のファイルが保存先と同じ場合はコピーしない。
                if ((!regist) || (TempOldFile != createName))
                {
                    // Overwrites an existing file at the destination, as in FileSave.
                    File.Copy(TempOldFile, createName, true);
                }
            }
            else
            {
                srvName += no.ToString("000") + ".jav";
                createName = fildPath + "\\" + srvName;

                // Same choice as in FileSave: a converted or IsConvToJav working file gets its
                // header rewritten, and otherwise the original .jav is copied.
                if (editFlg == 1 || IsConvToJav)
                {
                    File.Copy(TempOldFile, createName, true);

                    using (BinaryWriter bw = new BinaryWriter(new FileStream(createName, FileMode.Open)))
                    {
                        //RIFF(0x52,0x49,0x46,0x46)をjav形式のヘッダに変換
                        byte[] data = { 0x6a, 0x76, 0x63, 0x66 };
                        bw.Write(data);
                    }
                }
                else
                {
                    System.IO.File.Copy(OriginalFilePath, createName, true);
                }
            }

            // Returns the destination path even when the list type matched no case and the folder
            // and prefix stayed empty.
            return createName;
        }

        /// <summary>
        /// Hooks for the view around playback. FilePlay invokes them with null-conditional calls,
        /// so leaving them unset is allowed.
        /// </summary>
        public Action ViewsideAvtionPlayStop { get; set; }
        public Action ViewsideAvtionPlayStart { get; set; }
    }
}
