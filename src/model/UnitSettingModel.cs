/*
 * Holds a unit's system settings as bindable properties: NTP address parts and interval,
 * correction type, brightness, backlight, audio output and mixing, input order and signal, and
 * three groups of eight control names with matching output-terminal switches. Each setter that
 * stores a value raises PropertyChanged through NotifyPropertyChanged and then sets ChangeSysFlg
 * on the shared MainViewModel.Instance, so any edit marks the system settings as changed there.
 * The control-name setters filter input through CharacterCode and drop values it rejects,
 * CorrectType drives UseNtp, and InputOrder calls the ViewSideAction hook. The constructor assigns
 * through these setters, so creating an instance already touches MainViewModel.Instance and leaves
 * ChangeSysFlg set.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using System.Windows.Forms;

namespace DTDR_Next.model
{
    /// <summary>
    /// Most setters store unconditionally, so assigning an unchanged value still raises
    /// PropertyChanged and sets ChangeSysFlg. Only InputOrder skips equal values, and the CtrlName
    /// setters skip values CharacterCode rejects. The model keeps no reference to MainViewModel and
    /// reads the static Instance on every write, so Instance must be usable before any property is
    /// set, the constructor included.
    /// </summary>
    internal class UnitSettingModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged with the given name, which defaults to the empty string. Every
        /// setter here calls it without an argument, so each event carries that default rather than
        /// the setter's own property name, and a listener cannot tell from the arguments which
        /// property changed. With no subscribers, the null check makes the call do nothing.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Null until a listener subscribes; NotifyPropertyChanged checks for this before raising.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Assignments go through the public setters, so each one runs that setter's filtering and
        /// sets ChangeSysFlg on MainViewModel.Instance. PropertyChanged is also raised, but no
        /// listener can be attached yet, so nobody receives it.
        /// </summary>
        public UnitSettingModel() {
            // Control names start empty. If CheckMojiCode rejects the filtered empty string, the
            // backing field is never assigned and the property reads null instead.
            this.CtrlName1 = new String("");
            this.CtrlName2 = new String("");
            this.CtrlName3 = new String("");
            this.CtrlName4 = new String("");
            this.CtrlName5 = new String("");
            this.CtrlName6 = new String("");
            this.CtrlName7 = new String("");
            this.CtrlName8 = new String("");
            this.CtrlName11 = new String("");
            this.CtrlName12 = new String("");
            this.CtrlName13 = new String("");
            this.CtrlName14 = new String("");
            this.CtrlName15 = new String("");
            this.CtrlName16 = new String("");
            this.CtrlName17 = new String("");
            this.CtrlName18 = new String("");
            this.CtrlName21 = new String("");
            this.CtrlName22 = new String("");
            this.CtrlName23 = new String("");
            this.CtrlName24 = new String("");
            this.CtrlName25 = new String("");
            this.CtrlName26 = new String("");
            this.CtrlName27 = new String("");
            this.CtrlName28 = new String("");

            // The four NTP address parts start as the text "0". Their setters accept any string
            // without parsing it, so a null or non-numeric part can be stored later.
            this.NtpAddr1 = new String("0");
            this.NtpAddr2 = new String("0");
            this.NtpAddr3 = new String("0");
            this.NtpAddr4 = new String("0");

            // Brightness choices run from 30 to 100 in steps of 1, giving 71 entries. For example,
            // i = 45 adds an entry pairing 45 with the label "45%". The list is built once here,
            // and nothing in this class rebuilds it.
            this.BrightnessList = new List<NameList>();
            for (int i = 30; i <= 100; i++)
            {
                BrightnessList.Add(new NameList(i, i.ToString() + "%"));
            }
        }
        /// <summary>
        /// The setter can replace the whole list, but no PropertyChanged is raised when it does.
        /// Brightness is a separate int and is never looked up in these entries.
        /// </summary>
        public List<NameList> BrightnessList { get; set; }

        /// <summary>
        /// Equal values still set ChangeSysFlg.
        /// </summary>
        private String _NtpAddr1;
        /// <summary>
        /// One of four parts stored as free text, with no parsing or range check. Each part is set
        /// on its own, so a full address change produces four separate events and four flag writes.
        /// </summary>
        public String NtpAddr1
        {
            get { return _NtpAddr1; }
            set
            {
                _NtpAddr1 = value;
                NotifyPropertyChanged();
                // The flag is written after the event is raised, so a PropertyChanged handler that
                // reads ChangeSysFlg sees the value from before this write.
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private String _NtpAddr2;
        /// <summary>
        /// Behaves like NtpAddr1: there is no equality guard, so re-entering the same part still
        /// raises the event and sets the flag.
        /// </summary>
        public String NtpAddr2
        {
            get { return _NtpAddr2; }
            set
            {
                _NtpAddr2 = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        private String _NtpAddr3;
        public String NtpAddr3
        {
            get { return _NtpAddr3; }
            set
            {
                _NtpAddr3 = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        private String _NtpAddr4;
        public String NtpAddr4
        {
            get { return _NtpAddr4; }
            set
            {
                _NtpAddr4 = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        private int _CorrectType;
        /// <summary>
        /// Only a real change re-derives UseNtp: value 3 turns it on, and any other value turns it
        /// off. For example, going from 3 to 1 clears UseNtp. Re-assigning the current value skips
        /// that step, so a UseNtp value set directly in between survives, yet the event and
        /// ChangeSysFlg still fire.
        /// </summary>
        public int CorrectType
        {
            get { return _CorrectType; }
            set {
                if(_CorrectType!=value)
                {
                    // UseNtp is assigned through its property, so it raises its own event and sets
                    // ChangeSysFlg before CorrectType is stored. A UseNtp listener that reads
                    // CorrectType at that moment still gets the old type.
                    if(value==3)
                    {
                        this.UseNtp = true;
                    }
                    else
                    {
                        // Any value other than 3, including negative or unlisted numbers, counts
                        // as not using NTP.
                        this.UseNtp =false;
                    }
                }
                // Stored after the UseNtp update. Because the field starts at 0, a first
                // assignment of 0 leaves UseNtp false and only raises the event and sets the flag.
                _CorrectType = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _NtpInteval;
        /// <summary>
        /// Stores any int, including zero or negative values; no unit or range is enforced here.
        /// </summary>
        public int NtpInteval
        {
            get { return _NtpInteval; }
            set {
                _NtpInteval = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _UseNtp;
        /// <summary>
        /// Writable on its own, so it need not match CorrectType; the next actual change of
        /// CorrectType overwrites it.
        /// </summary>
        public bool UseNtp
        {
            get { return _UseNtp; }
            set {
                _UseNtp = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _Backup;
        /// <summary>
        /// Like the other int settings, stored exactly as given, with no range check.
        /// </summary>
        public int Backup
        {
            get { return _Backup; }
            set { 
                _Backup = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _Brightness;
        /// <summary>
        /// Holds the raw number, not a BrightnessList entry. Values outside 30 to 100 are stored
        /// unchanged, because the setter never consults the list.
        /// </summary>
        public int Brightness
        {
            get { return _Brightness; }
            set { 
                _Brightness = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _AutoStart;
        /// <summary>
        /// AutoStart, Backlight, FadeSec, MixLv and AudioPriority all follow the same store,
        /// notify, flag sequence with no equality or range check, so writing the current value
        /// again still marks the settings changed.
        /// </summary>
        public int AutoStart
        {
            get { return _AutoStart; }
            set {
                _AutoStart = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _Backlight;
        public int Backlight
        {
            get { return _Backlight; }
            set { 
                _Backlight = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _FadeSec;
        public int FadeSec
        {
            get { return _FadeSec; }
            set { 
                _FadeSec = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        private int _MixLv;
        public int MixLv
        {
            get { return _MixLv; }
            set { 
                _MixLv = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        private int _AudioPriority;
        public int AudioPriority
        {
            get { return _AudioPriority; }
            set { 
                _AudioPriority = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputAudio1ch;
        /// <summary>
        /// OutputAudio1ch and OutputAudio2ch are independent flags. Nothing here ties them to
        /// OutputCh, so both, either or neither can be true whatever OutputCh holds.
        /// </summary>
        public bool OutputAudio1ch
        {
            get { return _OutputAudio1ch; }
            set
            {
                _OutputAudio1ch = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputAudio2ch;
        public bool OutputAudio2ch
        {
            get { return _OutputAudio2ch; }
            set
            {
                _OutputAudio2ch = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _OutputCh;
        /// <summary>
        /// Stored as a bare int; no relation to the two channel flags above is checked or updated
        /// when it changes.
        /// </summary>
        public int OutputCh
        {
            get { return _OutputCh; }
            set
            {
                _OutputCh = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _OutputLv;
        /// <summary>
        /// Stored as given; zero and negative numbers pass through the same as any other value.
        /// </summary>
        public int OutputLv
        {
            get { return _OutputLv; }
            set {
                _OutputLv = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _BlankInterval;
        /// <summary>
        /// BlankInterval, WaitAudio, AfterMin and AfterSec are stored as separate ints. AfterSec is
        /// not folded into AfterMin, so 90 stays 90 rather than becoming one minute and thirty.
        /// </summary>
        public int BlankInterval
        {
            get { return _BlankInterval; }
            set { 
                _BlankInterval = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _WaitAudio;
        public int WaitAudio
        {
            get { return _WaitAudio; }
            set { 
                _WaitAudio = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _AfterMin;
        public int AfterMin
        {
            get { return _AfterMin; }
            set { 
                _AfterMin = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _AfterSec;
        public int AfterSec
        {
            get { return _AfterSec; }
            set { 
                _AfterSec = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private int _InputOrder;
        /// <summary>
        /// The only setter with a full equality guard. An unchanged value raises no event, skips
        /// ViewSideAction and leaves ChangeSysFlg alone. Because the field starts at 0, assigning 0
        /// before any other value does nothing at all.
        /// </summary>
        public int InputOrder
        {
            get { return _InputOrder; }
            set {
                if (_InputOrder != value)
                {
                    _InputOrder = value;
                    NotifyPropertyChanged();
                    // The hook runs after the new order is stored and announced, so it reads the
                    // new InputOrder. When no hook is set, the null-conditional call is skipped.
                    // If the hook throws, the ChangeSysFlg line after it is not reached.
                    ViewSideAction?.Invoke();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        /// <summary>
        /// Optional callback that InputOrder runs on each actual change and that nothing else here
        /// invokes. It is a plain property rather than an event, so assigning a new callback
        /// replaces the previous one.
        /// </summary>
        public Action ViewSideAction { get; set; }
        private int _InputSignal;
        /// <summary>
        /// Unlike InputOrder, this stores, notifies and flags even when the value is unchanged, and
        /// it does not call ViewSideAction.
        /// </summary>
        public int InputSignal
        {
            get { return _InputSignal; }
            set { 
                _InputSignal = value;
                NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        private String _CtrlName1;
        /// <summary>
        /// The incoming text goes through CheckMojiLength with the limit 10, and the result
        /// replaces the stored name only when CheckMojiCode accepts it. A rejected value is dropped
        /// with no event and no flag, so the property keeps its previous text.
        /// </summary>
        public String CtrlName1
        {
            get { return _CtrlName1; }
            set {
                // The length step runs first, so CheckMojiCode judges the text CheckMojiLength
                // returns, not the raw input. That returned text is also what gets stored.
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if(DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName1 = Temp;
                    NotifyPropertyChanged();
                    // Only an accepted name marks the settings changed; a rejected one leaves
                    // ChangeSysFlg as it was.
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName2;
        /// <summary>
        /// Uses the same filter and limit of 10 as CtrlName1. Each slot is checked on its own, so
        /// the same name can be stored in several slots.
        /// </summary>
        public String CtrlName2
        {
            get { return _CtrlName2; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName2 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName3;
        public String CtrlName3
        {
            get { return _CtrlName3; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName3 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName4;
        public String CtrlName4
        {
            get { return _CtrlName4; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName4 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName5;
        public String CtrlName5
        {
            get { return _CtrlName5; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName5 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName6;
        public String CtrlName6
        {
            get { return _CtrlName6; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName6 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName7;
        public String CtrlName7
        {
            get { return _CtrlName7; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName7 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName8;
        public String CtrlName8
        {
            get { return _CtrlName8; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName8 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }

        /// <summary>
        /// The second group of eight names, 11 to 18, uses the identical filter and limit. No name
        /// property exists for slots 9, 10, 19 or 20.
        /// </summary>
        private String _CtrlName11;
        public String CtrlName11
        {
            get { return _CtrlName11; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName11 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName12;
        public String CtrlName12
        {
            get { return _CtrlName12; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName12 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName13;
        public String CtrlName13
        {
            get { return _CtrlName13; }
            set { 
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName13 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName14;
        public String CtrlName14
        {
            get { return _CtrlName14; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName14 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName15;
        public String CtrlName15
        {
            get { return _CtrlName15; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName15 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName16;
        public String CtrlName16
        {
            get { return _CtrlName16; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName16 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName17;
        public String CtrlName17
        {
            get { return _CtrlName17; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName17 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName18;
        public String CtrlName18
        {
            get { return _CtrlName18; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName18 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }

        /// <summary>
        /// The third group, 21 to 28, uses the same filter. Together with the two groups above,
        /// this gives 24 name slots, matching the 24 OutputTerminal switches below.
        /// </summary>
        private String _CtrlName21;
        public String CtrlName21
        {
            get { return _CtrlName21; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName21 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName22;
        public String CtrlName22
        {
            get { return _CtrlName22; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName22 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName23;
        public String CtrlName23
        {
            get { return _CtrlName23; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName23 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName24;
        public String CtrlName24
        {
            get { return _CtrlName24; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName24 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }

        private String _CtrlName25;
        public String CtrlName25
        {
            get { return _CtrlName25; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName25 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName26;
        public String CtrlName26
        {
            get { return _CtrlName26; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName26 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName27;
        public String CtrlName27
        {
            get { return _CtrlName27; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName27 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private String _CtrlName28;
        /// <summary>
        /// The last name slot. Like the others, it passes a null input straight to CheckMojiLength,
        /// so that method's handling of null decides what this setter does.
        /// </summary>
        public String CtrlName28
        {
            get { return _CtrlName28; }
            set {
                String Temp = DTDR_Next.utl.CharacterCode.CheckMojiLength(value, 10);
                if (DTDR_Next.utl.CharacterCode.CheckMojiCode(Temp))
                {
                    _CtrlName28 = Temp;
                    NotifyPropertyChanged();
                    DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
                }
            }
        }
        private bool _OutputTerminal01;
        /// <summary>
        /// One switch per name slot, numbered in the same three groups of eight: 01 to 08, 11 to 18
        /// and 21 to 28. Each setter stores unconditionally. The this-qualified member access
        /// behaves the same as the unqualified form used elsewhere in the class.
        /// </summary>
        public bool OutputTerminal01
        {
            get { return this._OutputTerminal01; }
            set {
                this._OutputTerminal01 = value;
                // Raised before ChangeSysFlg is set, as in every other setter, so an event handler
                // sees the flag as it was before this write.
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal02;
        public bool OutputTerminal02
        {
            get { return this._OutputTerminal02; }
            set { 
                this._OutputTerminal02 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal03; 
        public bool OutputTerminal03
        {
            get { return this._OutputTerminal03; }
            set { 
                this._OutputTerminal03 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal04;
        public bool OutputTerminal04
        {
            get { return this._OutputTerminal04; }
            set {
                this._OutputTerminal04 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal05;
        public bool OutputTerminal05
        {
            get { return this._OutputTerminal05; }
            set { 
                this._OutputTerminal05 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal06;
        public bool OutputTerminal06
        {
            get { return this._OutputTerminal06; }
            set { 
                this._OutputTerminal06 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal07;
        public bool OutputTerminal07
        {
            get { return this._OutputTerminal07; }
            set {
                this._OutputTerminal07 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal08;
        public bool OutputTerminal08
        {
            get { return this._OutputTerminal08; }
            set { 
                this._OutputTerminal08 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        /// <summary>
        /// The second group of terminal switches. They are independent of each other, so turning
        /// one on leaves the rest as they were.
        /// </summary>
        private bool _OutputTerminal11;
        public bool OutputTerminal11
        {
            get { return this._OutputTerminal11; }
            set { 
                this._OutputTerminal11 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal12;
        public bool OutputTerminal12
        {
            get { return this._OutputTerminal12; }
            set { 
                this._OutputTerminal12 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal13;
        public bool OutputTerminal13
        {
            get { return this._OutputTerminal13; }
            set { 
                this._OutputTerminal13 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal14;
        public bool OutputTerminal14
        {
            get { return this._OutputTerminal14; }
            set { 
                this._OutputTerminal14 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal15; 
        public bool OutputTerminal15
        {
            get { return this._OutputTerminal15; }
            set { 
                this._OutputTerminal15 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal16;
        public bool OutputTerminal16
        {
            get { return this._OutputTerminal16; }
            set { 
                this._OutputTerminal16 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal17; 
        public bool OutputTerminal17
        {
            get { return this._OutputTerminal17; }
            set { 
                this._OutputTerminal17 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal18;
        public bool OutputTerminal18
        {
            get { return this._OutputTerminal18; }
            set {
                this._OutputTerminal18 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }

        /// <summary>
        /// The third group. These switches have no link to the matching CtrlName, so a terminal can
        /// be on while its name is empty or null.
        /// </summary>
        private bool _OutputTerminal21;
        public bool OutputTerminal21
        {
            get { return this._OutputTerminal21; }
            set {
                this._OutputTerminal21 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal22;
        public bool OutputTerminal22
        {
            get { return this._OutputTerminal22; }
            set {
                this._OutputTerminal22 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal23;
        public bool OutputTerminal23
        {
            get { return this._OutputTerminal23; }
            set {
                this._OutputTerminal23 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal24;
        public bool OutputTerminal24
        {
            get { return this._OutputTerminal24; }
            set {
                this._OutputTerminal24 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal25;
        public bool OutputTerminal25
        {
            get { return this._OutputTerminal25; }
            set {
                this._OutputTerminal25 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal26;
        public bool OutputTerminal26
        {
            get { return this._OutputTerminal26; }
            set {
                this._OutputTerminal26 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal27;
        public bool OutputTerminal27
        {
            get { return this._OutputTerminal27; }
            set {
                this._OutputTerminal27 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
        private bool _OutputTerminal28;
        /// <summary>
        /// The last switch. As with every unguarded setter, writing false over false still raises
        /// the event and sets ChangeSysFlg.
        /// </summary>
        public bool OutputTerminal28
        {
            get { return this._OutputTerminal28; }
            set {
                this._OutputTerminal28 = value;
                this.NotifyPropertyChanged();
                DTDR_Next.vm.MainViewModel.Instance.ChangeSysFlg = true;
            }
        }
    }
}
