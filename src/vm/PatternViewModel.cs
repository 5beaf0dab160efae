/*
 * Holds the state that a pattern editing page binds to: channel disable flags, zoom, time options,
 * the pattern name and 24 control output names in three banks of eight, most of them raising
 * change notifications. Shared data is reached through the MainViewModel captured when the object
 * is built, so MainViewModel.Instance must exist first, and the object publishes itself through
 * the static Instance. LoadCtrlOutName copies the output names from system data into the banks.
 * LoadAudioNameAndLength fills display names and lengths into the audio steps of one daily
 * pattern, asking AudioFileViewModel about single files and MainViewModel about playlists.
 * CheckStepCorrect validates a pattern and shows a modal error for the first problem it finds,
 * while ChangeConfirm forwards to a callback the view registers.
 */
using DTDR_Next.model;
using DTDR_Next.view.page;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Transactions;
using System.Windows;

namespace DTDR_Next.vm
{
    internal class PatternViewModel : INotifyPropertyChanged
    {

       /// <summary>
       /// Taken from MainViewModel.Instance once in the constructor; if that instance is replaced
       /// later, this field still points at the old one.
       /// </summary>
       MainViewModel _MainVM;
        private bool _Disable1ch = false;
        private bool _Disable2ch = false;

        /// <summary>
        /// Backing fields for the bindable settings below; each is written only through its
        /// property so that the change event fires.
        /// </summary>
        private int _ZoomParam;
        private bool _EditOutputEnable;
        private bool _SyncEndTime;
        private int _TimeSelect = 0;
        private bool _UseDefaultOutput;

        private string _PtnName;

        /// <summary>
        /// First bank of control output names, filled by LoadCtrlOutName from SystemData.CtrlName
        /// indices 0 to 7.
        /// </summary>
        private string _OutputName01;
        private string _OutputName02;
        private string _OutputName03;
        private string _OutputName04;
        private string _OutputName05;
        private string _OutputName06;
        private string _OutputName07;
        private string _OutputName08;

        /// <summary>
        /// Second bank, filled from SystemData.CtrlNameSub1 indices 0 to 7.
        /// </summary>
        private string _OutputName11;
        private string _OutputName12;
        private string _OutputName13;
        private string _OutputName14;
        private string _OutputName15;
        private string _OutputName16;
        private string _OutputName17;
        private string _OutputName18;

        /// <summary>
        /// Third bank, filled from SystemData.CtrlNameSub2 indices 0 to 7.
        /// </summary>
        private string _OutputName21;
        private string _OutputName22;
        private string _OutputName23;
        private string _OutputName24;
        private string _OutputName25;
        private string _OutputName26;
        private string _OutputName27;
        private string _OutputName28;

        /// <summary>
        /// Backing field for EditStepNo, whose setter raises no change event.
        /// </summary>
        private int _EditStepNo;
              


        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Every setter calls this without an argument, so the event carries an empty property
        /// name, which under the INotifyPropertyChanged convention tells bound views that all of
        /// their properties may have changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            // Checking for null first avoids a NullReferenceException when no view has subscribed
            // yet.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Set by each constructor call, so it refers to the most recently built instance and stays
        /// null until one is built.
        /// </summary>
        public static PatternViewModel Instance {
           
            get;
            private set;
        }

        /// <summary>
        /// These lists are plain auto-properties: assigning a new list raises no change event, so a
        /// bound view does not pick up the new list by itself.
        /// </summary>
        public List<NameList> ChimeFileList { get; set; }

        public List<NameList> ChimePlaylist { get; set; }

        public List<NameList> AnnounceFileList { get; set; }

        public List<NameList> BgmFileList { get; set; }

        public List<NameList> BgmPlaylist { get; set; }


        /// <summary>
        /// Registers this object as the shared instance before capturing the main view model, so
        /// any code that reaches Instance afterwards finds _MainVM already set.
        /// </summary>
        public PatternViewModel() {
            Instance = this;
            _MainVM = MainViewModel.Instance;

        }


        /// <summary>
        /// Like SelectOutput, IntervalSec and IntervalMin, this auto-property raises no change
        /// event when it is assigned.
        /// </summary>
        public int PatternMultiOutput { get; set; } = 0;

        public int SelectOutput { get; set; } = 0;



        /// <summary>
        /// Setting this flag raises the change event so that bound controls re-evaluate; Disable2ch
        /// behaves the same way for the second channel.
        /// </summary>
        public bool Disable1ch
        {
            get { return _Disable1ch; }
            set
            {
                _Disable1ch = value;
                NotifyPropertyChanged();
            }
        }

        public bool Disable2ch
        {
            get { return _Disable2ch; }
            set
            {
                _Disable2ch = value;
                NotifyPropertyChanged();
            }
        }

        public int ZoomParam
        {
            get { return _ZoomParam; }
            set
            {
                _ZoomParam = value;
                NotifyPropertyChanged();
            }
        }

        public bool EditOutputEnable
        {
            get { return _EditOutputEnable; }
            set
            {
                _EditOutputEnable = value;
                NotifyPropertyChanged();
            }
        }

        public bool SyncEndTime
        {
            get { return _SyncEndTime; }
            set
            {
                _SyncEndTime = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Starts at 0 because its backing field is initialised to 0, and it notifies bound views
        /// on every assignment, even when the value is unchanged.
        /// </summary>
        public int TimeSelect
        {
            get { return _TimeSelect; }
            set
            {
                _TimeSelect = value;
                NotifyPropertyChanged();
            }
        }

        public int IntervalSec { get; set; } = 0;
        public int IntervalMin { get; set; } = 0;

        public bool UseDefaultOutput
        {
            get { return _UseDefaultOutput; }
            set
            {
                _UseDefaultOutput = value;
                NotifyPropertyChanged();
            }
        }



        /// <summary>
        /// Does nothing unless the view has assigned ViewsideActionMOutput; otherwise it runs that
        /// callback synchronously on the calling thread.
        /// </summary>
        public void ChangeConfirm(int id)
        {
            if(ViewsideActionMOutput!=null) ViewsideActionMOutput();

        }



        /// <summary>
        /// Pattern name shown in the editor; like every OutputName property below, each assignment
        /// raises the change event.
        /// </summary>
        public string PtnName
        {
            get
            {
                return _PtnName;
            }
            set
            {
                _PtnName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Output names 01 to 08 form the first bank, 11 to 18 the second and 21 to 28 the third;
        /// the tens digit selects the bank and the units digit gives the position, which is one
        /// more than the source array index.
        /// </summary>
        public string OutputName01
        {
            get
            {
                return _OutputName01;
            }
            set
            {
                _OutputName01 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName02
        {
            get
            {
                return _OutputName02;
            }
            set
            {
               
                _OutputName02 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName03
        {
            get
            {
                return _OutputName03;
            }
            set
            {
                _OutputName03 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName04
        {
            get
            {
                return _OutputName04;
            }
            set
            {

                _OutputName04 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName05
        {
            get
            {
                return _OutputName05;
            }
            set
            {
                _OutputName05 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName06
        {
            get
            {
                return _OutputName06;
            }
            set
            {

                _OutputName06 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName07
        {
            get
            {
                return _OutputName07;
            }
            set
            {
                _OutputName07 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName08
        {
            get
            {
                return _OutputName08;
            }
            set
            {

                _OutputName08 = value;
                NotifyPropertyChanged();
            }
        }

        public string OutputName11
        {
            get
            {
                return _OutputName11;
            }
            set
            {
                _OutputName11 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName12
        {
            get
            {
                return _OutputName12;
            }
            set
            {

                _OutputName12 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName13
        {
            get
            {
                return _OutputName13;
            }
            set
            {
                _OutputName13 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName14
        {
            get
            {
                return _OutputName14;
            }
            set
            {

                _OutputName14 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName15
        {
            get
            {
                return _OutputName15;
            }
            set
            {
                _OutputName15 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName16
        {
            get
            {
                return _OutputName16;
            }
            set
            {

                _OutputName16 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName17
        {
            get
            {
                return _OutputName17;
            }
            set
            {
                _OutputName17 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName18
        {
            get
            {
                return _OutputName18;
            }
            set
            {

                _OutputName18 = value;
                NotifyPropertyChanged();
            }
        }

        public string OutputName21
        {
            get
            {
                return _OutputName21;
            }
            set
            {
                _OutputName21 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName22
        {
            get
            {
                return _OutputName22;
            }
            set
            {

                _OutputName22 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName23
        {
            get
            {
                return _OutputName23;
            }
            set
            {
                _OutputName23 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName24
        {
            get
            {
                return _OutputName24;
            }
            set
            {

                _OutputName24 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName25
        {
            get
            {
                return _OutputName25;
            }
            set
            {
                _OutputName25 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName26
        {
            get
            {
                return _OutputName26;
            }
            set
            {

                _OutputName26 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName27
        {
            get
            {
                return _OutputName27;
            }
            set
            {
                _OutputName27 = value;
                NotifyPropertyChanged();
            }
        }
        public string OutputName28
        {
            get
            {
                return _OutputName28;
            }
            set
            {

                _OutputName28 = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The setter stores the value without raising a change event, so a bound view will not
        /// refresh when only this property changes.
        /// </summary>
        public int EditStepNo
        {
            get { return _EditStepNo; }
            set 
            {
                _EditStepNo = value;
            }
        }

        /// <summary>
        /// Callbacks the view assigns so that the view model can trigger view work; both stay null
        /// until the view sets them.
        /// </summary>
        public Action ViewsideAction { get; set; }
        public Action ViewsideActionMOutput { get; set; }
        /// <summary>
        /// Makes 24 assignments, each raising its own change event, and reads index 7 of all three
        /// arrays, so each array needs at least eight entries or an IndexOutOfRangeException is
        /// thrown partway through.
        /// </summary>
        public void LoadCtrlOutName()
        {
           

            OutputName01 = _MainVM.SystemData.CtrlName[0];
            OutputName02 = _MainVM.SystemData.CtrlName[1];
            OutputName03 = _MainVM.SystemData.CtrlName[2];
            OutputName04 = _MainVM.SystemData.CtrlName[3];
            OutputName05 = _MainVM.SystemData.CtrlName[4];
            OutputName06 = _MainVM.SystemData.CtrlName[5];
            OutputName07 = _MainVM.SystemData.CtrlName[6];
            OutputName08 = _MainVM.SystemData.CtrlName[7];
            // The second bank starts here and reads from CtrlNameSub1, so its first four entries,
            // for example, go to OutputName11 through OutputName14.
            OutputName11 = _MainVM.SystemData.CtrlNameSub1[0];
            OutputName12 = _MainVM.SystemData.CtrlNameSub1[1];
            OutputName13 = _MainVM.SystemData.CtrlNameSub1[2];
            OutputName14 = _MainVM.SystemData.CtrlNameSub1[3];
            OutputName15 = _MainVM.SystemData.CtrlNameSub1[4];
            OutputName16 = _MainVM.SystemData.CtrlNameSub1[5];
            OutputName17 = _MainVM.SystemData.CtrlNameSub1[6];
            OutputName18 = _MainVM.SystemData.CtrlNameSub1[7];
            // The third bank starts here and reads from CtrlNameSub2.
            OutputName21 = _MainVM.SystemData.CtrlNameSub2[0];
            OutputName22 = _MainVM.SystemData.CtrlNameSub2[1];
            OutputName23 = _MainVM.SystemData.CtrlNameSub2[2];
            OutputName24 = _MainVM.SystemData.CtrlNameSub2[3];
            OutputName25 = _MainVM.SystemData.CtrlNameSub2[4];
            OutputName26 = _MainVM.SystemData.CtrlNameSub2[5];
            OutputName27 = _MainVM.SystemData.CtrlNameSub2[6];
            OutputName28 = _MainVM.SystemData.CtrlNameSub2[7];

        }

        /// <summary>
        /// Fills the cached name and length of each audio step in the pattern whose Id equals num;
        /// if no pattern matches, nothing changes.
        /// </summary>
        public void LoadAudioNameAndLength(int num)
        {
            foreach(DailyPattern pattern in _MainVM.DailyPatternList)
            {
                if(pattern.Id == num)
                {
                    foreach (PatternStep stepWK in pattern.StepList)
                    {
                        // Control output steps carry no audio, so they get neither a name nor a
                        // length.
                        if(stepWK.StepType != (int)PatternStepType.CTRLOUT)
                        {
                            // A step that already has a name is skipped, which makes repeated
                            // calls cheap but means a stale name stays until TmpPlayName is
                            // cleared elsewhere.
                            if(stepWK.TmpPlayName==null|| stepWK.TmpPlayName == "")
                            {
                                if (stepWK.UsePlayList==(int)UsePlayListType.USE_FILE)
                                {
                                    // The final argument is passed as false; a null result leaves
                                    // the step blank, so the same step is looked up again on the
                                    // next call.
                                    AudioFileList fileinfo = AudioFileViewModel.Instance.GetFileInfo(stepWK.StepType, stepWK.PlayNo, stepWK.Preset, stepWK.FileFolder, false);
                                    if (fileinfo != null)
                                    {
                                        // The play number is padded to three digits; for example,
                                        // PlayNo 7 with file name Chime gives "007 Chime", and 3
                                        // minutes 5 seconds gives the length "03分05秒".
                                        stepWK.TmpPlayName = stepWK.PlayNo.ToString("000") + " " + fileinfo.Name;
                                        stepWK.FileLength = fileinfo.minute.ToString("00") + "分" + fileinfo.second.ToString("00") + "秒";
                                    }
                                }
                                else
                                {
                                    // Any UsePlayList value other than USE_FILE is treated as a
                                    // playlist, and both the name and the length come from
                                    // MainViewModel.
                                    stepWK.TmpPlayName = stepWK.PlayNo.ToString("000") + " " + _MainVM.GetPLaylistName(stepWK.StepType, stepWK.PlayNo);
                                    stepWK.FileLength = _MainVM.GetPLaylistTime(stepWK.StepType, stepWK.PlayNo);
                                }
                            }
                        }
                    }
                    // Stops at the first pattern with a matching Id, so any later pattern with the
                    // same Id is never filled.
                    break;
                }
            }
        }
    
        /// <summary>
        /// The output argument is passed to both checks; GetPattern is called again for the second
        /// check, and the end time check runs first, so only the first failure found is reported.
        /// </summary>
        public bool CheckStepCorrect(int patNum, string output = "0")
        {
            // Any non-zero result means an end time is not after its start time, and the check
            // fails without looking at the outputs.
            if (_MainVM.GetPattern(patNum).CheckEndTime(output) != 0)
            {
                //エラー
                MessageWindow WK1 = new MessageWindow("エラー", "終了時刻は、開始時刻より後ろに設定してください。", (int)MESSAGE_BOX_TYPE.OK);
                // Giving the dialog the main window as owner keeps it centred over that window,
                // and ShowDialog blocks until the user closes it, so false is returned only after
                // the message is dismissed.
                WK1.Owner = _MainVM.MainOwner;
                WK1.ShowDialog();
                return false;
            }
            else
            {
                int check = _MainVM.GetPattern(patNum).CheckOutput(output);
                // Code 1 means a step has no valid audio output, code 2 means no valid control
                // output, and code 3 means no valid sound source selection; each code shows its
                // own message.
                if (check == 1)
                {
                    //エラー
                    MessageWindow WK1 = new MessageWindow("エラー", "有効な音声出力がないステップがあります。", (int)MESSAGE_BOX_TYPE.OK);
                    WK1.Owner = _MainVM.MainOwner;
                    WK1.ShowDialog();
                    return false;
                }
                else if (check == 2)
                {
                    //エラー
                    MessageWindow WK1 = new MessageWindow("エラー", "有効な制御出力がないステップがあります。", (int)MESSAGE_BOX_TYPE.OK);
                    WK1.Owner = _MainVM.MainOwner;
                    WK1.ShowDialog();
                    return false;
                }
                else if (check == 3)
                {
                    //エラー
                    MessageWindow WK1 = new MessageWindow("エラー", "有効な音源選択がないステップがあります。", (int)MESSAGE_BOX_TYPE.OK);
                    WK1.Owner = _MainVM.MainOwner;
                    WK1.ShowDialog();
                    return false;
                }
                else
                {
                    // Any other result from CheckOutput, including 0 or an unknown code, counts as
                    // valid.
                    return true;
                }
            }


        }


    }
}
