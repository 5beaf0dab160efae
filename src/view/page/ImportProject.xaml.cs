/*
 * Modal dialog that collects a project name and a folder whose last path segment is PA-DA700. On
 * success it fills ProjectName and ImportPath and sets DialogResult to true, which closes the
 * window for the caller of ShowDialog. Cancel sets DialogResult to false.
 */
namespace DTDR_Next.view.page;
using System.Windows;
using DTDR_Next.utl;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// ImportProject.xaml の相互作用ロジック
/// </summary>
public partial class ImportProject : Window
{
    /// <summary>
    /// Stays null unless OK succeeds, so read it only after ShowDialog returns true.
    /// </summary>
    public string ImportPath;
    public string ProjectName;
    public ImportProject()
    {
        InitializeComponent();
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
    }

    private void OkBtn_Click(object sender, RoutedEventArgs e)
    {
        // An empty name stops the method before the folder browser opens.
        if(TBName.Text == "")
        {
            MessageWindow mw = new MessageWindow("エラー", "プロジェクト名を入力してください。", (int)MESSAGE_BOX_TYPE.OK);
            mw.Owner = vm.MainViewModel.Instance.MainOwner; mw.ShowDialog();
            return;
        }
        using (FolderBrowserDialog fbd = new FolderBrowserDialog())
        {
            fbd.Description = "フォルダ選択";
            // ダイアログを表示
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string p_path = fbd.SelectedPath;
                // GetFileName takes the last segment, so C:\data\PA-DA700 matches but
                // C:\data\pa-da700 does not, because the comparison is case-sensitive.
                if ("PA-DA700" == Path.GetFileName(p_path))
                    {
                        ProjectName = TBName.Text;
                        ImportPath = p_path;
                        this.DialogResult = true;
                        return;
                    }
                    else
                    {
                        // DialogResult is left unset, so the window stays open and OK can be tried
                        // again.
                        MessageWindow mw = new MessageWindow("エラー", "「PA-DA700」フォルダではありません。", (int)MESSAGE_BOX_TYPE.OK);
                        mw.Owner = vm.MainViewModel.Instance.MainOwner; mw.ShowDialog();
                    }
                }
            }
    }

}
