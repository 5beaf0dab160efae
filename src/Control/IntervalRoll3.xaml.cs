/*
 * A WPF control for picking an interval as minutes 0–99 and seconds 0–59, laid out as two rolling
 * drums that show the current value with two neighbours on each side. Buttons and the mouse wheel
 * step a value with wrap-around, and the matching Renew method redraws that drum and writes the
 * value to the shared PatternViewModel instance. The Renew methods use _PatternVM, which is
 * assigned only in UserControl_Loaded, so Set and the handlers must run after the control has
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DTDR_Next.vm;

namespace DTDR_Next.Control
{
    /// <summary>
    /// IntervalRoll3.xaml の相互作用ロジック
    /// </summary>
    public partial class IntervalRoll3 : UserControl
    {

        //設定した値
        private int TargetMinute; //分
        private int TargetSec;  //秒

        /// <summary>
        /// Shared view model that receives every change; it is null until the Loaded handler runs.
        /// </summary>
        private PatternViewModel _PatternVM;

        public IntervalRoll3()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects m in 0–99 and s1 in 0–59, the ranges the wrap steps assume; the values are
        /// stored without checking.
        /// </summary>
        public void Set(int m, int s1)
        {
            TargetMinute = m;
            TargetSec = s1;

            RenewMinute();
            RenewSec();
        }

        public int GetMinute()
        {
            return TargetMinute;
        }
        public int GetSecond()
        {
            return TargetSec;
        }

        //クリックイベント or ホイール
        private void MntUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Despite the button's name, this steps the minute down, wrapping 0 to 99.
            TargetMinute--;
            if (TargetMinute < 0)
            {
                TargetMinute = 99;
            }

            RenewMinute();
        }

        private void SecUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Steps seconds down, wrapping 0 to 59.
            TargetSec--;
            if (TargetSec < 0)
            {
                TargetSec = 59;
            }

            RenewSec();
        }
        private void MntDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // Steps minutes up, wrapping 99 to 0.
            TargetMinute++;
            if (100 <= TargetMinute)
            {
                TargetMinute = 0;
            }

            RenewMinute();
        }

        private void setSecond_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //ホイールで値を進めたり、戻したり
            if (e.Delta < 0)
            {
                // A negative Delta (wheel rolled toward the user) advances the value, e.g. 59
                // becomes 0.
                TargetSec++;
                if (60 <= TargetSec)
                {
                    TargetSec = 0;
                }
            }
            else
            {
                TargetSec--;
                if (TargetSec < 0)
                {
                    TargetSec = 59;
                }
            }

            RenewSec();

        }

        private void SecDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetSec++;
            if (TargetSec == 60)
            {
                TargetSec = 0;
            }

            RenewSec();
        }

        /// <summary>
        /// Same wrap rules as the minute buttons: a negative Delta counts up, a positive one counts
        /// down.
        /// </summary>
        private void setMinute_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //0-99
            if (e.Delta < 0)
            {
                TargetMinute++;
                if (100 <= TargetMinute)
                {
                    TargetMinute = 0;
                }
            }
            else
            {
                TargetMinute--;
                if (TargetMinute < 0)
                {
                    TargetMinute = 99;
                }
            }

            RenewMinute();
        }

        private void RenewMinute()
        {
            //前後2つも求めておく
            int mp1 = TargetMinute + 1;
            // Each neighbour wraps modulo 100: for 99 the drum shows 97, 98 | 99 | 00, 01.
            if (100 <= mp1)
            {
                mp1 = mp1 - 100;
            }
            int mp2 = TargetMinute + 2;
            if (100 <= mp2)
            {
                mp2 = mp2 - 100;
            }
            int mm1 = TargetMinute - 1;
            if (mm1 < 0)
            {
                mm1 = mm1 + 100;
            }
            int mm2 = TargetMinute - 2;
            if (mm2 < 0)
            {
                mm2 = mm2 + 100;
            }

            //設定値
            SetMinute.Text = TargetMinute.ToString("00");
            //下
            MntUp1TextBlk.Text = mp1.ToString("00");
            MntUp2TextBlk.Text = mp2.ToString("00");
            //上
            MntDown1TextBlk.Text = mm1.ToString("00");
            MntDown2TextBlk.Text = mm2.ToString("00");


            // Writing here means every button, wheel or Set call updates the view model as well as
            // the display.
            _PatternVM.IntervalMin = TargetMinute;
        }

        private void RenewSec()
        {
            //前後2つも求めておく
            int sp1 = TargetSec + 1;
            // Neighbours wrap modulo 60: for 0 the drum shows 58, 59 | 00 | 01, 02.
            if (60 <= sp1)
            {
                sp1 = sp1 - 60;
            }
            int sp2 = TargetSec + 2;
            if (60 <= sp2)
            {
                sp2 = sp2 - 60;
            }
            int sm1 = TargetSec - 1;
            if (sm1 < 0)
            {
                sm1 = sm1 + 60;
            }
            int sm2 = TargetSec - 2;
            if (sm2 < 0)
            {
                sm2 = sm2 + 60;
            }

            //設定値
            SetSecond.Text = TargetSec.ToString("00");
            //下
            SecUp1TextBlk.Text = sp1.ToString("00");
            SecUp2TextBlk.Text = sp2.ToString("00");
            //上
            SecDown1TextBlk.Text = sm1.ToString("00");
            SecDown2TextBlk.Text = sm2.ToString("00");


            // Pushes the seconds value to the shared view model on each redraw.
            _PatternVM.IntervalSec = TargetSec;

        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the singleton and loads its stored interval into the drums, which writes the
            // same values back to it.
            _PatternVM = PatternViewModel.Instance;
            Set(_PatternVM.IntervalMin, _PatternVM.IntervalSec);
        }
    }
}
