/*
 * Window that lists the steps of one pattern number in StepList1. Two toggle buttons switch the
 * list between display variants 1 and 2 of that same pattern. On load the first toggle is checked,
 * and the second is disabled when the pattern's Output is 1.
 */
using DTDR_Next.vm;
using System.Windows;
using System.Windows.Controls;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// StepWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class StepWindow : Window
    {
        private MainViewModel _MainVM;
        /// <summary>
        /// Pattern number from the constructor, reused by both toggle handlers.
        /// </summary>
        private int DispPatNum = 0;

        public StepWindow(int num)
        {
            this.InitializeComponent();
            _MainVM = MainViewModel.Instance;
            StepList1.SetDispPattern(num, 1);
            this.DispPatNum = num;
        }

        private void Close_Btn(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void B1Btn_Checked(object sender, RoutedEventArgs e)
        {
            StepList1.SetDispPattern(DispPatNum, 1);
        }

        private void B2Btn_Checked(object sender, RoutedEventArgs e)
        {
            StepList1.SetDispPattern(DispPatNum, 2);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SelectBtn1.IsChecked = true;
            if (_MainVM.GetPattern(DispPatNum).Output == 1)
            {
                this.SelectBtn2.IsEnabled = false;
            }
        }
    }
}
