/*
 * Starts the desktop application and keeps it running. Logging settings come from an XML file in
 * the user's roaming application data folder, and a named mutex stops a second copy from starting.
 * After that, the main window, its view model, the other view models and the pages are built once,
 * and the project is loaded. The main view model receives ChangePage as a callback, and that
 * callback swaps which page object the window shows. A separate thread checks each connected unit
 * once per second and marks lost units as disconnected. On exit, the temp folder is removed and
 * the mutex is released, but only when this process owns the mutex.
 */
using DTDR_Next.utl;
using DTDR_Next.view.page;
using DTDR_Next.vm;
using JKPILOG;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace DTDR_Next
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every view model and page below is created once during startup and kept for the life of
        /// the process, so ChangePage shows the same page object each time a page is chosen rather
        /// than a new one.
        /// </summary>
        private view.MainWindow? _MainWindow = null;
        private MainViewModel? _MainViewModel = null;
        private InputVewModel? _InputVewModel = null;
        private PatternViewModel? _PatternViewModel = null;
        private PlaylistViewModel? _PlaylistViewModel = null;
        private EditAudioViewModel? _EditViewModel = null;
        private AudioFileViewModel? _AudioViewModel = null;
        private UnitSettingViewModel? _UnitSetViewModel = null;
        private FunctionViewModel? _FuncViewModel = null;
        private UnitContViewModel? _UnitContViewModel = null;
        private PrintViewModel? _PrintViewModel = null;
        private TransferViewModel? _TransViewModel = null;
        private Home? _Home = null;
        private Pattern? _Pattern = null;
        private YearSchedule? _YearSchedule = null;
        private WeekSchedule? _WeekSchedule = null;
        private Playlist? _Playlist = null;
        private InputControl? _InputControl = null;
        private UnitControl? _UnitControl = null;
        private UnitSetting? _UnitSetting = null;
        private Transfer? _Transfer = null;
        private FunctionKey? _FunctionKey = null;
        private AudioFile? _AudioFile = null;
        private AesPass? _Aes = null;
        private PrintSetting? _Print = null;
        private Import600b? _Import600Prj = null;
        /// <summary>
        /// Startup stores the UI thread here, and the polling loop reads it so the loop can stop
        /// once that thread has ended.
        /// </summary>
        private System.Threading.Thread ?_MainThead;
        private JKPILOG.JKPILogging? _JkpiLog = null;

        /// <summary>
        /// Holds a value only while this process owns the single-instance mutex; Application_Exit
        /// uses a non-null value to decide whether to delete the temp folder and release the mutex.
        /// </summary>
        private System.Threading.Mutex? mutex = null;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Logs go under the roaming application data folder, which is the same base folder
            // LoadLogSetting uses for its config file.
            string ?logDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            logDir = Path.Combine(logDir, @"JKPI\ZS700DA\Log");
            // These values are defaults that stay in force when the config file is missing,
            // unreadable or holds unknown values.
            _JkpiLog = new JKPILOG.JKPILogging()
            {
                LogLevel = JKPILOG.LogLevel.Information,
                Filetype = JKPILOG.JkFileType.Log,
                AssemblyName = "ZS700DA",
                KeepDay = 180,
                Separation = JKPILOG.JkSeparationType.Comma,
                Path = logDir,
            };

            // ログ設定値を読み込み
            LoadLogSetting();

            // Logging starts only after the config has been applied, so the configured level and
            // format take effect from the first entry.
            _JkpiLog.StartLogging();

            // 多重起動防止
            string appName = "Zs600daMutex";
            // The mutex is created without initial ownership; ownership is taken by the
            // zero-timeout WaitOne that follows.
            this.mutex = new System.Threading.Mutex(false, appName);
            try
            {
                // WaitOne(0) returns at once, and false means another process already holds the
                // mutex.
                if (!mutex.WaitOne(0, false))
                {
                    // Closing the mutex and setting it to null means Application_Exit will not
                    // call ReleaseMutex on a mutex this process never owned, and will not delete
                    // the temp folder another instance may be using.
                    mutex.Close();
                    mutex = null;
                    MessageWindow mw = new MessageWindow("エラー", "多重起動できません。", (int)MESSAGE_BOX_TYPE.OK);
                    mw.ShowDialog();
                    _JkpiLog.OutputLog(JKPILOG.LogLevel.Warning, "多重起動");
                    // Startup ends here, before any window, view model or polling thread is
                    // created.
                    return;
                }
            }
            catch (System.Threading.AbandonedMutexException ex)
            {
                // The wait still gives this process ownership of the mutex, so startup continues.
                _JkpiLog.OutputLog(JKPILOG.LogLevel.Warning, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure while taking the mutex is logged, the handle is dropped, and
                // the application shuts down.
                _JkpiLog.OutputLog(JKPILOG.LogLevel.Error, ex.Message);
                mutex?.Close();
                mutex = null;
                Shutdown();
                return;
            }

            _JkpiLog.OutputLog(JKPILOG.LogLevel.Information, "アプリ起動");

            _Aes = new AesPass();

            _MainWindow = new view.MainWindow();
            // The main view model is taken from the window's DataContext rather than created here,
            // so the window must set it up itself; the cast throws if it holds some other type.
            _MainViewModel = (MainViewModel)_MainWindow.DataContext;
            _MainViewModel!.Title = DTDR_Next.Properties.Settings.Default.Title;
            // Page changes requested by the main view model are routed back to ChangePage in this
            // class.
            _MainViewModel.ChangePage = new Action<MainViewModel.PAGE_TYPE>(ChangePage);
            // The logger is given to the view model before the folder check and project load that
            // follow.
            _MainViewModel.JkpiLog = _JkpiLog;

            // フォルダ存在チェック
            _MainViewModel.CheckInitFolder();

            //フォルダ存在チェック後にプロジェクトデータをロード
            _MainViewModel.LoadProject();
            // The remaining view models are created only after CheckInitFolder and LoadProject
            // have run.
            _PatternViewModel = new PatternViewModel();
            _InputVewModel = new InputVewModel();

            _PlaylistViewModel = new PlaylistViewModel();
            _AudioViewModel = new AudioFileViewModel();
            _EditViewModel = new EditAudioViewModel();
            _UnitSetViewModel = new UnitSettingViewModel();
            _FuncViewModel = new FunctionViewModel();
            _UnitContViewModel = new UnitContViewModel();
            _PrintViewModel = new PrintViewModel();
            _TransViewModel = new TransferViewModel();

            _Print = new PrintSetting();

            // These are the page objects that ChangePage assigns to MainWindowPage.
            _Home = new Home();
            _Pattern = new Pattern();
            _YearSchedule = new YearSchedule();
            _WeekSchedule = new WeekSchedule();
            _Playlist = new Playlist();
            _InputControl = new InputControl();
            _UnitSetting = new UnitSetting();
            _UnitControl = new UnitControl();
            _Transfer = new Transfer();
            _AudioFile = new AudioFile();
            _FunctionKey = new FunctionKey();
            _Import600Prj = new Import600b();

            // This sets the home page, ShownPageType "HOME" and ShownPageGroup "ERR" before the
            // window is shown.
            ChangePage(MainViewModel.PAGE_TYPE.HOME);

            // Registers this window as the application's main window.
            this.MainWindow = _MainWindow;

            // プロジェクト初期化
            _MainViewModel.InitNewProject();

            //初期設定時は既存音声ファイルを利用したいのでここでファイルロード保存
            _AudioViewModel.LoadPreset();

            //MainViewModel の総合画面オーナー設定
            _MainViewModel.MainOwner = _MainWindow;

            // 通マネ設定
            _MainViewModel.PatternView = _Pattern;

            //通信チェック、切断時の処理
            _MainThead = System.Threading.Thread.CurrentThread;
            // The polling thread is started with default settings and ends only when theadComCheck
            // sees that the UI thread is no longer alive.
            System.Threading.Thread threadComCheck = new System.Threading.Thread(theadComCheck);
            threadComCheck.Start();

            // The window is shown only after all pages, the project and the polling thread are
            // ready.
            this.MainWindow.Show();

        }

        /// <summary>
        /// ログ設定値取得
        /// </summary>
        private void LoadLogSetting()
        {
            try
            {
                // The config file sits in the same roaming data subfolder as the log directory,
                // with a fixed file name.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\JKPI\\ZS700DA\\Config.xml";
                if (!File.Exists(path))
                {
                    // When no config exists, a file is written with the same values as the
                    // defaults above; if saving fails, the catch below ignores the error and the
                    // defaults stay in force.
                    XElement root = new XElement("ZS700DA");
                    XElement cfg = new("LogConfig", new XElement("Level", "Information"), new XElement("FileType", "Log"), new XElement("KeepDay", "180"), new XElement("Separate", "Comma"));
                    root.Add(cfg);
                    root.Save(path);
                }
                else
                {
                    var doc = XElement.Load(path);
                    if (doc != null && doc.Element("LogConfig") != null)
                    {
                        // エレメントの要素数だけ処理を繰り返す
                        var logconfig = doc.Elements("LogConfig").Select(item => item);
                        if (logconfig != null)
                        {
                            foreach (XElement log in logconfig)
                            {
                                // レベル
                                var level = log.Element("Level")?.Value;
                                // A missing or unrecognized Level leaves the current level
                                // unchanged; the match is case-sensitive, so "trace" does not
                                // select Trace.
                                if (level == "Trace")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.Trace;
                                }
                                else if (level == "Debug")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.Debug;
                                }
                                else if (level == "Information")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.Information;
                                }
                                else if (level == "Warning")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.Warning;
                                }
                                else if (level == "Error")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.Error;
                                }
                                else if (level == "Critical")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.Critical;
                                }
                                else if (level == "None")
                                {
                                    _JkpiLog.LogLevel = JKPILOG.LogLevel.None;
                                }

                                // ファイル種別
                                var typename = log.Element("FileType")?.Value;
                                // Only "Log" and "Csv" are recognized; any other value keeps the
                                // current file type.
                                if (typename == "Log")
                                {
                                    _JkpiLog.Filetype = JKPILOG.JkFileType.Log;
                                }
                                else if (typename == "Csv")
                                {
                                    _JkpiLog.Filetype = JKPILOG.JkFileType.Csv;
                                }

                                // 保存日数
                                var day = log.Element("KeepDay")?.Value;
                                if (day != null)
                                {
                                    // int.Parse throws on a non-numeric value such as "abc". The
                                    // outer catch then ends loading, so settings already applied
                                    // are kept but Separate and any later elements are skipped.
                                    int n_day = int.Parse(day);
                                    _JkpiLog.KeepDay = n_day;
                                }

                                // 区切り文字
                                var sep = log.Element("Separate")?.Value;
                                // Only "Comma" and "Tab" change the separator; any other value
                                // keeps the current one.
                                if (sep == "Comma")
                                {
                                    _JkpiLog.Separation = JKPILOG.JkSeparationType.Comma;
                                }
                                if (sep == "Tab")
                                {
                                    _JkpiLog.Separation = JKPILOG.JkSeparationType.Tab;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        ///     通信チェックの処理
        /// </summary>
        private void ComCheckSub()
        {
            try
            {
                // The unit count is taken once per pass to detect whether another thread changes
                // the list during the loop.
                int cnt = _UnitContViewModel!.UnitList.Count;

                // If the list length differs from the snapshot at the start of an iteration, the
                // pass stops, and the next tick one second later starts over with the new list.
                for (int i = 0; i < cnt; i++)
                {
                    // スレッドから操作を行われた場合は除外する
                    if (cnt != _UnitContViewModel!.UnitList.Count)
                    {
                        return;
                    }
                    // 接続している時
                    if ((_UnitContViewModel.UnitList[i] != null) && (_UnitContViewModel.UnitList[i].Connect == 1))
                    {
                        // 通信状態を取得
                        UInt32 ret = _UnitContViewModel.EtherConnectCheck(_UnitContViewModel.UnitList[i].Number - 1);
                        // Unit Number is one-based, while the check and disconnect calls take
                        // Number - 1; for example, unit 3 is checked at index 2. A return value of
                        // 0 is treated as a lost connection.
                        if (ret == 0)
                        {
                            // 通信断線の処理
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                // Dispatcher.Invoke blocks until the UI thread has run this
                                // action, so i still refers to the current unit when it executes.
                                _UnitContViewModel.RecoveryDisconnect(_UnitContViewModel.UnitList[i].Number);
                            }));
                            // After the UI-side recovery has run, the unit is disconnected by
                            // index and marked with Connect 0 and DISCONNECT status, so later
                            // passes skip it.
                            _UnitContViewModel.EtherDisConnect(_UnitContViewModel.UnitList[i].Number - 1);
                            _UnitContViewModel.UnitList[i].Connect = 0;
                            _UnitContViewModel.UnitList[i].Status = (int)model.UNIT_ACT_STATUS.DISCONNECT;
                            // 選択中の詳細画面個別端末と一致した場合は、通信断線の処理
                            if ((_UnitContViewModel.EditUnit.IpAddr1 == _UnitContViewModel.UnitList[i].IpAddr1) &&
                                (_UnitContViewModel.EditUnit.IpAddr2 == _UnitContViewModel.UnitList[i].IpAddr2) &&
                                (_UnitContViewModel.EditUnit.IpAddr3 == _UnitContViewModel.UnitList[i].IpAddr3) &&
                                (_UnitContViewModel.EditUnit.IpAddr4 == _UnitContViewModel.UnitList[i].IpAddr4))
                            {
                                // The view's disconnect handler runs only when the unit on the
                                // detail screen has the same four IP address parts as the lost
                                // unit; a null handler is skipped.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    _UnitContViewModel.ViewSideActionDisconnect?.Invoke();
                                }));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged through the shared main view model instance, and polling
                // resumes on the next tick.
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Error, ex.Message);
            }
        }
        /// <summary>
        /// Runs on the background thread: it sleeps one second, then checks connections while a
        /// project is open.
        /// </summary>
        private void theadComCheck()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(1000);
                // The check comes after the sleep, so the loop can run for up to one second after
                // the UI thread ends.
                if (_MainThead!.IsAlive == false)
                {
                    break;
                }
                // No connection checks are made while no project is open.
                if (_MainViewModel!.IsOpenProject == true)
                {
                    // 通信チェック
                    this.ComCheckSub();
                }
            }
        }
        /// <summary>
        /// Sets the page object and group name for the requested page; ShownPageGroup holds the
        /// enum member's name, for example "GROUP_PROG" for the schedule pages.
        /// </summary>
        private void ChangePage(MainViewModel.PAGE_TYPE page)
        {
            switch (page)
            {
                case MainViewModel.PAGE_TYPE.HOME:
                    _MainViewModel!.MainWindowPage = _Home;
                    // Only the HOME case sets ShownPageType; every other case leaves it at its
                    // previous value.
                    _MainViewModel.ShownPageType = MainViewModel.PAGE_TYPE.HOME.ToString("g");
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.ERR.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.DAILY_PATTERN:
                    _MainViewModel!.MainWindowPage = _Pattern;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_PROG.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.YEAR_SCHEDULE:
                    _MainViewModel!.MainWindowPage = _YearSchedule;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_PROG.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.WEEK_SCHEDULE:
                    _MainViewModel!.MainWindowPage = _WeekSchedule;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_PROG.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.PLAYLIST:
                    _MainViewModel!.MainWindowPage = _Playlist;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_AUDIO.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.INPUT_CONTROL:
                    _MainViewModel!.MainWindowPage = _InputControl;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_FUNC.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.UNIT_CONTROL:
                    _MainViewModel!.MainWindowPage = _UnitControl;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.ERR.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.UNIT_SETTING:
                    _MainViewModel!.MainWindowPage = _UnitSetting;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.ERR.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.EXPORT:
                    _MainViewModel!.MainWindowPage = _Transfer;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_DATA.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.REGIST_SOUND:
                    _MainViewModel!.MainWindowPage = _AudioFile;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_AUDIO.ToString("g");
                    break;
                case MainViewModel.PAGE_TYPE.FUNCTION_KEY:
                    _MainViewModel!.MainWindowPage = _FunctionKey;
                    _MainViewModel.ShownPageGroup = MainViewModel.PAGE_GROUP.GROUP_FUNC.ToString("g");
                    break;
                // Any page type not listed above leaves the current page and group unchanged.
                default:
                    break;
            }
        }
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // ログ出力終了
            _JkpiLog.EndLogging("アプリ終了");

            // A null mutex means this process never owned the single-instance lock or gave it up,
            // so cleanup and release are skipped.
            if (mutex != null)
            {
                // Deletes the project's temp subfolder and everything under it, but only when a
                // project path is set and the folder exists.
                if (_MainViewModel != null && _MainViewModel.prjPath != null && Directory.Exists(_MainViewModel.prjPath + @"\temp"))
                {
                    Directory.Delete(_MainViewModel.prjPath + @"\temp", true);
                }

                // The mutex is released before it is closed so the next instance can acquire it.
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }
    }
}
