/*
 * Collects a project name in a dialog that stays open until the text passes
 * utl.CharacterCode.NameAllow, then exposes the name through ProjectName.
 */
using DTDR_Next.vm;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// NewProject.xaml の相互作用ロジック
    /// </summary>
    public partial class NewProject : Window
    {
        public string ProjectName;
        public NewProject()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!utl.CharacterCode.NameAllow(TBName.Text))
            {
                MessageWindow msg = new MessageWindow("エラー", "プロジェクト名には次の文字は使えません。\n" + "\\ / : * ? \" < > |", (int)MESSAGE_BOX_TYPE.OK);
                msg.Owner = MainViewModel.Instance.MainOwner;
                msg.ShowDialog();

                // Returning without setting DialogResult keeps this dialog open so the name can be
                // corrected.
                return;
            }

            ProjectName = TBName.Text;

            // Setting DialogResult closes the dialog and makes ShowDialog return true; ProjectName
            // is assigned only on this path.
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
