/*
 * Backs a minute and second picker whose minute runs from 0 to 60 and second from 0 to 59. Each
 * value is drawn as a rolling column with the current value in the middle and two neighbours on
 * either side. The arrow buttons and the mouse wheel change the two private fields, and
 * RenewMinute or RenewSec then redraws the matching column. Minute 60 is a cap: reaching it resets
 * seconds to 0, and every seconds handler does nothing while it holds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace DTDR_Next.Control
{
    /// <summary>
    /// EndLinkRoll.xaml の相互作用ロジック
    /// </summary>
    public partial class EndLinkRoll : UserControl
    {
        /// <summary>
        /// The handlers keep this in 0..60, and 60 is the only value that locks seconds at 0.
        /// </summary>
        private int TargetMinute;
        private int TargetSec;

        public EndLinkRoll()
        {
            InitializeComponent();
            // Fills both columns with 00 before the first user input.
            Set(0, 0);
        }

        /// <summary>
        /// Stores the values as given and redraws both columns; it does no range check and does not
        /// apply the minute-60 seconds reset.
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
            // The up arrow lowers the value by one. Below 0 it wraps to 60, the cap, so seconds
            // are cleared and redrawn first to match.
            TargetMinute--;

            if (TargetMinute < 0)
            {
                TargetMinute = 60;
                TargetSec = 0;
                RenewSec();
            }

            RenewMinute();
        }

        //// 秒UpArrowボタンクリック処理
        private void SecUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // At minute 60 seconds must stay 0, so the click is ignored.
            if (TargetMinute != 60)
            {
                TargetSec--;

                if (TargetSec < 0)
                {
                    TargetSec = 59;
                }

                RenewSec();
            }
        }

        //// 分DownArrowボタンクリック処理
        private void MntDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // A value past 60 wraps to 0. Landing exactly on 60 clears seconds, so the largest
            // time shown is 60:00.
            TargetMinute++;

            if (TargetMinute > 60)
            {
                TargetMinute = 0;
            }
            else if (TargetMinute == 60)
            {
                TargetSec = 0;
                RenewSec();
            }

            RenewMinute();
        }

        private void setSecond_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (TargetMinute != 60)
            {
                // A negative Delta (wheel toward the user) adds a second and a positive one
                // subtracts, each wrapping within 0..59.
                if (e.Delta<0)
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
        }

        //// 秒DownArrowボタンクリック処理
        private void SecDownBtn_Click(object sender, RoutedEventArgs e)
        {
            if (TargetMinute != 60)
            {
                TargetSec++;

                if (TargetSec == 60)
                {
                    TargetSec = 0;
                }

                RenewSec();
            }
        }

        private void setMinute_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative Delta steps up like the down-arrow click, and a positive Delta steps down
            // like the up-arrow click, with the same 60 cap and seconds reset.
            if (e.Delta<0)
            {
                TargetMinute++;

                if (TargetMinute > 60)
                {
                    TargetMinute = 0;
                }
                else if (TargetMinute == 60)
                {
                    TargetSec = 0;
                    RenewSec();
                }
            }
            else
            {
                TargetMinute--;

                if (TargetMinute < 0)
                {
                    TargetMinute = 60;
                    TargetSec = 0;
                    RenewSec();
                }
            }
            RenewMinute();
        }

        /// <summary>
        /// 分の表示を更新する
        /// </summary>
        private void RenewMinute()
        {
            // Neighbours wrap over 61 values. Example: at 60, mu1 = 61 - 61 = 0 and mu2 = 1; at 0,
            // md1 = -1 + 61 = 60 and md2 = 59.
            int mu1 = TargetMinute + 1;
            if (mu1 > 60) mu1 -= 61;

            int mu2 = TargetMinute + 2;
            if (mu2 > 60) mu2 -= 61;

            int md1 = TargetMinute - 1;
            if (md1 < 0) md1 += 61;

            int md2 = TargetMinute - 2;
            if (md2 < 0) md2 += 61;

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
            // Neighbours wrap over 60 values. Example: at 58, su1 = 59 and su2 = 60 - 60 = 0; at
            // 1, sd1 = 0 and sd2 = -1 + 60 = 59.
            int su1 = TargetSec + 1;
            if (su1 > 59) su1 -= 60;

            int su2 = TargetSec + 2;
            if (su2 > 59) su2 -= 60;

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
