/*
 * Runs the transfer screen, where the user either writes project data to a folder or sends it over
 * the network to detected units. RoadData resets the checkboxes and refills the summary counts
 * from MainViewModel and AudioFileViewModel. The check properties recompute the size estimate
 * through CheckTotalSize, and FileUpperLimitCheck blocks oversized audio while network output is
 * chosen. SelectOutput1 and SelectOutput2 switch which area is enabled and set every unit's output
 * group. The commands lead to WritePrjProcess, which probes the folder with WriteCheck and then
 * calls MainViewModel.WritePrj, or to SendDataStart, which stops each selected unit, sends data to
 * it and optionally restarts it through UnitContViewModel.
 */
using DTDR_Next.model;
using DTDR_Next.view.page;
using DTDR_Next.utl;
using JKPILOG;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DTDR_Next.vm
{
    /// <summary>
    /// The constructor publishes each new object through the static Instance property, so other
    /// code reaches the most recently built one. Every setter raises PropertyChanged with an empty
    /// name, which WPF bindings read as all properties having changed.
    /// </summary>
    internal class TransferViewModel : INotifyPropertyChanged           // ファイル画面用のビューモデル
    {
        /// <summary>
        /// Shared MainViewModel that supplies the schedule, playlist, key and input data counted in
        /// RoadData, the owner window for every dialog, the logger and the WritePrj export calls.
        /// </summary>
        private MainViewModel _MainVM;
        /// <summary>
        /// Supplies the file counts, the total and internal sizes for the estimate, and the six
        /// file lists scanned by FileUpperLimitCheck.
        /// </summary>
        private AudioFileViewModel _AudioVM;            // ファイル画面用のファイル情報ビューモデル
        /// <summary>
        /// Its UnitList is the set of units walked by the output, select-all and send logic, and it
        /// performs the stop, transfer and restart calls on each unit.
        /// </summary>
        private UnitContViewModel _UnitVM;              // ファイル画面用の検出機器ビューモデル

        /// <summary>
        /// These six counts are filled only by RoadData from AudioFileViewModel.GetFileNum and are
        /// display values; nothing in this class reads them back.
        /// </summary>
        private int _InterChimeNum;                     // コンテントチャイム／本体
        private int _InterAnnoNum;                      // アナウンス音／本体
        private int _InterBgmNum;                       // 環境音楽／本体
        private int _SdChimeNum;                        // コンテントチャイム／SD
        private int _SdAnnoNum;                         // アナウンス音／SD
        private int _SdBgmNum;                          // 環境音楽／SD

        private bool _CheckAudio;                       // 追加音源転送チェック
        private bool _CheckConfig;                      // 設定転送チェック
        private bool _EnableFile;                       // ファイル画面入力可／不可
        private bool _EnableTransfer;                   // 転送画面入力可／不可
        private bool _CheckSchedule;                    // スケジュール情報のチェック
        private bool _CheckSetup;                       // スケジュール情報＋設定情報のチェック

        /// <summary>
        /// Holds text such as 1.2GB or 0.1GB, or an empty string, and is assigned on every path
        /// through CheckTotalSize.
        /// </summary>
        private string _TotalSize;                      // 転送容量予測
        /// <summary>
        /// Nullable for binding; SendDataStart restarts a unit's schedule only when this is exactly
        /// true.
        /// </summary>
        private bool? _UnitStartFlag;                   // 転送後自動起動フラグ

        /// <summary>
        /// Each holds the Type of the matching FunctionKeyList entry, from index 0 for F1 through
        /// index 7 for F8, copied in RoadData.
        /// </summary>
        private int _Func1;                             // F1キー
        private int _Func2;                             // F2キー
        private int _Func3;                             // F3キー
        private int _Func4;                             // F4キー
        private int _Func5;                             // F5キー
        private int _Func6;                             // F6キー
        private int _Func7;                             // F7キー
        private int _Func8;                             // F8キー

        /// <summary>
        /// Filled from MainViewModel.GetWeekSchedule, which is asked with 1 to 6 for Monday to
        /// Saturday and with 0 for Sunday.
        /// </summary>
        private int _Mon;                               // 詳細曜日設定：月曜日
        private int _Tue;                               // 詳細曜日設定：火曜日
        private int _Wed;                               // 詳細曜日設定：水曜日
        private int _Thu;                               // 詳細曜日設定：木曜日
        private int _Fri;                               // 詳細曜日設定：金曜日
        private int _Sat;                               // 詳細曜日設定：土曜日
        private int _Sun;                               // 詳細曜日設定：日曜日

        private string _SelectFolderName;               // 書き出し時のフォルダパス

        /// <summary>
        /// Set by RoadData from the current clock year and the next year, each with a 年 suffix; the
        /// two counts are YearScheduleList entries in those years.
        /// </summary>
        private string _YearCnt;                        // 年間スケジュール設定の年_今年
        private string _YearNext;                       // 年間スケジュール設定の年_来年
        private string _NumYearCnt;                     // 年間スケジュールに設定しているパターン数_今年
        private string _NumYearNext;                    // 年間スケジュールに設定しているパターン数_来年

        /// <summary>
        /// Stored as text; each is the number of playlist patterns that have a name or at least one
        /// step.
        /// </summary>
        private string _NumListCm;                      // CM再生リスト数
        private string _NumListBgm;                     // BGM再生リスト数

        private string _NumGen1;                        // 1系統で使うデイリーパターン数
        private string _NumGen2;                        // 2系統で使うデイリーパターン数

        /// <summary>
        /// Counts of CtrlInputList entries with a non-zero InputType, taken from the index blocks
        /// 0–15, 16–31 and 32–47 in that order.
        /// </summary>
        private string _NumCtrlM;                       // メインボードのDI入力の設定数
        private string _NumCtrlA1;                      // 拡張ボード1のDI入力の設定数
        private string _NumCtrlA2;                      // 拡張ボード2のDI入力の設定数

        /// <summary>
        /// The two outputs act as a pair of radio buttons; their setters change the enabled areas
        /// and the unit groups only when the option goes from false to true.
        /// </summary>
        private bool _SelectOutput1;                    // フィーダ出力ラジオボタン選択(true：選択　false：未選択)                      
        private bool _SelectOutput2;                    // ストリームヘッドエンド出力ラジオボタン選択(true：選択　false：未選択)
        private bool _SelectAllUnit;                    // 検出機器すべて選択(true：選択　false：未選択)

        // 転送結果
        private enum SEND_RESULT : int
        {
            /// <summary>
            /// SEND_INIT survives when no unit matched the selection, and in that case the finally
            /// block of SendDataStart shows no dialog at all.
            /// </summary>
            SEND_INIT = 0,
            SEND_ERROR = 1,
            SEND_OK = 2,
        }

        // PropertyChanged実装
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Every caller in this class passes an empty name, so no caller relies on the
        /// CallerMemberName default, and each notification refreshes all bound properties.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Set by the constructor to the newest object, and null until one is built.
        /// </summary>
        public static TransferViewModel Instance
        {
            get; private set;
        }

        /// <summary>
        /// Must run after MainViewModel, AudioFileViewModel and UnitContViewModel have published
        /// their Instance, because the references are copied once here and are not refreshed.
        /// </summary>
        public TransferViewModel()
        {
            Instance = this;
            _MainVM = MainViewModel.Instance;                           // 情報ビューモデルの取得
            _AudioVM = AudioFileViewModel.Instance;                     // 音源ファイルビューモデルを取得
            _UnitVM = UnitContViewModel.Instance;                       // 機器クラスビューモデルの取得
            // Starts SendDataStart without awaiting it, so Execute returns at the first await
            // while the transfer continues. Exceptions from the unit calls are caught inside that
            // method.
            SendBtnCommand = new DelegateCommand
            {
                ExecuteHandler = (string parameter) =>
                {
                    SendDataStart();
                }
            };

            // Awaits the whole export before calling EncryptState.Init. As a result, the
            // IsEncrypted flag set at the top of WritePrjProcess stays set for the entire write,
            // including the early return on an empty folder path.
            WritePrjCommand = new DelegateCommand
            {
                ExecuteHandler = async (string parameter) =>
                {
                    await WritePrjProcess();
                    EncryptState.Init();
                }
            };

            // Opens the folder picker; the chosen path reaches WritePrjProcess through
            // SelectFolderName.
            SelectPathCommand = new DelegateCommand
            {
                ExecuteHandler = (string parameter) =>
                {
                    SelectPathProcess();
                }
            };
        }


        public DelegateCommand SendBtnCommand { get; }
        public DelegateCommand WritePrjCommand { get; }
        public DelegateCommand SelectPathCommand { get; }

        // 1ファイルあたりの上限送信サイズ
        private readonly int transMaxSize = 50000000;



        // コンテントチャイム／内蔵メモリのファイル数
        public int InterChimeNum
        {
            get { return _InterChimeNum; }
            // Like the other plain setters, this one stores the value without comparing it to the
            // old one, so every assignment raises a notification.
            set { _InterChimeNum = value; NotifyPropertyChanged(""); }
        }

        // アナウンス音／内蔵メモリのファイル数
        public int InterAnnoNum
        {
            get { return _InterAnnoNum; }
            set { _InterAnnoNum = value; NotifyPropertyChanged(""); }
        }

        // 環境音楽／内蔵メモリのファイル数
        public int InterBgmNum
        {
            get { return _InterBgmNum; }
            set { _InterBgmNum = value; NotifyPropertyChanged(""); }
        }

        // コンテントチャイム／SDカードのファイル数
        public int SdChimeNum
        {
            get { return _SdChimeNum; }
            set { _SdChimeNum = value; NotifyPropertyChanged(""); }
        }

        // アナウンス音／SDカードのファイル数
        public int SdAnnoNum
        {
            get { return _SdAnnoNum; }
            set { _SdAnnoNum = value; NotifyPropertyChanged(""); }
        }

        // 環境音楽／SDカードのファイル数
        public int SdBgmNum
        {
            get { return _SdBgmNum; }
            set { _SdBgmNum = value; NotifyPropertyChanged(""); }
        }

        // 追加音源転送チェック
        public bool CheckAudio
        {
            get { return _CheckAudio; }
            // Order matters here: the estimate is recalculated first, and CheckTotalSize may
            // itself turn this flag off when internal memory reaches its limit. The per-file test
            // against transMaxSize runs only while network output is selected. When it fails, the
            // assignment to false re-enters this setter, which recomputes the estimate without
            // running the test again.
            set
            {
                _CheckAudio = value;
                CheckTotalSize();

                if (value == true && _SelectOutput2 == true)
                {
                    if (FileUpperLimitCheck() == true)      // 1ファイル50MB以上の判定
                    {
                        new MessageLSizeWindow("エラー", "ネットワーク転送できる追加音源のサイズは1ファイルあたり50MBまでです。\n追加音源にサイズ制限を超えるファイルがある場合はSDカード／USBメモリーに\n書き出して、本体のメニュー操作から取り込んでください。") { Owner = _MainVM.MainOwner }.ShowDialog();
                        CheckAudio = false;
                    }
                }
            }
        }

        // 設定転送チェック
        public bool CheckConfig
        {
            get { return _CheckConfig; }
            // Notification comes indirectly: CheckTotalSize assigns TotalSize on every path, and
            // the TotalSize setter raises PropertyChanged for all properties.
            set
            {
                _CheckConfig = value;
                CheckTotalSize();
            }
        }

        // ファイル出力時のファイル選択画面／入力可／不可
        public bool EnableFile
        {
            get { return _EnableFile; }
            set { _EnableFile = value; NotifyPropertyChanged(""); }
        }

        // 転送時の機器選択画面／入力可／不可
        public bool EnableTransfer
        {
            get { return _EnableTransfer; }
            set { _EnableTransfer = value; NotifyPropertyChanged(""); }
        }

        // スケジュールチェック
        public bool CheckSchedule
        {
            get { return _CheckSchedule; }
            set
            {
                _CheckSchedule = value;
                CheckTotalSize();
            }
        }

        // システム設定全体チェック
        public bool CheckSetup
        {
            get { return _CheckSetup; }
            // Drives both CheckSchedule and CheckConfig from one box, and each of them recomputes
            // the size estimate. Clearing either of them afterward leaves CheckSetup unchanged.
            set
            {
                _CheckSetup = value;
                CheckSchedule = value;
                CheckConfig = value;
                NotifyPropertyChanged("");
            }
        }

        // 転送容量見込み
        public string TotalSize
        {
            get { return _TotalSize; }
            set { _TotalSize = value; NotifyPropertyChanged(""); }
        }

        // 転送後自動起動
        public bool? UnitStartFlag
        {
            get { return _UnitStartFlag; }
            set { _UnitStartFlag = value; NotifyPropertyChanged(""); }
        }

        // ファンクション１～８のプロパティ定義
        // ファンクションF1
        public int Func1
        {
            get { return _Func1; }
            set { _Func1 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF2
        public int Func2
        {
            get { return _Func2; }
            set { _Func2 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF3
        public int Func3
        {
            get { return _Func3; }
            set { _Func3 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF4
        public int Func4
        {
            get { return _Func4; }
            set { _Func4 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF5
        public int Func5
        {
            get { return _Func5; }
            set { _Func5 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF6
        public int Func6
        {
            get { return _Func6; }
            set { _Func6 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF7
        public int Func7
        {
            get { return _Func7; }
            set { _Func7 = value; NotifyPropertyChanged(""); }
        }

        // ファンクションF8
        public int Func8
        {
            get { return _Func8; }
            set { _Func8 = value; NotifyPropertyChanged(""); }
        }

        // スケジュールが設定されている曜日（1：月　2：火　3：水　4：木　5：金　6：土　0：日）
        public int Mon
        {
            get { return _Mon; }
            set { _Mon = value; NotifyPropertyChanged(""); }
        }
        public int Tue
        {
            get { return _Tue; }
            set { _Tue = value; NotifyPropertyChanged(""); }
        }
        public int Wed
        {
            get { return _Wed; }
            set { _Wed = value; NotifyPropertyChanged(""); }
        }
        public int Thu
        {
            get { return _Thu; }
            set { _Thu = value; NotifyPropertyChanged(""); }
        }
        public int Fri
        {
            get { return _Fri; }
            set { _Fri = value; NotifyPropertyChanged(""); }
        }
        public int Sat
        {
            get { return _Sat; }
            set { _Sat = value; NotifyPropertyChanged(""); }
        }
        public int Sun
        {
            get { return _Sun; }
            set { _Sun = value; NotifyPropertyChanged(""); }
        }

        // 書き出し時のフォルダ名のパス
        public string SelectFolderName
        {
            get { return _SelectFolderName; }
            set { _SelectFolderName = value; NotifyPropertyChanged(""); }
        }

        // 年間スケジュール設定の年とパターン数
        public string YearCnt
        {
            get { return _YearCnt; }
            set { _YearCnt = value; NotifyPropertyChanged(""); }
        }

        public string YearNext
        {
            get { return _YearNext; }
            set { _YearNext = value; NotifyPropertyChanged(""); }
        }

        public string NumYearCnt
        {
            get { return _NumYearCnt; }
            set { _NumYearCnt = value; NotifyPropertyChanged(""); }
        }

        public string NumYearNext
        {
            get { return _NumYearNext; }
            set { _NumYearNext = value; NotifyPropertyChanged(""); }
        }

        // CM再生リスト数
        public string NumListCm
        {
            get { return _NumListCm; }
            set { _NumListCm = value; NotifyPropertyChanged(""); }
        }

        // BGM再生リスト数
        public string NumListBgm
        {
            get { return _NumListBgm; }
            set { _NumListBgm = value; NotifyPropertyChanged(""); }
        }

        // 1系統で使うデイリーパターン数
        public string NumGen1
        {
            get { return _NumGen1; }
            set { _NumGen1 = value; NotifyPropertyChanged(""); }
        }

        // 2系統で使うデイリーパターン数
        public string NumGen2
        {
            get { return _NumGen2; }
            set { _NumGen2 = value; NotifyPropertyChanged(""); }
        }

        // メインボードのDI入力の設定数
        public string NumCtrlM
        {
            get { return _NumCtrlM; }
            set { _NumCtrlM = value; NotifyPropertyChanged(""); }
        }

        // 拡張ボード1のDI入力の設定数
        public string NumCtrlA1
        {
            get { return _NumCtrlA1; }
            set { _NumCtrlA1 = value; NotifyPropertyChanged(""); }
        }

        // 拡張ボード2のDI入力の設定数
        public string NumCtrlA2
        {
            get { return _NumCtrlA2; }
            set { _NumCtrlA2 = value; NotifyPropertyChanged(""); }
        }

        // フィーダ出力ラジオボタン選択(true：選択　false：未選択)
        public bool SelectOutput1
        {
            get { return _SelectOutput1; }
            set
            {
                // Side effects run only on a change from unselected to selected: file export is
                // enabled, the network area is disabled, and SelectOutputGroup is cleared on every
                // unit. Setting false only stores the value and notifies; SelectOutput2 is not
                // touched here.
                if (_SelectOutput1 != true)
                {
                    if (value == true)
                    {
                        this.EnableFile = true;
                        this.EnableTransfer = false;
                        foreach (var unit in _UnitVM.UnitList)
                        {
                            unit.SelectOutputGroup = false;
                        }
                    }
                }
                _SelectOutput1 = value;
                NotifyPropertyChanged("");
            }
        }

        // ストリームヘッドエンド出力ラジオボタン選択(true：選択　false：未選択)
        public bool SelectOutput2
        {
            get { return _SelectOutput2; }
            set
            {
                if (_SelectOutput2 != true)
                {
                    if (value == true)
                    {
                        // While any unit is updating, the selection is refused. A dialog is shown,
                        // ViewsideActionSelectOutput (if set) lets the view put the radio buttons
                        // back, and the return skips storing the value, so _SelectOutput2 stays
                        // false.
                        if (_MainVM.MultipleUpdate)
                        {
                            new MessageLSizeWindow("エラー", "ソフトウェアアップデート中のユニットがあります。\nアップデートが終わってから再度実行してください。") { Owner = _MainVM.MainOwner }.ShowDialog();
                            this.ViewsideActionSelectOutput?.Invoke();
                            return;
                        }
                        // Switching to network output rechecks audio that is already selected,
                        // because the per-file limit is applied only for network transfer.
                        if (_CheckAudio == true)
                        {
                            if (FileUpperLimitCheck() == true)      // 1ファイル50MB以上の判定
                            {
                                new MessageLSizeWindow("エラー", "ネットワーク転送できる追加音源のサイズは1ファイルあたり50MBまでです。\n追加音源にサイズ制限を超えるファイルがある場合はSDカード／USBメモリーに\n書き出して、本体のメニュー操作から取り込んでください。") { Owner = _MainVM.MainOwner }.ShowDialog();
                                CheckAudio = false;
                            }
                        }

                        this.EnableFile = false;
                        this.EnableTransfer = true;
                        // Every unit gets SelectOutputGroup set to true, whether or not it can be
                        // selected; this is the inverse of what SelectOutput1 does.
                        foreach (var unit in _UnitVM.UnitList)
                        {
                            unit.SelectOutputGroup = true;
                        }
                    }
                }
                _SelectOutput2 = value;
                NotifyPropertyChanged("");
            }
        }

        // 検出機器すべて選択(true：選択　false：未選択)
        public bool SelectAllUnit
        {
            get { return _SelectAllUnit; }
            set
            {
                // Only a change from false to true selects units, and only those with Mode 1,
                // Connect 1 and a status other than UPDATE or SW_UPDATE; all other units keep
                // their current SelectUnit. A change from true to false clears every unit.
                // Assigning the value it already has leaves the units untouched.
                if (_SelectAllUnit != true)
                {
                    if (value != false)
                    {
                        int rec_cnt = _UnitVM.UnitList.Count;
                        for (int i = 0; i < rec_cnt; i++)
                        {
                            if (_UnitVM.UnitList[i].Mode == 1
                                && _UnitVM.UnitList[i].Connect == 1
                                && _UnitVM.UnitList[i].Status != (int)UnitControlModel.STATUS.UPDATE
                                && _UnitVM.UnitList[i].Status != (int)UnitControlModel.STATUS.SW_UPDATE)
                            {
                                _UnitVM.UnitList[i].SelectUnit = true;
                            }
                        }
                    }
                } else if (value == false)
                {
                    int rec_cnt = _UnitVM.UnitList.Count;
                    for (int i = 0; i < rec_cnt; i++)
                    {
                        _UnitVM.UnitList[i].SelectUnit = false;
                    }
                }
                _SelectAllUnit = value;
                NotifyPropertyChanged("");
            }
        }

        // メインビューにてタグ押下した際の再初期化
        public void RoadData()
        {
            // 初期化コマンド
            CheckAudio = false;
            // CheckSetup is cleared after the individual flags and clears CheckSchedule and
            // CheckConfig once more. Each of these assignments re-runs CheckTotalSize, so
            // TotalSize is already empty before it is cleared explicitly.
            CheckSchedule = false;
            CheckConfig = false;
            CheckSetup = false;
            SelectAllUnit = false;
            TotalSize = "";
            UnitStartFlag = false;
            // SelectOutput1 runs its side effects only if it was false before. If the screen was
            // already in folder mode, the enabled areas and unit groups stay as they were.
            // Assigning false to SelectOutput2 only stores the value.
            SelectOutput1 = true;
            SelectOutput2 = false;

            // ファイル数カウントコマンド
            InterChimeNum = _AudioVM.GetFileNum(AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME);       // コンテントチャイム／本体
            InterAnnoNum = _AudioVM.GetFileNum(AudioFileViewModel.LIST_TYPE.INTERNAL_ANNOUNCE);     // アナウンス音／本体
            InterBgmNum = _AudioVM.GetFileNum(AudioFileViewModel.LIST_TYPE.INTERNAL_BGM);           // 環境音楽／本体
            SdChimeNum = _AudioVM.GetFileNum(AudioFileViewModel.LIST_TYPE.SD_CHIME);                // コンテントチャイム／SD
            SdAnnoNum = _AudioVM.GetFileNum(AudioFileViewModel.LIST_TYPE.SD_ANNOUNCE);              // アナウンス音／SD
            SdBgmNum = _AudioVM.GetFileNum(AudioFileViewModel.LIST_TYPE.SD_BGM);                    // 環境音楽／SD

            // 再生リスト数
            int tempList_cnt = 0;
            // A pattern counts as used when it has a non-empty name or at least one step. For
            // example, patterns named A, unnamed with two steps, and unnamed with no steps give a
            // count of 2.
            foreach (var temp in _MainVM.PlaylistPatternListChime)
            {
                if (temp.Name != "" || temp.GetStepNum > 0)
                {
                    tempList_cnt++;
                }
            }
            NumListCm = tempList_cnt.ToString();

            tempList_cnt = 0;
            foreach (var temp in _MainVM.PlaylistPatternListBgm)
            {
                if (temp.Name != "" || temp.GetStepNum > 0)
                {
                    tempList_cnt++;
                }
            }
            NumListBgm = tempList_cnt.ToString();

            // スケジュールが設定されている曜日（1：月　2：火　3：水　4：木　5：金　6：土　0：日）
            Mon = _MainVM.GetWeekSchedule(1);                               // 月
            Tue = _MainVM.GetWeekSchedule(2);                               // 火
            Wed = _MainVM.GetWeekSchedule(3);                               // 水
            Thu = _MainVM.GetWeekSchedule(4);                               // 木
            Fri = _MainVM.GetWeekSchedule(5);                               // 金
            Sat = _MainVM.GetWeekSchedule(6);                               // 土
            Sun = _MainVM.GetWeekSchedule(0);                               // 日

            // 現在年間スケジュールの年
            DateTime dt = DateTime.Now;
            // The years come from the local clock at the moment of the call, so both labels and
            // both counts follow the clock each time RoadData runs.
            YearCnt = dt.Year.ToString() + "年";
            YearNext = (dt.Year + 1).ToString() + "年";

            // 年間スケジュールに設定しているパターン数
            int tempCmtd01_cnt = 0;
            int tempCmtd01_next = 0;
            // Entries for any year other than the current year or the next one fall into neither
            // count.
            foreach (var temp in _MainVM.YearScheduleList.Select((Value, Index) => new { Value, Index }))   // 行数
            {
                if (temp.Value.Year == dt.Year)
                {
                    tempCmtd01_cnt++;
                }
                else if (temp.Value.Year == dt.Year + 1)
                {
                    tempCmtd01_next++;
                }
            }
            NumYearCnt = tempCmtd01_cnt.ToString();
            NumYearNext = tempCmtd01_next.ToString();

            // 1系統で使うデイリーパターン数
            // 2系統で使うデイリーパターン数
            int tempCmtd02_gen1 = 0;
            int tempCmtd02_gen2 = 0;
            // Patterns whose Output is neither 1 nor 2 are left out of both figures.
            foreach (var temp in _MainVM.DailyPatternList.Select((Value, Index) => new { Value, Index }))
            {
                if (temp.Value.Output == 1)
                {
                    tempCmtd02_gen1++;
                }
                else if (temp.Value.Output == 2)
                {
                    tempCmtd02_gen2++;
                }
            }

            NumGen1 = tempCmtd02_gen1.ToString();
            NumGen2 = tempCmtd02_gen2.ToString();

            // ファンクション１～８のプロパティ定義
            Func1 = _MainVM.FunctionKeyList[0].Type;
            // Indexes 0 through 7 are read directly, so FunctionKeyList needs at least eight
            // entries; otherwise the indexing throws, and nothing in RoadData catches it.
            Func2 = _MainVM.FunctionKeyList[1].Type;
            Func3 = _MainVM.FunctionKeyList[2].Type;
            Func4 = _MainVM.FunctionKeyList[3].Type;
            Func5 = _MainVM.FunctionKeyList[4].Type;
            Func6 = _MainVM.FunctionKeyList[5].Type;
            Func7 = _MainVM.FunctionKeyList[6].Type;
            Func8 = _MainVM.FunctionKeyList[7].Type;

            // デジタルトリガ入力の設定実績カウント
            int cmtd03_cnt_m = 0;
            int cmtd03_cnt_a1 = 0;
            int cmtd03_cnt_a2 = 0;
            // The three loops read CtrlInputList indexes 0 to 47 in fixed blocks of 16, so the
            // list needs at least 48 entries, and entries beyond index 47 are not counted.
            for (int i = 00; i < 16; i++)
            {
                if (_MainVM.CtrlInputList[i].InputType != 0)
                {
                    cmtd03_cnt_m++;
                }
            }
            for (int i = 16; i < 32; i++)
            {
                if (_MainVM.CtrlInputList[i].InputType != 0)
                {
                    cmtd03_cnt_a1++;
                }
            }
            for (int i = 32; i < 48; i++)
            {
                if (_MainVM.CtrlInputList[i].InputType != 0)
                {
                    cmtd03_cnt_a2++;
                }
            }

            NumCtrlM = cmtd03_cnt_m.ToString();
            NumCtrlA1 = cmtd03_cnt_a1.ToString();
            NumCtrlA2 = cmtd03_cnt_a2.ToString();
        }

        // 転送容量見込み計算
        private void CheckTotalSize()
        {
            // With nothing checked, the estimate is blank. Otherwise audio decides it, and without
            // audio a fixed 0.1GB is shown for the list and schedule files.
            if (this.CheckAudio == false
                && this.CheckConfig == false
                && this.CheckSchedule == false)
            {
                TotalSize = "";
            }
            else
            {
                if (this.CheckAudio == true)
                {
                    double size;
                    long size_temp = _AudioVM.UserFileSize();
                    // Totals below 100 are shown as 0.1GB. Larger totals are divided by 1000 and
                    // rounded to one decimal, with halves rounded away from zero. Example: 1234
                    // becomes 1.234, rounds to 1.2, and (int)(0.2) is 0, so the text is 1.2GB.
                    // Example: 3000 becomes 3, and ToString gives 3GB with no .0.
                    if (size_temp < 100)
                    {
                        size = 0.1;
                        TotalSize = "0.1GB";
                    }
                    else
                    {
                        size = size_temp / (double)1000;
                        size = Math.Round(size, 1, MidpointRounding.AwayFromZero);
                        if ((int)(size % 1) == 0)
                        {
                            // 小数点以下が0（ゼロ）だった場合
                            // 0.0GBは表示させない
                            TotalSize = size.ToString() + "GB";
                        }
                        else
                        {
                            TotalSize = size.ToString("F1") + "GB";
                        }

                        // Reached only when the total is 100 or more. On failure, the dialog is
                        // shown and the assignment to false re-enters CheckAudio, which recomputes
                        // TotalSize from the selections that remain.
                        if (_AudioVM.UserInternalFileSize() >= 512)
                        {
                            new MessageLSizeWindow("エラー", "本体の内蔵メモリに登録できる追加音源はファイルの合計サイズが512MBまでです。\n制限を超えている場合は追加音源の転送／書き出しはできません。\n不要な音源ファイルを内蔵メモリのリストから削除するか、SDカードを用意して\nSDカードのリストに登録し直してください。") { Owner = _MainVM.MainOwner }.ShowDialog();
                            CheckAudio = false;
                        }
                    }
                }
                else
                {
                    TotalSize = "0.1GB";    // リストファイル／パターン_再生日程表分
                }
            }
        }

        // ネットワーク転送時のファイルサイズ判定
        private bool FileUpperLimitCheck()
        {
            // Scans the six audio lists in order: memory and SD chime, memory and SD announce,
            // then memory and SD BGM. Sizes are stored as text and parsed with int.Parse, and null
            // sizes are skipped. The first value strictly above transMaxSize (50,000,000) returns
            // true, so a file of exactly that size passes. If a parse throws, the error is logged
            // and false is returned without checking the remaining entries.
            try
            {
                int calcSize = 0;
                foreach (var temp in _AudioVM.InternalMemChimeList)
                {
                    if (temp.size != null)
                    {
                        calcSize = int.Parse(temp.size);
                        if (calcSize > transMaxSize)
                        {
                            return true;
                        }
                    }
                }
                foreach (var temp in _AudioVM.InternalSdChimeList)
                {
                    if (temp.size != null)
                    {
                        calcSize = int.Parse(temp.size);
                        if (calcSize > transMaxSize)
                        {
                            return true;
                        }
                    }
                }
                foreach (var temp in _AudioVM.InternalMemAnnounceList)
                {
                    if (temp.size != null)
                    {
                        calcSize = int.Parse(temp.size);
                        if (calcSize > transMaxSize)
                        {
                            return true;
                        }
                    }
                }
                foreach (var temp in _AudioVM.InternalSdAnnounceList)
                {
                    if (temp.size != null)
                    {
                        calcSize = int.Parse(temp.size);
                        if (calcSize > transMaxSize)
                        {
                            return true;
                        }
                    }
                }
                foreach (var temp in _AudioVM.InternalMemBgmList)
                {
                    if (temp.size != null)
                    {
                        calcSize = int.Parse(temp.size);
                        if (calcSize > transMaxSize)
                        {
                            return true;
                        }
                    }
                }
                foreach (var temp in _AudioVM.InternalSdBgmList)
                {
                    if (temp.size != null)
                    {
                        calcSize = int.Parse(temp.size);
                        if (calcSize > transMaxSize)
                        {
                            return true;
                        }
                    }
                }
            } catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
            return false;
        }

        // フォルダ選択ダイアログ
        public void SelectPathProcess()
        {
            // Uses the Windows Forms folder dialog. On cancel, SelectFolderName keeps its previous
            // value, and the using block disposes the dialog in either case.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "フォルダ選択";

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectFolderName = dialog.SelectedPath;
                }
            }
        }

        // 書き込み経路が書き込み可能か確認
        private bool WriteCheck(string path)
        {
            // Finds a probe name that does not exist yet: test.tmp, then test.tmp1, test.tmp2 and
            // so on. When the counter reaches 1000 the method gives up with false, so at most
            // test.tmp through test.tmp999 are tried.
            bool writecheck = true;
            string writepath = System.IO.Path.Combine(path, "test.tmp");

            int cnt = 0;
            do
            {
                if (System.IO.File.Exists(writepath))
                {
                    cnt++;
                    writepath = System.IO.Path.Combine(path, "test.tmp" + cnt.ToString());
                    if (cnt == 1000)
                    {
                        return false;
                    }
                    continue;
                }
                break;
            } while (true);

            try
            {
                // Opening a StreamWriter in append mode creates an empty probe file. Disposing it
                // at once and then deleting it leaves the folder as it was. Any exception along
                // the way is logged and reported as false.
                using (var hStream = new System.IO.StreamWriter(writepath, true))
                {
                }
                if (System.IO.File.Exists(writepath))
                {
                    System.IO.File.Delete(writepath);
                }
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
                writecheck = false;
            }
            return writecheck;
        }

        // データ書き出し
        public async Task WritePrjProcess()
        {
            // 暗号化されているかどうか
            EncryptState.IsEncrypted = true;

            // 処理結果
            int result = 0;

            // A null or empty folder path returns silently with no dialog, after IsEncrypted has
            // already been set.
            string writePath = this.SelectFolderName;
            if (writePath == null || writePath == "")
            {
                return;
            }

            try
            {
                // The wait cursor is set before the probe and the writes. It is cleared before the
                // success dialog, and again after the pause below, so it is reset for both
                // outcomes.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // 書込先フォルダが書き込み可能か確認
                if (WriteCheck(writePath) == true)
                {
                    string logMsg = "ファイル書き出し";
                    // Parts are written in a fixed order, each awaited before the next: WritePrj
                    // kind 1 for audio, 2 then 3 for schedule, and 4 for settings. The log text
                    // gains one suffix per part; for example, audio plus settings logs
                    // ファイル書き出し_音源_設定. With no box checked nothing is written, yet the completion
                    // dialog still appears.
                    if (CheckAudio == true)
                    {
                        logMsg += "_音源";
                        await _MainVM.WritePrj(1, writePath);
                    }
                    if (CheckSchedule == true)
                    {
                        logMsg += "_プログラム";
                        await _MainVM.WritePrj(2, writePath);
                        await _MainVM.WritePrj(3, writePath);

                    }
                    if (CheckConfig == true)
                    {
                        logMsg += "_設定";
                        await _MainVM.WritePrj(4, writePath);
                    }
                    _MainVM.JkpiLog.OutputLog(LogLevel.INFO, logMsg);
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    new MessageWindow("確認", "書き出しが完了しました。") { Owner = _MainVM.MainOwner }.ShowDialog();
                }
                else
                {
                    result = -1;
                }
            }
            catch (Exception ex)
            {
                result = -1;
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }

            // Thread.Sleep blocks the calling thread for 160 ms before the cursor reset; when this
            // runs on the UI thread, the window does not respond during that time.
            Thread.Sleep(160);
            System.Windows.Input.Mouse.OverrideCursor = null;

            // A failed folder probe and a caught exception both end here with the same error
            // dialog; success has already shown its own dialog.
            if (result == -1)
            {
                new MessageWindow("エラー", "書き出しに失敗しました。") { Owner = _MainVM.MainOwner }.ShowDialog();
            }
        }

        /// <summary>
        /// Processes selected units one at a time, finishing each before the next: stop the
        /// schedule, wait for the stop, start the transfer, send audio and project data, end the
        /// transfer, and optionally restart. Each unit's result feeds totalResult, and one summary
        /// dialog follows in the finally block.
        /// </summary>
        public async Task SendDataStart()
        {
            int result = 0;
            int totalResult = 0;
            int audioResult = 0;            // SDカードの空き容量がなく、再送信できなかったユニットカウント

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // WaitTransfer is first set true on every unit. It is then cleared only for the
                // unit currently being sent and set back to true once that unit is done.
                foreach (var value in _UnitVM.UnitList)         // 転送中のみ、時間切れログアウトしないようにする
                {
                    value.WaitTransfer = true;
                }
                foreach (UnitControlModel item in _UnitVM.UnitList)
                {
                    // Only units the user selected, with Connect and Mode both equal to 1, are
                    // sent to; all other units are skipped without a message.
                    if (item.SelectUnit == true && item.Connect == 1 && item.Mode == 1)
                    {
                        item.WaitTransfer = false;

                        // 動作停止コマンド
                        int cnt = 0;
                        await _UnitVM.UnitScheduleStop(item);
                        // After the stop request, GetOperateStop is polled up to 30 times with a
                        // blocking one-second sleep between tries. A unit that never reports
                        // stopped therefore delays the loop by about 30 seconds, after which the
                        // transfer proceeds anyway.
                        do
                        {
                            if (await _UnitVM.GetOperateStop(item))
                            {
                                break;
                            }
                            cnt++;
                            Thread.Sleep(1000);
                        } while (cnt != 30);

                        // Both per-unit flags are reset so that one unit's failure does not mark
                        // the next one; totalResult is carried across units.
                        result = 0;
                        audioResult = 0;
                        await _UnitVM.TransferStart(item);
                        item.Status = (int)UnitControlModel.STATUS.DOWNLOAD;
                        string logMsg = "設定転送";
                        // 追加音源転送
                        if (this.CheckAudio == true)
                        {
                            logMsg += "_音源";
                            int send_result = await _UnitVM.SendDataAudio(item);
                            // Any non-zero audio result marks this unit as failed. NO_CAPACITY
                            // additionally triggers the SD card message, which is shown after this
                            // unit finishes.
                            if (send_result != 0) result = -1;
                            if (send_result == (int)SEND_ERR_INF.NO_CAPACITY) audioResult = 1;
                        }
                        // システム設定転送
                        if (await _UnitVM.SendProjData(item, CheckSchedule, CheckConfig) != 0) result = -1;
                        // SendProjData runs for every unit even when both schedule and config are
                        // unchecked; the two flags are passed through, and the log suffixes follow
                        // the same flags.
                        if (this.CheckSchedule == true)
                        {
                            logMsg += "_プログラム";
                        }
                        if (this.CheckConfig == true)
                        {
                            logMsg += "_設定";
                        }
                        _MainVM.JkpiLog.OutputLog(LogLevel.INFO, logMsg);
                        // A FAIL status already on the unit is kept; otherwise the unit is marked
                        // as rebooting.
                        if (item.Status != (int)UnitControlModel.STATUS.FAIL)
                        {
                            item.Status = (int)UnitControlModel.STATUS.REBOOT;
                        }

                        await _UnitVM.TransferEnd(item);       // 転送終了
                        // The schedule restarts only when UnitStartFlag is exactly true and this
                        // unit had no error. Neither this call nor GetOperateStatus below is
                        // awaited.
                        if (UnitStartFlag == true && result == 0)
                        {
                            _UnitVM.UnitScheduleStart(item);
                        }
                        item.WaitTransfer = true;

                        _UnitVM.GetOperateStatus(item);        // 転送終了後に動作情報を更新

                        // Once SEND_ERROR is set it is never replaced; otherwise each unit sets
                        // SEND_OK. Example: units A ok, B failed, C ok give OK, ERROR, ERROR, so
                        // the failure dialog is shown.
                        if (result != 0) totalResult = (int)SEND_RESULT.SEND_ERROR;
                        if (totalResult != (int)SEND_RESULT.SEND_ERROR) totalResult = (int)SEND_RESULT.SEND_OK;
                        if (audioResult == 1)
                        {
                            string unitStr = "";
                            // The message names the unit by Name, or by No. plus SortNumber when
                            // the name is empty. The wait cursor is lifted for the modal dialog
                            // and restored afterward so the loop continues under it.
                            if (item.Name == "")
                            {
                                unitStr = "No." + item.SortNumber.ToString();
                            }
                            else
                            {
                                unitStr = item.Name;
                            }
                            unitStr += " はSDカードの空き容量がないため、\n音源の転送を中止しました。";
                            System.Windows.Input.Mouse.OverrideCursor = null;
                            new MessageLSizeWindow("エラー", unitStr) { Owner = _MainVM.MainOwner }.ShowDialog();
                            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
                // An exception ends the loop, so the remaining units are not processed and the
                // summary becomes the failure dialog.
                totalResult = (int)SEND_RESULT.SEND_ERROR;
            }
            finally
            {
                // Every unit's WaitTransfer ends false here, whether the transfer succeeded or
                // failed.
                foreach (var value in _UnitVM.UnitList)             // 転送終了時、時間切れログアウトしないよう元に戻す
                {
                    value.WaitTransfer = false;
                }
                System.Windows.Input.Mouse.OverrideCursor = null;

                if (totalResult == (int)SEND_RESULT.SEND_OK)
                {
                    new MessageWindow("情報", "転送が完了しました。") { Owner = _MainVM.MainOwner }.ShowDialog();
                } else if (totalResult == (int)SEND_RESULT.SEND_ERROR)
                {
                    new MessageWindow("エラー", "転送に失敗した機器があります。") { Owner = _MainVM.MainOwner }.ShowDialog();
                }
            }
        }

        // 画面側の出力選択を元に戻すためのアクション
        public Action? ViewsideActionSelectOutput { get; set; }
    }
}
