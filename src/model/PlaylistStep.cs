/*
 * Holds one playlist step as a bindable object: its number, a type code, source folder, preset,
 * file list id, volume, a silence length split into minutes, seconds and milliseconds, and display
 * file names. The constructor writes the backing fields directly, so building a step neither marks
 * the playlist changed nor calls back into the view model. After that, every setter except
 * TmpPlayName raises PropertyChanged. Changing Type or Volume while the playlist page is shown
 * also sets MainViewModel's ChangePlistFlg, and a Type change is passed to the PlaylistViewModel
 * instance captured at construction.
 */
using DTDR_Next.vm;
using System;
using System.ComponentModel;

namespace DTDR_Next.model
{
    public class PlaylistStep : INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from PlaylistViewModel.Instance in the constructor and reused by the Type setter,
        /// so a step keeps calling the instance that existed when it was created.
        /// </summary>
        private vm.PlaylistViewModel _PlaylistVM;

        public event PropertyChangedEventHandler? PropertyChanged;

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only no and type are required and the rest fall back to their defaults. The silence
        /// parts are stored as given with no carrying, so a sec of 75 stays 75 instead of turning
        /// into one minute fifteen.
        /// </summary>
        public PlaylistStep(int no, int type,int src=0, int pre = 1, int id = 0, int vol = 8, int min = 0, int sec = 0, int msec = 0)
        {
            _No = no;
            _Type = type;
            _SrcFolder = src;
            _Preset = pre;
            _Id = id;
            _Volume = vol;
            _BlankMin = min;
            _BlankSec = sec;
            _BlankMS = msec;

            _PlaylistVM = vm.PlaylistViewModel.Instance;
        }
        
        private int _No;        //< No
        public int No
        {
            get
            {
                return _No;
            }
            set
            {
                _No = value;
                NotifyPropertyChanged("");
            }
        }

        private int _Type;      //< 種別
        public int Type
        {
            get
            {
                return _Type;
            }
            set
            {
                // The change flag is set only when ShownPageType is "PLAYLIST"; the value is
                // stored either way.
                if (vm.MainViewModel.Instance.ShownPageType == "PLAYLIST")
                {
                    vm.MainViewModel.Instance.ChangePlistFlg = true;
                }

                _Type = value;
                NotifyPropertyChanged("");
                // Runs after the new type is stored and announced, passing this step's number, so
                // anything ChangeType reads from the step already holds the new type.
                _PlaylistVM.ChangeType(_No);
            }
        }

        private int _SrcFolder;
        public int SrcFolder
        {
            get
            {
                return _SrcFolder;
            }
            set
            {
                _SrcFolder = value;
                NotifyPropertyChanged("");
            }
        }

        private int _Preset;    //< プリセット
        public int Preset
        { 
            get
            {
                return _Preset;
            }
            set
            {
                _Preset = value;
                NotifyPropertyChanged("");
            }
        }

        private int _Id;        //< ファイルリスト
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
                NotifyPropertyChanged("");
            }
        }

        private int _Volume;    //< Volume
        public int Volume
        {
            get
            {
                return _Volume;
            }
            set
            {
                // Same rule as Type: only edits made while the playlist page is shown raise
                // ChangePlistFlg, and the other fields never set it.
                if (vm.MainViewModel.Instance.ShownPageType == "PLAYLIST")
                {
                    vm.MainViewModel.Instance.ChangePlistFlg = true;
                }

                _Volume = value;
                NotifyPropertyChanged("");
            }
        }

        private int _BlankMin;      //< 無音時間(分)
        public int BlankMin
        {
            get
            {
                return _BlankMin;
            }
            set
            {
                _BlankMin = value;
                NotifyPropertyChanged("");
            }
        }

        private int _BlankSec;  //< 無音時間(秒)
        public int BlankSec
        {
            get
            {
                return _BlankSec;
            }
            set
            {
                _BlankSec = value;
                NotifyPropertyChanged("");
            }
        }

        private int _BlankMS;   //< 無音時間(msec)
        public int BlankMS
        {
            get
            {
                return _BlankMS;
            }
            set
            {
                _BlankMS = value;
                NotifyPropertyChanged("");
            }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        private string _FileName;       //< ファイル名(表示用)
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
                NotifyPropertyChanged("");
            }
        }
        public string TmpPlayName { get; set; } //< 一時再生用のファイル名
    }
}
