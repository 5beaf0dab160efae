/*
 * Holds a time of day as hour, minute and second, together with a cached "HH:mm:ss" string in Str.
 * Each of the three setters clamps only the upper bound, shows an error dialog when the daily
 * pattern page is shown, rebuilds Str and sets MainViewModel's ChangePtnFlg; the constructor does
 * none of this. Correct moves this time to one second after another step's time when it is not
 * already later.
 */
using DTDR_Next.vm;
using DTDR_Next.view.page;
using System.ComponentModel;

namespace DTDR_Next.model
{
    public class StepTime : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public StepTime(int h, int m, int s)
        {
            _Hour = h;
            _Minute = m;
            _Second = s;

            // Values are zero padded to two digits, so (7, 5, 9) gives "07:05:09"; they are not
            // range checked here.
            _Str = _Hour.ToString("00") + ":" + _Minute.ToString("00") + ":" + _Second.ToString("00");
        }

        /// <summary>
        /// Rebuilt only by the constructor and the three setters; setting Str directly leaves Hour,
        /// Minute and Second unchanged.
        /// </summary>
        private string  _Str;
        private int     _Hour;       //< 時
        private int     _Minute;     //< 分
        private int     _Second;     //< 秒

        public string Str
        {
            get { return _Str; }
            set
            {
                _Str = value;
                NotifyPropertyChanged("");
            }
        }


        public int Hour
        {
            get { return _Hour; }
            set
            {
                _Hour = value;
                // Only values above 23 are corrected. The dialog blocks while it is open, and the
                // out-of-range value stays in _Hour until it is closed and the clamp runs.
                if (23 < _Hour)
                {
                    if (vm.MainViewModel.Instance.ShownPageType == "DAILY_PATTERN")
                    {
                        MessageWindow message = new MessageWindow("エラー", "0～23の範囲で設定してください。");
                        message.Owner = vm.MainViewModel.Instance.MainOwner;
                        message.ShowDialog();
                    }
                    _Hour = 23;
                }
                _Str = _Hour.ToString("00") + ":" + _Minute.ToString("00") + ":" + _Second.ToString("00");
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        public int Minute
        {
            get { return _Minute; }
            set
            {
                _Minute = value;
                if (59 < _Minute)
                {
                    if (vm.MainViewModel.Instance.ShownPageType == "DAILY_PATTERN")
                    {
                        MessageWindow message = new MessageWindow("エラー", "0～59の範囲で設定してください。");
                        message.Owner = vm.MainViewModel.Instance.MainOwner;
                        message.ShowDialog();
                    }
                    _Minute = 59;
                }
                _Str = _Hour.ToString("00") + ":" + _Minute.ToString("00") + ":" + _Second.ToString("00");
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        public int Second
        {
            get { return _Second; }
            set {
                _Second = value;
                if (59 < _Second)
                {
                    if (vm.MainViewModel.Instance.ShownPageType == "DAILY_PATTERN")
                    {
                        MessageWindow message = new MessageWindow("エラー", "0～59の範囲で設定してください。");
                        message.Owner = vm.MainViewModel.Instance.MainOwner;
                        message.ShowDialog();
                    }
                    _Second = 59;
                }
                _Str = _Hour.ToString("00") + ":" + _Minute.ToString("00") + ":" + _Second.ToString("00");
                NotifyPropertyChanged("");
                vm.MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        public void Correct(StepTime stepTime)
        {
            // Both times are reduced to seconds since midnight, for example 10:00:00 gives 36000.
            int sec2 = stepTime.Second + stepTime.Minute * 60 + stepTime.Hour * 3600;
            int sec1 = Second + Minute * 60 + Hour * 3600;

            // Nothing changes when this time is already later than the given one.
            if(sec2 >= sec1)
            {
                // 86399 is 23:59:59, so the result never passes the end of the day: 09:59:59
                // against 10:00:00 gives 36001, i.e. 10:00:01, while against 23:59:59 this time
                // simply becomes 23:59:59.
                if(sec2 < 86399)
                {
                    sec2++;
                }
                // Setting through the properties rather than the fields rebuilds Str after each
                // part and sets ChangePtnFlg; every part is already in range, so no dialog
                // appears.
                Hour    = sec2 / 3600;
                Minute  = (sec2 % 3600) / 60;
                Second  = sec2 % 60;
                NotifyPropertyChanged("");

            }
        }
    }
}
