/*
 * Dialog window that lets the user pick a folder with a Windows Forms folder browser and shows its
 * path in TB1. The import button passes TB1's text to Import600b's JavFolderImport and closes the
 * window only when that call returns true.
 */
namespace DTDR_Next.view.page;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    public partial class ImportAudio : System.Windows.Window
    {
        public ImportAudio()
        { InitializeComponent(); }
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // If the browser is cancelled, TB1 keeps its previous text.
                    TB1.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }
        private async void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (await utl.Import600b.Instance.JavFolderImport(TB1.Text))
            {
                this.Close();
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
