/*
 * Runs a four-step tabbed menu whose current step changes through the direct menu buttons or the
 * left and right arrow buttons, keeping the tab index, the checked menu button and the arrow
 * visibility in step. A mask over the menu is shown or hidden by actions handed to the shared
 * MainViewModel, which also set its IsOpenProject flag. The constructor also publishes a version
 * and build-time string to the view model. The control implements IOverlayDark by toggling a dark
 * overlay element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.Versioning;
using System.IO;
using System.Reflection;
using DTDR_Next.vm;
using DTDR_Next.utl;
using System.Printing;


namespace DTDR_Next.view.page
{
    /// <summary>
    /// Home.xaml 的交互逻辑
    /// </summary>
    public partial class Home : UserControl, IOverlayDark
    {
        public Home()
        {

            // InitializeComponent must run first, because the named XAML elements used below are
            // null until it does.
            InitializeComponent();
            this.StepMenuTab.SelectedIndex = 0;
            this.MenuBtn1.IsChecked = true;

            // Viewからプロジェクトオープン/クローズ出来るように
            MainViewModel.Instance.ViewSideUnMaskAct = UnMask;
            MainViewModel.Instance.ViewSideUseMaskAct = Mask;
            //ビルド時間　作る度勝手に変える！！！
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            // The build time comes from the assembly file's last write time, so it changes
            // whenever the file is rewritten.
            DateTime dt = System.IO.File.GetLastWriteTimeUtc(Assembly.GetExecutingAssembly().Location);
            // JSTに変換
            dt = dt + new TimeSpan(9, 0, 0);
            // This produces a string such as "Ver 1.2.3 - Build:" followed by the shifted time, so
            // a write at 15:30 UTC shows as 00:30 on the next day.
            MainViewModel.Instance.BuildTime = "Ver " + version.Major + "." + version.Minor + "." + version.Build + " - Build:" + dt.ToString("yyyy/MM/dd HH:mm");
        }
        private void UnMask()
        {
            MenuMask.Visibility = Visibility.Hidden;
            MainViewModel.Instance.IsOpenProject = true;

        }
        private void Mask()
        {
            MenuMask.Visibility = Visibility.Visible;
            MainViewModel.Instance.IsOpenProject = false;
        }

        /// <summary>
        /// Each direct menu handler selects its tab and shows only the arrows that lead somewhere:
        /// left is hidden on step 0 and right is hidden on step 3.
        /// </summary>
        private void Button_Click1(object sender, RoutedEventArgs e)   //ボタンクリックイベント　メニュー切り替え
        {
            StepMenuTab.SelectedIndex = 0;
            RightBtn.Visibility = Visibility.Visible;
            LeftBtn.Visibility = Visibility.Hidden;

        }
        private void Button_Click2(object sender, RoutedEventArgs e)  //ボタンクリックイベント　メニュー切り替え
        {
            StepMenuTab.SelectedIndex = 1;
            RightBtn.Visibility = Visibility.Visible;
            LeftBtn.Visibility = Visibility.Visible;

        }

        private void Button_Click3(object sender, RoutedEventArgs e)  //ボタンクリックイベント　メニュー切り替え
        {
            StepMenuTab.SelectedIndex = 2;
            RightBtn.Visibility = Visibility.Visible;
            LeftBtn.Visibility = Visibility.Visible;

        }
        private void Button_Click4(object sender, RoutedEventArgs e)  //ボタンクリックイベント　メニュー切り替え
        {
            StepMenuTab.SelectedIndex = 3;
            RightBtn.Visibility = Visibility.Hidden;
            LeftBtn.Visibility = Visibility.Visible;

        }

        private void Button_Click(object sender, RoutedEventArgs e)  //左ボタンクリックイベント　メニュー切り替え
        {
            // At index 0 there is no earlier step, so the switch falls to default and does
            // nothing. The matching menu button is checked here so that it follows the tab.
            switch (this.StepMenuTab.SelectedIndex)
            {
                case 1:
                    StepMenuTab.SelectedIndex = 0;
                    MenuBtn1.IsChecked = true;
                    LeftBtn.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    StepMenuTab.SelectedIndex = 1;
                    MenuBtn2.IsChecked = true;
                    break;
                case 3:
                    StepMenuTab.SelectedIndex = 2;
                    MenuBtn3.IsChecked = true;
                    RightBtn.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)  //右ボタンクリックイベント　メニュー切り替え
        {
            // At index 3, the last step, moving forward falls to default and does nothing.
            switch (this.StepMenuTab.SelectedIndex)
            {
                case 0:
                    StepMenuTab.SelectedIndex = 1;
                    MenuBtn2.IsChecked = true;
                    LeftBtn.Visibility = Visibility.Visible;
                    break;
                case 1:
                    StepMenuTab.SelectedIndex = 2;
                    MenuBtn3.IsChecked = true;
                    break;
                case 2:
                    StepMenuTab.SelectedIndex = 3;
                    MenuBtn4.IsChecked = true;
                    RightBtn.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        void IOverlayDark.Show()
        {
            overlay.Visibility = Visibility.Visible;
        }

        void IOverlayDark.Hide()
        {
            // Collapsed, unlike the Hidden used for the menu mask, makes the overlay take no
            // layout space.
            overlay.Visibility = Visibility.Collapsed;
        }

    }
}
