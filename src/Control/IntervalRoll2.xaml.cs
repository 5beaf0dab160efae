/*
 * Code-behind for a minute-and-second picker shown as two rolling columns. Buttons and the mouse
 * wheel step the minute within 0–99 and the second within 0–59, wrapping at each end. After every
 * change, a Renew method redraws the selected value with two neighbours on each side and copies it
 * into the shared InputVewModel instance. Starting values come from that view model when the
 * control loads, and the Renew methods need the view model to have been fetched there first.
 */
using DTDR_Next.vm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DTDR_Next.Control
{
    /// <summary>
    /// IntervalRoll2.xaml 的互動邏輯
    /// </summary>
    public partial class IntervalRoll2
    {
        /// <summary>
        /// Selected minute, kept in 0–99 by every handler that changes it.
        /// </summary>
        private int TargetMinute;
        private int TargetSec;
        private InputVewModel _InputVM;

        public IntervalRoll2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets both values and redraws both columns; this method does not range-check the values.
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

        /// <summary>
        /// Steps the minute down by one, wrapping from 0 to 99.
        /// </summary>
        private void MntUpBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetMinute--;
            if (TargetMinute < 0) { TargetMinute = 99; }
            RenewMinute();
        }
        private void SecUpBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetSec--;
            if (TargetSec < 0) { TargetSec = 59; }
            RenewSec();
        }
        /// <summary>
        /// Steps the minute up by one, wrapping from 99 to 0.
        /// </summary>
        private void MntDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetMinute++;
            if (100 <= TargetMinute) { TargetMinute = 0; }
            RenewMinute();
        }

        /// <summary>
        /// A negative Delta (wheel turned toward the user) advances the second, and any other Delta
        /// steps it back; for example, 59 scrolled toward the user becomes 0.
        /// </summary>
        private void setSecond_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                TargetSec++;
                if (60 <= TargetSec) { TargetSec = 0; }
            }
            else
            {
                TargetSec--;
                if (TargetSec < 0) { TargetSec = 59; }
            }
            RenewSec();
        }


        private void SecDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TargetSec++;
            if (TargetSec == 60) { TargetSec = 0; }
            RenewSec();
        }

        private void setMinute_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                TargetMinute++;
                if (100 <= TargetMinute) { TargetMinute = 0; }
            }
            else
            {
                TargetMinute--;
                if (TargetMinute < 0) { TargetMinute = 99; }
            }
            RenewMinute();
        }

        /// <summary>
        /// Computes the neighbours modulo 100 by adding or subtracting 100: for TargetMinute 99,
        /// mnt1 is 0, mnt2 is 1, mnt3 is 98 and mnt4 is 97.
        /// </summary>
        private void RenewMinute()
        {
            int mnt1 = TargetMinute + 1;
            if (100 <= mnt1)
            {
                mnt1 = mnt1 - 100;
            }
            int mnt2 = TargetMinute + 2;
            if (100 <= mnt2)
            {
                mnt2 = mnt2 - 100;
            }
            int mnt3 = TargetMinute - 1;
            if (mnt3 < 0)
            {
                mnt3 = mnt3 + 100;
            }
            int mnt4 = TargetMinute - 2;
            if (mnt4 < 0)
            {
                mnt4 = mnt4 + 100;
            }
            SetMinute.Text = TargetMinute.ToString("00");
            MntUp1TextBlk.Text = mnt1.ToString("00");
            MntUp2TextBlk.Text = mnt2.ToString("00");
            MntDown1TextBlk.Text = mnt3.ToString("00");
            MntDown2TextBlk.Text = mnt4.ToString("00");
            // Writes the minute to the shared view model, so other code that reads it sees the
            // current choice.
            _InputVM.IntervalMin = TargetMinute;
        }

        /// <summary>
        /// Works like RenewMinute but modulo 60: for TargetSec 0, sec1 is 1, sec2 is 2, sec3 is 59
        /// and sec4 is 58.
        /// </summary>
        private void RenewSec()
        {
            int sec1 = TargetSec + 1;
            if (60 <= sec1)
            {
                sec1 = sec1 - 60;
            }
            int sec2 = TargetSec + 2;
            if (60 <= sec2)
            {
                sec2 = sec2 - 60;
            }
            int sec3 = TargetSec - 1;
            if (sec3 < 0)
            {
                sec3 = sec3 + 60;
            }
            int sec4 = TargetSec - 2;
            if (sec4 < 0)
            {
                sec4 = sec4 + 60;
            }
            SetSecond.Text = TargetSec.ToString("00");
            SecUp1TextBlk.Text = sec1.ToString("00");
            SecUp2TextBlk.Text = sec2.ToString("00");
            SecDown1TextBlk.Text = sec3.ToString("00");
            SecDown2TextBlk.Text = sec4.ToString("00");
            _InputVM.IntervalSec = TargetSec;
        }

        /// <summary>
        /// Fetches the singleton view model before calling Set, because Set's Renew steps write
        /// into it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _InputVM = InputVewModel.Instance;
            Set(_InputVM.IntervalMin, _InputVM.IntervalSec);
        }
    }
}
