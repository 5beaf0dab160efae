/*
 * Keeps the device list of the open project and drives each device through its own EtherClient:
 * connecting, reading status, remote play and preview, logs, configuration files, firmware update
 * and data transfer. UnitList holds the devices in display order, Number fixes each device's
 * client slot (Number - 1), and EditUnit is a separate copy of the selected device that shares
 * that slot. Many operations run against the client of EditUnit. Requests that make a device send
 * a file return at once; results come back through callbacks such as RenewStatus, Logout,
 * RcvLogData and FirmUpStatus, which find the device by its IP address. Waits for such files poll
 * a flag every 100 ms, at most WAIT_COUNT times.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.view.page;
using JKPILOG;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace DTDR_Next.vm
{
    /// <summary>
    /// 機器接続・制御のビューモデル。UnitList の機器はそれぞれ自分の EtherClient を持つ
    /// (添字 = Number - 1、最初に使う時に作る)。EditUnit は画面で選んだ機器の写しで、
    /// 操作系のメソッドは EditUnit と同じ Number の機器に対して行う。
    /// </summary>
    internal class UnitContViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Passed to EtherClient.Connect on each connection attempt in ConnectSub.
        /// </summary>
        private const int PING_TIMEOUT = 3000;      // 接続前の ping (ms)
        /// <summary>
        /// 300 polls of 100 ms put an upper bound of about 30 seconds on each wait for a received
        /// file.
        /// </summary>
        private const int WAIT_COUNT = 300;         // 受信待ち 100ms × 300
        /// <summary>
        /// File name sent with the log list request in GetLoglist.
        /// </summary>
        private const string LOG_LIST_NAME = "list.txt";
        /// <summary>
        /// Indexed by (listType - INTERNAL_CHIME) % 3 in SendDataAudio. This gives the right kind
        /// only while the list types run in groups of three in this order, internal first and then
        /// SD.
        /// </summary>
        private static readonly string[] AudioKind = { "chime", "announce", "bgm" };

        /// <summary>
        /// Assigned in the constructor, so the newest object is always the one Instance returns.
        /// </summary>
        private static UnitContViewModel? _Instance;
        /// <summary>
        /// Created on first use in SeverReadyPlayFile and reused for every later preview download.
        /// </summary>
        private static HttpClient? _HttpClient;     // 試聴ファイルの取得用

        /// <summary>
        /// Slot i belongs to the device whose Number is i + 1. Slots stay null until GetEtherClient
        /// fills them, and DelUnit removes a slot so that later devices move down one place.
        /// </summary>
        private List<EtherClient?> _EtherClients = new List<EtherClient?>();

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises the event
        /// for itself without passing a string.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// App はプロジェクトを読んだ後でこのクラスを作るが、読込(LoadSystemSetting)が先に
        /// LoadUnitData を呼ぶので、その時はここで作る。最後に作られたものが Instance になる。
        /// </summary>
        public static UnitContViewModel Instance
        {
            // The constructor stores itself in _Instance, so the new object is not assigned here.
            // Building it also runs LoadUnitData.
            get
            {
                if (_Instance == null)
                {
                    new UnitContViewModel();
                }
                return _Instance!;
            }
        }

        /// <summary>
        /// _Instance is set first, so a second construction replaces the earlier singleton before
        /// the device list is loaded.
        /// </summary>
        public UnitContViewModel()
        {
            _Instance = this;
            UnitList = new ObservableCollection<UnitControlModel>();
            EditUnit = new UnitControlModel();
            UnitAddrList = new ObservableCollection<NameListIp>();
            FunctionList = new ObservableCollection<FunctionData>();
            PlaylistPatternListChime = new ObservableCollection<PlaylistPattern>();
            PlaylistPatternListBgm = new ObservableCollection<PlaylistPattern>();
            _CtrlBtnEnable = true;
            _PlayName = "";
            _PlayLeng = "";

            // Bound to the registration form; SaveParam reads the password from the view before
            // copying the fields.
            SaveParamCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    SaveParam();
                }
            };
            // The handler is an async lambda and is not awaited by the command. SaveOpt catches
            // its own exceptions, so none escape this handler.
            SaveOptCommand = new DelegateCommand
            {
                ExecuteHandler = async (parameter) =>
                {
                    await SaveOpt();
                }
            };

            // Fills UnitList from the current project, so a new instance starts with the project's
            // devices, all disconnected.
            LoadUnitData();
        }

        #region 画面とのやり取り
        /// <summary>
        /// Order here is display order and is changed by SortUnitList. Number, not position, links
        /// a device to its EtherClient slot.
        /// </summary>
        public ObservableCollection<UnitControlModel> UnitList { get; }
        /// <summary>
        /// 一覧の表示用(UnitList の並びのまま)。LoadSetting で作る。
        /// </summary>
        public CollectionViewSource? UnitSortList { get; private set; }
        /// <summary>
        /// Never placed in UnitList. AddUnitParam and LoadUnitParam copy values in and out, so
        /// editing the form does not change a list item until it is saved.
        /// </summary>
        public UnitControlModel EditUnit { get; }
        /// <summary>
        /// 増設ユニットに選べる機器のアドレス
        /// </summary>
        public ObservableCollection<NameListIp> UnitAddrList { get; }
        /// <summary>
        /// GetFunctionParam writes names by position (key id minus one), so this list must already
        /// hold one entry per key.
        /// </summary>
        public ObservableCollection<FunctionData> FunctionList { get; set; }
        /// <summary>
        /// 機器から受け取ったプレイリスト
        /// </summary>
        public ObservableCollection<PlaylistPattern> PlaylistPatternListChime { get; }
        /// <summary>
        /// Filled together with the chime list by LoadDownloadPlaylist from the files received from
        /// the device.
        /// </summary>
        public ObservableCollection<PlaylistPattern> PlaylistPatternListBgm { get; }

        public DelegateCommand SaveParamCommand { get; }
        public DelegateCommand SaveOptCommand { get; }

        /// <summary>
        /// Callbacks the view registers. Each is invoked with ?., so an unregistered one is
        /// skipped.
        /// </summary>
        public Action? ViewSideActionDisconnect { get; set; }
        public Action? ViewSideActionEnable { get; set; }
        /// <summary>
        /// Called by SaveParam before it reads EditUnit.Pass, so the view can copy the PasswordBox
        /// text into it.
        /// </summary>
        public Action? ViewSideActionPass { get; set; }
        /// <summary>
        /// Called by GetIntrPlayParam after FilePlaylist changes and before the number and name are
        /// set.
        /// </summary>
        public Action? ViewSidePlayType { get; set; }
        /// <summary>
        /// Invoked by RcvLogData when the log name list (type 0) arrives.
        /// </summary>
        public Action? ViewsideActionLogList { get; set; }
        /// <summary>
        /// Invoked by RcvLogData for any other received log, which is the user log named in
        /// UserLogName.
        /// </summary>
        public Action? ViewsideActionUserLog { get; set; }
        public Action? ViewSideFunc1Style { get; set; }
        public Action? ViewSideFunc2Style { get; set; }
        public Action? ViewSideFunc3Style { get; set; }
        public Action? ViewSideFunc4Style { get; set; }
        public Action? ViewSideFunc5Style { get; set; }
        public Action? ViewSideFunc6Style { get; set; }
        public Action? ViewSideFunc7Style { get; set; }
        public Action? ViewSideFunc8Style { get; set; }

        private bool _CtrlBtnEnable;
        /// <summary>
        /// Raises a change notification on every set, even when the value does not change.
        /// </summary>
        public bool CtrlBtnEnable
        {
            get { return _CtrlBtnEnable; }
            set { _CtrlBtnEnable = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// ファイル受信待ち(0:なし)。受信処理(EtherClient)が 0 に戻す。
        /// </summary>
        private int _UnitCursorWait;
        /// <summary>
        /// EndWait sets this back to 0 along with the cursor; nonzero means a file wait is in
        /// progress.
        /// </summary>
        public int UnitCursorWait
        {
            get { return _UnitCursorWait; }
            set { _UnitCursorWait = value; NotifyPropertyChanged(); }
        }

        // Visibility の値を int で持つ(初期値 1 = Hidden)
        private int _SelectAll = 1;
        /// <summary>
        /// The backing int is cast straight to the WPF Visibility enum, where 0 is Visible, 1
        /// Hidden and 2 Collapsed.
        /// </summary>
        public Visibility SelectAll
        {
            get { return (Visibility)_SelectAll; }
            set { _SelectAll = (int)value; NotifyPropertyChanged(); }
        }
        private int _DispVer = 1;
        /// <summary>
        /// Same int-backed scheme as SelectAll, starting Hidden.
        /// </summary>
        public Visibility DispVer
        {
            get { return (Visibility)_DispVer; }
            set { _DispVer = (int)value; NotifyPropertyChanged(); }
        }

        private bool _ExtMode;
        /// <summary>
        /// SaveOpt sends this to the device and turns it into SYS_MODE.EXTENSION or
        /// SYS_MODE.NORMAL.
        /// </summary>
        public bool ExtMode
        {
            get { return _ExtMode; }
            set { _ExtMode = value; NotifyPropertyChanged(); }
        }
        private bool _UseAddUnit1;
        /// <summary>
        /// SaveOpt turns this flag into "on" or "off" for the first expansion unit.
        /// </summary>
        public bool UseAddUnit1
        {
            get { return _UseAddUnit1; }
            set { _UseAddUnit1 = value; NotifyPropertyChanged(); }
        }
        private bool _UseAddUnit2;
        /// <summary>
        /// The same on/off conversion for the second expansion unit.
        /// </summary>
        public bool UseAddUnit2
        {
            get { return _UseAddUnit2; }
            set { _UseAddUnit2 = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// 表示中のユーザーログのファイル名(prjPath\temp\download)
        /// </summary>
        public string UserLogName { get; set; } = "";
        /// <summary>
        /// 試聴ファイルの準備ができた(EtherClient が立てる)
        /// </summary>
        public bool PreparePlayFlg { get; set; }
        /// <summary>
        /// 機器の音リスト(internal.json / sd.json)を受け取った(EtherClient が立てる)
        /// </summary>
        public bool _GetAudioJsonList { get; set; }
        /// <summary>
        /// 試聴中の音
        /// </summary>
        public WaveOut? WaveOut { get; private set; }
        #endregion

        #region 再生パラメータ
        private string _PlayName;
        /// <summary>
        /// Set by GetIntrPlayParam as a three-digit number, a space and the name; play number 7
        /// gives "007 " followed by the name.
        /// </summary>
        public string PlayName
        {
            get { return _PlayName; }
            set { _PlayName = value; NotifyPropertyChanged(); }
        }
        private string _PlayLeng;
        /// <summary>
        /// Set by GetIntrPlayParam to the channel text and length for a file, or to the playlist
        /// time for a playlist.
        /// </summary>
        public string PlayLeng
        {
            get { return _PlayLeng; }
            set { _PlayLeng = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// "file" または "playlist"
        /// </summary>
        public string FilePlaylist { get; set; } = "file";

        private int _AudioType;
        /// <summary>
        /// 0:チャイム 1:アナウンス 2:BGM
        /// </summary>
        public int AudioType
        {
            // GetIntrPlayParam maps "chime" to 0 and "announce" to 1; any other value, not only
            // "bgm", gives 2.
            get { return _AudioType; }
            set { _AudioType = value; NotifyPropertyChanged(); }
        }
        private int _AudioPlayNo;
        public int AudioPlayNo
        {
            // Parsed from the device's play number; it is also the id used to find a playlist in
            // the received lists.
            get { return _AudioPlayNo; }
            set { _AudioPlayNo = value; NotifyPropertyChanged(); }
        }
        private int _AudioPreset;
        public int AudioPreset
        {
            // Holds a PresetType value; GetIntrPlayParam sets PRESET only when the device reports
            // "preset".
            get { return _AudioPreset; }
            set { _AudioPreset = value; NotifyPropertyChanged(); }
        }
        private int _AudioFileFolder;
        /// <summary>
        /// 0:内蔵メモリ 1:SDカード
        /// </summary>
        public int AudioFileFolder
        {
            // Holds a FileFolderType value and is read from the same field as AudioPreset, so a
            // "preset" list always counts as internal.
            get { return _AudioFileFolder; }
            set { _AudioFileFolder = value; NotifyPropertyChanged(); }
        }
        private int _Volume;
        public int Volume
        {
            // Parsed from the device's volume string in GetIntrPlayParam.
            get { return _Volume; }
            set { _Volume = value; NotifyPropertyChanged(); }
        }
        private int _Repeat;
        /// <summary>
        /// 0:OFF 1:ON
        /// </summary>
        public int Repeat
        {
            get { return _Repeat; }
            // Set to 1 only when the device reports "on".
            set { _Repeat = value; NotifyPropertyChanged(); }
        }
        private bool _OutputAudio1ch;
        public bool OutputAudio1ch
        {
            // True when the device's channel value contains "1".
            get { return _OutputAudio1ch; }
            set { _OutputAudio1ch = value; NotifyPropertyChanged(); }
        }
        private bool _OutputAudio2ch;
        public bool OutputAudio2ch
        {
            // True when the device's channel value contains "2".
            get { return _OutputAudio2ch; }
            set { _OutputAudio2ch = value; NotifyPropertyChanged(); }
        }

        // 制御出力: 本体 01-08、増設ユニット1 11-18、増設ユニット2 21-28
        private bool[] _OutputTerminal = new bool[24];
        /// <summary>
        /// Derives the property name from the index: index / 8 gives the group digit and index % 8
        /// + 1 the position. Index 10 gives "1" and "3", so OutputTerminal13 is notified, which
        /// reads _OutputTerminal[10].
        /// </summary>
        private void SetOutputTerminal(int index, bool value)
        {
            _OutputTerminal[index] = value;
            NotifyPropertyChanged("OutputTerminal" + (index / 8).ToString() + (index % 8 + 1).ToString());
        }
        /// <summary>
        /// Group 0, indexes 0-7 of the backing array.
        /// </summary>
        public bool OutputTerminal01 { get { return _OutputTerminal[0]; } set { SetOutputTerminal(0, value); } }
        public bool OutputTerminal02 { get { return _OutputTerminal[1]; } set { SetOutputTerminal(1, value); } }
        public bool OutputTerminal03 { get { return _OutputTerminal[2]; } set { SetOutputTerminal(2, value); } }
        public bool OutputTerminal04 { get { return _OutputTerminal[3]; } set { SetOutputTerminal(3, value); } }
        public bool OutputTerminal05 { get { return _OutputTerminal[4]; } set { SetOutputTerminal(4, value); } }
        public bool OutputTerminal06 { get { return _OutputTerminal[5]; } set { SetOutputTerminal(5, value); } }
        public bool OutputTerminal07 { get { return _OutputTerminal[6]; } set { SetOutputTerminal(6, value); } }
        public bool OutputTerminal08 { get { return _OutputTerminal[7]; } set { SetOutputTerminal(7, value); } }
        /// <summary>
        /// Group 1 begins at index 8; the name jumps from 08 to 11 while the index only rises by
        /// one.
        /// </summary>
        public bool OutputTerminal11 { get { return _OutputTerminal[8]; } set { SetOutputTerminal(8, value); } }
        public bool OutputTerminal12 { get { return _OutputTerminal[9]; } set { SetOutputTerminal(9, value); } }
        public bool OutputTerminal13 { get { return _OutputTerminal[10]; } set { SetOutputTerminal(10, value); } }
        public bool OutputTerminal14 { get { return _OutputTerminal[11]; } set { SetOutputTerminal(11, value); } }
        public bool OutputTerminal15 { get { return _OutputTerminal[12]; } set { SetOutputTerminal(12, value); } }
        public bool OutputTerminal16 { get { return _OutputTerminal[13]; } set { SetOutputTerminal(13, value); } }
        public bool OutputTerminal17 { get { return _OutputTerminal[14]; } set { SetOutputTerminal(14, value); } }
        public bool OutputTerminal18 { get { return _OutputTerminal[15]; } set { SetOutputTerminal(15, value); } }
        /// <summary>
        /// Group 2 begins at index 16 and ends at OutputTerminal28 on the last of the 24 slots.
        /// </summary>
        public bool OutputTerminal21 { get { return _OutputTerminal[16]; } set { SetOutputTerminal(16, value); } }
        public bool OutputTerminal22 { get { return _OutputTerminal[17]; } set { SetOutputTerminal(17, value); } }
        public bool OutputTerminal23 { get { return _OutputTerminal[18]; } set { SetOutputTerminal(18, value); } }
        public bool OutputTerminal24 { get { return _OutputTerminal[19]; } set { SetOutputTerminal(19, value); } }
        public bool OutputTerminal25 { get { return _OutputTerminal[20]; } set { SetOutputTerminal(20, value); } }
        public bool OutputTerminal26 { get { return _OutputTerminal[21]; } set { SetOutputTerminal(21, value); } }
        public bool OutputTerminal27 { get { return _OutputTerminal[22]; } set { SetOutputTerminal(22, value); } }
        public bool OutputTerminal28 { get { return _OutputTerminal[23]; } set { SetOutputTerminal(23, value); } }
        #endregion

        #region 機器一覧
        /// <summary>
        /// プロジェクト(ProjectManagement.Unit)の機器一覧を読む。接続はすべて切る。
        /// </summary>
        public void LoadUnitData()
        {
            try
            {
                // Connections are dropped and old list items reset before the list is cleared, so
                // no client outlives the devices it served.
                ClearEtherClient();
                UnitList.Clear();
                // With no project or no device array, the list simply stays empty.
                UnitInfo[]? units = MainViewModel.Instance.ProjectManagement?.Unit;
                if (units != null)
                {
                    for (int i = 0; i < units.Length; i++)
                    {
                        UnitControlModel unit = new UnitControlModel();
                        // Number and SortNumber both start as the position in the project, so
                        // slot, number and display order agree after loading.
                        unit.Number = i + 1;
                        unit.SortNumber = i + 1;
                        unit.Name = units[i].Name;
                        unit.IpAddr1 = units[i].IpAddr1;
                        unit.IpAddr2 = units[i].IpAddr2;
                        unit.IpAddr3 = units[i].IpAddr3;
                        unit.IpAddr4 = units[i].IpAddr4;
                        // A non-numeric user or mode value throws. The catch below logs it, and
                        // the devices read before it stay in the list.
                        unit.UserType = int.Parse(units[i].User);
                        // Passwords are stored encrypted in the project and kept decrypted in
                        // memory.
                        unit.Pass = AesPass.Decrypt(units[i].Password);
                        unit.Mode = int.Parse(units[i].Mode);
                        // 保存されるのは使っている増設ユニットのアドレスだけ
                        unit.ExtUnit1 = units[i].Ext1Addr;
                        unit.ExtUnit2 = units[i].Ext2Addr;
                        // A device with no stored address for an expansion unit is marked "off";
                        // any stored address marks it "on".
                        unit.ExtUse1 = string.IsNullOrEmpty(units[i].Ext1Addr) ? "off" : "on";
                        unit.ExtUse2 = string.IsNullOrEmpty(units[i].Ext2Addr) ? "off" : "on";
                        UnitList.Add(unit);
                    }
                }
                // 読込は変更ではない
                MainViewModel.Instance.ChangeProjFlg = false;
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets no failure signal, and ChangeProjFlg is
                // left as it was.
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// 画面表示時: 一覧の表示を用意して SortNumber 順に並べる
        /// </summary>
        public void LoadSetting()
        {
            // Created only once; its source is UnitList itself, so later moves in UnitList reorder
            // the view as well.
            if (UnitSortList == null)
            {
                UnitSortList = new CollectionViewSource();
                UnitSortList.Source = UnitList;
            }
            SortUnitList();
        }

        /// <summary>
        /// すべての機器を切断して EtherClient を作り直す(次に使う時に作る)
        /// </summary>
        public void ClearEtherClient()
        {
            // DisConnect is started for each client and not awaited, so the list is cleared while
            // disconnects may still be running.
            foreach (EtherClient? client in _EtherClients)
            {
                if (client != null)
                {
                    _ = client.DisConnect();
                }
            }
            _EtherClients.Clear();
            // EditUnit is not in UnitList, so its connection state is left unchanged here.
            foreach (UnitControlModel unit in UnitList)
            {
                unit.Connect = 0;
                unit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
            }
        }

        /// <summary>
        /// 追加する機器の初期値を EditUnit に入れる。Number は一覧の次の番号。
        /// </summary>
        public void NewUnitParam()
        {
            // Takes the next number after the list; with three devices the new one gets Number 4
            // and so client slot 3. This relies on Numbers running 1 to Count with no gaps, which
            // DelUnit keeps.
            EditUnit.Number = UnitList.Count + 1;
            EditUnit.SortNumber = UnitList.Count + 1;
            EditUnit.Name = "";
            EditUnit.IpAddr1 = "";
            EditUnit.IpAddr2 = "";
            EditUnit.IpAddr3 = "";
            EditUnit.IpAddr4 = "";
            EditUnit.UserType = 0;
            EditUnit.Pass = "";
            EditUnit.ExtUnit1 = "";
            EditUnit.ExtUnit2 = "";
            EditUnit.ExtUse1 = "off";
            EditUnit.ExtUse2 = "off";
            EditUnit.Connect = 0;
            EditUnit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
            EditUnit.Mode = 0;
            EditUnit.Version = "";
        }

        /// <summary>
        /// EditUnit を一覧に加える
        /// </summary>
        public void AddUnitParam()
        {
            UnitControlModel unit = new UnitControlModel();
            // The list gets a copy, so later edits to EditUnit do not change the added item.
            CopyUnit(EditUnit, unit);
            UnitList.Add(unit);
        }

        /// <summary>
        /// 一覧を SortNumber の順に並べ替える
        /// </summary>
        public void SortUnitList()
        {
            // OrderBy is stable, so devices with equal SortNumber keep their current relative
            // order.
            List<UnitControlModel> sorted = UnitList.OrderBy(x => x.SortNumber).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int index = UnitList.IndexOf(sorted[i]);
                if (index != i)
                {
                    // Moving items in place keeps the same objects and raises move notifications
                    // instead of a reset. For SortNumbers [3,1,2], step 0 moves the second item to
                    // the front and step 1 moves the last item to position 1, which gives [1,2,3].
                    UnitList.Move(index, i);
                }
            }
        }

        /// <summary>
        /// Number が num の機器を切断して一覧から消す。後ろの機器は Number を一つ詰める
        /// (EtherClient の添字も同じく詰まる)。
        /// </summary>
        public void DelUnit(int num)
        {
            UnitControlModel? unit = UnitList.FirstOrDefault(x => x.Number == num);
            if (unit == null)
            {
                return;
            }
            // A device that never had a client may have no slot, so the slot is removed only when
            // it exists.
            if (num - 1 < _EtherClients.Count)
            {
                EtherClient? client = _EtherClients[num - 1];
                if (client != null)
                {
                    _ = client.DisConnect();
                }
                // Removing the slot moves later clients down one place. Deleting device 2 of 4
                // leaves [c1,c3,c4], and device 3, renumbered to 2 below, finds c3 in slot 1.
                _EtherClients.RemoveAt(num - 1);
            }
            UnitList.Remove(unit);
            // Only Number is shifted; SortNumber keeps its value, so display order may have gaps
            // but stays in sequence.
            foreach (UnitControlModel item in UnitList)
            {
                if (item.Number > num)
                {
                    item.Number--;
                }
            }
            // EditUnit is shifted as well so it keeps pointing at the same device. If it showed
            // the deleted device, it keeps the old number.
            if (EditUnit.Number > num)
            {
                EditUnit.Number--;
            }
        }

        /// <summary>
        /// 選んだ機器を EditUnit に写し、その機器の EtherClient を返す
        /// </summary>
        public EtherClient LoadUnitParam(UnitControlModel unit)
        {
            // The device is copied before its client is returned, so EditUnit already matches the
            // client's slot.
            CopyUnit(unit, EditUnit);
            return GetEtherClient(unit);
        }

        /// <summary>
        /// 登録欄(名前・アドレス・ユーザー・パスワード)を一覧の機器に反映して保存する
        /// </summary>
        private void SaveParam()
        {
            // PasswordBox はバインドできないので画面から取る
            ViewSideActionPass?.Invoke();
            // The form is matched to the list by Number. If no device has that number, nothing is
            // changed or saved.
            UnitControlModel? unit = UnitList.FirstOrDefault(x => x.Number == EditUnit.Number);
            if (unit == null)
            {
                return;
            }
            // Only the registration fields are copied; mode, expansion and connection state in the
            // list item are left unchanged.
            unit.Name = EditUnit.Name;
            unit.IpAddr1 = EditUnit.IpAddr1;
            unit.IpAddr2 = EditUnit.IpAddr2;
            unit.IpAddr3 = EditUnit.IpAddr3;
            unit.IpAddr4 = EditUnit.IpAddr4;
            unit.UserType = EditUnit.UserType;
            unit.Pass = EditUnit.Pass;
            // The project is saved right away, so changes take effect without a separate save
            // step.
            MainViewModel.Instance.SaveXml();
        }

        /// <summary>
        /// オプション(増設ユニット、増設モード)を接続中の機器に設定して保存する
        /// </summary>
        private async Task SaveOpt()
        {
            try
            {
                UnitControlModel? unit = UnitList.FirstOrDefault(x => x.Number == EditUnit.Number);
                if (unit == null)
                {
                    return;
                }
                string use1 = UseAddUnit1 ? "on" : "off";
                string use2 = UseAddUnit2 ? "on" : "off";
                // The device is configured only while connected. Offline, only the local expansion
                // settings are saved and the mode is left unchanged.
                if (unit.Connect == 1)
                {
                    EtherClient client = GetEtherClient(unit);
                    // || stops at the first failure, so a failed mode change skips the address
                    // request. Either failure returns before anything is saved locally.
                    if ((await client.PostSystemConfig(ExtMode) != 0) ||
                        (await client.PostExtUnitAddr(EditUnit.ExtUnit1 ?? "", EditUnit.ExtUnit2 ?? "", use1, use2) != 0))
                    {
                        ShowMessage("エラー", "設定に失敗しました。");
                        return;
                    }
                    // The mode is updated only after the device accepts both requests.
                    unit.Mode = ExtMode ? (int)SYS_MODE.EXTENSION : (int)SYS_MODE.NORMAL;
                    EditUnit.Mode = unit.Mode;
                }
                unit.ExtUnit1 = EditUnit.ExtUnit1;
                unit.ExtUnit2 = EditUnit.ExtUnit2;
                unit.ExtUse1 = use1;
                unit.ExtUse2 = use2;
                EditUnit.ExtUse1 = use1;
                EditUnit.ExtUse2 = use2;
                MainViewModel.Instance.SaveXml();
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        private void CopyUnit(UnitControlModel src, UnitControlModel dst)
        {
            // Used in both directions, from the list to EditUnit and from EditUnit to a new list
            // item, so it copies identity and state together.
            dst.Number = src.Number;
            dst.SortNumber = src.SortNumber;
            dst.Name = src.Name;
            // アドレスを先に写す(Connect の 1→0 は新しいアドレスで切断を通知する)
            dst.IpAddr1 = src.IpAddr1;
            dst.IpAddr2 = src.IpAddr2;
            dst.IpAddr3 = src.IpAddr3;
            dst.IpAddr4 = src.IpAddr4;
            dst.UserType = src.UserType;
            dst.Pass = src.Pass;
            dst.ExtUnit1 = src.ExtUnit1;
            dst.ExtUnit2 = src.ExtUnit2;
            dst.ExtUse1 = src.ExtUse1;
            dst.ExtUse2 = src.ExtUse2;
            dst.Connect = src.Connect;
            dst.Status = src.Status;
            dst.Mode = src.Mode;
            dst.Version = src.Version;
        }

        /// <summary>
        /// 一覧の機器の状態を、同じ機器を表示中の EditUnit にも写す
        /// </summary>
        private void SyncEditUnit(UnitControlModel unit)
        {
            // Does nothing when the caller passes EditUnit itself. Only connection state, mode and
            // version are copied, so unsaved name or address edits in the form are kept.
            if (unit != EditUnit && unit.Number == EditUnit.Number)
            {
                EditUnit.Connect = unit.Connect;
                EditUnit.Status = unit.Status;
                EditUnit.Mode = unit.Mode;
                EditUnit.Version = unit.Version;
            }
        }

        private static string IpOf(UnitControlModel unit)
        {
            return unit.IpAddr1 + "." + unit.IpAddr2 + "." + unit.IpAddr3 + "." + unit.IpAddr4;
        }

        /// <summary>
        /// アドレスの機器(接続中のものを先に探す)
        /// </summary>
        private UnitControlModel? FindUnit(string ip)
        {
            // Two devices may share an address, so a connected one is preferred. Otherwise the
            // first match in list order is used, and null means no device has that address.
            return UnitList.FirstOrDefault(x => x.Connect == 1 && IpOf(x) == ip) ?? UnitList.FirstOrDefault(x => IpOf(x) == ip);
        }

        private static string UnitLabel(UnitControlModel unit)
        {
            if (string.IsNullOrEmpty(unit.Name))
            {
                // An unnamed device is shown by its display position, so SortNumber 3 becomes
                // "No.3".
                return "No." + unit.SortNumber.ToString();
            }
            return unit.Name;
        }

        private void ShowMessage(string title, string msg)
        {
            MessageWindow window = new MessageWindow(title, msg, (int)MESSAGE_BOX_TYPE.OK);
            // Owned by the main window, so messages from background flows still appear over the
            // application.
            window.Owner = MainViewModel.Instance.MainOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// ファイル受信待ちの画面を元に戻す
        /// </summary>
        private void EndWait()
        {
            // Clears the wait flag and the global cursor override and lets the view enable its
            // controls again.
            UnitCursorWait = 0;
            System.Windows.Input.Mouse.OverrideCursor = null;
            ViewSideActionEnable?.Invoke();
        }
        #endregion

        #region 接続
        public EtherClient GetEtherClient(UnitControlModel unit)
        {
            int index = unit.Number - 1;
            // Pads the list with nulls up to the slot. Number 3 on an empty list adds three nulls
            // and creates the client in slot 2. Because EditUnit shares its Number, it reaches the
            // same client as its list item.
            while (_EtherClients.Count <= index)
            {
                _EtherClients.Add(null);
            }
            if (_EtherClients[index] == null)
            {
                _EtherClients[index] = new EtherClient();
            }
            return _EtherClients[index]!;
        }

        /// <summary>
        /// 作ってある EtherClient だけを返す(通信チェックのスレッドからも呼ばれる)
        /// </summary>
        private EtherClient? ClientAt(int index)
        {
            // Never creates a client, so status checks on a device that was never used return the
            // not-connected answers.
            if (index < 0 || _EtherClients.Count <= index)
            {
                return null;
            }
            return _EtherClients[index];
        }

        /// <summary>
        /// 選択(SelectUnit)した未接続の機器を接続する
        /// </summary>
        public async Task ConnectUnit()
        {
            // ToList takes a snapshot so the loop is not broken if the list changes during an
            // await. Devices connect one after another, not in parallel.
            foreach (UnitControlModel unit in UnitList.ToList())
            {
                if (unit.SelectUnit && unit.Connect == 0)
                {
                    await ConnectSub(unit);
                }
            }
        }

        private async Task ConnectSub(UnitControlModel unit)
        {
            try
            {
                EtherClient client = GetEtherClient(unit);
                string ip = IpOf(unit);
                if (await client.Connect(ip, 0, 0, PING_TIMEOUT, unit.Pass ?? "", unit.UserType))
                {
                    // Status is set to WAIT before the queries so RenewStatusPlay, which only
                    // changes WAIT or MANUAL, can move it to MANUAL.
                    unit.Connect = 1;
                    unit.Status = (int)UNIT_ACT_STATUS.WAIT;
                    // 機器情報(アップロード先のアドレス、バージョン)、動作モード、動作状態
                    await client.GetUnitStatus(unit.Number);
                    await client.GetSystemConfig();
                    unit.Mode = client.SystemMode;
                    await client.GetOperStatus();
                    RenewStatusPlay(ip);
                    // Copies the new state into the form if the connected device is the one on
                    // screen.
                    SyncEditUnit(unit);
                    MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.INFO, "機器接続 " + ip);
                }
                else
                {
                    string msg;
                    // The flags are checked in order, so an authorization failure wins over the
                    // connection limit and the generic message is the fallback.
                    if (client.UnauthorizedFlg)
                    {
                        msg = " に接続できません。パスワードを確認してください。";
                    }
                    else if (client.UserMaxFlg)
                    {
                        msg = " は接続数が上限に達しています。";
                    }
                    else
                    {
                        msg = " に接続できませんでした。";
                    }
                    MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.WARN, "機器接続失敗 " + ip);
                    ShowMessage("エラー", UnitLabel(unit) + msg);
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        public async Task DisconnectUnit(UnitControlModel unit)
        {
            try
            {
                // Uses ClientAt so disconnecting a device that never had a client does not create
                // one.
                EtherClient? client = ClientAt(unit.Number - 1);
                if (client != null)
                {
                    await client.DisConnect();
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
            // The local state is reset even when the disconnect throws, so the list never shows a
            // device as connected after this call.
            unit.Connect = 0;
            unit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
            SyncEditUnit(unit);
        }

        /// <summary>
        /// 通信状態 1:接続中 0:切断(添字 = Number - 1)
        /// </summary>
        public UInt32 EtherConnectCheck(int index)
        {
            // A device with no client yet reports 0, the disconnected value.
            EtherClient? client = ClientAt(index);
            if (client == null)
            {
                return 0;
            }
            return (UInt32)client.GetStatus();
        }

        public void EtherDisConnect(int index)
        {
            EtherClient? client = ClientAt(index);
            if (client != null)
            {
                // Fire-and-forget: the disconnect task is not awaited, and nothing here changes
                // the list item's state.
                _ = client.DisConnect();
            }
        }

        /// <summary>
        /// 通信が切れた機器(Number)を待っている画面を戻す
        /// </summary>
        public void RecoveryDisconnect(int number)
        {
            if (EditUnit.Number == number)
            {
                // 試聴の準備待ちを終わらせる
                PreparePlayFlg = true;
                // EndWait runs only when a file wait is active, so the cursor and controls are not
                // reset otherwise.
                if (UnitCursorWait != 0)
                {
                    EndWait();
                }
            }
        }

        /// <summary>
        /// 機器からのログアウト通知(EtherClient は切断済み)
        /// </summary>
        public void Logout(string ip)
        {
            // No disconnect is sent; the device is only marked disconnected, because the client
            // has already closed.
            UnitControlModel? unit = FindUnit(ip);
            if (unit == null)
            {
                return;
            }
            unit.Connect = 0;
            unit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
            SyncEditUnit(unit);
            if (unit.Number == EditUnit.Number)
            {
                // The view is told only when the logged-out device is the one on screen.
                ViewSideActionDisconnect?.Invoke();
            }
        }
        #endregion

        #region 状態
        /// <summary>
        /// 機器情報(status/unit)を受けた
        /// </summary>
        public void RenewStatus(string ip)
        {
            UnitControlModel? unit = FindUnit(ip);
            if (unit == null)
            {
                return;
            }
            // May create the client if none exists, but the version changes only when received
            // unit data is present.
            EtherClient client = GetEtherClient(unit);
            if (client.UnitData != null)
            {
                unit.Version = client.UnitData.version;
            }
            SyncEditUnit(unit);
        }

        /// <summary>
        /// 動作状態(status/operation)、手動再生状態(status/play)を受けた。
        /// 接続中の機器は手動再生中が MANUAL、それ以外が WAIT。転送・更新中などの表示は変えない。
        /// </summary>
        public void RenewStatusPlay(string ip)
        {
            UnitControlModel? unit = FindUnit(ip);
            if (unit == null)
            {
                return;
            }
            EtherClient client = GetEtherClient(unit);
            if (client.UnitStatus != null)
            {
                // The schedule flag is true only for the status "operating"; without a status
                // reply it keeps its old value.
                client.UnitScheActFlg = (client.UnitStatus.status == "operating");
            }
            // Only WAIT and MANUAL are switched, so DISCONNECT, transfer or update states shown
            // for the device stay as they are.
            if (unit.Status == (int)UNIT_ACT_STATUS.WAIT || unit.Status == (int)UNIT_ACT_STATUS.MANUAL)
            {
                // Both "play" and "start" count as manual playback; any other value, including
                // null, gives WAIT.
                if (client.ManualPlayStatus == "play" || client.ManualPlayStatus == "start")
                {
                    unit.Status = (int)UNIT_ACT_STATUS.MANUAL;
                }
                else
                {
                    unit.Status = (int)UNIT_ACT_STATUS.WAIT;
                }
            }
            SyncEditUnit(unit);
        }

        /// <summary>
        /// 増設ユニットの設定と動作モードを読む
        /// </summary>
        public async Task<int> GetExtUnit(UnitControlModel unit)
        {
            EtherClient client = GetEtherClient(unit);
            // The configuration result is ignored; the caller gets only the result of reading the
            // expansion addresses.
            await client.GetSystemConfig();
            return await client.GetExtUnitAddr();
        }

        /// <summary>
        /// 増設ユニットに選べるアドレス(他の機器)を作り、読んだ増設ユニットを機器に入れる。
        /// 一覧を先に作るので、画面の選択は入れたアドレスを一覧の中に見つける。
        /// </summary>
        public void RenewExtUnitList(UnitControlModel unit)
        {
            UnitAddrList.Clear();
            // Codes count only the other devices. With devices 1, 2 and 3 and device 2 selected,
            // device 1 gets code 0 and device 3 gets code 1.
            int code = 0;
            foreach (UnitControlModel item in UnitList)
            {
                if (item.Number != unit.Number)
                {
                    UnitAddrList.Add(new NameListIp(code, IpOf(item), item.Name ?? ""));
                    code++;
                }
            }

            EtherClient client = GetEtherClient(unit);
            List<UnitControlModel> targets = new List<UnitControlModel> { unit };
            UnitControlModel? listUnit = UnitList.FirstOrDefault(x => x.Number == unit.Number);
            // When the caller passes EditUnit, the list item with the same Number is updated too,
            // so both show the addresses read from the device.
            if (listUnit != null && listUnit != unit)
            {
                targets.Add(listUnit);
            }
            foreach (UnitControlModel target in targets)
            {
                target.ExtUnit1 = client.ExtUnit1Addr;
                target.ExtUnit2 = client.ExtUnit2Addr;
                target.ExtUse1 = client.ExtUnit1Status;
                target.ExtUse2 = client.ExtUnit2Status;
            }
        }
        #endregion

        #region スケジュール・ファンクションキー・時刻
        /// <summary>
        /// 1:スケジュール開始 0:停止。その後の動作状態を読む。
        /// </summary>
        public async Task<int> ScheduleOnOff(int onoff)
        {
            EtherClient client = GetEtherClient(EditUnit);
            int res;
            // Any value other than 1 stops the schedule.
            if (onoff == 1)
            {
                res = await client.PostScheduleStart();
            }
            else
            {
                res = await client.PostScheduleStop();
            }
            // The state is read back so the display follows the change, but only the start or stop
            // result is returned.
            await GetOperateStatus(EditUnit);
            return res;
        }

        public async Task<int> FunctionBtnOn(int key)
        {
            return await GetEtherClient(EditUnit).PostFuncStart(key);
        }

        /// <summary>
        /// 機器のファンクションキーの名前を FunctionList に入れる
        /// </summary>
        public async Task<int> GetFunctionParam()
        {
            EtherClient client = GetEtherClient(EditUnit);
            int res = await client.GetFuncParam();
            if (res == 0 && client.FuncButtonParam?.response?.button != null)
            {
                foreach (ApiFuncButton button in client.FuncButtonParam.response.button)
                {
                    // Ids are parsed as numbers with no catch here, so a non-numeric id throws to
                    // the caller. Id "3" names FunctionList[2], and ids outside the list are
                    // skipped.
                    int no = int.Parse(button.id);
                    if (1 <= no && no <= FunctionList.Count)
                    {
                        FunctionList[no - 1].Name = button.name;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// ON のキー(funcStatus)を読み、キーごとの状態にも入れる
        /// </summary>
        public async Task<int> GetFunctionStatus()
        {
            EtherClient client = GetEtherClient(EditUnit);
            int res = await client.GetFuncBtnStatus(EditUnit.Number);
            if (res == 0 && client.funcStatus != null)
            {
                // Keys are matched as exact strings; ["2","5"] turns on keys 2 and 5 and clears
                // the other six.
                string[] on = client.funcStatus;
                client.Func1Status = on.Contains("1");
                client.Func2Status = on.Contains("2");
                client.Func3Status = on.Contains("3");
                client.Func4Status = on.Contains("4");
                client.Func5Status = on.Contains("5");
                client.Func6Status = on.Contains("6");
                client.Func7Status = on.Contains("7");
                client.Func8Status = on.Contains("8");
            }
            return res;
        }

        /// <summary>
        /// 機器(添字 = Number - 1)のキー(0-7)が ON か
        /// </summary>
        public bool GetFuncStatus(int index, int key)
        {
            EtherClient? client = ClientAt(index);
            if (client == null)
            {
                return false;
            }
            // Keys are numbered from 0 here, so key 0 reads Func1Status; any key outside 0-7
            // reports false.
            switch (key)
            {
                case 0: return client.Func1Status;
                case 1: return client.Func2Status;
                case 2: return client.Func3Status;
                case 3: return client.Func4Status;
                case 4: return client.Func5Status;
                case 5: return client.Func6Status;
                case 6: return client.Func7Status;
                case 7: return client.Func8Status;
            }
            return false;
        }

        public async Task<int> TimeUpdate(DateTime time)
        {
            // The time is sent to the device on screen together with its Number.
            return await GetEtherClient(EditUnit).PostDatetime(time, EditUnit.Number);
        }

        /// <summary>
        /// 機器の時刻を読む(EtherClient.RcvDateTime)
        /// </summary>
        public async Task<int> GetDatetime()
        {
            return await GetEtherClient(EditUnit).GetDateTime();
        }
        #endregion

        #region リモート再生
        public async Task<int> PlayBtnOn(RemotePlayInfo info)
        {
            return await GetEtherClient(EditUnit).PostPlayStart(info);
        }

        public async Task<int> StopBtnOn()
        {
            return await GetEtherClient(EditUnit).PostPlayStop();
        }

        /// <summary>
        /// GetPlaylist / GetAudioList が要求したファイル(プレイリスト2つと音リスト)の受信を待ち、読み込む
        /// </summary>
        public async Task WaitPlayParam()
        {
            EtherClient client = GetEtherClient(EditUnit);
            for (int i = 0; i < WAIT_COUNT; i++)
            {
                // Ends early only when both playlists and the sound list have arrived.
                if (client.ChimePlaylistGetFlg && client.BgmPlaylistGetFlg && _GetAudioJsonList)
                {
                    break;
                }
                await Task.Delay(100);
            }
            // Runs even after a timeout, so whatever files are present in the download folder are
            // loaded.
            LoadDownloadAudioList();
            LoadDownloadPlaylist();
        }

        /// <summary>
        /// 機器に設定されている再生パラメータ(configuration/play)を画面の値にする
        /// </summary>
        public async Task<int> GetIntrPlayParam()
        {
            EtherClient client = GetEtherClient(EditUnit);
            int res = await client.GetIntrPlayParam();
            ApiPlayParamResponse? param = client.IntrPlayParam?.response;
            // Without a reply or a play number the screen values are left unchanged and the
            // request result is returned.
            if (res != 0 || param == null || param.no == null)
            {
                return res;
            }
            // ファイル/プレイリストと種別を先に変える(画面は変わった時に再生番号と名前を消す)
            FilePlaylist = param.type;
            ViewSidePlayType?.Invoke();
            if (param.audio == "chime")
            {
                AudioType = 0;
            }
            else if (param.audio == "announce")
            {
                AudioType = 1;
            }
            else
            {
                AudioType = 2;
            }
            AudioPreset = (param.list == "preset") ? (int)PresetType.PRESET : (int)PresetType.USER;
            AudioFileFolder = (param.list == "sd") ? (int)FileFolderType.SD : (int)FileFolderType.INTERNAL;
            // Number and volume are parsed without a catch here, so non-numeric values throw to
            // the caller after the earlier values are already set.
            AudioPlayNo = int.Parse(param.no);
            Volume = int.Parse(param.vol);
            Repeat = (param.repeat == "on") ? 1 : 0;
            OutputAudio1ch = (param.ch != null) && param.ch.Contains("1");
            OutputAudio2ch = (param.ch != null) && param.ch.Contains("2");
            // Output i is on when group i / 8 of ctrlout lists the digit i % 8 + 1. For i = 10,
            // group 1 is checked for "3", which sets OutputTerminal13. A missing group leaves its
            // outputs off.
            for (int i = 0; i < 24; i++)
            {
                string[]? ctrlout = null;
                if (param.ctrlout != null && i / 8 < param.ctrlout.Length)
                {
                    ctrlout = param.ctrlout[i / 8];
                }
                SetOutputTerminal(i, (ctrlout != null) && ctrlout.Contains((i % 8 + 1).ToString()));
            }

            if (FilePlaylist == "file")
            {
                // File mode shows number and name plus channel and length; number 5 and a length
                // of 1 min 7 s give "005 name" and "<channel> 01分07秒".
                AudioFileList fileInfo = AudioFileViewModel.Instance.GetFileInfo(AudioType, AudioPlayNo, AudioPreset, AudioFileFolder, true);
                if (fileInfo != null)
                {
                    PlayName = AudioPlayNo.ToString("000") + " " + fileInfo.Name;
                    PlayLeng = fileInfo.Channel + " " + fileInfo.minute.ToString("00") + "分" + fileInfo.second.ToString("00") + "秒";
                }
                else
                {
                    // An unknown file number clears both display strings instead of keeping stale
                    // text.
                    PlayName = "";
                    PlayLeng = "";
                }
            }
            else
            {
                // Playlist mode takes the name and time from the lists received from the device,
                // which are empty strings when no playlist has that id.
                PlayName = AudioPlayNo.ToString("000") + " " + GetExternalPLaylistName(AudioType, AudioPlayNo);
                PlayLeng = GetExternalPLaylistTime(AudioType, AudioPlayNo);
            }
            return res;
        }
        #endregion

        #region 機器の音リスト・プレイリスト・試聴
        /// <summary>
        /// 機器(Number)にプレイリスト(playlist_cma.json、playlist_bgm.json)を要求し、2つを受け取るまで待つ
        /// (受信処理は EtherClient の要求種別で分かれるので、次の要求はその後)。-1 は要求の失敗。
        /// </summary>
        public async Task<int> GetPlaylist(int number)
        {
            EtherClient client = ClientOf(number);
            int res = await client.GetPlaylist(MainViewModel.Instance.prjPath);
            // The wait runs only after a successful request and ends when both files arrive or
            // after WAIT_COUNT polls. The request result is returned either way, so 0 does not
            // prove the files arrived.
            for (int i = 0; res == 0 && i < WAIT_COUNT && !(client.ChimePlaylistGetFlg && client.BgmPlaylistGetFlg); i++)
            {
                await Task.Delay(100);
            }
            return res;
        }

        /// <summary>
        /// 機器(Number)に音リストを要求する(type から順に sd まで受け取る)。wait なら受信まで待つ。
        /// -1 は要求の失敗。
        /// </summary>
        public async Task<int> GetAudioList(int number, string type, bool wait)
        {
            EtherClient client = ClientOf(number);
            // Cleared before the request so a flag left from an earlier list cannot end this wait.
            _GetAudioJsonList = false;
            if (await client.PostReqAudiolist(type, type + ".json") != 0)
            {
                return -1;
            }
            // With wait false the method returns as soon as the request is accepted. A timeout
            // also returns 0.
            for (int i = 0; wait && i < WAIT_COUNT && !_GetAudioJsonList; i++)
            {
                await Task.Delay(100);
            }
            return 0;
        }

        private EtherClient ClientOf(int number)
        {
            UnitControlModel? unit = UnitList.FirstOrDefault(x => x.Number == number);
            // Falls back to EditUnit's client when no listed device has the number.
            return GetEtherClient(unit ?? EditUnit);
        }

        /// <summary>
        /// 受け取った音リスト(internal.json / sd.json)を AudioFileViewModel の External の各リストへ
        /// </summary>
        public void LoadDownloadAudioList()
        {
            // The task is discarded, so the lists may still be loading when this returns.
            _ = AudioFileViewModel.Instance.RcvJsonFile();
        }

        /// <summary>
        /// 受け取ったプレイリストを PlaylistPatternListChime / PlaylistPatternListBgm へ
        /// </summary>
        public void LoadDownloadPlaylist()
        {
            try
            {
                string folder = MainViewModel.Instance.prjPath + "\\temp\\download\\";
                // If reading the chime file throws, the BGM file is not read and the chime list is
                // already empty.
                ReadPlaylist(folder + "playlist_cma.json", PlaylistPatternListChime, true);
                ReadPlaylist(folder + "playlist_bgm.json", PlaylistPatternListBgm, false);
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// プレイリストファイル(プロジェクトと同じ形)を読む。ステップの種別はチャイム側が 1:チャイム
        /// 2:アナウンス、BGM 側は 0(MainViewModel.LoadPlaylist と同じ)。
        /// </summary>
        private void ReadPlaylist(string file, ObservableCollection<PlaylistPattern> list, bool chime)
        {
            // The list is cleared first, so a missing file or an empty playlist section leaves it
            // empty.
            list.Clear();
            if (!File.Exists(file))
            {
                return;
            }
            PlaylistSetting setting = JsonSerializer.Deserialize<PlaylistSetting>(File.ReadAllText(file))!;
            if (setting.playlist == null)
            {
                return;
            }
            foreach (PlaylistDetailSetting p in setting.playlist)
            {
                if (p == null)
                {
                    continue;
                }
                // Ids, volumes and step values are parsed with int.Parse, so a non-numeric value
                // throws and ends the whole read.
                PlaylistPattern pattern = new PlaylistPattern(int.Parse(p.id), p.name);
                pattern.Volume = int.Parse(p.volume);
                if (p.step != null)
                {
                    for (int i = 0; i < p.step.Length; i++)
                    {
                        PlaylistStepSetting s = p.step[i];
                        int type = 0;
                        if (chime)
                        {
                            // Only chime lists keep a step type: "chime" gives 1 and any other
                            // value gives 2. BGM steps stay 0.
                            type = (s.type == "chime") ? 1 : 2;
                        }
                        // Steps are numbered from their position in the file, starting at 1. Only
                        // "internal" selects internal memory, every other value selects SD, and
                        // only "preset" selects PRESET.
                        pattern.AddStep(new PlaylistStep(i + 1,
                            type,
                            (s.media == "internal") ? (int)FileFolderType.INTERNAL : (int)FileFolderType.SD,
                            (s.src == "preset") ? (int)PresetType.PRESET : (int)PresetType.USER,
                            int.Parse(s.id),
                            int.Parse(s.volume),
                            int.Parse(s.blank.minute),
                            int.Parse(s.blank.second),
                            int.Parse(s.blank.milisec)));
                    }
                }
                // Called after every step is added, so it runs with the full pattern.
                pattern.CheckPlayTime(false);
                list.Add(pattern);
            }
        }

        /// <summary>
        /// 機器のプレイリストの名前。種別 0,1 はチャイム、それ以外は BGM。
        /// </summary>
        public string GetExternalPLaylistName(int type, int no)
        {
            PlaylistPattern? pattern = ExternalPlaylist(type, no);
            return (pattern != null) ? pattern.Name : "";
        }

        public string GetExternalPLaylistTime(int type, int no)
        {
            PlaylistPattern? pattern = ExternalPlaylist(type, no);
            return (pattern != null) ? pattern.PlayTimeStr : "";
        }

        private PlaylistPattern? ExternalPlaylist(int type, int no)
        {
            // Types 0 and 1 look in the chime list, every other type in the BGM list. The first
            // pattern with a matching Id is returned, or null.
            ObservableCollection<PlaylistPattern> list = (type == 0 || type == 1) ? PlaylistPatternListChime : PlaylistPatternListBgm;
            return list.FirstOrDefault(x => x.Id == no);
        }

        /// <summary>
        /// 試聴するファイルを機器に用意させる。用意できると EtherClient が PreparePlayFlg を立てる
        /// (要求が失敗した時はここで立て、待ちを終わらせる)。
        /// </summary>
        public async Task ReadyRemotePlay(string src, string media, string type, string name)
        {
            // The request is sent with its last argument false. On failure the flag is set here so
            // a waiting caller does not wait for a preparation that will not come.
            if (await GetEtherClient(EditUnit).PostReqAudiofile(src, media, type, name, false) != 0)
            {
                PreparePlayFlg = true;
            }
        }

        /// <summary>
        /// 機器が用意したファイルを受け取って再生し、終わる(StopRemotePlay)まで待つ。
        /// 終わったら機器にダウンロード完了を伝える。
        /// </summary>
        public async Task SeverReadyPlayFile(string name)
        {
            EtherClient client = GetEtherClient(EditUnit);
            try
            {
                if (_HttpClient == null)
                {
                    HttpClientHandler handler = new HttpClientHandler();
                    handler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => true;
                    _HttpClient = new HttpClient(handler);
                }
                byte[] buffer;
                // Downloads the prepared file from the device's https address using the shared
                // client. Any status other than 200 returns, but the finally block still reports
                // completion.
                using (HttpResponseMessage res = await _HttpClient.GetAsync("https://" + IpOf(EditUnit) + "/download?file_name=" + name))
                {
                    if (res.StatusCode != HttpStatusCode.OK)
                    {
                        return;
                    }
                    buffer = await res.Content.ReadAsByteArrayAsync();
                }
                // 登録音は .wav 以外だと先頭が RIFF でない(ローカルの試聴と同じく置き換える)
                if (Path.GetExtension(name) != ".wav")
                {
                    // Needs at least four bytes; a shorter response throws and is logged by the
                    // catch.
                    buffer[0] = 0x52;
                    buffer[1] = 0x49;
                    buffer[2] = 0x46;
                    buffer[3] = 0x46;
                }
                using (MemoryStream ms = new MemoryStream(buffer))
                using (WaveFileReader reader = new WaveFileReader(ms))
                {
                    WaveOut = new WaveOut();
                    WaveOut.Init(reader);
                    WaveOut.Play();
                    // Polls every 100 ms until playback ends by itself or StopRemotePlay stops it,
                    // so this task stays pending for the whole preview.
                    while (WaveOut.PlaybackState == PlaybackState.Playing)
                    {
                        await Task.Delay(100);
                    }
                    WaveOut.Dispose();
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
            finally
            {
                // Runs on every path, including early return and exception, so the device is
                // always told the download is finished.
                await client.PostCompDonwload(name);
            }
        }

        public void StopRemotePlay()
        {
            // Stop is called only while playing; after playback ends the loop in
            // SeverReadyPlayFile disposes the player.
            if (WaveOut != null && WaveOut.PlaybackState == PlaybackState.Playing)
            {
                WaveOut.Stop();
            }
        }
        #endregion

        #region ログ・設定ファイル
        /// <summary>
        /// ログ名の一覧(list.txt)を要求する。受信で RcvLogData(0) → 画面の一覧表示が TransferEnd する。
        /// </summary>
        public async Task GetLoglist()
        {
            EtherClient client = GetEtherClient(EditUnit);
            // The transfer is opened before the request; its result is not checked.
            await TransferStart(EditUnit);
            if (await client.PostReqLogList(EditUnit.Number.ToString(), LOG_LIST_NAME) != 0)
            {
                // If the request fails, no file will arrive and no receive handler will close the
                // transfer, so it is closed here.
                await TransferEnd(EditUnit);
            }
        }

        /// <summary>
        /// ユーザーログ name を要求する。受信で RcvLogData → 画面のログ表示が TransferEnd する。
        /// </summary>
        public async Task GetSelectLog(string name)
        {
            EtherClient client = GetEtherClient(EditUnit);
            // Set before the request so the view can find the file when the receive handler fires.
            UserLogName = name;
            await TransferStart(EditUnit);
            if (await client.PostReqFileUserLog(EditUnit.Number.ToString(), name, MainViewModel.Instance.prjPath + "\\temp\\download") != 0)
            {
                await TransferEnd(EditUnit);
            }
        }

        /// <summary>
        /// ログファイルを受信した(0:ログ名一覧 それ以外:ユーザーログ)
        /// </summary>
        public void RcvLogData(int type)
        {
            if (type == 0)
            {
                ViewsideActionLogList?.Invoke();
            }
            else
            {
                ViewsideActionUserLog?.Invoke();
            }
        }

        /// <summary>
        /// ログを ZIP で保存する(op 1:全ログ 0:ユーザーログ)。保存先を選び、受信で EtherClient が保存する。
        /// </summary>
        public async Task GetLog(int op)
        {
            try
            {
                EtherClient client = GetEtherClient(EditUnit);
                // The default name is "log_" followed by the current time in yyyyMMddHHmmss form.
                string? path = SelectSavePath("log_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                if (path == null)
                {
                    // A cancelled dialog only resets the wait display; no transfer was opened, so
                    // none is closed.
                    EndWait();
                    return;
                }
                // The chosen path is split: the client keeps the name without .zip, and the
                // request gets the folder.
                client.LogSaveName = Path.GetFileNameWithoutExtension(path);
                await TransferStart(EditUnit);
                int res;
                // 1 asks for the system log archive and any other value for the user log archive.
                if (op == 1)
                {
                    res = await client.PostReqSysLog(EditUnit.Number.ToString(), "log_system.zip", true, Path.GetDirectoryName(path)!);
                }
                else
                {
                    res = await client.PostReqUserLog(EditUnit.Number.ToString(), "log_user.zip", true, Path.GetDirectoryName(path)!);
                }
                // A failed request closes the transfer and resets the wait display, because no
                // receive will do it.
                if (res != 0)
                {
                    await TransferEnd(EditUnit);
                    EndWait();
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// 機器の設定ファイル(ZIP)を保存する。保存先を選び、受信で EtherClient が保存する。
        /// </summary>
        public async Task GetSysConfig()
        {
            try
            {
                EtherClient client = GetEtherClient(EditUnit);
                string? path = SelectSavePath("config_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                if (path == null)
                {
                    EndWait();
                    return;
                }
                // Same flow as GetLog: the save name goes to the client, and the folder goes with
                // the request.
                client.SetupSaveName = Path.GetFileNameWithoutExtension(path);
                await TransferStart(EditUnit);
                if (await client.PostReqConfig(EditUnit.Number.ToString(), "configuration.zip", Path.GetDirectoryName(path)!) != 0)
                {
                    await TransferEnd(EditUnit);
                    EndWait();
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// ZIP の保存先。取り消しは null。上書きを選んだ時は古いファイルを消しておく(受信側はコピーする)。
        /// </summary>
        private string? SelectSavePath(string defaultName)
        {
            // The WinForms dialog is disposed when the method returns.
            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.Filter = "ZIPファイル(*.zip)|*.zip";
                dlg.FileName = defaultName;
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }
                if (File.Exists(dlg.FileName))
                {
                    // An existing file is removed at this point, before any transfer has started.
                    File.Delete(dlg.FileName);
                }
                return dlg.FileName;
            }
        }
        #endregion

        #region ファームウェア更新
        /// <summary>
        /// ファイルを機器へ送る(通知 → アップロード → 完了)。0:成功 -1:失敗
        /// </summary>
        public async Task<int> FileSend(UnitControlModel unit, string type, string path, string media, string src)
        {
            try
            {
                EtherClient client = GetEtherClient(unit);
                // Only the file name is announced and completed; the full path is used to read the
                // data.
                string name = Path.GetFileName(path);
                // Notify, upload and complete must run in this order, and the first failure stops
                // the rest with -1.
                if (await client.PostNotifiUpload(type, name, media, src) != 0)
                {
                    return -1;
                }
                if (await client.FileUpload(path, type, media) != 0)
                {
                    return -1;
                }
                if (await client.PostCompUpload(unit.Number.ToString(), name) != 0)
                {
                    return -1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
            // Reached only after an exception, which has already been logged.
            return -1;
        }

        /// <summary>
        /// 送った更新ファイルで更新を始める。進み具合は FirmUpStatus に届く。0:成功 -1:失敗
        /// </summary>
        public async Task<int> Update(UnitControlModel unit, string path)
        {
            EtherClient client = GetEtherClient(unit);
            // Cleared before the request so progress from an earlier update is not mistaken for
            // this one.
            client.UpdateProgress = "";
            if (await client.PostUpdate(unit.Number, Path.GetFileName(path)) != 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 更新の通知(status 1:更新中 0:失敗/終了、progress 0-100)。"100" で更新は終わり、機器は
        /// 再起動するので切断する。失敗は接続中(WAIT)に戻す。どちらも更新中(UPDATE)の待ちが終わる。
        /// </summary>
        public void FirmUpStatus(int status, string ip, string progress)
        {
            UnitControlModel? unit = FindUnit(ip);
            if (unit == null)
            {
                return;
            }
            // Progress "100" is checked first and wins whatever the status. (1,"45") changes
            // nothing, (0,"45") gives WAIT, and any status with "100" gives DISCONNECT.
            if (progress == "100")
            {
                // Set before the disconnect runs; the disconnect is not awaited and sets the same
                // state again when it finishes.
                unit.Status = (int)UNIT_ACT_STATUS.DISCONNECT;
                _ = DisconnectUnit(unit);
            }
            else if (status == 0)
            {
                unit.Status = (int)UNIT_ACT_STATUS.WAIT;
            }
            SyncEditUnit(unit);
        }
        #endregion

        #region データ転送
        public async Task<int> UnitScheduleStop(UnitControlModel unit)
        {
            return await GetEtherClient(unit).PostScheduleStop();
        }

        public async Task<int> UnitScheduleStart(UnitControlModel unit)
        {
            return await GetEtherClient(unit).PostScheduleStart();
        }

        /// <summary>
        /// 動作状態を読み、停止していれば true
        /// </summary>
        public async Task<bool> GetOperateStop(UnitControlModel unit)
        {
            EtherClient client = GetEtherClient(unit);
            // A failed request or missing status returns false, so an unknown state is treated as
            // not stopped.
            if (await client.GetOperStatus() != 0 || client.UnitStatus == null)
            {
                return false;
            }
            return client.UnitStatus.status == "stop";
        }

        /// <summary>
        /// 動作状態を読んで表示を更新する
        /// </summary>
        public async Task<int> GetOperateStatus(UnitControlModel unit)
        {
            int res = await GetEtherClient(unit).GetOperStatus();
            // The display is refreshed even when the request failed, using whatever status the
            // client holds.
            RenewStatusPlay(IpOf(unit));
            return res;
        }

        public async Task<int> TransferStart(UnitControlModel unit)
        {
            return await GetEtherClient(unit).PostTransferStart();
        }

        public async Task<int> TransferEnd(UnitControlModel unit)
        {
            return await GetEtherClient(unit).PostTransferEnd();
        }

        /// <summary>
        /// 登録音(内蔵メモリ・SDカード)を送る。0:成功 -1:失敗 -2:SDカードの空きが足りない(SDカードなしを含む)。
        /// SDカードの空き(file/sd/status の available)は KB。
        /// </summary>
        public async Task<int> SendDataAudio(UnitControlModel unit)
        {
            int result = 0;
            try
            {
                EtherClient client = GetEtherClient(unit);
                AudioFileViewModel audioVM = AudioFileViewModel.Instance;
                long sdSize = 0;
                // Adds up the sizes of all SD lists (chime to BGM) so the free space check runs
                // only when something goes to the card.
                for (int listType = (int)AudioFileViewModel.LIST_TYPE.SD_CHIME; listType <= (int)AudioFileViewModel.LIST_TYPE.SD_BGM; listType++)
                {
                    foreach (AudioFileList item in audioVM.GetList(listType))
                    {
                        if (item.size != null)
                        {
                            // Sizes are parsed with long.Parse; a non-numeric size throws and the
                            // catch turns it into -1.
                            sdSize += long.Parse(item.size);
                        }
                    }
                }
                if (sdSize > 0)
                {
                    int available = await client.GetSdStatus();
                    // -501 is treated as no card. A non-negative value is in KB, so 2000 KB of
                    // free space (2,048,000 bytes) is too small for 3,000,000 bytes of files, and
                    // the method returns -2.
                    if (available == -501 || (0 <= available && (long)available * 1024 < sdSize))
                    {
                        unit.Status = (int)UnitControlModel.STATUS.FAIL;
                        // This path returns from inside the try, so the FAIL status is set here
                        // rather than by the check at the end.
                        return -2;
                    }
                    if (available < 0)
                    {
                        // Any other error from the space query sets -1, so the loop below sends
                        // nothing.
                        result = -1;
                    }
                }
                // The loop stops at the next list type once result is nonzero. The files left in
                // the current list are still sent after a failure, because the inner loop does not
                // check result.
                for (int listType = (int)AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME; listType <= (int)AudioFileViewModel.LIST_TYPE.SD_BGM && result == 0; listType++)
                {
                    // List types before SD_CHIME go to internal memory and the rest to the SD
                    // card.
                    string media = (listType < (int)AudioFileViewModel.LIST_TYPE.SD_CHIME) ? "internal" : "sd";
                    string folder = MainViewModel.Instance.prjPath + AudioFileViewModel.GetSubFolder(listType) + "\\";
                    foreach (AudioFileList item in audioVM.GetList(listType))
                    {
                        if (await FileSend(unit, AudioKind[(listType - (int)AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME) % 3], folder + item.FileName, media, "user") != 0)
                        {
                            result = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = -1;
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
            // Any failure marks the device FAIL, so the list shows which devices did not receive
            // everything.
            if (result != 0)
            {
                unit.Status = (int)UnitControlModel.STATUS.FAIL;
            }
            return result;
        }

        /// <summary>
        /// プロジェクトのファイル(public フォルダ)を送る。schedule: スケジュール・プレイリスト・
        /// ファンクションキー・登録音データ・日パターン、config: システム設定。0:成功 -1:失敗
        /// </summary>
        public async Task<int> SendProjData(UnitControlModel unit, bool schedule, bool config)
        {
            int result = 0;
            try
            {
                string folder = MainViewModel.Instance.prjPath + "\\public\\";
                List<string> files = new List<string>();
                if (schedule)
                {
                    files.Add(MainViewModel.WeekFileName);
                    files.Add(MainViewModel.YearFileName);
                    files.Add(MainViewModel.HolidayFileName);
                    files.Add(MainViewModel.FuncKeyFileName);
                    files.Add(MainViewModel.PlaylistCmFileName);
                    files.Add(MainViewModel.PlaylistBgmFileName);
                    files.Add(MainViewModel.AudioFileNameInternal);
                    files.Add(MainViewModel.AudioFileNameSd);
                }
                if (config)
                {
                    files.Add(MainViewModel.SystemFileName);
                }
                foreach (string file in files)
                {
                    // Missing files are skipped without error. Every other file is still sent
                    // after a failure, and any failure makes the result -1.
                    if (File.Exists(folder + file) && await FileSend(unit, "public", folder + file, "", "") != 0)
                    {
                        result = -1;
                    }
                }
                // 日パターンは pattern001.json ～ pattern099.json (SaveDailyPattern と同じ名前)
                for (int i = 1; schedule && i <= 99; i++)
                {
                    // Only pattern numbers 1 to 99 are tried; i.ToString("000") builds names such
                    // as pattern007.json.
                    string file = folder + "pattern\\pattern" + i.ToString("000") + ".json";
                    if (File.Exists(file) && await FileSend(unit, "pattern", file, "", "") != 0)
                    {
                        result = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                result = -1;
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
            if (result != 0)
            {
                // Marks the device FAIL on any failure, as SendDataAudio does.
                unit.Status = (int)UnitControlModel.STATUS.FAIL;
            }
            return result;
        }
        #endregion
    }
}
