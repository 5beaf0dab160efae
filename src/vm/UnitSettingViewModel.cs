/*
 * Copies unit settings in both directions between the system data owned by the main view model and
 * an editable settings model. The constructor registers itself as the static instance and takes
 * the main view model's system data, so MainViewModel.Instance must exist first. LoadSetting fills
 * the model from system data. On the way it turns two external audio flags into one OutputCh code,
 * derives UseNtp from CorrectType and splits the NTP address into four parts, and it then clears
 * the main view model's change flags. SaveSetting writes the model back, reversing the channel
 * mapping and rejoining the address with dots.
 */
using static System.Net.Mime.MediaTypeNames;
using System.Security.Cryptography;
using System.Text.Json;
using static System.Runtime.CompilerServices.RuntimeHelpers;


namespace DTDR_Next.vm
{
    /// <summary>
    /// Each construction overwrites the static Instance, so Instance always refers to the most
    /// recently created object.
    /// </summary>
    internal class UnitSettingViewModel
    {

        /// <summary>
        /// Main view model captured at construction; SaveSetting reads its SystemData afresh on
        /// every assignment rather than using _SysData.
        /// </summary>
        private MainViewModel _MainVM;

        /// <summary>
        /// Created once in the constructor and then only refilled by LoadSetting, so holders of
        /// this reference see later loads on the same object.
        /// </summary>
        public model.UnitSettingModel UnitModel;

        /// <summary>
        /// Reference taken once at construction and read by LoadSetting; if the main view model
        /// later replaces SystemData, loads still read this old object while saves write to the new
        /// one.
        /// </summary>
        model.SystemData _SysData;

        public static UnitSettingViewModel Instance { get; private set; }
        /// <summary>
        /// Instance is assigned before anything else, and MainViewModel.Instance must already be
        /// set or reading SystemData throws NullReferenceException.
        /// </summary>
        public UnitSettingViewModel()
        {
            Instance = this;
            _MainVM = MainViewModel.Instance;
            _SysData = _MainVM.SystemData;

            UnitModel = new model.UnitSettingModel();
          
        }
        /// <summary>
        /// ユニット設定の設定値を初期化
        /// </summary>
        public void LoadSetting()
        {
            // Plain one-to-one copies come first; only the output channel, the NTP flag and the
            // address below are transformed.
            UnitModel.InputOrder = _SysData.Priority;
            UnitModel.InputSignal = _SysData.Trigger;

            UnitModel.WaitAudio = _SysData.AmpWait;
            UnitModel.AfterMin = _SysData.AfterSyncMin;
            UnitModel.AfterSec = _SysData.AfterSyncSec;
            UnitModel.BlankInterval = _SysData.BlankInterval;
            UnitModel.OutputLv = _SysData.AudioLv;
            UnitModel.AudioPriority = _SysData.AudioPriorty;
            UnitModel.MixLv = _SysData.MixLv;
            UnitModel.FadeSec = _SysData.FadeTime;

            // The two flags become one code: both set gives 0, only channel 1 gives 1, only
            // channel 2 gives 2, neither gives 3. For example, Ch1 false and Ch2 true yields 2.
            if (_SysData.ExtAudioOutCh1 &&  _SysData.ExtAudioOutCh2)
            {
                UnitModel.OutputCh = 0;
            }
            else if (_SysData.ExtAudioOutCh1) { 
                UnitModel.OutputCh = 1;
            } 
            else if (_SysData.ExtAudioOutCh2) {
                UnitModel.OutputCh = 2;
            } 
            else {
                UnitModel.OutputCh = 3;
            }
            UnitModel.Brightness = _SysData.Bright;
            UnitModel.Backlight = _SysData.LightMode;

            UnitModel.AutoStart = _SysData.AutoStart;
            UnitModel.Backup = _SysData.Backup;

            // UseNtp is true only for correction type 3. CorrectType is also copied unchanged, so
            // the model keeps the exact code alongside the flag.
            if (_SysData.CorrectType == 3) { 
                UnitModel.UseNtp = true;
            } else
            {
                UnitModel.UseNtp = false;
            }

            UnitModel.CorrectType = _SysData.CorrectType;
            UnitModel.NtpInteval = _SysData.NtpSyncTime;
            // A null address is replaced in the system data itself, not only in the model, so
            // loading can change the stored settings.
            if (_SysData.NtpAddr == null)
            {
                _SysData.NtpAddr = "0.0.0.0";
            }
            // The address must split into at least four parts, or Addr[3] throws
            // IndexOutOfRangeException; parts beyond the fourth are ignored. A value with three
            // dots maps its parts in order to NtpAddr1 through NtpAddr4, and the default gives
            // four "0" parts.
            string[] Addr = _SysData.NtpAddr.Split('.');
            UnitModel.NtpAddr1 = Addr[0];
            UnitModel.NtpAddr2 = Addr[1];
            UnitModel.NtpAddr3 = Addr[2];
            UnitModel.NtpAddr4 = Addr[3];

            // Each name array must hold at least eight entries. Indices 0 to 7 map to suffixes 1
            // to 8, Sub1 maps to 11 to 18, and Sub2 maps to 21 to 28.
            UnitModel.CtrlName1 = _SysData.CtrlName[0];
            UnitModel.CtrlName2 = _SysData.CtrlName[1];
            UnitModel.CtrlName3 = _SysData.CtrlName[2];
            UnitModel.CtrlName4 = _SysData.CtrlName[3];
            UnitModel.CtrlName5 = _SysData.CtrlName[4];
            UnitModel.CtrlName6 = _SysData.CtrlName[5];
            UnitModel.CtrlName7 = _SysData.CtrlName[6];
            UnitModel.CtrlName8 = _SysData.CtrlName[7];

            UnitModel.CtrlName11 = _SysData.CtrlNameSub1[0];
            UnitModel.CtrlName12 = _SysData.CtrlNameSub1[1];
            UnitModel.CtrlName13 = _SysData.CtrlNameSub1[2];
            UnitModel.CtrlName14 = _SysData.CtrlNameSub1[3];
            UnitModel.CtrlName15 = _SysData.CtrlNameSub1[4];
            UnitModel.CtrlName16 = _SysData.CtrlNameSub1[5];
            UnitModel.CtrlName17 = _SysData.CtrlNameSub1[6];
            UnitModel.CtrlName18 = _SysData.CtrlNameSub1[7];

            UnitModel.CtrlName21 = _SysData.CtrlNameSub2[0];
            UnitModel.CtrlName22 = _SysData.CtrlNameSub2[1];
            UnitModel.CtrlName23 = _SysData.CtrlNameSub2[2];
            UnitModel.CtrlName24 = _SysData.CtrlNameSub2[3];
            UnitModel.CtrlName25 = _SysData.CtrlNameSub2[4];
            UnitModel.CtrlName26 = _SysData.CtrlNameSub2[5];
            UnitModel.CtrlName27 = _SysData.CtrlNameSub2[6];
            UnitModel.CtrlName28 = _SysData.CtrlNameSub2[7];

            // Terminal states use the same index-to-suffix mapping as the names: main 01 to 08,
            // Sub1 11 to 18, Sub2 21 to 28.
            UnitModel.OutputTerminal01 = _SysData.CtrlState[0];
            UnitModel.OutputTerminal02 = _SysData.CtrlState[1];
            UnitModel.OutputTerminal03 = _SysData.CtrlState[2];
            UnitModel.OutputTerminal04 = _SysData.CtrlState[3];
            UnitModel.OutputTerminal05 = _SysData.CtrlState[4];
            UnitModel.OutputTerminal06 = _SysData.CtrlState[5];
            UnitModel.OutputTerminal07 = _SysData.CtrlState[6];
            UnitModel.OutputTerminal08 = _SysData.CtrlState[7];

            UnitModel.OutputTerminal11 = _SysData.CtrlStateSub1[0];
            UnitModel.OutputTerminal12 = _SysData.CtrlStateSub1[1];
            UnitModel.OutputTerminal13 = _SysData.CtrlStateSub1[2];
            UnitModel.OutputTerminal14 = _SysData.CtrlStateSub1[3];
            UnitModel.OutputTerminal15 = _SysData.CtrlStateSub1[4];
            UnitModel.OutputTerminal16 = _SysData.CtrlStateSub1[5];
            UnitModel.OutputTerminal17 = _SysData.CtrlStateSub1[6];
            UnitModel.OutputTerminal18 = _SysData.CtrlStateSub1[7];

            UnitModel.OutputTerminal21 = _SysData.CtrlStateSub2[0];
            UnitModel.OutputTerminal22 = _SysData.CtrlStateSub2[1];
            UnitModel.OutputTerminal23 = _SysData.CtrlStateSub2[2];
            UnitModel.OutputTerminal24 = _SysData.CtrlStateSub2[3];
            UnitModel.OutputTerminal25 = _SysData.CtrlStateSub2[4];
            UnitModel.OutputTerminal26 = _SysData.CtrlStateSub2[5];
            UnitModel.OutputTerminal27 = _SysData.CtrlStateSub2[6];
            UnitModel.OutputTerminal28 = _SysData.CtrlStateSub2[7];

            UnitModel.OutputAudio1ch = _SysData.AudioOut1ch;
            UnitModel.OutputAudio2ch = _SysData.AudioOut2ch;

            // These run after every model assignment above, so both flags end false whatever was
            // set during the copy.
            vm.MainViewModel.Instance.ChangeSysFlg = false;
            vm.MainViewModel.Instance.ChangeProjFlg = false;
        }
        /// <summary>
        /// ユニット設定の設定値を保存
        /// </summary>
        public void SaveSetting()
        {
            // Every write goes through _MainVM.SystemData rather than _SysData, so it targets
            // whatever object the main view model holds when saving.
            _MainVM.SystemData.Priority = UnitModel.InputOrder;
            _MainVM.SystemData.Trigger = UnitModel.InputSignal;

            // The index mapping mirrors LoadSetting exactly, so a load followed by a save leaves
            // these arrays unchanged.
            _MainVM.SystemData.CtrlState[0] = UnitModel.OutputTerminal01;
            _MainVM.SystemData.CtrlState[1] = UnitModel.OutputTerminal02;
            _MainVM.SystemData.CtrlState[2] = UnitModel.OutputTerminal03;
            _MainVM.SystemData.CtrlState[3] = UnitModel.OutputTerminal04;
            _MainVM.SystemData.CtrlState[4] = UnitModel.OutputTerminal05;
            _MainVM.SystemData.CtrlState[5] = UnitModel.OutputTerminal06;
            _MainVM.SystemData.CtrlState[6] = UnitModel.OutputTerminal07;
            _MainVM.SystemData.CtrlState[7] = UnitModel.OutputTerminal08;

            _MainVM.SystemData.CtrlStateSub1[0] = UnitModel.OutputTerminal11;
            _MainVM.SystemData.CtrlStateSub1[1] = UnitModel.OutputTerminal12;
            _MainVM.SystemData.CtrlStateSub1[2] = UnitModel.OutputTerminal13;
            _MainVM.SystemData.CtrlStateSub1[3] = UnitModel.OutputTerminal14;
            _MainVM.SystemData.CtrlStateSub1[4] = UnitModel.OutputTerminal15;
            _MainVM.SystemData.CtrlStateSub1[5] = UnitModel.OutputTerminal16;
            _MainVM.SystemData.CtrlStateSub1[6] = UnitModel.OutputTerminal17;
            _MainVM.SystemData.CtrlStateSub1[7] = UnitModel.OutputTerminal18;

            _MainVM.SystemData.CtrlStateSub2[0] = UnitModel.OutputTerminal21;
            _MainVM.SystemData.CtrlStateSub2[1] = UnitModel.OutputTerminal22;
            _MainVM.SystemData.CtrlStateSub2[2] = UnitModel.OutputTerminal23;
            _MainVM.SystemData.CtrlStateSub2[3] = UnitModel.OutputTerminal24;
            _MainVM.SystemData.CtrlStateSub2[4] = UnitModel.OutputTerminal25;
            _MainVM.SystemData.CtrlStateSub2[5] = UnitModel.OutputTerminal26;
            _MainVM.SystemData.CtrlStateSub2[6] = UnitModel.OutputTerminal27;
            _MainVM.SystemData.CtrlStateSub2[7] = UnitModel.OutputTerminal28;

            _MainVM.SystemData.CtrlName[0] = UnitModel.CtrlName1;
            _MainVM.SystemData.CtrlName[1] = UnitModel.CtrlName2;
            _MainVM.SystemData.CtrlName[2] = UnitModel.CtrlName3;
            _MainVM.SystemData.CtrlName[3] = UnitModel.CtrlName4;
            _MainVM.SystemData.CtrlName[4] = UnitModel.CtrlName5;
            _MainVM.SystemData.CtrlName[5] = UnitModel.CtrlName6;
            _MainVM.SystemData.CtrlName[6] = UnitModel.CtrlName7;
            _MainVM.SystemData.CtrlName[7] = UnitModel.CtrlName8;

            _MainVM.SystemData.CtrlNameSub1[0] = UnitModel.CtrlName11;
            _MainVM.SystemData.CtrlNameSub1[1] = UnitModel.CtrlName12;
            _MainVM.SystemData.CtrlNameSub1[2] = UnitModel.CtrlName13;
            _MainVM.SystemData.CtrlNameSub1[3] = UnitModel.CtrlName14;
            _MainVM.SystemData.CtrlNameSub1[4] = UnitModel.CtrlName15;
            _MainVM.SystemData.CtrlNameSub1[5] = UnitModel.CtrlName16;
            _MainVM.SystemData.CtrlNameSub1[6] = UnitModel.CtrlName17;
            _MainVM.SystemData.CtrlNameSub1[7] = UnitModel.CtrlName18;

            _MainVM.SystemData.CtrlNameSub2[0] = UnitModel.CtrlName21;
            _MainVM.SystemData.CtrlNameSub2[1] = UnitModel.CtrlName22;
            _MainVM.SystemData.CtrlNameSub2[2] = UnitModel.CtrlName23;
            _MainVM.SystemData.CtrlNameSub2[3] = UnitModel.CtrlName24;
            _MainVM.SystemData.CtrlNameSub2[4] = UnitModel.CtrlName25;
            _MainVM.SystemData.CtrlNameSub2[5] = UnitModel.CtrlName26;
            _MainVM.SystemData.CtrlNameSub2[6] = UnitModel.CtrlName27;
            _MainVM.SystemData.CtrlNameSub2[7] = UnitModel.CtrlName28;

            _MainVM.SystemData.AmpWait = UnitModel.WaitAudio;
            _MainVM.SystemData.AfterSyncMin = UnitModel.AfterMin;
            _MainVM.SystemData.AfterSyncSec = UnitModel.AfterSec;
            _MainVM.SystemData.BlankInterval = UnitModel.BlankInterval;
            _MainVM.SystemData.AudioLv = UnitModel.OutputLv;

            // This reverses the OutputCh mapping from LoadSetting. Any value other than 0, 1 or 2,
            // including 3 or an out-of-range number, clears both flags. For example, 1 gives Ch1
            // true and Ch2 false.
            if (UnitModel.OutputCh == 0) { 
                _MainVM.SystemData.ExtAudioOutCh1 = true;
                _MainVM.SystemData.ExtAudioOutCh2 = true;
            }
            else if (UnitModel.OutputCh == 1) { 
                _MainVM.SystemData.ExtAudioOutCh1 = true;
                _MainVM.SystemData.ExtAudioOutCh2 = false;
            } 
            else if (UnitModel.OutputCh == 2) { 
                _MainVM.SystemData.ExtAudioOutCh1 = false;
                _MainVM.SystemData.ExtAudioOutCh2 = true;
            } 
            else {
                _MainVM.SystemData.ExtAudioOutCh1 = false;
                _MainVM.SystemData.ExtAudioOutCh2 = false;
            }
            // These per-channel audio values are saved separately from the external output flags
            // above; neither depends on the other here.
            _MainVM.SystemData.AudioOut1ch = UnitModel.OutputAudio1ch;
            _MainVM.SystemData.AudioOut2ch = UnitModel.OutputAudio2ch;

            _MainVM.SystemData.AudioPriorty = UnitModel.AudioPriority;
            _MainVM.SystemData.MixLv = UnitModel.MixLv;
            _MainVM.SystemData.FadeTime = UnitModel.FadeSec;

            _MainVM.SystemData.Bright = UnitModel.Brightness;
            _MainVM.SystemData.LightMode = UnitModel.Backlight;

            _MainVM.SystemData.AutoStart = UnitModel.AutoStart;
            _MainVM.SystemData.Backup = UnitModel.Backup;

            // UseNtp is not written back, so the stored NTP choice comes only from CorrectType. A
            // model with UseNtp true but CorrectType other than 3 saves as non-NTP.
            _MainVM.SystemData.CorrectType = UnitModel.CorrectType;
            _MainVM.SystemData.NtpSyncTime = UnitModel.NtpInteval;
            // The parts are joined without validation. An empty part yields adjacent dots, which
            // the next LoadSetting split still reads as four parts, but a part containing a dot
            // shifts the split, and only the first four pieces are read back.
            _MainVM.SystemData.NtpAddr = UnitModel.NtpAddr1 + "." + UnitModel.NtpAddr2 + "." + UnitModel.NtpAddr3 + "." + UnitModel.NtpAddr4;  
        }
    }
}
