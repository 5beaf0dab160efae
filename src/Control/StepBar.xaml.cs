/*
 * A WPF step bar with four menu toggle buttons, each opening its own popup canvas of page radio
 * buttons. The dispFlg field records which popup is open: 0 means none, and 1 to 4 name a menu.
 * The host calls SetRadioBtn to mark the current page and its menu. The Loaded handler then copies
 * the checked menu into InitCheck. Every way of closing a popup ends in RestoreRadioBtn, which
 * rebuilds both highlights from InitCheck and _PageType, so SetRadioBtn must run before Loaded or
 * no menu highlight comes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DTDR_Next.vm;
using JKPILOG;

namespace DTDR_Next.Control
{
    /// <summary>
    /// StepBar.xaml の相互作用ロジック
    /// </summary>
    public partial class StepBar : UserControl
    {
        /// <summary>
        /// メニューをクリックしたかどうか
        /// </summary>
        int dispFlg = 0;        

        /// <summary>
        /// 初期表示でアクティブなメニュー
        /// </summary>
        int InitCheck = -1;

        /// <summary>
        /// Shared singleton view model, used both as the binding source and for error logging.
        /// </summary>
        MainViewModel _MainVM;

        /// <summary>
        /// 音声登録かスケジュール登録か
        /// </summary>
        private string _PageType;

        public StepBar()
        {
            InitializeComponent();
            _MainVM = MainViewModel.Instance;            
            // XAML bindings in this control resolve against the shared view model.
            this.DataContext = _MainVM;
        }

        /// <summary>
        /// 初期表示時に現在の作業工程用のラジオボタンをONにする
        /// </summary>
        /// <param name="pageType"></param>
        public void SetRadioBtn(string pageType)
        {
            // The value is stored so RestoreRadioBtn can later put back the same page highlight.
            // Menu 1 covers REGIST_SOUND and PLAYLIST, menu 2 covers the three schedule types,
            // menu 3 covers FUNCTION_KEY and INPUT_CONTROL, and menu 4 covers EXPORT. An unknown
            // string checks nothing but is still stored.
            _PageType = pageType;
            //音声登録
            if (pageType == "REGIST_SOUND")
            {
                AudioBtn.IsChecked = true;
                MenuBtn1.IsChecked = true;
                //プレイリスト
            }
            else if( pageType == "PLAYLIST" )
            {
                PlaylistBtn.IsChecked = true;
                MenuBtn1.IsChecked = true;
                //日パターン
            }
            else if (pageType == "DAILY_PATTERN")
            {
                PatternBtn.IsChecked = true;
                MenuBtn2.IsChecked = true;
                //週スケジュール
            }
            else if (pageType == "WEEK_SCHEDULE")
            {
                WeekBtn.IsChecked = true;
                MenuBtn2.IsChecked = true;
                //年スケジュール
            }
            else if (pageType == "YEAR_SCHEDULE")
            {
                YearBtn.IsChecked = true;
                MenuBtn2.IsChecked = true;
                //機能キー
            }
            else if (pageType == "FUNCTION_KEY")
            {
                FuncBtn.IsChecked = true;
                MenuBtn3.IsChecked = true;
                //入出力設定
            }
            else if (pageType == "INPUT_CONTROL")
            {
                InputBtn.IsChecked = true;
                MenuBtn3.IsChecked = true;
                //本体出力
            }
            else if (pageType == "EXPORT")
            {
                TransBtn.IsChecked = true;
                MenuBtn4.IsChecked = true;
            }
        }

        /// <summary>
        /// 他メニューが開いている状態から別メニューを開いたとき
        /// MENUボタンのチェックを元の状態に戻す
        /// </summary>
        private void RestoreRadioBtn()
        {
            try
            {
                // Restoring always means no popup is open, so the flag and the guard are reset
                // here as well as in the callers.
                dispFlg = 0;
                GuardCanvas.Visibility = Visibility.Hidden;
                // All menu buttons are cleared first so that at most one, the InitCheck menu, is
                // checked afterwards.
                MenuBtn1.IsChecked = false;
                MenuBtn2.IsChecked = false;
                MenuBtn3.IsChecked = false;
                MenuBtn4.IsChecked = false;
                switch (InitCheck)
                {
                    case 1:
                        MenuBtn1.IsChecked = true;
                        break;
                    case 2:
                        MenuBtn2.IsChecked = true;
                        break;
                    case 3:
                        MenuBtn3.IsChecked = true;
                        break;
                    case 4:
                        MenuBtn4.IsChecked = true;
                        break;
                }

                // A page button clicked inside a popup may have become checked. Clearing all of
                // them and re-checking from _PageType undoes that. Example: on WEEK_SCHEDULE the
                // user clicks AudioBtn, RadioButton_Click calls this method, AudioBtn is unchecked
                // and WeekBtn is checked again.
                AudioBtn.IsChecked = false;
                PlaylistBtn.IsChecked = false;                

                PatternBtn.IsChecked = false;
                WeekBtn.IsChecked = false;
                YearBtn.IsChecked = false;

                FuncBtn.IsChecked = false;
                InputBtn.IsChecked = false;

                TransBtn.IsChecked = false;

                if (_PageType == "REGIST_SOUND")
                {
                    AudioBtn.IsChecked = true;
                }
                else if (_PageType == "PLAYLIST")
                {
                    PlaylistBtn.IsChecked = true;
                }
                else if (_PageType == "DAILY_PATTERN")
                {
                    PatternBtn.IsChecked = true;
                }
                else if (_PageType == "WEEK_SCHEDULE")
                {
                    WeekBtn.IsChecked = true; ;
                }
                else if (_PageType == "YEAR_SCHEDULE")
                {
                    YearBtn.IsChecked = true;
                }
                else if (_PageType == "FUNCTION_KEY")
                {
                    FuncBtn.IsChecked = true;
                }
                else if (_PageType == "INPUT_CONTROL")
                {
                    InputBtn.IsChecked = true;
                }
                else if (_PageType == "EXPORT")
                {
                    TransBtn.IsChecked = true;
                }
            }
            catch(Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        /// <summary>
        /// コントロールをクリックしたとき
        /// MENUボタンのチェックを開いているメニューに合わせる
        /// </summary>
        private void SetControlRadioBtn()
        {
            try
            {
                // The click may have toggled a menu button's own state. This resets all four and
                // checks only the one matching dispFlg, so the open popup's menu looks selected.
                // With dispFlg 0, all four stay unchecked.
                MenuBtn1.IsChecked = false;
                MenuBtn2.IsChecked = false;
                MenuBtn3.IsChecked = false;
                MenuBtn4.IsChecked = false;
                switch (dispFlg)
                {
                    case 1:
                        MenuBtn1.IsChecked = true;
                        break;
                    case 2:
                        MenuBtn2.IsChecked = true;
                        break;
                    case 3:
                        MenuBtn3.IsChecked = true;
                        break;
                    case 4:
                        MenuBtn4.IsChecked = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, ex.StackTrace);
            }
        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        { 
            // The other popups are hidden first so at most one menu popup is visible at a time.
            TestCanvas2.Visibility = Visibility.Hidden;
            TestCanvas3.Visibility = Visibility.Hidden;
            TestCanvas4.Visibility = Visibility.Hidden;

            // A second click on the open menu acts as a toggle. Trace: dispFlg 0, click sets it to
            // 1 and shows canvas 1; click again finds 1, hides canvas 1, and RestoreRadioBtn
            // resets the flag to 0.
            if (dispFlg == 1)
            {
                TestCanvas1.Visibility = Visibility.Hidden;
                RestoreRadioBtn();
                return;
            }
            dispFlg = 1;

            // The guard canvas is shown with the popup so that a click outside the popup reaches
            // GuardCanvas_MouseDown and closes it.
            GuardCanvas.Visibility = Visibility.Visible;
            TestCanvas1.Visibility = Visibility.Visible;
            SetControlRadioBtn();
        }

        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            // Same toggle pattern as Button_Click1, for menu 2 and canvas 2.
            TestCanvas1.Visibility = Visibility.Hidden;
            TestCanvas3.Visibility = Visibility.Hidden;
            TestCanvas4.Visibility = Visibility.Hidden;

            if (dispFlg == 2)
            {
                TestCanvas2.Visibility = Visibility.Hidden;
                RestoreRadioBtn();
                return;
            }
            dispFlg = 2;

            GuardCanvas.Visibility = Visibility.Visible;
            TestCanvas2.Visibility = Visibility.Visible;
            SetControlRadioBtn();
        }

        private void Button_Click3(object sender, RoutedEventArgs e)
        {
            // Same toggle pattern as Button_Click1, for menu 3 and canvas 3.
            TestCanvas1.Visibility = Visibility.Hidden;
            TestCanvas2.Visibility = Visibility.Hidden;
            TestCanvas4.Visibility = Visibility.Hidden;

            if (dispFlg == 3)
            {
                TestCanvas3.Visibility = Visibility.Hidden;
                RestoreRadioBtn();
                return;
            }
            dispFlg = 3;
            
            GuardCanvas.Visibility = Visibility.Visible;
            TestCanvas3.Visibility = Visibility.Visible;
            SetControlRadioBtn();
        }

        private void Button_Click4(object sender, RoutedEventArgs e)
        {
            // Same toggle pattern as Button_Click1, for menu 4 and canvas 4.
            TestCanvas1.Visibility = Visibility.Hidden;
            TestCanvas2.Visibility = Visibility.Hidden;
            TestCanvas3.Visibility = Visibility.Hidden;

            if (dispFlg == 4)
            {
                TestCanvas4.Visibility = Visibility.Hidden;
                RestoreRadioBtn();
                return;
            }
            dispFlg = 4;

            GuardCanvas.Visibility = Visibility.Visible;
            TestCanvas4.Visibility = Visibility.Visible;
            SetControlRadioBtn();
        }

        private void GuardCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the guard, meaning outside any popup, closes every popup and returns the
            // highlights to the current page.
            dispFlg = 0;
            GuardCanvas.Visibility = Visibility.Hidden;
            TestCanvas1.Visibility = Visibility.Hidden;
            TestCanvas2.Visibility = Visibility.Hidden;
            TestCanvas3.Visibility = Visibility.Hidden;
            TestCanvas4.Visibility = Visibility.Hidden;

            RestoreRadioBtn();
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Choosing a page item closes all popups, and RestoreRadioBtn then puts the checked
            // state back on _PageType's button rather than on the clicked one.
            dispFlg = 0;
            GuardCanvas.Visibility = Visibility.Hidden;
            TestCanvas1.Visibility = Visibility.Hidden;
            TestCanvas2.Visibility = Visibility.Hidden;
            TestCanvas3.Visibility = Visibility.Hidden;
            TestCanvas4.Visibility= Visibility.Hidden;

            RestoreRadioBtn();
        }

        /// <summary>
        /// コントロール読み込み後、現在の設定が行われいているメニューを取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Every popup starts hidden no matter how the XAML sets it.
            dispFlg = 0;
            GuardCanvas.Visibility = Visibility.Hidden;
            TestCanvas1.Visibility = Visibility.Hidden;
            TestCanvas2.Visibility = Visibility.Hidden;
            TestCanvas3.Visibility = Visibility.Hidden;
            TestCanvas4.Visibility = Visibility.Hidden;

            // The first checked menu button, in order 1 to 4, becomes the home menu that
            // RestoreRadioBtn returns to. It is read only here, so it reflects whatever
            // SetRadioBtn checked before load.
            if ( MenuBtn1.IsChecked == true )
            {
                InitCheck = 1;
            }
            else if( MenuBtn2.IsChecked == true )
            {
                InitCheck = 2;
            }
            else if( MenuBtn3.IsChecked == true )
            {
                InitCheck = 3;
            }
            else if (MenuBtn4.IsChecked == true)
            {
                InitCheck = 4;
            }
        }
    }
}
