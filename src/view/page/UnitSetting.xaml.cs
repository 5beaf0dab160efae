/*
 * Three code-behind classes for the settings screen and two small windows. UnitSetting binds its
 * controls to the shared unit model from UnitSettingViewModel and its header buttons to
 * MainViewModel. It also hands the model a callback that enforces the control-priority rule, and
 * normalises each of the four address boxes to 0-255 when the box loses focus. versionWindow shows
 * the running assembly's version and opens an OSS dialog. WaitProcess makes any close that did not
 * come from the cancel button behave as if that button had been pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JKPILOG; // ロギングapi
using System.Text.RegularExpressions;
using DTDR_Next.utl;

using System.Text.Json;
using DTDR_Next.vm;
using System.ComponentModel;
using System.Text.Json.Nodes;

using Microsoft.VisualBasic;
using NAudio;


using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;


namespace DTDR_Next.view.page
{
    public partial class UnitSetting : UserControl, IOverlayDark
    {
        /// <summary>
        /// Both fields hold singleton instances, so this view shares its state with every other
        /// consumer of these view models.
        /// </summary>
        private MainViewModel _MainVM;
        private UnitSettingViewModel _SettingVM;

        public UnitSetting()
        {
            InitializeComponent();

            // The singletons are taken before DataContext is set, because the bindings resolve
            // against _SettingVM.UnitModel.
            _MainVM = MainViewModel.Instance;
            _SettingVM = UnitSettingViewModel.Instance;

            // ユニット詳細設定の値をバインディング対象に設定する
            this.DataContext = _SettingVM.UnitModel;


            // 画面上部ボタンのバインディング
            this.HomeBtn.DataContext = _MainVM;
            // The header buttons override the inherited UnitModel context, so their bindings
            // resolve against MainViewModel instead. The model's ViewSideAction is then pointed at
            // ChangeCtrlPrio, so the model can trigger this view-side rule.
            this.HelpBtn.DataContext = _MainVM;
            this.SaveBtn.DataContext = _MainVM;

            //設定保存時の動作を定義
            _SettingVM.UnitModel.ViewSideAction = ChangeCtrlPrio;  //ここでは、認識要求への反映を定義
        }

        /// <summary>
        /// 終了連動時刻セットボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveEndSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the EndSync control's minute and second into the model. EndLinkBtn_Click does
            // the reverse.
            _SettingVM.UnitModel.AfterMin = this.EndSync.GetMinute();
            _SettingVM.UnitModel.AfterSec = this.EndSync.GetSecond();
        }
        /// <summary>
        /// Runs when the model invokes ViewSideAction. An InputOrder of 2 forces InputSignal to 0
        /// and locks CtrlInDetect. Any other value only unlocks the control and leaves InputSignal
        /// as it is.
        /// </summary>
        private void ChangeCtrlPrio()
        {   
            if(_SettingVM.UnitModel.InputOrder == 2){
                    _SettingVM.UnitModel.InputSignal = 0; //機材認識を禁止に
                    this.CtrlInDetect.IsEnabled = false;
                }
                else
                {
                    this.CtrlInDetect.IsEnabled = true;
                }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //// 初期表示で「一般設定」を開いておく
            MainTabItem.IsSelected = true;

            // Logged on every Loaded event, which fires each time the control is put back into the
            // visual tree, not just once.
            _MainVM.JkpiLog.OutputLog(LogLevel.INFO, "システム設定開始");
        }

        #region　IPに文字列が入力された際のバリデーション処理
        // 入力値を見てハンドルするかどうかを決める。
        // 0-9までの入力以外は受け取らない
        // （perviewの時点で弾くことで余計な処理をしなくて済む）
        private void TBAddr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input that is not all digits is rejected here, and paste is blocked below, so that the
            // LostFocus handlers can parse the text as a number.
            e.Handled = !new Regex("^[0-9]+$").IsMatch(e.Text);
        }
        // 入力値を見てハンドルするかどうかを決める。
        // Pasteコマンドはもらわないようにする（文字列の貼り付けもさせない）
        private void TBAddre_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                // Only Paste is suppressed. Copy, cut and other commands still run.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 入力値のフォーカスが外れたか
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TBAddr1_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box is written back as "0", so a box never stays blank after losing focus.
            if (this.TBAddr1.Text != "")
            {
                // The digits-only preview handler is what lets this parse run without a format
                // check.
                int addr = int.Parse(this.TBAddr1.Text);

                if (255 < addr)
                {
                    // 有効な入力値は0-255の区間
                    // 255より大きければ255にする
                    this.TBAddr1.Text = "255";
                }

                // Traced cases: "300" clamps to "255"; "000" becomes "0" and then skips the trim;
                // "007" matches neither rule and is trimmed to "7"; "0" is left alone.
                if (this.TBAddr1.Text == "00" || this.TBAddr1.Text == "000")
                {
                    // 文字列が00|000だった場合は0で置換を行う
                    this.TBAddr1.Text = "0";
                }

                // The "0" check keeps a lone zero from being trimmed to an empty string.
                if (this.TBAddr1.Text != "0")
                {
                    // 文字列の先頭に含まれている0をリプレイスする
                    this.TBAddr1.Text = this.TBAddr1.Text.TrimStart('0');
                }
            }
            else
            {
                this.TBAddr1.Text = "0";
            }
        }

        /// <summary>
        /// 入力値のフォーカスが外れたか
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TBAddr2_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rules as TBAddr1, applied to the second box.
            if (this.TBAddr2.Text != "")
            {
                int addr = int.Parse(this.TBAddr2.Text);

                if (255 < addr)
                {
                    // 有効な入力値は0-255の区間
                    // 255より大きければ255にする
                    this.TBAddr2.Text = "255";
                }

                if (this.TBAddr2.Text == "00" || this.TBAddr2.Text == "000")
                {
                    // 文字列が00|000だった場合は0で置換を行う
                    this.TBAddr2.Text = "0";
                }

                if (this.TBAddr2.Text != "0")
                {
                    // 文字列の先頭に含まれている0をリプレイスする
                    this.TBAddr2.Text = this.TBAddr2.Text.TrimStart('0');
                }
            }
            else
            {
                this.TBAddr2.Text = "0";
            }
        }

        /// <summary>
        /// 入力値のフォーカスが外れたか
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TBAddr3_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rules as TBAddr1, applied to the third box.
            if (this.TBAddr3.Text != "")
            {
                int addr = int.Parse(this.TBAddr3.Text);

                if (255 < addr)
                {
                    // 有効な入力値は0-255の区間
                    // 255より大きければ255にする
                    this.TBAddr3.Text = "255";
                }

                if (this.TBAddr3.Text == "00" || this.TBAddr3.Text == "000")
                {
                    // 文字列が00|000だった場合は0で置換を行う
                    this.TBAddr3.Text = "0";
                }

                if (this.TBAddr3.Text != "0")
                {
                    // 文字列の先頭に含まれている0をリプレイスする
                    this.TBAddr3.Text = this.TBAddr3.Text.TrimStart('0');
                }
            }
            else
            {
                this.TBAddr3.Text = "0";
            }
        }

        /// <summary>
        /// 入力値のフォーカスが外れたか
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TBAddr4_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rules as TBAddr1, applied to the fourth box.
            if (this.TBAddr4.Text != "")
            {
                int addr = int.Parse(this.TBAddr4.Text);

                if (255 < addr)
                {
                    // 有効な入力値は0-255の区間
                    // 255より大きければ255にする
                    this.TBAddr4.Text = "255";
                }

                if (this.TBAddr4.Text == "00" || this.TBAddr4.Text == "000")
                {
                    // 文字列が00|000だった場合は0で置換を行う
                    this.TBAddr4.Text = "0";
                }

                if (this.TBAddr4.Text != "0")
                {
                    // 文字列の先頭に含まれている0をリプレイスする
                    this.TBAddr4.Text = this.TBAddr4.Text.TrimStart('0');
                }
            }
            else
            {
                this.TBAddr4.Text = "0";
            }
        }
        #endregion

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an IOverlayDark
        /// reference. It shows the dimming overlay element.
        /// </summary>
        void IOverlayDark.Show()
        {
            // オーバーレイ表示
            this.overlay.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// Collapsed rather than Hidden, so the overlay also gives up its layout space.
        /// </summary>
        void IOverlayDark.Hide()
        {
            // オーバーレイ非表示     
            this.overlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 終了連動時刻ボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EndLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the model's stored minute and second into EndSync, the inverse of
            // SaveEndSyncBtn_Click.
            this.EndSync.Set(_SettingVM.UnitModel.AfterMin, _SettingVM.UnitModel.AfterSec);
        }
    }
}

namespace DTDR_Next.view.page
{
    /// <summary>
    /// バージョン情報
    /// </summary>
    public partial class versionWindow : Window
    {
        public versionWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 閉じるボタンを押して前の画面に戻る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes only this version window. The window that opened it stays as it was.
            this.Close();
        }

        /// <summary>
        /// オープンソースソフトウェアボタンを押して
        /// オープンソースソフトウェアダイアログを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OssBtn_Click(object sender, RoutedEventArgs e)
        {
            // Owner is set to this window so the OSS dialog is tied to it rather than to the main
            // window.
            DialogHelper.Show(new OssInfo() { Owner = this });
        }

        /// <summary>
        /// ウィンドウ読み込み完了イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Reflection.Assembly myAssembly;
            System.Version ver;
            // GetExecutingAssembly returns the assembly that contains this code, so the label
            // reflects that assembly's version number.
            myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            ver = myAssembly.GetName().Version;

            // Minor is padded to two digits and build to three, so version 1.2.3 is shown as
            // "V1.02.003". The revision part is not shown.
            LabelVer.Content = "V" + ver.Major.ToString() + "."
                          + ver.Minor.ToString("00") + "."
                          + ver.Build.ToString("000");
        }
    }
}

namespace DTDR_Next.view.page
{
    /// <summary>
    /// 待機中処理
    /// </summary>
    public partial class WaitProcess : Window
    {
        /// <summary>
        /// Becomes true once CancelButton_Click has run, and OnClosing reads it to tell a
        /// cancel-driven close from any other.
        /// </summary>
        private bool isCancel = false;
        public WaitProcess()
        {
            InitializeComponent();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // For a close that did not come through the cancel button, such as the title-bar
            // close, this raises the button's click through UI automation. The same Click handlers
            // then run as for a real press.
            if( !(isCancel) ){
                ((IInvokeProvider)new ButtonAutomationPeer(CancelButton)).Invoke();
            }
            // The event args are passed on unchanged, so this override never cancels the close
            // itself.
            base.OnClosing(e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only records that cancel was pressed. Closing the window is left to other code.
            isCancel = true;
        }
    }
}
