/*
 * Drives a WPF page for managing a list of networked units: adding, ordering and deleting them,
 * connecting and disconnecting, operating function keys, interrupt playback, schedules and clock,
 * and maintenance tasks such as log retrieval, system file download and firmware update. The
 * constructor binds named controls to the shared MainViewModel and UnitContViewModel singletons,
 * builds DelegateCommands that route to private async methods, and hands the unit view model a set
 * of callbacks so it can push results back into this view. Selecting a unit in the list clears and
 * recreates the temp\download folder, loads the unit into EditUnit and keeps the returned
 * EtherClient in comClient, which later steps read for extension, function-key and update state.
 * Device work is done through awaited view-model calls, usually wrapped in try/catch blocks that
 * write the message and stack trace to JkpiLog. Multi-step exchanges with a unit are bracketed by
 * TransferStart and TransferEnd on that unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using Microsoft.VisualBasic.FileIO;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// UnitControl.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitControl : UserControl, INotifyPropertyChanged, IOverlayDark
    {
        /// <summary>
        /// Shared main view model; supplies the project path for temp files, the JkpiLog logger,
        /// the owner window for dialogs, the MultipleUpdate and ChangeProjFlg flags, and SaveXml
        /// for persisting the unit list.
        /// </summary>
        private MainViewModel _MainVM;
        /// <summary>
        /// Shared unit view model; it is the control-wide DataContext and holds the unit list, the
        /// unit being edited (EditUnit), the play settings and every device call this page makes.
        /// </summary>
        private UnitContViewModel _UnitVM;

        /// <summary>
        /// Rows parsed from the downloaded user log CSV; DispUsrLog replaces it with a new
        /// collection on each read, and selecting another unit clears it.
        /// </summary>
        private ObservableCollection<LogInfo> _LogList;

        /// <summary>
        /// Raised by the RemoteActBtnState, FirmPath and FirmName setters through
        /// NotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        //更新系パラメータ
        private bool _RemoteActBtnState;        //個別PLAY/STOPボタンの状態

        //ソフトウェア更新ファイル
        private string _FirmPath;                   //ファームウェアファイル
        /// <summary>
        /// Set together with _FirmPath from the file dialog's SafeFileName; only _FirmPath is sent
        /// to the unit, this name is for showing which file was picked.
        /// </summary>
        private string _FirmName;                   //ファームウェアファイル名(ファイル名選択用)

        //データー操作用クラスの作成
        private EtherClient comClient;
        /// <summary>
        /// The parameter has no caller-name attribute, so the setters that call this with no
        /// argument pass an empty string, which WPF bindings treat as "every property of this
        /// object changed".
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            // The null check skips raising the event when nothing has subscribed.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// ユニット削除コマンド
        /// </summary>
        public DelegateCommand UnitDelCommand { get; }
        /// <summary>
        /// ユニット接続処理コマンド
        /// </summary>
        public DelegateCommand ConnectCommand { get; }
        /// <summary>
        /// ユニット切断処理コマンド
        /// </summary>
        public DelegateCommand DisconnectCommand { get; }
        /// <summary>
        /// ユニットコントロールスイッチ処理コマンド
        /// </summary>
        public DelegateCommand RemoteCommand { get; }
        /// <summary>
        /// ユニットコントロールスケジュール処理コマンド
        /// </summary>
        public DelegateCommand ScheduleActCommand { get; }
        /// <summary>
        /// ユニットファンクションキー処理コマンド
        /// </summary>
        public DelegateCommand FuncCommand { get; }
        /// <summary>
        /// ユニット日時設定処理コマンド
        /// </summary>
        public DelegateCommand TimeSetCommand { get; }
        /// <summary>
        /// ユニット再生・停止処理コマンド
        /// </summary>
        public DelegateCommand UnitPlayCommand { get; }
        /// <summary>
        /// ユニットログ取得処理コマンド
        /// </summary>
        public DelegateCommand GetLogCommand { get; }
        /// <summary>
        /// ログ保存処理コマンド
        /// </summary>
        public DelegateCommand SaveLogCommand { get; }
        /// <summary>
        /// システムファイルダウンロード処理コマンド
        /// </summary>
        public DelegateCommand DownloadSysCommand { get; }
        /// <summary>
        /// ユニットソフトウェア更新コマンド
        /// </summary>
        public DelegateCommand UpdateCommand { get; }
        /// <summary>
        /// ユニット追加コマンド処理コマンド
        /// </summary>
        public DelegateCommand AddUnitCommand { get; }
        /// <summary>
        /// ユニット並び替え（上）処理コマンド
        /// </summary>
        public DelegateCommand MoveUpCommand { get; }
        /// <summary>
        /// ユニット並び替え（下）処理コマンド
        /// </summary>
        public DelegateCommand MoveDownCommand { get; }

        /// <summary>
        /// Wires the page to the two singleton view models; many named elements get an explicit
        /// DataContext so that parts of the page bind to EditUnit or MainViewModel instead of the
        /// control-wide UnitContViewModel.
        /// </summary>
        public UnitControl()
        {
            // Must run first: the named elements assigned below are created by this call.
            InitializeComponent();

            // Both view models are process-wide singletons, so state such as the unit list and
            // EditUnit outlives this control and is shared with other pages.
            _MainVM = MainViewModel.Instance;
            _UnitVM = UnitContViewModel.Instance;
            this.DataContext = _UnitVM;


            // Bound to whatever EditUnit refers to now; DispAddUnitForm and
            // UnitList_SelectionChanged assign this again after loading or creating a unit.
            UnitInfoCanvas.DataContext = _UnitVM.EditUnit;
            HomeBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;

            SaveBtn.DataContext = _UnitVM.EditUnit;
            SaveBtn2.DataContext = _UnitVM.EditUnit;
            DispTimeGrid.DataContext = _UnitVM;
            EditOutputSetting.DataContext = _UnitVM;
            VolComboBox.DataContext = _UnitVM;
            RepeatComboBox.DataContext = _UnitVM;
            PlayInfoName.DataContext = _UnitVM;
            PlayInfoLength.DataContext = _UnitVM;


            // Both extension-unit combo boxes draw their choices from the same UnitAddrList
            // collection, so a change to it shows in both.
            ExtendUnitComboBox1.ItemsSource = _UnitVM.UnitAddrList;
            ExtendUnitComboBox2.ItemsSource = _UnitVM.UnitAddrList;
            ExtendUnitComboBox1.DataContext = _UnitVM;
            ExtendUnitComboBox2.DataContext = _UnitVM;

            UseExtUnit1.DataContext = _UnitVM;
            UseExtUnit2.DataContext = _UnitVM;

            ExtendUnitComboBox1.DataContext = _UnitVM;
            ExtendUnitComboBox2.DataContext = _UnitVM;

            DispVerCheck.DataContext = _UnitVM;

            FirmUpMaskCanvas.DataContext = _UnitVM;

            ExtModeCheckBox.DataContext = _UnitVM;

            //FunctionList作成
            _UnitVM.FunctionList = new ObservableCollection<FunctionData>();
            // Fills exactly eight blank entries (empty name, FunctionModel.none); the eight
            // GridFunc panels below bind by index 0 to 7, so the list must hold at least eight
            // items before those lines run. Any earlier FunctionList on the view model is
            // replaced.
            for (int i = 0; i < 8; i++)
            {
                FunctionData fd = new FunctionData();
                fd.Name = "";
                fd.Type = FunctionModel.none;
                _UnitVM.FunctionList.Add(fd);
            }
            GridFunc1.DataContext = _UnitVM.FunctionList[0];
            GridFunc2.DataContext = _UnitVM.FunctionList[1];
            GridFunc3.DataContext = _UnitVM.FunctionList[2];
            GridFunc4.DataContext = _UnitVM.FunctionList[3];
            GridFunc5.DataContext = _UnitVM.FunctionList[4];
            GridFunc6.DataContext = _UnitVM.FunctionList[5];
            GridFunc7.DataContext = _UnitVM.FunctionList[6];
            GridFunc8.DataContext = _UnitVM.FunctionList[7];

            // These buttons bind to EditUnit for their content, but their Style is set from code
            // by the SetFuncKeyNStyle callbacks and by UnitTab2_Checked.
            Func1Btn.DataContext = _UnitVM.EditUnit;
            Func2Btn.DataContext = _UnitVM.EditUnit;
            Func3Btn.DataContext = _UnitVM.EditUnit;
            Func4Btn.DataContext = _UnitVM.EditUnit;
            Func5Btn.DataContext = _UnitVM.EditUnit;
            Func6Btn.DataContext = _UnitVM.EditUnit;
            Func7Btn.DataContext = _UnitVM.EditUnit;
            Func8Btn.DataContext = _UnitVM.EditUnit;

            PlayBtn.DataContext = _UnitVM.EditUnit;
            StopBtn.DataContext = _UnitVM.EditUnit;

            // Callbacks the view model invokes once a downloaded list file or user log file is
            // ready in temp\download.
            _UnitVM.ViewsideActionLogList = this.DispUsrList;
            _UnitVM.ViewsideActionUserLog = this.DispUsrLog;

            // The view model pulls the password through this callback because a PasswordBox
            // exposes Password only as a plain property, not as a bindable one.
            _UnitVM.ViewSideActionPass = this.GetPasscode;
            // One restyling callback per function key; each looks up the edited unit's status for
            // its own key index 0 to 7.
            _UnitVM.ViewSideFunc1Style = this.SetFuncKey1Style;
            _UnitVM.ViewSideFunc2Style = this.SetFuncKey2Style;
            _UnitVM.ViewSideFunc3Style = this.SetFuncKey3Style;
            _UnitVM.ViewSideFunc4Style = this.SetFuncKey4Style;
            _UnitVM.ViewSideFunc5Style = this.SetFuncKey5Style;
            _UnitVM.ViewSideFunc6Style = this.SetFuncKey6Style;
            _UnitVM.ViewSideFunc7Style = this.SetFuncKey7Style;
            _UnitVM.ViewSideFunc8Style = this.SetFuncKey8Style;

            // AudioType 0 is sent as "chime" by UnitInterpPlay. SetDatacontext runs here while
            // comClient is still null, so TabCtrlPlay has no data context until a unit is
            // selected.
            _UnitVM.AudioType = 0;
            SetDatacontext();

            // The command parameter is the unit number as text; int.Parse throws on anything
            // non-numeric, and there is no catch on this path.
            UnitDelCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    int num = int.Parse(parameter);
                    delUnit(num);
                }
            };
            // Button enabling around the connection is handled inside ConnectUnit itself.
            ConnectCommand = new DelegateCommand
            {
                ExecuteHandler = async (parameter) =>
                {
                    await ConnectUnit();
                }
            };

            DisconnectCommand = new DelegateCommand
            {
                ExecuteHandler = async (parameter) =>
                {
                    await DisconnectUnit();
                }
            };

            // Passes "ON" or "OFF" straight through; ScheduleAction ignores any other string apart
            // from toggling the control buttons.
            ScheduleActCommand = new DelegateCommand
            {
                ExecuteHandler = async (parameter) =>
                {
                    await ScheduleAction(parameter);
                }
            };
            // The parameter is the function key number as text, parsed and passed unchanged to
            // FunctionBtnOn.
            FuncCommand = new DelegateCommand
            {
                ExecuteHandler = async (parameter) =>
                {
                    var num = int.Parse(parameter);
                    await FuncBtnAction(num);
                }
            };
            TimeSetCommand = new DelegateCommand
            {
                ExecuteHandler = async (parameter) =>
                {
                    await NotifyTime();
                }
            };
            // Only the exact string "STOP" stops; any other parameter, null included, starts
            // interrupt playback. The returned tasks are not awaited, so both methods catch and
            // log their own errors.
            UnitPlayCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    if(parameter == "STOP")
                    {
                        UnitInterpStop();
                    }
                    else
                    {
                        UnitInterpPlay();
                    }
                }
            };
            // The tasks from this and the following handlers are not awaited; each call returns to
            // the command as soon as its first await yields.
            GetLogCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    GetLogFile();
                }
            };
            SaveLogCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    SaveLogFile();
                }
            };
            DownloadSysCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    DownloadUnitSysFile();
                }
            };
            // SendUpdate does nothing beyond its finally block when no firmware file has been
            // chosen.
            UpdateCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    SendUpdate();
                }
            };
            // Opens the blank edit panel for a new unit, or refuses once 100 units are registered.
            AddUnitCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    DispAddUnitForm();
                }
            };
            MoveUpCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    ListItemMoveUp();
                }
            };
            MoveDownCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    ListItemMoveDown();
                }
            };
            // SaveLogFile and DownloadUnitSysFile disable this control and leave it disabled, so
            // restoreEnable is the path by which the view model turns it back on. DispDisconnect
            // and SelectPlayFilePlaylist let the view model reset the tabs and the play-source
            // radio buttons.
            _UnitVM.ViewSideActionEnable = this.restoreEnable;
            _UnitVM.ViewSideActionDisconnect = this.DispDisconnect;
            _UnitVM.ViewSidePlayType = this.SelectPlayFilePlaylist;
        }


        /// <summary>
        /// アーキテクチャから受信したユーザーリストファイルを読み込んでプレイボックスに表示する
        /// </summary>
        private async void DispUsrList()
        {
            // Fills LogListComboBox with one entry per line of list.txt and selects the first,
            // then ends the transfer session on EditUnit. TransferEnd runs whether or not the file
            // exists; a thrown exception skips it and is only logged.
            try
            {
                // This is the folder that UnitList_SelectionChanged deletes and recreates on every
                // unit selection, so the file belongs to the currently selected unit.
                string path = MainViewModel.Instance.prjPath + "\\temp\\download\\list.txt";
                if (File.Exists(path))
                {
                    // Old entries are cleared only when a new file is present; when list.txt is
                    // missing, the previous items stay in the combo box.
                    LogListComboBox.Items.Clear();
                    using (StreamReader reader = new StreamReader(path))
                    {
                        while (!reader.EndOfStream)
                        {
                            string line = reader.ReadLine();
                            LogListComboBox.Items.Add(line);
                        }
                    }
                    LogListComboBox.SelectedIndex = 0;
                }

                await _UnitVM.TransferEnd(_UnitVM.EditUnit);
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// アーキテクチャから受信したユーザーログファイルを読み込んでログリストに表示する
        /// </summary>
        private async void DispUsrLog()
        {
            // Parses the user log CSV named by UserLogName into LogInfo rows for LogDispBox,
            // showing a wait cursor while reading. Each row needs at least four fields (date,
            // time, type, parameter); a shorter row throws, and the catch block then logs the
            // error and restores the cursor without reaching TransferEnd.
            try
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.TRACE, "ログ表示開始");
                // Clearing the old collection empties LogDispBox even if no new file is found,
                // because the box keeps the old, now empty, collection as its ItemsSource in that
                // case.
                if (_LogList != null)
                {
                    _LogList.Clear();
                }
                _LogList = new ObservableCollection<LogInfo>();

                //マウスカーソル：ビジー
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // The file name comes from the view model, so it must already be set before the
                // view model invokes this callback.
                string path = MainViewModel.Instance.prjPath + "\\temp\\download\\" + _UnitVM.UserLogName;
                if (File.Exists(path))
                {
                    using (TextFieldParser parser = new TextFieldParser(path))
                    {
                        parser.Delimiters = new[] { "," };
                        while (!parser.EndOfData)
                        {
                            var row = parser.ReadFields();
                            LogInfo item = new LogInfo();
                            item.RecordingDate = row[0];
                            item.RecordingTime = row[1];
                            item.Type = row[2];
                            // Rows typed exactly "OK" get a leading full-width space and every
                            // other type gets a full-width "！", so both kinds start with a mark of
                            // the same width; for example the fields "d,t,NG,x" give LogParam
                            // "！x".
                            if(item.Type == "OK")
                            {
                                item.LogParam = "　" + row[3];
                            }
                            else
                            {
                                item.LogParam = "！" + row[3];
                            }
                            _LogList.Add(item);
                        }
                    }
                    LogDispBox.ItemsSource = _LogList;
                }

                //マウスカーソル：標準
                System.Windows.Input.Mouse.OverrideCursor = null;

                // Runs only after the cursor has been restored, ending the transfer on EditUnit
                // whether or not the file existed.
                await _UnitVM.TransferEnd(_UnitVM.EditUnit);
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                //マウスカーソル：標準
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Copies what is typed in the password box into EditUnit.Pass; the view model calls this
        /// through ViewSideActionPass.
        /// </summary>
        public void GetPasscode()
        {
            _UnitVM.EditUnit.Pass = UnitPasswodBox.Password;
        }

        /// <summary>
        /// TabCtrlPlay binds to the current EtherClient, so this must run again whenever comClient
        /// is replaced, as UnitList_SelectionChanged does.
        /// </summary>
        private void SetDatacontext()
        {
            TabCtrlPlay.DataContext = comClient;
            TabPlay.DataContext = _UnitVM;
            TabOutput.DataContext = _UnitVM;
        }

        /// <summary>
        /// Finds the list entry whose Number matches EditUnit and asks GetFuncStatus with the
        /// zero-based unit index Number-1 and key index 0; for unit 3 that is GetFuncStatus(2, 0).
        /// With no match the style is left as it was; with several matching entries, the last match
        /// decides.
        /// </summary>
        private void SetFuncKey1Style()
        {

            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 0))
                    {
                        Func1Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func1Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 1 and Func2Btn.
        /// </summary>
        private void SetFuncKey2Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 1))
                    {
                        Func2Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func2Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 2 and Func3Btn.
        /// </summary>
        private void SetFuncKey3Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 2))
                    {
                        Func3Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func3Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 3 and Func4Btn.
        /// </summary>
        private void SetFuncKey4Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 3))
                    {
                        Func4Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func4Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 4 and Func5Btn.
        /// </summary>
        private void SetFuncKey5Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 4))
                    {
                        Func5Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func5Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 5 and Func6Btn.
        /// </summary>
        private void SetFuncKey6Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 5))
                    {
                        Func6Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func6Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 6 and Func7Btn.
        /// </summary>
        private void SetFuncKey7Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 6))
                    {
                        Func7Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func7Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as SetFuncKey1Style, with key index 7 and Func8Btn.
        /// </summary>
        private void SetFuncKey8Style()
        {
            for (int i = 0; i < _UnitVM.UnitList.Count; i++)
            {
                if (_UnitVM.EditUnit.Number == _UnitVM.UnitList[i].Number)
                {
                    if (_UnitVM.GetFuncStatus(_UnitVM.UnitList[i].Number-1, 7))
                    {
                        Func8Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                    }
                    else
                    {
                        Func8Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
                    }
                }
            }
        }


        /// <summary>
        /// ユニット削除処理
        /// </summary>
        private void delUnit(int num)
        {
            // After removal, every remaining unit is renumbered 1..n in list order so SortNumber
            // has no gaps; deleting the second of three units leaves SortNumbers 1 and 2. The list
            // is then written out with SaveXml.
            _UnitVM.DelUnit(num);
            int no = 1;
            foreach (var item in _UnitVM.UnitList)
            {
                item.SortNumber = no;
                no++;
            }
            _MainVM.SaveXml();
        }


        /// <summary>
        /// The key number goes to FunctionBtnOn unchanged; failures are logged and not shown to the
        /// user.
        /// </summary>
        private async Task FuncBtnAction(int key)
        {
            try
            {
                await _UnitVM.FunctionBtnOn(key);
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Control buttons are disabled for the duration; "ON" sends 1 and "OFF" sends 0. Because
        /// the catch swallows errors, the buttons are enabled again even when the call fails.
        /// </summary>
        private async Task ScheduleAction(string param)
        {
            _UnitVM.CtrlBtnEnable = false;
            try
            {
                if (param == "ON")
                {
                    await _UnitVM.ScheduleOnOff(1);
                }
                else if (param == "OFF")
                {
                    await _UnitVM.ScheduleOnOff(0);
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

            _UnitVM.CtrlBtnEnable = true;
        }

        /// <summary>
        /// 選択済みのファイルを再生/停止する
        /// </summary>
        public bool RemoteActBtnState
        {
            // The setter notifies with an empty property name, so every binding to this object
            // refreshes.
            get { return _RemoteActBtnState; }
            set
            {
                _RemoteActBtnState = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// ユニットのログ保存ファイル欄に選択したファイル名のログを取得する
        /// </summary>
        /// <returns></returns>
        private async Task GetLogFile()
        {
            // With a file chosen in the combo box, that named log is fetched; with nothing chosen,
            // the log list is requested instead. Errors are only logged.
            try
            {
                if (LogListComboBox.SelectedItem != null)
                {
                    await _UnitVM.GetSelectLog(LogListComboBox.SelectedItem.ToString());
                }
                else
                {
                    await _UnitVM.GetLoglist();
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }


        /// <summary>
        /// ファームウェアアップデート送信
        /// </summary>
        /// <returns></returns>
        private async Task SendUpdate()
        {
            // Sends the chosen firmware file and starts the update, either on the edited unit
            // alone or on every checked, connected unit. While it runs, unit selection is locked,
            // MultipleUpdate is set and three masks cover the page; the finally block undoes all
            // of this on every exit path, including when FirmPath is null and nothing is sent.
            try
            {
                if (FirmPath != null)
                {
                    _MainVM.MultipleUpdate = true;

                    foreach (var item in _UnitVM.UnitList)
                    {
                        item.SelectEnable = false;
                    }

                    // The single-unit radio button picks the edited unit only; otherwise the bulk
                    // path below updates every unit that is checked and connected.
                    if (SelectUnitRadBtn.IsChecked == true)
                    {
                        UpdateMask1.Visibility = Visibility.Visible;
                        UpdateMask2.Visibility = Visibility.Visible;
                        UpdateMask3.Visibility = Visibility.Visible;

                        foreach (var item in _UnitVM.UnitList)
                        {
                            // Only the list entry matching EditUnit is handled, and the loop stops
                            // after it. That unit must have Status 1; any other status shows the
                            // file-send error without contacting the unit.
                            if (item.Number == _UnitVM.EditUnit.Number)
                            {
                                if (item.Status == 1)
                                {
                                    // The transfer is opened first, then Status is set to
                                    // SW_UPDATE; this value is what the wait loop below polls.
                                    // FileSend and Update each report success as 0.
                                    await _UnitVM.TransferStart(item);
                                    item.Status = (int)UnitControlModel.STATUS.SW_UPDATE;//ステータス（更新中）
                                    if (await _UnitVM.FileSend(item, "update", FirmPath, "", "") == 0)
                                    {
                                        if (await _UnitVM.Update(item, FirmPath) == 0)
                                        {
                                            // Polls every 100 ms. Status is not changed inside the
                                            // loop, so it ends only when another part of the
                                            // program moves the unit out of SW_UPDATE.
                                            while (true)
                                            {
                                                if (item.Status != (int)UnitControlModel.STATUS.SW_UPDATE)
                                                {
                                                    break;
                                                }
                                                await Task.Delay(100);
                                            }

                                            // Success is judged by the client's UpdateProgress
                                            // text being exactly "100". On success the page
                                            // returns to the registration and connection tabs and
                                            // EditUnit is marked disconnected with Connect 0.
                                            EtherClient tmpComClient = _UnitVM.GetEtherClient(item);
                                            if (tmpComClient != null)
                                            {
                                                if (tmpComClient.UpdateProgress == "100")
                                                {
                                                    MessageWindow window = new MessageWindow("情報", "ファームウェア更新が完了しました。", (int)MESSAGE_BOX_TYPE.OK);
                                                    window.Owner = _MainVM.MainOwner;
                                                    window.ShowDialog();

                                                    //放送画面へ遷移
                                                    SelectRegTabBtn.IsChecked = true;
                                                    CnntSubTab.IsSelected = true;

                                                    SelectUnitRadBtn.IsChecked = true;

                                                    if (item.Number == _UnitVM.EditUnit.Number)
                                                    {
                                                        _UnitVM.EditUnit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
                                                        _UnitVM.EditUnit.Connect = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    // On failure the transfer is closed and Status goes
                                                    // back to 1 unless it is already 0, which is left as
                                                    // it is; the same recovery follows each later
                                                    // failure branch.
                                                    await _UnitVM.TransferEnd(item);
                                                    if (item.Status != 0)
                                                        item.Status = 1;//ステータス（選択）

                                                    MessageWindow window = new MessageWindow("エラー", "ファームウェア更新が失敗しました。", (int)MESSAGE_BOX_TYPE.OK);
                                                    window.Owner = _MainVM.MainOwner;
                                                    window.ShowDialog();
                                                }
                                            }
                                            else
                                            {
                                                await _UnitVM.TransferEnd(item);
                                                if (item.Status != 0)
                                                    item.Status = 1;//ステータス（選択）

                                                MessageWindow window = new MessageWindow("エラー", "ファームウェア更新が失敗しました。", (int)MESSAGE_BOX_TYPE.OK);
                                                window.Owner = _MainVM.MainOwner;
                                                window.ShowDialog();
                                            }
                                        }
                                        else
                                        {
                                            await _UnitVM.TransferEnd(item);
                                            if (item.Status != 0)
                                                item.Status = 1;//ステータス（選択）

                                            MessageWindow window = new MessageWindow("エラー", "ファームウェア更新が失敗しました。", (int)MESSAGE_BOX_TYPE.OK);
                                            window.Owner = _MainVM.MainOwner;
                                            window.ShowDialog();
                                        }
                                    }
                                    else
                                    {
                                        await _UnitVM.TransferEnd(item);
                                        if (item.Status != 0)
                                            item.Status = 1;//ステータス（選択）

                                        MessageWindow window = new MessageWindow("エラー", "ファイル送信に失敗しました。", (int)MESSAGE_BOX_TYPE.OK);
                                        window.Owner = _MainVM.MainOwner;
                                        window.ShowDialog();
                                    }
                                    break;
                                }
                                else
                                {
                                    MessageWindow window = new MessageWindow("エラー", "ファイル送信に失敗しました。", (int)MESSAGE_BOX_TYPE.OK);
                                    window.Owner = _MainVM.MainOwner;
                                    window.ShowDialog();
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Bulk update: each eligible unit is started in turn without waiting for
                        // it to finish; completion is checked afterwards for all of them together.
                        bool errFlg = false;
                        UpdateMask1.Visibility = Visibility.Visible;
                        UpdateMask2.Visibility = Visibility.Visible;
                        UpdateMask3.Visibility = Visibility.Visible;

                        // 一斉ファームアップデート
                        foreach (var item in _UnitVM.UnitList)
                        {
                            // A unit that is checked and connected but not at Status 1 is skipped
                            // and counted as an error.
                            if (item.SelectUnit == true && item.Connect == 1)
                            {
                                if (item.Status == 1)
                                {
                                    await _UnitVM.TransferStart(item);
                                    item.Status = (int)UnitControlModel.STATUS.SW_UPDATE;//ステータス（更新中）
                                    if (await _UnitVM.FileSend(item, "update", FirmPath, "", "") == 0)
                                    {
                                        // Here only a return of -1 from Update counts as failure,
                                        // whereas the single-unit path treats any non-zero result
                                        // as failure.
                                        if (await _UnitVM.Update(item, FirmPath) == -1)
                                        {
                                            await _UnitVM.TransferEnd(item);
                                            errFlg = true;
                                            if (item.Status != 0)
                                                item.Status = 1;//ステータス（選択）
                                        }
                                    }
                                    else
                                    {
                                        await _UnitVM.TransferEnd(item);
                                        errFlg = true;
                                        if (item.Status != 0)
                                            item.Status = 1;//ステータス（選択）
                                    }
                                }
                                else
                                {
                                    errFlg = true;
                                    continue;
                                }
                            }
                        }

                        // 完了確認
                        while (true)
                        {
                            int flg = 0;
                            foreach (var item in _UnitVM.UnitList)
                            {
                                if (item.Status == (int)UnitControlModel.STATUS.SW_UPDATE)
                                {
                                    flg = 1;
                                }
                            }
                            if (flg == 0)
                            {
                                break;
                            }
                            await Task.Delay(1000);
                        }

                        // One combined message covers every unit that could not be sent or
                        // started; per-unit UpdateProgress is not checked on this path.
                        if (errFlg == true)
                        {
                            MessageWindow window = new MessageWindow("エラー", "更新に失敗した機器があります。", (int)MESSAGE_BOX_TYPE.OK);
                            window.Owner = _MainVM.MainOwner;
                            window.ShowDialog();
                        }
                        // 放送PLAY画面へ遷移
                        foreach (var item in _UnitVM.UnitList)
                        {
                            if (item.Number == _UnitVM.EditUnit.Number && item.Connect == 0 && item.SelectUnit == true)
                            {
                                SelectRegTabBtn.IsChecked = true;
                                CnntSubTab.IsSelected = true;
                                SelectUnitRadBtn.IsChecked = true;

                                _UnitVM.EditUnit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
                                _UnitVM.EditUnit.Connect = 0;

                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
            finally
            {
                // Runs on every exit, including early ones, so selection, the masks and
                // MultipleUpdate are restored even after an exception.
                foreach (var item in _UnitVM.UnitList)
                {
                    item.SelectEnable = true;
                }
                UpdateMask1.Visibility = Visibility.Hidden;
                UpdateMask2.Visibility = Visibility.Hidden;
                UpdateMask3.Visibility = Visibility.Hidden;
                _MainVM.MultipleUpdate = false;
            }
        }


        /// <summary>
        /// ログ保存処理
        /// </summary>
        /// <returns></returns>
        private async Task SaveLogFile()
        {
            // Op is 1 when the second entry of SelectLogType is chosen and 0 otherwise. The wait
            // cursor, UnitCursorWait 2 and the disabled control are not undone here; the view
            // model restores the enabled state through the restoreEnable callback.
            try
            {
                int Op = 0;

                if (SelectLogType.SelectedIndex == 1)
                {
                    Op = 1;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                _UnitVM.UnitCursorWait = 2;
                this.IsEnabled = false;


                await _UnitVM.GetLog(Op);
            }

            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }


        /// <summary>
        /// 再生停止ボタンON
        /// </summary>
        private async Task UnitInterpStop()
        {
            // Stops playback through the view model; errors are logged only.
            try
            {
                await _UnitVM.StopBtnOn();
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }

        /// <summary>
        /// バックグラウンドタスク割り込み再生処理実行
        /// </summary>
        private async Task UnitInterpPlay()
        {
            // Builds a RemotePlayInfo from the play tab and output settings and sends it with
            // PlayBtnOn. It returns without sending when no length is known, no audio channel is
            // chosen or no item number has been picked.
            try
            {
                // The second comparison matches the text built in SelectAudioBtn_Click when
                // Channel is empty and the length is zero minutes and zero seconds.
                if (_UnitVM.PlayLeng == "" ||               //再生時間なし
                    _UnitVM.PlayLeng == " 00分00秒")        //再生時間が0
                {
                    //再生時間ヌル
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "PlayTimeNull");
                    return;
                }

                //出力先チャンネルのチェック
                if (!_UnitVM.OutputAudio1ch
                    && !_UnitVM.OutputAudio2ch)
                {
                    //出力先CHなし
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "NoCh");
                    return;
                }

                //割込み再生処理実行
                RemotePlayInfo remotePlayInfo = new RemotePlayInfo();

                // With the file radio button checked, the source list is "preset" when AudioPreset
                // is 1, else "sd" when AudioFileFolder is 1, else "internal"; preset wins if both
                // are 1. Playlists send an empty list name.
                if (SelectFileRBtn.IsChecked == true)
                {
                    remotePlayInfo.type = "file";
                    if (_UnitVM.AudioPreset == 1)
                    {
                        remotePlayInfo.list = "preset";
                    }
                    else if (_UnitVM.AudioFileFolder == 1)
                    {
                        remotePlayInfo.list = "sd";
                    }
                    else
                    {
                        remotePlayInfo.list = "internal";
                    }
                }
                else
                {
                    //ファイルタイプの設定
                    remotePlayInfo.type = "playlist";
                    remotePlayInfo.list = "";
                }

                //ファイル種別の設定
                if (_UnitVM.AudioType == 0)
                {
                    remotePlayInfo.audio = "chime";
                }
                else if (_UnitVM.AudioType == 1)
                {
                    remotePlayInfo.audio = "announce";
                }
                else
                {
                    remotePlayInfo.audio = "bgm";
                }

                //再生ファイル番号の設定
                if (0 < _UnitVM.AudioPlayNo)
                {
                    remotePlayInfo.id = _UnitVM.AudioPlayNo.ToString();
                }
                else
                {
                    return;
                }
                //音量の設定
                remotePlayInfo.vol = _UnitVM.Volume.ToString();

                //リピートの設定
                if (_UnitVM.Repeat == 0)
                {
                    remotePlayInfo.repeat = "off";
                }
                else
                {
                    remotePlayInfo.repeat = "on";
                }


                //出力先CHの設定
                if (_UnitVM.OutputAudio1ch
                    && _UnitVM.OutputAudio2ch)
                {
                    remotePlayInfo.ch = new string[] { "1", "2" };
                }
                else if (_UnitVM.OutputAudio1ch)
                {
                    remotePlayInfo.ch = new string[] { "1" };
                }
                else if (_UnitVM.OutputAudio2ch)
                {
                    remotePlayInfo.ch = new string[] { "2" };
                }
                else
                {
                    remotePlayInfo.ch = new string[] { "" };
                }

                // Three control-output groups: index 0 takes terminals 01 to 08, index 1 takes 11
                // to 18 and index 2 takes 21 to 28. Each group is numbered locally "1" to "8", so
                // terminal 13 is sent as "3" in unit[1].
                remotePlayInfo.unit = new UnitCtrlOut[] { new UnitCtrlOut(), new UnitCtrlOut(), new UnitCtrlOut() };

                //制御端子指定情報の設定
                int arrayCount = 0;
                // Two passes per group: first count the checked terminals to size the array
                // exactly, then fill it in order. With 02 and 05 checked, unit[0].ctrlout is
                // ["2","5"]; with none checked it is an empty array, not null.
                if (_UnitVM.OutputTerminal01)
                    arrayCount++;
                if (_UnitVM.OutputTerminal02)
                    arrayCount++;
                if (_UnitVM.OutputTerminal03)
                    arrayCount++;
                if (_UnitVM.OutputTerminal04)
                    arrayCount++;
                if (_UnitVM.OutputTerminal05)
                    arrayCount++;
                if (_UnitVM.OutputTerminal06)
                    arrayCount++;
                if (_UnitVM.OutputTerminal07)
                    arrayCount++;
                if (_UnitVM.OutputTerminal08)
                    arrayCount++;
                remotePlayInfo.unit[0].ctrlout = new string[arrayCount];
                arrayCount = 0;


                if (_UnitVM.OutputTerminal01)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "1";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal02)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "2";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal03)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "3";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal04)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "4";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal05)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "5";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal06)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "6";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal07)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "7";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal08)
                {
                    remotePlayInfo.unit[0].ctrlout[arrayCount] = "8";
                    arrayCount++;
                }

                // The counter is reset before each group, because it serves as both the size and
                // the fill position.
                arrayCount = 0;
                if (_UnitVM.OutputTerminal11)
                    arrayCount++;
                if (_UnitVM.OutputTerminal12)
                    arrayCount++;
                if (_UnitVM.OutputTerminal13)
                    arrayCount++;
                if (_UnitVM.OutputTerminal14)
                    arrayCount++;
                if (_UnitVM.OutputTerminal15)
                    arrayCount++;
                if (_UnitVM.OutputTerminal16)
                    arrayCount++;
                if (_UnitVM.OutputTerminal17)
                    arrayCount++;
                if (_UnitVM.OutputTerminal18)
                    arrayCount++;
                remotePlayInfo.unit[1].ctrlout = new string[arrayCount];
                arrayCount = 0;


                if (_UnitVM.OutputTerminal11)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "1";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal12)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "2";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal13)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "3";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal14)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "4";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal15)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "5";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal16)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "6";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal17)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "7";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal18)
                {
                    remotePlayInfo.unit[1].ctrlout[arrayCount] = "8";
                    arrayCount++;
                }

                // Third group, same two passes over terminals 21 to 28.
                arrayCount = 0;
                if (_UnitVM.OutputTerminal21)
                    arrayCount++;
                if (_UnitVM.OutputTerminal22)
                    arrayCount++;
                if (_UnitVM.OutputTerminal23)
                    arrayCount++;
                if (_UnitVM.OutputTerminal24)
                    arrayCount++;
                if (_UnitVM.OutputTerminal25)
                    arrayCount++;
                if (_UnitVM.OutputTerminal26)
                    arrayCount++;
                if (_UnitVM.OutputTerminal27)
                    arrayCount++;
                if (_UnitVM.OutputTerminal28)
                    arrayCount++;
                remotePlayInfo.unit[2].ctrlout = new string[arrayCount];
                arrayCount = 0;

                if (_UnitVM.OutputTerminal21)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "1";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal22)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "2";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal23)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "3";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal24)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "4";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal25)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "5";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal26)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "6";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal27)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "7";
                    arrayCount++;
                }
                if (_UnitVM.OutputTerminal28)
                {
                    remotePlayInfo.unit[2].ctrlout[arrayCount] = "8";
                    arrayCount++;
                }

                // All fields are filled at this point; errors from the send are logged only.
                await _UnitVM.PlayBtnOn(remotePlayInfo);
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        ///日時通知
        /// </summary>
        private async Task NotifyTime()
        {
            // Sends the PC's local current time, waits one second, then reads the unit's date and
            // time back through GetDatetime.
            try
            {
                DateTime time = DateTime.Now;
                await _UnitVM.TimeUpdate(time);

                await Task.Delay(1000);//1秒待つ

                await _UnitVM.GetDatetime();
            }
            catch(System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// ユニット接続処理
        /// </summary>
        private async Task ConnectUnit()
        {
            // Control buttons are disabled only while the connection attempt is awaited.
            _UnitVM.CtrlBtnEnable = false;
            await _UnitVM.ConnectUnit();
            _UnitVM.CtrlBtnEnable = true;
        }

        /// <summary>
        /// 選択済みユニットの切断処理
        /// </summary>
        private async Task DisconnectUnit()
        {
            // Disconnects every checked unit one at a time. If the edited unit is among them, the
            // connection sub-tab is selected; the registration tab button is checked and the
            // buttons are re-enabled in every case.
            _UnitVM.CtrlBtnEnable = false;
            foreach (var item in _UnitVM.UnitList)
            {
                if (item.SelectUnit)
                {
                    await _UnitVM.DisconnectUnit(item);
                    if (item.Number == _UnitVM.EditUnit.Number)
                    {
                        CnntSubTab.IsSelected = true;
                    }
                }
            }
            SelectRegTabBtn.IsChecked = true;
            _UnitVM.CtrlBtnEnable = true;
        }

        /// <summary>
        /// ファームウェアファイル選択
        /// </summary>
        public string FirmPath
        {
            // Null until a file has been picked; SendUpdate sends nothing while it is null.
            get { return _FirmPath; }
            set
            {
                _FirmPath = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// ファームウェアファイル名(選択確認用)
        /// </summary>
        public string FirmName
        {
            // Notifies with an empty property name like the other setters.
            get { return _FirmName; }
            set
            {
                _FirmName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// ファームウェアファイル選択
        /// </summary>
        private void FolerSelectBtn_Click(object sender, RoutedEventArgs e)
        {
            // A WinForms dialog in a using block so it is disposed. The filter lets any file be
            // chosen, and cancelling keeps the previously picked path and name.
            using (var dlg = new System.Windows.Forms.OpenFileDialog())
            {
                //"（説明）|（拡張子フィルタ１）；*○○；（拡張子フィルタ２）；*○○;"
                dlg.Filter = "IMGファイル(*.*)|*.*";

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FirmPath = dlg.FileName;
                    FirmName = dlg.SafeFileName;
                }
            }
        }

        /// <summary>
        /// システムファイルダウンロード処理
        /// </summary>
        private async Task DownloadUnitSysFile()
        {
            // Same pattern as SaveLogFile: wait cursor, UnitCursorWait 2 and a disabled control,
            // restored later by the view model through its callbacks.
            Mouse.OverrideCursor = Cursors.Wait;
            _UnitVM.UnitCursorWait = 2;
            this.IsEnabled = false;

            await _UnitVM.GetSysConfig();
        }

        /// <summary>
        /// 機器一覧の並び替え（上）
        /// </summary>
        private void ListItemMoveUp()
        {
            // Moves the selected unit one place up in the view model's list, keeps it selected,
            // renumbers every SortNumber 1..n and saves. At index 2 the unit is reinserted at 1
            // and gets SortNumber 2; the first row cannot move up.
            if (UnitList.SelectedItem is UnitControlModel unit)
            {
                int index = UnitList.SelectedIndex;
                if (0 < index)
                {
                    _UnitVM.UnitList.Remove(unit);
                    _UnitVM.UnitList.Insert(index - 1, unit);
                    UnitList.SelectedIndex = index - 1;

                    int no = 1;
                    foreach (var item in _UnitVM.UnitList)
                    {
                        item.SortNumber = no;
                        no++;
                    }
                    // EditUnit receives the moved unit's new SortNumber as well, so the edit panel
                    // shows the new position.
                    _UnitVM.EditUnit.SortNumber = unit.SortNumber;
                    DataGridUtility.ScrollToSelectedCell(UnitList);
                    _MainVM.SaveXml();
                }
            }
        }

        /// <summary>
        /// 機器一覧の並び替え（下）
        /// </summary>
        private void ListItemMoveDown()
        {
            // Mirror of ListItemMoveUp; the last row fails the index + 1 < Count check and stays
            // where it is.
            if (UnitList.SelectedItem is UnitControlModel unit)
            {
                int index = UnitList.SelectedIndex;
                if (index + 1 < _UnitVM.UnitList.Count)
                {
                    _UnitVM.UnitList.Remove(unit);
                    _UnitVM.UnitList.Insert(index + 1, unit);
                    UnitList.SelectedIndex = index + 1;

                    int no = 1;
                    foreach (var item in _UnitVM.UnitList)
                    {
                        item.SortNumber = no;
                        no++;
                    }
                    _UnitVM.EditUnit.SortNumber = unit.SortNumber;
                    DataGridUtility.ScrollToSelectedCell(UnitList);
                    _MainVM.SaveXml();
                }
            }
        }

        /// <summary>
        /// 機器追加欄の表示
        /// </summary>
        private void DispAddUnitForm()
        {
            // Up to 99 registered units a new one can be added; at 100 the "maximum registered"
            // error is shown instead.
            if (_UnitVM.UnitList.Count < 100)
            {
                // Clearing the selection first raises SelectionChanged with no item, which
                // UnitList_SelectionChanged ignores, so the panel is not filled from the previous
                // unit.
                UnitList.SelectedIndex = -1;
                UnitInfoCanvas.Visibility = Visibility.Visible;
                // NewUnitParam runs before AddUnitParam, after which the canvas is bound to the
                // resulting EditUnit and the password box is emptied to match.
                _UnitVM.NewUnitParam();
                _UnitVM.AddUnitParam();
                UnitInfoCanvas.DataContext = _UnitVM.EditUnit;
                UnitPasswodBox.Password = "";
                UnitConnectTab.IsSelected = true;
                // Sorting can change the order, so SortNumbers are reassigned 1..n afterwards.
                _UnitVM.SortUnitList();

                int no = 1;
                foreach (var item in _UnitVM.UnitList)
                {
                    item.SortNumber = no;
                    no++;
                }
            }
            else
            {
                MessageWindow window = new MessageWindow("エラー", "登録台数最大", (int)MESSAGE_BOX_TYPE.OK);
                window.Owner = MainViewModel.Instance.MainOwner;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// インタラプトパラメータ選択画面表示
        /// </summary>
        private void SelectAudioBtn_Click(object sender, RoutedEventArgs e)
        {
            // Status 8 means an update is in progress (per the existing comment), and the dialog
            // is not opened then. With Status 1 the dialog opens, but typeEnable is false so the
            // audio type cannot be changed.
            if (_UnitVM.EditUnit.Status == 8)   //ステータス（更新中）
            {
                return;
            }

            bool typeEnable = true;
            if (_UnitVM.EditUnit.Status == 1)   //ステータス（動作中）
            {
                typeEnable = false;
            }
            //ラジオボタン判定
            if (SelectFileRBtn.IsChecked == true)
            {
                _UnitVM.LoadDownloadAudioList();

                // The dialog starts from the current type, folder, preset and item number; nothing
                // is changed unless it closes with IsOK.
                SelectAudio window = new SelectAudio(_UnitVM.AudioType, _UnitVM.AudioFileFolder, _UnitVM.AudioPreset, _UnitVM.AudioPlayNo, true, typeEnable);
                window.Owner = _MainVM.MainOwner;
                DialogHelper.Show(window);

                if (window.IsOK)
                {
                    _UnitVM.AudioPlayNo = window.selectFile;
                    _UnitVM.AudioPreset = window.Preset;
                    _UnitVM.AudioFileFolder = window.FileFolder;

                    // The name shows the number padded to three digits; item 7 of length 1 min 5 s
                    // becomes "007 name" and "Channel 01分05秒". If no file info is found both
                    // fields are cleared, which makes UnitInterpPlay refuse to play.
                    AudioFileList fileInfo = AudioFileViewModel.Instance.GetFileInfo(_UnitVM.AudioType, _UnitVM.AudioPlayNo, _UnitVM.AudioPreset, _UnitVM.AudioFileFolder, true);
                    if (fileInfo != null)
                    {
                        //選択した音源を再生タブに表示
                        _UnitVM.PlayName = _UnitVM.AudioPlayNo.ToString("000") + " " + fileInfo.Name;//fileNameを渡しているが、ContViewModelで再読み込みしている
                        _UnitVM.PlayLeng = fileInfo.Channel + " " + fileInfo.minute.ToString("00") + "分" + fileInfo.second.ToString("00") + "秒";
                    }
                    else
                    {
                        _UnitVM.PlayName = "";
                        _UnitVM.PlayLeng = "";
                    }
                }
            }
            else
            {
                // Both downloaded lists are loaded before the playlist dialog opens; on OK, the
                // name and length come from the view model's external playlist lookups.
                _UnitVM.LoadDownloadAudioList();
                _UnitVM.LoadDownloadPlaylist();

                SelectPlaylistWindow window = new SelectPlaylistWindow(_UnitVM.AudioType, 0, true, typeEnable);
                window.Owner = _MainVM.MainOwner;
                DialogHelper.Show(window);

                if (window.IsOK)
                {
                    _UnitVM.AudioPlayNo = window.SelectNo;
                    _UnitVM.PlayName = _UnitVM.AudioPlayNo.ToString("000") + " " + _UnitVM.GetExternalPLaylistName(_UnitVM.AudioType, _UnitVM.AudioPlayNo);
                    _UnitVM.PlayLeng = _UnitVM.GetExternalPLaylistTime(_UnitVM.AudioType, _UnitVM.AudioPlayNo);
                }
            }
        }
        /// <summary>
        /// ページロード処理
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //読み込んだ設定ファイルを反映
            _UnitVM.LoadSetting();

            // Set after LoadSetting so the grid shows the units just loaded, through the sorted
            // view. Loaded can fire each time the control enters the visual tree, so the checks,
            // the select-all box and the edit panel are reset on every visit.
            UnitList.ItemsSource = _UnitVM.UnitSortList.View;

            //機器の選択状態を解除
            foreach (var item in _UnitVM.UnitList)
            {
                if (item.SelectUnit == true)
                {
                    item.SelectUnit = false;
                }
            }
            SelectAllUnit.IsChecked = false;

            //編集欄を非表示
            UnitList.SelectedIndex = -1;
            UnitInfoCanvas.Visibility = Visibility.Hidden;

            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.TRACE, "機器接続・制御開始");
        }
        /// <summary>
        /// 機器一覧クリック処理
        /// </summary>
        private async void UnitList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Ignores a cleared selection (null). For a real unit it wipes temp\download and
                // recreates it, so files read by DispUsrList and DispUsrLog belong to this unit
                // only, then loads the unit, shows the panel on its connection tabs and resets the
                // log views.
                if (UnitList.SelectedItem is UnitControlModel selectUnit)
                {
                    //一時ファイルフォルダの作成
                    string path = _MainVM.prjPath + "\\temp\\download";
                    //ダウンロードフォルダの存在チェック
                    if (Directory.Exists(path) == true)
                    {
                        //存在する場合は中を削除
                        Directory.Delete(path, true);
                    }
                    //ファイル保存用フォルダ作成
                    Directory.CreateDirectory(path);

                    //編集欄を表示する
                    comClient = _UnitVM.LoadUnitParam(selectUnit);
                    // comClient now refers to the client returned for this unit; if it were null,
                    // the SystemMode read below would throw and the remaining steps would be
                    // skipped by the catch block.
                    UnitInfoCanvas.Visibility = Visibility.Visible;
                    UnitPasswodBox.Password = _UnitVM.EditUnit.Pass;
                    UnitInfoCanvas.DataContext = _UnitVM.EditUnit;
                    //機器追加タブへ
                    UnitConnectTab.IsSelected = true;
                    SelectRegTabBtn.IsChecked = true;
                    CnntSubTab.IsSelected = true;
                    SelectUnitRadBtn.IsChecked = true;

                    //初期化処理
                    if (_LogList != null)
                    {
                        _LogList.Clear();
                    }
                    LogListComboBox.Items.Clear();
                    // 0 turns off the wait image and cursor use for the following calls.
                    _UnitVM.UnitCursorWait = 0; //画像・カーソル使わない

                    // Extension units are queried only for a connected unit, and the address list
                    // is refreshed only when the query returns 0.
                    if (selectUnit.Connect == 1)
                    {
                        if (await _UnitVM.GetExtUnit(_UnitVM.EditUnit) == 0)
                        {
                            _UnitVM.RenewExtUnitList(_UnitVM.EditUnit);
                        }
                    }

                    // SystemMode 2 switches on ExtMode and turns both extension units off; in any
                    // other mode each extension unit counts as in use only when its status text is
                    // exactly "on".
                    if (comClient.SystemMode == 2)
                    {
                        _UnitVM.ExtMode = true;
                        _UnitVM.UseAddUnit1 = false;
                        _UnitVM.UseAddUnit2 = false;
                    }
                    else
                    {
                        _UnitVM.ExtMode = false;
                        if (comClient.ExtUnit1Status == "on")
                        {
                            _UnitVM.UseAddUnit1 = true;
                        }
                        else
                        {
                            _UnitVM.UseAddUnit1 = false;
                        }
                        if (comClient.ExtUnit2Status == "on")
                        {
                            _UnitVM.UseAddUnit2 = true;
                        }
                        else
                        {
                            _UnitVM.UseAddUnit2 = false;
                        }
                    }

                    // Must follow the comClient change so TabCtrlPlay binds to this unit's client.
                    SetDatacontext();
                    if (selectUnit.Connect == 1)
                    {
                        await _UnitVM.GetDatetime();
                    }

                    // A freshly loaded panel has no unsaved edits; typing in the password box sets
                    // this flag again.
                    _MainVM.ChangeProjFlg = false;
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        private void TBAddr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text that is not all digits is rejected. Pasted text does not pass through this
            // event, so paste is blocked separately.
            e.Handled = !Regex.IsMatch(e.Text, "^[0-9]+$");
        }
        /// <summary>
        /// Only the Paste command is swallowed; other clipboard commands still run.
        /// </summary>
        private void TBAddre_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Normalises the first octet and allows only 10, 172 or 192; anything else is replaced by
        /// 192 and an error message is shown. "0172" becomes "172" and is kept, "150" becomes
        /// "192". A string of four or more zeros trims to "", which makes int.Parse throw and the
        /// failure is only logged.
        /// </summary>
        private void TBAddr1_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                bool msgFlg = false;
                if (TBAddr1.Text != "")
                {
                    if (TBAddr1.Text == "00" || TBAddr1.Text == "000")
                    {
                        TBAddr1.Text = "0";
                    }
                    if (TBAddr1.Text != "0")
                    {
                        TBAddr1.Text = TBAddr1.Text.TrimStart('0');
                    }

                    int Addr1 = int.Parse(TBAddr1.Text);
                    if (192 < Addr1)
                    {
                        msgFlg = true;
                        TBAddr1.Text = "192";
                    }
                    else if (Addr1 < 10)
                    {
                        msgFlg = true;
                        TBAddr1.Text = "192";
                    }
                    else if (10 < Addr1 && Addr1 < 172)
                    {
                        msgFlg = true;
                        TBAddr1.Text = "192";
                    }
                    else if (172 < Addr1 && Addr1 < 192)
                    {
                        msgFlg = true;
                        TBAddr1.Text = "192";
                    }
                    // For 192 with a second octet already present, the model is set to 192.168;
                    // for 172, the second octet is forced to 16 when it lies outside 16 to 31. A
                    // first octet of 10 leaves the second octet alone.
                    if (TBAddr1.Text == "192")
                    {
                        if (_UnitVM.EditUnit.IpAddr2 != "")
                        {
                            _UnitVM.EditUnit.IpAddr1 = "192";
                            _UnitVM.EditUnit.IpAddr2 = "168";
                        }
                    }
                    else if (TBAddr1.Text == "172")
                    {
                        if (TBAddr2.Text != "")
                        {
                            int Addr2 = int.Parse(TBAddr2.Text);
                            if (Addr2 < 16 || 31 < Addr2)
                            {
                                _UnitVM.EditUnit.IpAddr1 = "172";
                                _UnitVM.EditUnit.IpAddr2 = "16";
                            }
                        }
                    }
                    if (msgFlg)
                    {
                        MessageWindow window = new MessageWindow("エラー", "範囲外の値が入力されました。", (int)MESSAGE_BOX_TYPE.OK);
                        window.Owner = _MainVM.MainOwner;
                        window.ShowDialog();
                    }
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// The number is parsed before any rewriting, so later checks use the typed value: "300"
        /// with first octet 192 is first clamped to "255", then replaced by "168", with a single
        /// message. 172 requires 16 to 31 and 192 requires exactly 168.
        /// </summary>
        private void TBAddr2_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                bool msgFlg = false;
                if (TBAddr2.Text != "")
                {
                    int Addr2 = int.Parse(TBAddr2.Text);
                    if (255 < Addr2)
                    {
                        msgFlg = true;
                        TBAddr2.Text = "255";
                    }
                    // Leading zeros are dropped, for example "0168" becomes "168", while any run
                    // of two or three zeros collapses to "0".
                    if (TBAddr2.Text == "00" || TBAddr2.Text == "000")
                    {
                        TBAddr2.Text = "0";
                    }
                    if (TBAddr2.Text != "0")
                    {
                        TBAddr2.Text = TBAddr2.Text.TrimStart('0');
                    }
                    if (TBAddr1.Text == "172")
                    {
                        if (Addr2 < 16 || 31 < Addr2)
                        {
                            msgFlg = true;
                            TBAddr2.Text = "16";
                        }
                    }
                    else if (TBAddr1.Text == "192")
                    {
                        if (Addr2 != 168)
                        {
                            msgFlg = true;
                            TBAddr2.Text = "168";
                        }
                    }
                    if (msgFlg)
                    {
                        MessageWindow window = new MessageWindow("エラー", "範囲外の値が入力されました。", (int)MESSAGE_BOX_TYPE.OK);
                        window.Owner = _MainVM.MainOwner;
                        window.ShowDialog();
                    }
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Values above 255 are clamped with a message straight away, then leading zeros are
        /// dropped; "007" becomes "7". Only digits can be typed and paste is blocked, so no lower
        /// bound check is made.
        /// </summary>
        private void TBAddr3_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TBAddr3.Text != "")
                {
                    int Addr3 = int.Parse(TBAddr3.Text);
                    if (255 < Addr3)
                    {
                        TBAddr3.Text = "255";
                        MessageWindow window = new MessageWindow("エラー", "範囲外の値が入力されました。", (int)MESSAGE_BOX_TYPE.OK);
                        window.Owner = _MainVM.MainOwner;
                        window.ShowDialog();
                    }
                    if (TBAddr3.Text == "00" || TBAddr3.Text == "000")
                    {
                        TBAddr3.Text = "0";
                    }
                    if (TBAddr3.Text != "0")
                    {
                        TBAddr3.Text = TBAddr3.Text.TrimStart('0');
                    }
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }
        /// <summary>
        /// Same rules as the third octet.
        /// </summary>
        private void TBAddr4_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TBAddr4.Text != "")
                {
                    int Addr4 = int.Parse(TBAddr4.Text);
                    if (255 < Addr4)
                    {
                        TBAddr4.Text = "255";

                        MessageWindow window = new MessageWindow("エラー", "範囲外の値が入力されました。", (int)MESSAGE_BOX_TYPE.OK);
                        window.Owner = _MainVM.MainOwner;
                        window.ShowDialog();
                    }
                    if (TBAddr4.Text == "00" || TBAddr4.Text == "000")
                    {
                        TBAddr4.Text = "0";
                    }
                    if (TBAddr4.Text != "0")
                    {
                        TBAddr4.Text = TBAddr4.Text.TrimStart('0');
                    }
                }
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// 操作画面のファンクションキータブ、再生タブ切り替え処理
        /// </summary>
        private void PlayInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so marking it handled also keeps this tab change from
            // reaching SelectionChanged handlers on enclosing selectors.
            e.Handled = true; // これをつけないとスペースでタブ切り替え出来ない
        }

        private void SelectFuncBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The null check matters because Checked can fire while InitializeComponent is still
            // running, before later elements such as FuncTab exist.
            if (FuncTab != null)
            {
                this.FuncTab.IsSelected = true;
            }
        }

        private void SelectPlayBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (PlayTab != null)
            {
                this.PlayTab.IsSelected = true;
            }
        }

        private void SelectAllUnit_Checked(object sender, RoutedEventArgs e)
        {
            // Sets SelectUnit on every unit; the bulk firmware update and DisconnectUnit act on
            // exactly those flags.
            int unitCount = _UnitVM.UnitList.Count;
            for (var i = 0; i < unitCount; i++)
            {
                _UnitVM.UnitList[i].SelectUnit = true;
            }
        }

        private void SelectAllUnit_Unchecked(object sender, RoutedEventArgs e)
        {
            int unitCount = _UnitVM.UnitList.Count;
            for (var i = 0; i < unitCount; i++)
            {
                _UnitVM.UnitList[i].SelectUnit = false;
            }
        }

        private void FirmUpSelectBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The null checks cover calls made during InitializeComponent, before _UnitVM is
            // assigned. Single-unit mode enables the time-set button, hides select-all and unticks
            // the version display.
            if (SetTimeBtn != null)
            {
                this.SetTimeBtn.IsEnabled = true;
            }
            if (_UnitVM != null)
            {
                _UnitVM.SelectAll = Visibility.Hidden;
                DispVerCheck.IsChecked = false;
            }
        }
        private void FirmUpAllBtn_Checked(object sender, RoutedEventArgs e)
        {
            // All-units mode disables the time-set button and shows the select-all check box.
            if (SetTimeBtn != null)
            {
                this.SetTimeBtn.IsEnabled = false;
            }
            if (_UnitVM != null)
            {
                _UnitVM.SelectAll = Visibility.Visible;
            }
        }

        private void DispVerCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Swaps the grid's status column for the version column; the unchecked handler swaps
            // them back.
            if (_UnitVM != null)
            {
                _UnitVM.DispVer = Visibility.Visible;
                StatusColumn.Visibility = Visibility.Hidden;
                VerColumn.Visibility = Visibility.Visible;
            }
        }

        private void DispVerCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_UnitVM != null)
            {
                _UnitVM.DispVer = Visibility.Hidden;
                StatusColumn.Visibility = Visibility.Visible;
                VerColumn.Visibility = Visibility.Hidden;
            }
        }

        private void UnitTab1_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the connection tab and resets the firmware target to the single-unit choice.
            UnitConnectTab.IsSelected = true;
            SelectUnitRadBtn.IsChecked = true;
        }

        private async void UnitTab2_Checked(object sender, RoutedEventArgs e)
        {
            // Opens the operation tab. All eight function buttons are first set to OFF, then
            // recoloured from the unit's reported function status, and the play tab data is
            // reloaded inside one transfer.
            UnitOperateTab.IsSelected = true;
            SelectUnitRadBtn.IsChecked = true;

            //ファンクションパラメータ取得
            Func1Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func2Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func3Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func4Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func5Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func6Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func7Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            Func8Btn.Style = FindResource("CtrlFuncBtnOFF") as Style;
            OpeFuncBtn.IsChecked = true;

            bool transferStarted = false;
            try
            {
            await _UnitVM.GetFunctionParam();
            int getStatus = await _UnitVM.GetFunctionStatus();
            if (getStatus == 0)
            {
                //着色
                if (comClient.funcStatus != null)
                {
                    // funcStatus lists the keys that are on as text, for example ["2","5"] turns
                    // on Func2 and Func5; any value outside "1" to "8" is ignored.
                    string[] status = comClient.funcStatus;

                    for (int i = 0; i < status.Length; i++)
                    {
                        if (status[i] == "1")
                        {
                            Func1Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "2")
                        {
                            Func2Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "3")
                        {
                            Func3Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "4")
                        {
                            Func4Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "5")
                        {
                            Func5Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "6")
                        {
                            Func6Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "7")
                        {
                            Func7Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                        else if (status[i] == "8")
                        {
                            Func8Btn.Style = FindResource("CtrlFuncBtnON") as Style;
                        }
                    }
                }
            }

            //再生タブ選択
            #region　ファイル情報取得
            if (File.Exists(_MainVM.prjPath + "\\temp\\download\\" + "sd.json"))
            {
                // A stale sd.json is deleted so nothing left from an earlier read remains in the
                // download folder.
                File.Delete(_MainVM.prjPath + "\\temp\\download\\" + "sd.json");
            }
            // transferStarted records whether the catch block still owes a TransferEnd. It is
            // cleared before each normal TransferEnd, so a TransferEnd that throws is not
            // repeated.
            await _UnitVM.TransferStart(_UnitVM.EditUnit);//通信スタート前
            transferStarted = true;
            // A -1 from either list fetch ends the transfer, disconnects the edited unit and
            // leaves the remaining steps undone.
            if (await _UnitVM.GetPlaylist(_UnitVM.EditUnit.Number) == -1)
            {
                transferStarted = false;
                await _UnitVM.TransferEnd(_UnitVM.EditUnit);//通信完了後
                foreach (var item in _UnitVM.UnitList)
                {
                    if (item.Number == _UnitVM.EditUnit.Number)
                    {
                        await _UnitVM.DisconnectUnit(item);
                    }
                }
                return;
            }
            if (await _UnitVM.GetAudioList(_UnitVM.EditUnit.Number, "internal", false) == -1)
            {
                transferStarted = false;
                await _UnitVM.TransferEnd(_UnitVM.EditUnit);//通信完了後
                foreach (var item in _UnitVM.UnitList)
                {
                    if (item.Number == _UnitVM.EditUnit.Number)
                    {
                        await _UnitVM.DisconnectUnit(item);
                    }
                }
                return;
            }

            #endregion

            #region プレイパラメータ取得
            //プレイ情報

            await _UnitVM.WaitPlayParam();

            // Runs after WaitPlayParam, still inside the open transfer.
            await _UnitVM.GetIntrPlayParam();
            #endregion
            transferStarted = false;
            await _UnitVM.TransferEnd(_UnitVM.EditUnit);//通信完了後
            }
            catch (System.Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                // Only a transfer that was started and not yet ended is closed here; a failure of
                // that TransferEnd is logged separately.
                if (transferStarted)
                {
                    try
                    {
                        await _UnitVM.TransferEnd(_UnitVM.EditUnit);//通信完了後
                    }
                    catch (System.Exception ex2)
                    {
                        _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex2.Message);
                        _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex2.StackTrace);
                    }
                }
            }
        }

        private async void UnitTab3_Checked(object sender, RoutedEventArgs e)
        {
            // The log list is fetched on entry only when the edited unit has Status 1.
            UnitMainteTab.IsSelected = true;

            if(_UnitVM.EditUnit.Status == 1)
            {
                await _UnitVM.GetLoglist();
            }
            
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Discards the unsaved-change flag, hides the panel and clears the selection, which
            // UnitList_SelectionChanged then ignores.
            _MainVM.ChangeProjFlg = false;
            UnitInfoCanvas.Visibility = Visibility.Hidden;
            UnitList.SelectedIndex = -1;
        }

        ///<summary>
        ///　出力先のデフォルト設定を読み込み
        ///</summary>
        ///<return>
        ///　無し
        ///</return>
        private void LoadOutputInitData()
        {
            // Copies the system-wide default outputs into the play settings. Index 0 to 7 of
            // CtrlState, CtrlStateSub1 and CtrlStateSub2 map to terminals 01–08, 11–18 and 21–28,
            // the same groups UnitInterpPlay sends, so each array must hold at least eight
            // entries.
            _UnitVM.OutputAudio1ch = _MainVM.SystemData.AudioOut1ch;
            _UnitVM.OutputAudio2ch = _MainVM.SystemData.AudioOut2ch;

            _UnitVM.OutputTerminal01 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[0]); ;
            _UnitVM.OutputTerminal02 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[1]);
            _UnitVM.OutputTerminal03 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[2]);
            _UnitVM.OutputTerminal04 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[3]);
            _UnitVM.OutputTerminal05 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[4]);
            _UnitVM.OutputTerminal06 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[5]);
            _UnitVM.OutputTerminal07 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[6]);
            _UnitVM.OutputTerminal08 = Convert.ToBoolean(_MainVM.SystemData.CtrlState[7]);

            _UnitVM.OutputTerminal11 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[0]);
            _UnitVM.OutputTerminal12 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[1]);
            _UnitVM.OutputTerminal13 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[2]);
            _UnitVM.OutputTerminal14 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[3]);
            _UnitVM.OutputTerminal15 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[4]);
            _UnitVM.OutputTerminal16 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[5]);
            _UnitVM.OutputTerminal17 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[6]);
            _UnitVM.OutputTerminal18 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub1[7]);

            _UnitVM.OutputTerminal21 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[0]);
            _UnitVM.OutputTerminal22 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[1]);
            _UnitVM.OutputTerminal23 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[2]);
            _UnitVM.OutputTerminal24 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[3]);
            _UnitVM.OutputTerminal25 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[4]);
            _UnitVM.OutputTerminal26 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[5]);
            _UnitVM.OutputTerminal27 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[6]);
            _UnitVM.OutputTerminal28 = Convert.ToBoolean(_MainVM.SystemData.CtrlStateSub2[7]);
        }

        ///<summary>
        ///　出力先のデフォルト設定を読み込み処理
        ///</summary>
        ///<return>
        ///　無し
        ///</return>
        private void ReflectUnitSetBtn_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites any per-play output choices with the system defaults.
            LoadOutputInitData();
        }


        ///<summary>
        /// プレイタイプ初期化       
        ///</summary>
        ///<return>
        ///　無し
        ///</return>
        private void InitPlayType()
        {
            // Clears the picked item; the empty PlayLeng makes UnitInterpPlay stop at its first
            // check until something is chosen again. The null check covers events raised during
            // InitializeComponent.
            if (_UnitVM != null)
            {
                _UnitVM.AudioPlayNo = 0;
                _UnitVM.PlayName = "";
                _UnitVM.PlayLeng = "";
            }
        }

        ///<summary>
        /// プレイタイプ初期化処理
        ///</summary>
        ///<return>
        ///　無し
        ///</return>
        private void PlayType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the audio type clears the earlier pick, because item numbers are looked up
            // per type.
            InitPlayType();
        }

        ///<summary>
        /// ラジオボタン（プレイリスト、ファイル）初期化処理        
        ///</summary>
        ///<return>
        ///　無し
        ///</return>
        private void SelectPlay_Checked(object sender, RoutedEventArgs e)
        {
            // Switching between file and playlist clears the earlier pick as well.
            InitPlayType();
        }

        /// <summary>
        /// Explicit interface members, so they are reached only through an IOverlayDark reference;
        /// Hide collapses the overlay rather than just hiding it.
        /// </summary>
        void IOverlayDark.Show()
        {
            this.overlay.Visibility = Visibility.Visible;
        }

        void IOverlayDark.Hide()
        {
            this.overlay.Visibility = Visibility.Collapsed;
        }

        private void restoreEnable()
        {
            // Called by the view model to undo the IsEnabled = false set in SaveLogFile and
            // DownloadUnitSysFile.
            this.IsEnabled = true;
        }

        private void DispDisconnect()
        {
            // Puts the page back on the connection tabs, re-enables the buttons and marks EditUnit
            // as disconnected with Connect 0, matching what SendUpdate does after a completed
            // update.
            SelectRegTabBtn.IsChecked = true;
            _UnitVM.CtrlBtnEnable = true;
            CnntSubTab.IsSelected = true;
            SelectUnitRadBtn.IsChecked = true;

            _UnitVM.EditUnit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
            _UnitVM.EditUnit.Connect = 0;
        }

        ///<summary>
        /// 再生ファイルタイプにより、プレイ情報初期化処理        
        ///</summary>
        ///<return>
        ///　無し
        ///</return>
        private void SelectPlayFilePlaylist()
        {
            // Only the exact value "file" selects the file radio button; any other value selects
            // the playlist button.
            if (_UnitVM.FilePlaylist == "file")
            {
                SelectFileRBtn.IsChecked = true;
            }
            else
            {
                SelectPlaylistRBtn.IsChecked = true;
            }
        }

        private void UnitPasswodBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern is not anchored, so the input is accepted when it contains at least one
            // ASCII letter or digit. The unsaved-change flag is set on every keystroke, including
            // rejected ones.
            e.Handled = !Regex.IsMatch(e.Text, "[0-9a-zA-Z]");
            _MainVM.ChangeProjFlg = true;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Runs the view model's save commands with no parameter; the two buttons save
            // different parts of the unit's settings.
            _UnitVM.SaveParamCommand.Execute(null);
        }

        private void SaveBtn2_Click(object sender, RoutedEventArgs e)
        {
            _UnitVM.SaveOptCommand.Execute(null);
        }

        private async void LogListComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // The list is fetched on first opening only when nothing is selected yet and the
            // edited unit has Status 1.
            if (LogListComboBox.SelectedItem == null && _UnitVM.EditUnit.Status == 1)
            {
                await _UnitVM.GetLoglist();
            }
        }

    }
}
