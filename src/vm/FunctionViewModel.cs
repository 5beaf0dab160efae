/*
 * Holds twenty-four display names for control outputs, arranged as three banks of eight, and
 * exposes them as bindable string properties that raise PropertyChanged on each assignment.
 * LoadCtrlOutName copies the names from the shared MainViewModel's system data into those
 * properties, which pushes each change to bound views. SaveFuncMem does no work of its own; it
 * runs whatever delegate the view placed in ViewsideAction. The constructor publishes the new
 * object through the static Instance and captures MainViewModel.Instance, so the main view model
 * must exist first.
 */
using System;
using DTDR_Next.model;
using DTDR_Next.view;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Design;
using System.Windows.Markup;

using System.Transactions;

namespace DTDR_Next.vm
{
    class FunctionViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Captured once in the constructor, so later changes to MainViewModel.Instance are not
        /// seen here; if it was null at construction this stays null and LoadCtrlOutName throws
        /// NullReferenceException.
        /// </summary>
        private MainViewModel _MainVM;

        /// <summary>
        /// Backing fields for the main bank, where the digit pair names bank and slot:
        /// _OutputName0n mirrors CtrlName[n-1].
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
        /// Second bank; _OutputName1n mirrors CtrlNameSub1[n-1], so for example _OutputName13 holds
        /// CtrlNameSub1[2].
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
        /// Third bank; _OutputName2n mirrors CtrlNameSub2[n-1]. No names end in 0 or 9, so each
        /// bank has exactly eight slots.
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
        /// プロパティ変更時のイベントハンドラ
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更を通知する
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            // Invoking with no subscribers would throw NullReferenceException, so the call is
            // skipped until something has attached a handler.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Sets the static Instance to this object, so if several are constructed Instance refers
        /// to the latest one.
        /// </summary>
        public FunctionViewModel()
        {
            Instance = this;
            _MainVM= MainViewModel.Instance;
       
        }
        /// <summary>
        /// Gives other code access to this object without holding a reference; only the constructor
        /// writes it.
        /// </summary>
        public static FunctionViewModel Instance { get; private set; }

        /// <summary>
        /// Assigned by the view; SaveFuncMem invokes it, and while it is null that call does
        /// nothing.
        /// </summary>
        public Action ViewsideAction { get; set; }

        #region バインディングプロパティ
        /// <summary>
        /// Each setter stores the value and raises PropertyChanged unconditionally, even when the
        /// new value equals the old one; the same pattern repeats for all 24 properties.
        /// </summary>
        public string OutputName01
        {
            set
            {
                _OutputName01 = value;
                NotifyPropertyChanged();
               
            }
            get { return _OutputName01; }
        }
        public string OutputName02
        {
            set
            {
                _OutputName02 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName02; }
        }

        public string OutputName03
        {
            set
            {
                _OutputName03 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName03; }
        }

        public string OutputName04
        {
            set
            {
                _OutputName04 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName04; }
        }

        public string OutputName05
        {
            set
            {
                _OutputName05 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName05; }
        }

        public string OutputName06
        {
            set
            {
                _OutputName06 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName06; }
        }

        public string OutputName07
        {
            set
            {
                _OutputName07 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName07; }
        }

        public string OutputName08
        {
            set
            {
                _OutputName08 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName08; }
        }





        /// <summary>
        /// Second bank properties, filled from CtrlNameSub1 by LoadCtrlOutName.
        /// </summary>
        public string OutputName11
        {
            set
            {
                _OutputName11 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName11; }
        }
        public string OutputName12
        {
            set
            {
                _OutputName12 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName12; }
        }

        public string OutputName13
        {
            set
            {
                _OutputName13 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName13; }
        }

        public string OutputName14
        {
            set
            {
                _OutputName14 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName14; }
        }

        public string OutputName15
        {
            set
            {
                _OutputName15 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName15; }
        }

        public string OutputName16
        {
            set
            {
                _OutputName16 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName16; }
        }

        public string OutputName17
        {
            set
            {
                _OutputName17 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName17; }
        }

        public string OutputName18
        {
            set
            {
                _OutputName18 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName18; }
        }





        /// <summary>
        /// Third bank properties, filled from CtrlNameSub2.
        /// </summary>
        public string OutputName21
        {
            set
            {
                _OutputName21 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName21; }
        }
        public string OutputName22
        {
            set
            {
                _OutputName22 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName22; }
        }

        public string OutputName23
        {
            set
            {
                _OutputName23 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName23; }
        }

        public string OutputName24
        {
            set
            {
                _OutputName24 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName24; }
        }

        public string OutputName25
        {
            set
            {
                _OutputName25 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName25; }
        }

        public string OutputName26
        {
            set
            {
                _OutputName26 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName26; }
        }

        public string OutputName27
        {
            set
            {
                _OutputName27 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName27; }
        }

        public string OutputName28
        {
            set
            {
                _OutputName28 = value;
                NotifyPropertyChanged();

            }
            get { return _OutputName28; }
        }

        #endregion

        /// <summary>
        /// Copies slots 0 to 7 of each of the three name arrays into the matching properties,
        /// raising 24 change notifications in total. Each source must hold at least eight entries,
        /// or an index-out-of-range exception stops the copy part way and leaves earlier slots
        /// updated and later ones stale. For example, CtrlNameSub2[4] lands in OutputName25.
        /// </summary>
        public void LoadCtrlOutName() {
            OutputName01= _MainVM.SystemData.CtrlName[0];
            OutputName02 = _MainVM.SystemData.CtrlName[1];
            OutputName03 = _MainVM.SystemData.CtrlName[2];
            OutputName04 = _MainVM.SystemData.CtrlName[3];
            OutputName05 = _MainVM.SystemData.CtrlName[4];
            OutputName06 = _MainVM.SystemData.CtrlName[5];
            OutputName07 = _MainVM.SystemData.CtrlName[6];
            OutputName08 = _MainVM.SystemData.CtrlName[7];

            OutputName11 = _MainVM.SystemData.CtrlNameSub1[0];
            OutputName12 = _MainVM.SystemData.CtrlNameSub1[1];
            OutputName13 = _MainVM.SystemData.CtrlNameSub1[2];
            OutputName14 = _MainVM.SystemData.CtrlNameSub1[3];
            OutputName15 = _MainVM.SystemData.CtrlNameSub1[4];
            OutputName16 = _MainVM.SystemData.CtrlNameSub1[5];
            OutputName17 = _MainVM.SystemData.CtrlNameSub1[6];
            OutputName18 = _MainVM.SystemData.CtrlNameSub1[7];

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
        /// Hands saving to the view through ViewsideAction; the view model writes nothing itself,
        /// so the effect of a save is decided entirely by the handler the view assigned.
        /// </summary>
        public void SaveFuncMem()
        {
            ViewsideAction?.Invoke();
        }
    }


   
}
