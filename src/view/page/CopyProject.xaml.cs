/*
 * Takes a project name from TBName and asks the shared MainViewModel to save the current project
 * under that name, then reports the result in a MessageWindow owned by the main window. Success
 * closes this dialog before the confirmation is shown; any other result keeps it open so the name
 * can be corrected and OK pressed again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DTDR_Next.vm;
using DTDR_Next.utl;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// CopyProject.xaml の相互作用ロジック
    /// </summary>
    public partial class CopyProject : Window
    {
        public CopyProject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SaveAsProjectSub returns 0 on success, -1 when the name already exists, -2 for a
        /// missing name and -3 when the save failed.
        /// </summary>
        private async void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // 結果値を返す
            int ret = await MainViewModel.Instance.SaveAsProjectSub(TBName.Text);

            //--------------------------------------------
            // キャンセル以外であれば処理成功

            if(ret == 0)
            {
                // The dialog closes before the message is built; TBName.Text can still be read
                // afterwards because the control object remains.
                this.Close();

                // メッセージ表示
                string mes = TBName.Text + "プロジェクトに保存し、切り替えました。";
                var msgWindow = new MessageWindow("確認", mes, (int)MESSAGE_BOX_TYPE.OK);
                msgWindow.Owner = MainViewModel.Instance.MainOwner;

                msgWindow.ShowDialog();
            }
            else
            {
                string mes = "";
                if(ret == -1)
                {
                    mes = "既に同名プロジェクトが存在します。";
                }
                else if(ret == -3)
                {
                    mes = "保存に失敗しました。";
                }
                else
                {
                    // Every code other than 0, -1 and -3 lands here, so -2 shows the "enter a
                    // project name" message.
                    mes = "プロジェクト名を入力してください。";
                }

                // メッセージ表示
                var msgWindow = new MessageWindow("エラー", mes, (int)MESSAGE_BOX_TYPE.OK);
                // The error path does not close the dialog, so the user can retry with another
                // name.
                msgWindow.Owner = MainViewModel.Instance.MainOwner;

                msgWindow.ShowDialog();

            }

        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // ウィンドウを閉じる
            this.Close();
        }
    }
}
