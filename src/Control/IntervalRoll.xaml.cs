/*
 * Backs an interval picker with minutes from 0 to 99 and seconds from 0 to 59, each drawn as a
 * rolling column of the current value with two neighbours on either side. The arrow buttons and
 * the mouse wheel step one field and wrap it at its ends, and RenewMinute or RenewSec then redraws
 * that column. The two fields never affect each other, so any second may pair with any minute,
 * including 99.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace DTDR_Next.Control
{
    /// <summary>
    /// IntervalRoll.xaml の相互作用ロジック
    /// </summary>
    public partial class IntervalRoll : UserControl
    {
        /// <summary>
        /// The handlers keep this in 0..99.
        /// </summary>
        private int TargetMinute;
        /// <summary>
        /// The handlers keep this in 0..59.
        /// </summary>
        private int TargetSec;

        public IntervalRoll()
        {
            InitializeComponent();
            Set(0, 0);
        }

        /// <summary>
        /// Stores the values as given and redraws both columns; no range check is made, so callers
        /// pass 0..99 and 0..59.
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

        //// 分UpArrowボタンクリック処理
        private void MntUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // The up arrow lowers the minute, and 0 wraps to 99.
            TargetMinute--;
            if (TargetMinute < 0)
            {
                TargetMinute = 99;
            }

            RenewMinute();
        }

        //// 秒UpArrowボタンクリック処理
        private void SecUpBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetSec--;

            if (TargetSec < 0)
            {
                TargetSec = 59;
            }

            RenewSec();
        }

        //// 分DownArrowボタンクリック処理
        private void MntDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // 99 + 1 wraps to 0.
            TargetMinute++;
            if (TargetMinute >= 100)
            {
                TargetMinute = 0;
            }

            RenewMinute();
        }

        private void setSecond_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative Delta (wheel toward the user) adds one second and a positive one
            // subtracts, matching the down and up arrows.
            if (e.Delta < 0)
            {
                TargetSec++;
                if (TargetSec >= 60)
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

        //// 秒DownArrowボタンクリック処理
        private void SecDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetSec++;

            if (TargetSec == 60)
            {
                TargetSec = 0;
            }

            RenewSec();
        }

        private void setMinute_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative Delta steps up and a positive one steps down, with the same 0..99 wrap as
            // the arrow buttons.
            if (e.Delta < 0)
            {
                TargetMinute++;
                if (TargetMinute >= 100)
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

        /// <summary>
        /// 分の表示を更新する
        /// </summary>
        private void RenewMinute()
        {
            // Neighbours wrap over 100 values. Example: at 99, mu1 = 100 - 100 = 0 and mu2 = 1; at
            // 0, md1 = -1 + 100 = 99 and md2 = 98.
            int mu1 = TargetMinute + 1;
            if (mu1 >= 100) mu1 -= 100;

            int mu2 = TargetMinute + 2;
            if (mu2 >= 100) mu2 -= 100;

            int md1 = TargetMinute - 1;
            if (md1 < 0) md1 += 100;

            int md2 = TargetMinute - 2;
            if (md2 < 0) md2 += 100;

            SetMinute.Text = TargetMinute.ToString("00");
            MntUp1TextBlk.Text = mu1.ToString("00");
            MntUp2TextBlk.Text = mu2.ToString("00");
            MntDown1TextBlk.Text = md1.ToString("00");
            MntDown2TextBlk.Text = md2.ToString("00");
        }

        /// <summary>
        /// 秒の表示を更新する
        /// </summary>
        private void RenewSec()
        {
            // Neighbours wrap over 60 values. Example: at 59, su1 = 0 and su2 = 1; at 0, sd1 = 59
            // and sd2 = 58.
            int su1 = TargetSec + 1;
            if (su1 >= 60) su1 -= 60;

            int su2 = TargetSec + 2;
            if (su2 >= 60) su2 -= 60;

            int sd1 = TargetSec - 1;
            if (sd1 < 0) sd1 += 60;

            int sd2 = TargetSec - 2;
            if (sd2 < 0) sd2 += 60;

            SetSecond.Text = TargetSec.ToString("00");
            SecUp1TextBlk.Text = su1.ToString("00");
            SecUp2TextBlk.Text = su2.ToString("00");
            SecDown1TextBlk.Text = sd1.ToString("00");
            SecDown2TextBlk.Text = sd2.ToString("00");
        }
    }
}
