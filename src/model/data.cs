/*
 * Plain data containers with no behaviour beyond storing values. The public classes form nested
 * trees whose leaves are strings or string arrays, rooted at PlaylistSetting, ProjectManage and
 * SystemSettig. SystemData is separate and holds similarly named settings as int, bool and string
 * values. Nothing here links the two shapes or converts between them, and nothing validates any
 * value. Every reference-typed property starts out null except SystemData's six control arrays,
 * which its constructor fills.
 */
namespace DTDR_Next.model
{
    /// <summary>
    /// Both properties stay null until assigned, so callers must check playlist before indexing or
    /// iterating it.
    /// </summary>
    public  class PlaylistSetting
    {
        public PlaylistDetailSetting[] playlist { get; set; }
        public string saveDate { get; set; }
    }

    /// <summary>
    /// Every field is a free-form string with no format or range check, including the four separate
    /// address slots. Unset fields read as null, not as empty strings.
    /// </summary>
    public class UnitInfo
    {
        public string Name { get; set; }
        public string IpAddr1 { get; set; }
        public string IpAddr2 { get; set; }
        public string IpAddr3 { get; set; }
        public string IpAddr4 { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Ext1Addr { get; set; }
        public string Ext2Addr { get; set; }
        public string Mode { get; set; }

    }

    /// <summary>
    /// Holds one unit's No entries. CtrlOnOffInfo wraps these in an array, so a value is reached as
    /// Unit[i].No[j], and either array level may be null.
    /// </summary>
    public class UnitCtrlInfo
    {
        public string[] No { get; set; }
    }

    public class CtrlOnOffInfo
    {
        public UnitCtrlInfo[] Unit { get; set; }
    }

    public class AudioOutputInfo
    {
        public string ch1 { get; set; }
        public string ch2 { get; set; }
    }

    /// <summary>
    /// Aggregates the unit list, control output and audio settings; a freshly constructed instance
    /// has all three null.
    /// </summary>
    public class ProjectManage
    {
        public UnitInfo[] Unit { get; set; }
        public CtrlOnOffInfo CtrlOutput { get; set; }
        public AudioOutputInfo Audio { get; set; }
    }

    /// <summary>
    /// No access modifier is given, so this class is internal and visible only inside its own
    /// assembly, unlike the public classes around it.
    /// </summary>
    class SystemData
    {
        /// <summary>
        /// The members take the default values 0, 1 and 2, so (int)PRIO_TYPE.MEMORY is 2. Priority
        /// stores a plain int, so any other integer can be assigned and nothing maps it back to
        /// this enum.
        /// </summary>
        public enum PRIO_TYPE
        {
            FIRST,
            LAST,
            MEMORY
        }

        /// <summary>
        /// PULSE is 0 and LEVEL is 1. Trigger is an int property, so values outside 0 and 1 are
        /// accepted as they are.
        /// </summary>
        public enum TRIGGER_TYPE
        {
            PULSE,
            LEVEL
        }
        int _Priority;
        int _Trigger;
        int _AmpWait;
        int _BlankInterval;
        int _AfterSyncMin;
        int _AfterSyncSec;
        int _AudioLv;
        bool _ExtAudioOutCh1;
        bool _ExtAudioOutCh2;
        int _AudioPriorty;
        int _FadeTime;
        int _MixLv;
        bool _AudioOut1ch;
        bool _AudioOut2ch;
        int _AutoStart;
        int _Bright;
        int _LightMode;
        int _LightOutTime;
        int _Backup;
        int _NtpStatus;
        string _NtpAddr;
        int _NtpSyncTime;
        int _ExtMode;
        int _CorrectType;
        /// <summary>
        /// Creates the six control arrays at eight elements each. The name arrays are filled with
        /// empty strings so that reading any slot never yields null, and the bool arrays start all
        /// false. Because the setters replace a whole array, assigning a shorter array or null
        /// removes the eight-slot guarantee for later readers.
        /// </summary>
        public SystemData()
        {
            CtrlName = new string[8] { "", "", "", "", "", "", "", "" };
            CtrlNameSub1 = new string[8] { "", "", "", "", "", "", "", "" };
            CtrlNameSub2 = new string[8] { "", "", "", "", "", "", "", "" };
            CtrlState = new bool[8];
            CtrlStateSub1 = new bool[8]; ;
            CtrlStateSub2 = new bool[8]; ;
        }
        public int Priority
        {
            set { _Priority = value; }
            get { return _Priority; }
        }
        public int Trigger { set { _Trigger = value; } get { return _Trigger; } }
        public int AmpWait { set { _AmpWait = value; } get { return _AmpWait; } }
        public int BlankInterval { set { _BlankInterval = value; } get { return _BlankInterval; } }
        /// <summary>
        /// These array properties are auto-implemented, while the scalar properties use the
        /// explicit backing fields declared above; behaviour is the same.
        /// </summary>
        public string[] CtrlName { set; get; }
        public string[] CtrlNameSub1 { set; get; }
        public string[] CtrlNameSub2 { set; get; }
        public int AfterSyncMin { set { _AfterSyncMin = value; } get { return _AfterSyncMin; } }
        public int AfterSyncSec { set { _AfterSyncSec = value; } get { return _AfterSyncSec; } }
        public int AudioLv { set { _AudioLv = value; } get { return _AudioLv; } }
        public bool ExtAudioOutCh1 { set { _ExtAudioOutCh1 = value; } get { return _ExtAudioOutCh1; } }
        public bool ExtAudioOutCh2 { set { _ExtAudioOutCh2 = value; } get { return _ExtAudioOutCh2; } }
        public int AudioPriorty { set { _AudioPriorty = value; } get { return _AudioPriorty; } }
        public int FadeTime { set { _FadeTime = value; } get { return _FadeTime; } }
        public int MixLv { set { _MixLv = value; } get { return _MixLv; } }
        public bool[] CtrlState { set; get; }
        public bool[] CtrlStateSub1 { set; get; }
        public bool[] CtrlStateSub2 { set; get; }
        public bool AudioOut1ch { set { _AudioOut1ch = value; } get { return _AudioOut1ch; } }
        public bool AudioOut2ch { set { _AudioOut2ch = value; } get { return _AudioOut2ch; } }
        public int AutoStart { set { _AutoStart = value; } get { return _AutoStart; } }
        public int Bright { set { _Bright = value; } get { return _Bright; } }
        public int LightMode { set { _LightMode = value; } get { return _LightMode; } }
        public int LightOutTime { set { _LightOutTime = value; } get { return _LightOutTime; } }
        public int Backup { set { _Backup = value; } get { return _Backup; } }
        public int NtpStatus { set { _NtpStatus = value; } get { return _NtpStatus; } }
        /// <summary>
        /// The constructor does not set _NtpAddr, so NtpAddr is null on a new instance, unlike the
        /// control name slots.
        /// </summary>
        public string NtpAddr { set { _NtpAddr = value; } get { return _NtpAddr; } }
        public int NtpSyncTime { set { _NtpSyncTime = value; } get { return _NtpSyncTime; } }
        public int ExtMode { set { _ExtMode = value; } get { return _ExtMode; } }
        public int CorrectType { set { _CorrectType = value; } get { return _CorrectType; } }
    }

    public class SystemCtrlInput
    {
        public string priority { get; set; }
        public string trigger { get; set; }
    }

    public class SystemCtrlSet
    {
        public SystemCtrlInput input { get; set; }
        public SystemCtrlAmpOutput ampOutput { get; set; }
        public SystemCtrlOutput output { get; set; }
    }

    public class SystemLightingSet
    {
        public string mode { get; set; }
        public string time { get; set; }
    }

    public class SystemDisplaySet
    {
        public string brightness { get; set; }
        public SystemLightingSet lighting { get; set; }
    }

    public class SystemNtpSet
    {
        public string serverIp { get; set; }
        public string syncInterval { get; set; }
    }

    public class SystemBasicSet
    {
        public string autoScheduleStart { get; set; }
        public SystemDisplaySet display { get; set; }
        public string autoBackup { get; set; }
        public string timeSync { get; set; }
        public SystemNtpSet ntp { get; set; }
    }

    /// <summary>
    /// Root of the settings tree: basic, ctrl and audio groups plus a saveDate string. Each branch
    /// is null until assigned.
    /// </summary>
    public class SystemSettig
    {
        public SystemBasicSet basic { get; set; }
        public SystemCtrlSet ctrl { get; set; }
        public SystemAudioSet audio { get; set; }
        public string saveDate { get; set; }

    }

    public class SystemCtrlAmpOutput
    {
        public string waitAudioTime { get; set; }
        public string intervalOutput { get; set; }
    }

    public class SystemCtrlOutput
    {
        public SystemCtrlOutName[] unit { get; set; }
        public SystemAfterAudio afterAudioTime { get; set; }
    }

    /// <summary>
    /// The at sign lets the C# keyword default be used as a property name; reflection and
    /// serializers see it as default.
    /// </summary>
    public class SystemCtrlOutName
    {
        public string[] name { get; set; }
        public string[] @default { get; set; }
    }

    public class SystemAfterAudio
    {
        public string minute { get; set; }
        public string second { get; set; }
    }

    public class SystemAudioSet
    {
        public SystemAudioInput input { get; set; }
        public SystemAudioOutput output { get; set; }
    }

    public class SystemAudioInput
    {
        public string vol { get; set; }
        public string[] output { get; set; }
    }

    /// <summary>
    /// The at-sign escape is used here for the same keyword as in SystemCtrlOutName. Priority, fade
    /// time and mix level are kept as strings, not as numbers.
    /// </summary>
    public class SystemAudioOutput
    {
        public string[] @default { get; set; }
        public string priority { get; set; }
        public string fadeTime { get; set; }
        public string mixLevel { get; set; }
    }
}
