/*
 * Holds the state of one unit for display and editing: its number, name, four address parts, user
 * type, extension settings, connection state, activity status, mode and version, plus selection
 * flags and color codes for the list. Every setter raises PropertyChanged, and edits to Name, the
 * address parts and UserType also set MainViewModel's ChangeProjFlg. Status, SelectOutputGroup and
 * WaitTransfer feed ColorSet, which derives ColorText and ColorStatus. SelectEnable and Connect
 * derive DelEnable, and a drop of Connect from 1 to 0 notifies AudioFileViewModel with the unit's
 * dotted address.
 */
using DTDR_Next.view;
using DTDR_Next.view.page;
using DTDR_Next.utl;
using DTDR_Next.vm;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using DTDR_Next.model;
using System.ComponentModel;

namespace DTDR_Next.model
{
    class UnitControlModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 転送・更新の Status。Status はほかに UNIT_ACT_STATUS の値(0～8)をとるので、
        /// ソフトウェア更新はその UPDATE(5、UnitControl のファームウェア更新中)と同じ値、
        /// ほかはその後ろの値にする。
        /// </summary>
        public enum STATUS
        {
            SW_UPDATE = 5,  // ソフトウェア更新中
            DOWNLOAD = 9,   // 設定転送中
            /// <summary>
            /// The following values count up from DOWNLOAD, so REBOOT is 10, FAIL 11 and UPDATE 12.
            /// </summary>
            REBOOT,         // 転送後の再起動
            FAIL,           // 転送失敗
            UPDATE          // 更新中
        }

        /// <summary>
        /// Color codes that ColorSet derives: ColorText is 0 when the unit is not in the output
        /// group, and 1 or 3 when it is, depending on WaitTransfer. ColorStatus follows the same
        /// codes but becomes 2 for a priority, manual or broadcast status.
        /// </summary>
        private int _ColorText;
        private int _ColorStatus;
        private bool _SelectOutputGroup;
        private bool _SelectUnit;
        private bool _SelectEnable;
        private bool _DelEnable;
        private int _SortNumber;
        private string? _ExtParam;
        private int _Number;
        private string? _Name;
        private string? _IpAddr1;
        private string? _IpAddr2;
        private string? _IpAddr3;
        private string? _IpAddr4;
        private int _UserType;
        private string? _Pass;
        private string? _ExtUnit1;
        private string? _ExtUnit2;
        private string? _ExtUse1;
        private string? _ExtUse2;
        private int _Connect;
        private int _Status;
        private int _Mode;
        private string? _Version;
        private bool _WaitTransfer;

        public event PropertyChangedEventHandler? PropertyChanged;

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// DelEnable starts true, which agrees with the rule in SelectEnable and Connect, since
        /// SelectEnable is true and _Connect starts at 0.
        /// </summary>
        public UnitControlModel()
        {
            _SelectUnit = false;
            _SelectEnable = true;
            _DelEnable = true;
            _Version = "";

            _ColorStatus = 0;
            _ColorText = 0;
        }

        public int ColorText
        {
            get { return _ColorText; }
            set
            {
                _ColorText = value;
                NotifyPropertyChanged("");
            }
        }
        public int ColorStatus
        {
            get { return _ColorStatus; }
            set
            {
                _ColorStatus = value;
                NotifyPropertyChanged("");
            }
        }

        public bool SelectOutputGroup
        {
            get { return _SelectOutputGroup; }
            set
            {
                _SelectOutputGroup = value;
                NotifyPropertyChanged("");
                // Colors are recomputed after the notification, so listeners of this change still
                // see the previous color codes until ColorSet raises its own notifications.
                ColorSet();
            }
        }
        public bool SelectUnit
        {
            get { return _SelectUnit; }
            set
            {
                _SelectUnit = value;
                NotifyPropertyChanged("");
            }
        }
        public bool SelectEnable
        {
            get
            {
                return _SelectEnable;
            }
            set
            {
                _SelectEnable = value;
                NotifyPropertyChanged("");
                // DelEnable is true only when selection is enabled and the unit is not connected
                // (Connect 0). Connect applies the same rule, so the two setters must stay in
                // step.
                if (false == _SelectEnable)
                {
                    DelEnable = false;
                }
                else
                {
                    if (_Connect == 0)
                    {
                        DelEnable = true;
                    }
                    else
                    {
                        DelEnable = false;
                    }
                }
            }
        }
        public bool DelEnable
        {
            get
            {
                return _DelEnable;
            }
            set
            {
                _DelEnable = value;
                NotifyPropertyChanged("");
            }
        }

        public int SortNumber
        {
            get { return _SortNumber; }
            set
            {
                _SortNumber = value;
                NotifyPropertyChanged("");
            }
        }

        public string? ExtParam
        {
            get { return _ExtParam; }
            set
            {
                _ExtParam = value;
                NotifyPropertyChanged("");
            }
        }
        public int Number
        {
            get { return _Number; }
            set
            {
                _Number = value;
                NotifyPropertyChanged("");
            }
        }
        

        /// <summary>
        /// Computed from _Number on each read, so it has no backing field of its own.
        /// </summary>
        public string StrNumber
        {
            get { return _Number.ToString(); }
        }

        public string? Name
        {
            get { return _Name; }
            set
            {
                // Non-empty names, null included, go through CharacterCode.CheckMojiLength with
                // 16; only an empty string is stored unchanged.
                if(value != "") { _Name = CharacterCode.CheckMojiLength(value, 16); }
                else { _Name = value; }
                NotifyPropertyChanged("");
                // The project change flag is set on every assignment, even when the value is the
                // same.
                vm.MainViewModel.Instance.ChangeProjFlg = true;
            }
        }

        public string? IpAddr1
        {
            get { return _IpAddr1; }
            set
            {
                _IpAddr1 = value;
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangeProjFlg = true;
            }
        }

        public string? IpAddr2
        {
            get { return _IpAddr2; }
            set
            {
                _IpAddr2 = value;
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangeProjFlg = true;
            }
        }

        public string? IpAddr3
        {
            get { return _IpAddr3; }
            set
            {
                _IpAddr3 = value;
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangeProjFlg = true;
            }
        }

        public string? IpAddr4
        {
            get { return _IpAddr4; }
            set
            {
                _IpAddr4 = value;
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangeProjFlg = true;
            }
        }

        public int UserType
        {
            get { return _UserType; }
            set
            {
                _UserType = value;
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangeProjFlg = true;
            }
        }

        public string? Pass
        {
            get { return _Pass; }
            set
            {
                // Unlike Name, the address parts and UserType, this field and the extension fields
                // below do not set ChangeProjFlg.
                _Pass = value;
                NotifyPropertyChanged("");
            }
        }

        public string? ExtUnit1
        {
            get { return _ExtUnit1; }
            set
            {
                _ExtUnit1 = value;
                NotifyPropertyChanged("");
            }
        }

        public string? ExtUnit2
        {
            get { return _ExtUnit2; }
            set
            {
                _ExtUnit2 = value;
                NotifyPropertyChanged("");
            }
        }

        public string? ExtUse1
        {
            get { return _ExtUse1; }
            set
            {
                _ExtUse1 = value;
                NotifyPropertyChanged("");
            }
        }

        public string? ExtUse2
        {
            get { return _ExtUse2; }
            set
            {
                _ExtUse2 = value;
                NotifyPropertyChanged("");
            }
        }


        public int Connect
        {
            get { return _Connect; }
            set
            {
                if(1 == _Connect && 0 == value)
                {
                    string ipAddr = IpAddr1 + "." + IpAddr2 + "." + IpAddr3 + "." + IpAddr4;
                    vm.AudioFileViewModel.Instance.NotifyDisconnect(ipAddr);
                }
                _Connect = value;
                NotifyPropertyChanged("");
                if (false == _SelectEnable)
                {
                    DelEnable = false;
                }
                else
                {
                    if (_Connect == 0)
                    {
                        DelEnable = true;
                    }
                    else
                    {
                        DelEnable = false;
                    }
                }
            }
        }

        public int Status
        {
            get { return _Status; }
            set
            {
                // Every status change reruns ColorSet; of the possible values, only PRIORITY,
                // MANUAL and BROADCAST alter the colors it picks.
                _Status = value;
                NotifyPropertyChanged("");
                ColorSet();
            }
        }

        public int Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;
                NotifyPropertyChanged("");
            }
        }


        public string? Version
        {
            get { return _Version; }
            set
            {
                _Version = value;
                NotifyPropertyChanged("");
            }
        }

        /// <summary>
        /// Assigns through the ColorText and ColorStatus properties, so each call raises several
        /// notifications, one per assignment.
        /// </summary>
        private void ColorSet()
        {
            if (_SelectOutputGroup)
            {
                if (_WaitTransfer)
                {
                    ColorText = 3;
                    ColorStatus = 3;
                }
                else
                {
                    ColorText = 1;
                    ColorStatus = 1;
                }
                // Checked after the group colors, so these three statuses override the waiting
                // color: a waiting unit in the group with MANUAL status gets text 3 and status 2.
                if ((int)UNIT_ACT_STATUS.PRIORITY == _Status || (int)UNIT_ACT_STATUS.MANUAL == _Status || (int)UNIT_ACT_STATUS.BROADCAST == _Status)
                {
                    ColorStatus = 2;
                }
            }
            else
            {
                if ((int)UNIT_ACT_STATUS.PRIORITY == _Status || (int)UNIT_ACT_STATUS.MANUAL == _Status || (int)UNIT_ACT_STATUS.BROADCAST == _Status)
                {
                    ColorStatus = 2;
                }
                else
                {
                    ColorStatus = 0;
                }
                // Outside the output group, WaitTransfer has no effect on either color.
                ColorText = 0;
            }
        }

        public bool WaitTransfer
        {
            get { return _WaitTransfer; }
            set
            {
                // ColorSet runs only when the value actually changes, but the notification is
                // raised on every assignment.
                if (_WaitTransfer != value)
                {
                    _WaitTransfer = value;
                    ColorSet();
                }
                else
                {
                    _WaitTransfer = value;
                }

                NotifyPropertyChanged("");
            }
        }
    }
}
