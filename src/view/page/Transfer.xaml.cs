/*
 * Drives the export and transfer page by wiring shared singleton view models to the controls.
 * Loading the page marks it as "EXPORT", clears every unit selection, reloads data and sets the
 * four check flags to true. The local output button and the transfer button both disable the
 * control through UseMask, await view model work, then re-enable it through ClearMask. Transfer
 * runs only after the user confirms a dialog.
 */
using DTDR_Next.utl;
using DTDR_Next.vm;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// Transfer.xaml の相互作用ロジック
    /// </summary>
    public partial class Transfer : UserControl, IOverlayDark
    {
        /// <summary>
        /// Both fields hold the process-wide Instance objects, so state set here is seen by every
        /// other view that uses them.
        /// </summary>
        private MainViewModel _MainVM;
        private TransferViewModel _TransferVM;
        public Transfer()
        {
            InitializeComponent();

            _MainVM = MainViewModel.Instance;
            _TransferVM = TransferViewModel.Instance;
            DataContext = _TransferVM;
            // These four navigation buttons bind to the main view model, overriding the TransferVM
            // context they would otherwise inherit.
            HomeBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;
            AudioEditBtn.DataContext = _MainVM;
            UnitContBtn.DataContext = _MainVM;
            //出力先選択のアクション設定
            _TransferVM.ViewsideActionSelectOutput = SetOutputLocal;
            UnitListDrid.ItemsSource = UnitContViewModel.Instance.UnitList;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Must be set before SetRadioBtn, and it is the value SelectUnitCheck_Checked tests.
            _MainVM.ShownPageType = "EXPORT";
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);
            //ユニットリストは初期化する。
            foreach (var unit in UnitContViewModel.Instance.UnitList)
            {
                // Runs on every load, so selections from an earlier visit never carry over into a
                // new export.
                unit.SelectUnit = false;
            }
            UnitListDrid.ItemsSource = UnitContViewModel.Instance.UnitList;
            _TransferVM.RoadData();
            // These are assigned after RoadData returns, so all four end as true on each load.
            _TransferVM.CheckAudio = true;
            _TransferVM.CheckSetup = true;
            _TransferVM.CheckSchedule = true;
            _TransferVM.CheckConfig = true;
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, $"編集データ開始");
        }
        //ローカル出力
        public void SetOutputLocal()
        {
            // Called by the view model through ViewsideActionSelectOutput.
            SelectOutLocal.IsChecked = true;
        }
        //ユニット選択
        private void SelectUnitCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Selecting is honoured only on the EXPORT page, while unchecking below has no such
            // test and always clears the row.
            if (_MainVM.ShownPageType == "EXPORT")
            {
                // The handler updates the row that the clicked checkbox belongs to.
                if ((sender as FrameworkElement)?.DataContext is model.UnitControlModel item)
                {
                    if (item is not null)
                    {
                        item.SelectUnit = true;
                    }
                }
            }
        }
        private void SelectUnitCheck_UnChecked(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is model.UnitControlModel item)
            {
                if (item is not null)
                {
                    item.SelectUnit = false;
                }
            }
        }
        //オーバーレイ表示非表示
        void IOverlayDark.Show() => overlay.Visibility = Visibility.Visible;
        void IOverlayDark.Hide() => overlay.Visibility = Visibility.Collapsed;
        //ダイアログ表示のUI制御
        public async Task<int> UseMask()
        {
            //要素を無効にする。
            IsEnabled = false;
            // Awaiting the delay hands control back to the dispatcher so the disabled state can
            // render before the work starts; the result is always 0.
            await Task.Delay(100);
            return 0;
        }
        public void ClearMask()
        {
            IsEnabled = true;
        }
        //出力ボタン押下 ローカル出力
        private async void GoOutputBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting the cursor back to null later restores each element's own cursor.
            Mouse.OverrideCursor = Cursors.Wait;
            await UseMask();
            // WritePrjProcess runs on the UI thread, and the wait cursor and disabled page stay
            // until it completes; only then is encryption switched off again.
            await _TransferVM.WritePrjProcess();
            EncryptState.Init();
            ClearMask();
            Mouse.OverrideCursor = null;
        }

        private async void GoTransferBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new MessageMSizeWindow("確認", "運用中(放送中)のユニットは転送するときに運用停止します。\n転送しますか？")
            {
                Owner = _MainVM.MainOwner
            };
            dialog.ShowDialog();
            // Result must be exactly true, so closing the dialog any other way cancels with
            // nothing changed.
            if (dialog.Result == true)
            {
                await UseMask();
                // Clears the grid selection before sending.
                UnitListDrid.SelectedIndex = -1;
                // Unlike local output, no wait cursor is shown while this runs.
                await _TransferVM.SendDataStart();                
                ClearMask();
            }
        }

    }
}
