/*
 * A user control with three rolling selectors, for hours, minutes and seconds. Each selector shows
 * its current value plus two neighbours on either side, and the neighbours wrap around. The
 * selected time lives in three private fields. Button clicks and mouse-wheel events step a field
 * by one and wrap it, then call the matching Renew method, which rewrites that selector's five
 * text blocks directly. setTime stores all three values and redraws every selector, and GetTime
 * copies the stored values back out through ref parameters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DTDR_Next.Control
{
    /// <summary>
    /// TimeRoll.xaml の相互作用ロジック
    /// </summary>
    public partial class TimeRoll : UserControl
    {
        /// <summary>
        /// Backing field for Type; only the Type property reads or writes it.
        /// </summary>
        private int _Type;
        /// <summary>
        /// Stepping handlers keep this in 0–23, but setTime stores any value without clamping.
        /// </summary>
        private int _TargetHour;
        private int _TargetMinute;
        private int _TargetSecond;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimeRoll()
        {
            InitializeComponent();

            // Binding expressions in the XAML resolve against this control's own properties,
            // because the control is its own data context.
            DataContext = this;
        }

        /// <summary>
        /// ローラーの表示時刻設定
        /// </summary>
        /// <param name="h">時</param>
        /// <param name="m">分</param>
        /// <param name="s">秒</param>
        /// <param name="type">0 = HH:MM:SS , 1 = MM:SS</param>
        public void setTime(int h, int m, int s, int type = 0)
        {
            // Nothing is clamped here: h = 30 shows "30", and RenewHour gives neighbours 07 and 08
            // on the plus side and 29 and 28 on the minus side.
            TargetHour = h;
            TargetMinute = m;
            TargetSecond = s;

            // The constructor never calls the Renew methods, so the text blocks show their XAML
            // content until this method or a handler runs.
            RenewHour();
            RenewMinute();
            RenewSec();
        }

        /// <summary>
        /// ローラーの設定時刻取得
        /// </summary>
        /// <param name="hour">時</param>
        /// <param name="min">分</param>
        /// <param name="sec">秒</param>
        public void GetTime(ref int hour, ref int min, ref int sec )
        {
           // Returns the stored numbers, not the displayed text.
           hour = TargetHour;
           min = TargetMinute;
           sec = TargetSecond;
        }

        /// <summary>
        /// 0 = HH:MM:SS , 1 = MM:SS
        /// </summary>
        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// 時
        /// </summary>
        public int TargetHour
        {
            // Plain pass-through with no change notification, so setting it does not refresh the
            // display; only the Renew methods update the text.
            get { return _TargetHour; }
            set { _TargetHour = value; }
        }

        /// <summary>
        /// 分
        /// </summary>
        public int TargetMinute
        {
            get { return _TargetMinute; }
            set { _TargetMinute = value; }
        }

        /// <summary>
        /// 秒
        /// </summary>
        public int TargetSecond
        {
            get { return _TargetSecond; }
            set { _TargetSecond = value; }
        }

        /// <summary>
        /// 移動上(Hour)
        /// </summary>
        private void HrUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // The "up" button lowers the value and wraps 0 to 23.
            TargetHour--;
            if (TargetHour < 0)
            {
                TargetHour = 23;
            }

            RenewHour();
        }

        /// <summary>
        /// 移動上(Second)
        /// </summary>
        private void SecUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Wraps 0 to 59, the same as the minute "up" button.
            TargetSecond--;
            if(TargetSecond < 0)
            {
                TargetSecond = 59;
            }
            RenewSec();
        }

        /// <summary>
        /// 移動上(Minute)
        /// </summary>
        private void MntUpBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetMinute--;
            if (TargetMinute < 0)
            {
                TargetMinute = 59;
            }

            RenewMinute();
        }

        /// <summary>
        /// 移動下(Minute)
        /// </summary>
        private void MntDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetMinute++;
            if (TargetMinute >= 60)
            {
                TargetMinute = 0;
            }

            RenewMinute();
        }

        /// <summary>
        /// 移動下(Second)
        /// </summary>
        private void SecDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetSecond++;
            // The equality test is enough only while the value stays within 0–59, which every
            // stepping path keeps.
            if (TargetSecond == 60)
            {
                TargetSecond = 0;
            }

            RenewSec();
        }

        /// <summary>
        /// 移動下(Hour)
        /// </summary>
        private void HrDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // Wraps 23 to 0; like the seconds check, this relies on the value already being in
            // range.
            TargetHour++;
            if (TargetHour == 24)
            {
                TargetHour = 0;
            }

            RenewHour();
        }

        /// <summary>
        /// マウスホィール(Second)
        /// </summary>
        private void setSec_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative wheel delta steps up, the same as the "down" button. Positive and zero
            // deltas fall into the decrement branch.
            if (e.Delta < 0)
            {
                TargetSecond ++;
                if (TargetSecond >= 60)
                {
                    TargetSecond = 0 ;
                }
            }
            else
            {
                TargetSecond--;
                if (TargetSecond < 0)
                {
                    TargetSecond = 59;
                }
            }

            RenewSec();
        }

        /// <summary>
        /// マウスホィール(Minute)
        /// </summary>
        private void setMnt_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Same direction mapping as the seconds wheel: a negative delta increases the minute,
            // and 59 wraps to 0.
            if (e.Delta < 0)
            {
                TargetMinute ++;
                if (TargetMinute >= 60)
                {
                    TargetMinute = 0;
                }
            }
            else
            {
                TargetMinute --;
                if (TargetMinute < 0)
                {
                    TargetMinute = 59;
                }
            }

            RenewMinute();
        }

        /// <summary>
        /// マウスホィール(Hour)
        /// </summary>
        private void setHour_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative delta increases the hour, and 23 wraps to 0; any other delta decreases
            // it, and 0 wraps to 23.
            if (e.Delta < 0)
            {
                TargetHour ++;
                if (TargetHour == 24)
                {
                    TargetHour = 0;
                }
            }
            else
            {
                TargetHour --;
                if (TargetHour < 0)
                {
                    TargetHour = 23;
                }
            }

            RenewHour();
        }

        /// <summary>
        /// 分表示更新
        /// </summary>
        private void RenewMinute()
        {
            // A single ±60 correction is enough because the offsets are at most two. For
            // TargetMinute = 59 it gives u1 = 0, u2 = 1, d1 = 58, d2 = 57.
            int u1 = TargetMinute + 1;
            if (u1 >= 60)
            {
                u1 = u1 - 60;
            }
            int u2 = TargetMinute + 2;
            if (u2 >= 60)
            {
                u2 = u2 - 60;
            }
            int d1 = TargetMinute - 1;
            if (d1 < 0)
            {
                d1 = d1 + 60;
            }
            int d2 = TargetMinute - 2;
            if (d2 < 0)
            {
                d2 = d2 + 60;
            }

            // The "00" format pads to two digits, so 5 shows as "05".
            setMinute.Text = TargetMinute.ToString("00");
            minuteUp1TextBlk.Text = u1.ToString("00");
            minuteUp2TextBlk.Text = u2.ToString("00");
            minuteDown1TextBlk.Text = d1.ToString("00");
            minuteDown2TextBlk.Text = d2.ToString("00");
        }

        /// <summary>
        /// 時間表示更新
        /// </summary>
        private void RenewHour()
        {
            // Same wrap scheme with modulus 24. For TargetHour = 0 it gives u1 = 1, u2 = 2, d1 =
            // 23, d2 = 22.
            int u1 = TargetHour + 1;
            if (u1 >= 24)
            {
                u1 = u1 - 24;
            }
            int u2 = TargetHour + 2;
            if (u2 >= 24)
            {
                u2 = u2 - 24;
            }
            int d1 = TargetHour - 1;
            if (d1 < 0)
            {
                d1 = d1 + 24;
            }
            int d2 = TargetHour - 2;
            if (d2 < 0)
            {
                d2 = d2 + 24;
            }

            setHour.Text = TargetHour.ToString("00");
            HrUp1TextBlk.Text = u1.ToString("00");
            HrUp2TextBlk.Text = u2.ToString("00");
            HrDown1TextBlk.Text = d1.ToString("00");
            HrDown2TextBlk.Text = d2.ToString("00");
        }

        /// <summary>
        /// 秒表示更新
        /// </summary>
        private void RenewSec()
        {
            // Same scheme with modulus 60. For TargetSecond = 1, d2 = -1 becomes 59.
            int u1 = TargetSecond + 1;
            if(u1 >= 60)
            {
                u1 = u1 - 60;
            }
            int u2 = TargetSecond + 2;
            if(u2 >= 60)
            {
                u2 = u2 - 60;
            }
            int d1 = TargetSecond - 1;
            if(d1 < 0)
            {
                d1 = d1 + 60;
            }
            int d2 = TargetSecond - 2;
            if(d2 < 0)
            {
                d2 = d2 + 60;
            }
            
            setSec.Text = TargetSecond.ToString("00");
            secUp1TextBlk.Text = u1.ToString("00");
            secUp2TextBlk.Text = u2.ToString("00");
            secDown1TextBlk.Text = d1.ToString("00");
            secDown2TextBlk.Text = d2.ToString("00");
        }
    }
 }
