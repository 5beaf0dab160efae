/*
 * Lets the user pick which sections to print and whether to send them to a printer or to a PDF
 * file, then builds them through the shared PrintViewModel. Every ticked section except patterns
 * and playlists goes into one FixedDocument. When overPage is set, patterns and playlists are left
 * out of that document: the printer route refuses them, and the PDF route writes them as separate
 * files after the combined PDF. During PDF output, _IsOutput and PrintViewModel.IsCancel let the
 * Cancel button request a stop instead of closing the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DTDR_Next.utl;
using DTDR_Next.vm;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// PrintSetting.xaml の相互作用ロジック
    /// 印刷する項目と出力先 (プリンター / PDFファイル) を選んで印刷データを出力する
    /// </summary>
    public partial class PrintSetting : Window
    {
        /// <summary>
        /// 出力中 (PDF の個別出力中はキャンセルボタンで中断する)
        /// </summary>
        private bool _IsOutput = false;

        public PrintSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 印刷対象がない項目は選べないようにする
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked here rather than in the constructor: App creates one at startup, before a
            // project is loaded.
            YearChk.IsEnabled = PrintViewModel.Instance.ValidYearSchedule();
            // Each box is ticked exactly when it is enabled, so an item with nothing to print
            // starts greyed out and unticked, and every other item starts ticked.
            YearChk.IsChecked = YearChk.IsEnabled;
            PlaylistChk.IsEnabled = PrintViewModel.Instance.ValidPlaylist();
            PlaylistChk.IsChecked = PlaylistChk.IsEnabled;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            PrintViewModel printVM = PrintViewModel.Instance;
            // IsChecked is a nullable bool, so comparing it with true treats both null and false
            // as not selected.
            bool pdf = (PdfRb.IsChecked == true);
            bool pattern = (PatternChk.IsChecked == true);
            bool playlist = (PlaylistChk.IsChecked == true);

            // Too many pattern and playlist steps for one document: the printer refuses them,
            // and the PDF output writes each pattern and playlist to a file of its own.
            bool overPage = !printVM.IsOverPage();
            if (overPage && !pdf && (pattern || playlist))
            {
                ShowMessage("エラー", "日課パターン・プレイリストのステップ数が多いため印刷できません。\nPDFファイルに出力してください。");
                return;
            }

            string path = "";
            if (pdf)
            {
                var dialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "PDFファイル (*.pdf)|*.pdf",
                    FileName = MainViewModel.Instance.Title
                };
                // Cancelling the save dialog returns before the wait cursor starts or any page is
                // built.
                if (dialog.ShowDialog(this) != true) return;
                path = dialog.FileName;
            }

            AutoResetWaitCursor.Start();

            // Sections are appended in the order of these calls, so the cover always comes first
            // and the playlist last, whatever order the boxes are in.
            FixedDocument doc = new FixedDocument();
            if (CoverChk.IsChecked == true) printVM.CreateCover(doc);
            if (WeekChk.IsChecked == true) printVM.CreateWeekDocument(doc);
            if (UnitChk.IsChecked == true) printVM.CreateUnitInfo(doc);
            if (FuncChk.IsChecked == true) printVM.CreateFuncBtnDocument(doc);
            if (CtrlInChk.IsChecked == true) printVM.CreateCtrlInDocument(doc);
            // With overPage set, patterns and playlists stay out of the combined document; for PDF
            // output they are written afterwards as separate files.
            if (pattern && !overPage) printVM.CreatePatternDocument(doc);
            if (YearChk.IsChecked == true) printVM.CreateYearDocument(doc);
            if (playlist && !overPage) printVM.CreatePlaylistDocument(doc);

            if (!pdf)
            {
                // If no section added a page, the printer route returns without a message and the
                // window stays open.
                if (doc.Pages.Count == 0) return;

                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    printDialog.PrintDocument(doc.DocumentPaginator, MainViewModel.Instance.Title);
                    // The window closes only after printing; cancelling the print dialog leaves it
                    // open so the selection can be changed.
                    this.Close();
                }
                return;
            }

            // These are set before any file is written, so a Cancel click now only requests a
            // stop. IsCancel is cleared so a stop from an earlier run does not carry over.
            _IsOutput = true;
            printVM.IsCancel = false;
            OkBtn.IsEnabled = false;

            bool ret = true;
            // The combined PDF is written only when it has pages; otherwise ret stays true and the
            // separate pattern and playlist files are still written.
            if (0 < doc.Pages.Count) ret = PdfFilePrinter.FixedDocument2Pdf(doc, path);
            // 個別ファイル (path のフォルダに path のファイル名 + パターン番号で出力)
            if (ret && overPage && pattern) ret = printVM.CreatePatternDocument(path);
            // Each step runs only while ret is still true, so the first failure skips every later
            // file.
            if (ret && overPage && playlist) ret = printVM.CreatePlaylistDocument(path);

            _IsOutput = false;
            OkBtn.IsEnabled = true;

            // A failure shows an error and keeps the window open. A cancelled run ends with no
            // message and also stays open; only a finished run closes it.
            if (!ret)
            {
                ShowMessage("エラー", "PDFファイルの出力に失敗しました。");
            }
            else if (!printVM.IsCancel)
            {
                ShowMessage("確認", "PDFファイルを出力しました。");
                this.Close();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // 出力中は中断のみ (次のパターンの前で止まる)
            if (_IsOutput)
            {
                PrintViewModel.Instance.IsCancel = true;
                return;
            }
            this.Close();
        }

        private void ShowMessage(string title, string msg)
        {
            // Owned by the print window, so the message stays on top of it and blocks it until
            // dismissed.
            var msgWindow = new MessageWindow(title, msg, (int)MESSAGE_BOX_TYPE.OK);
            msgWindow.Owner = this;
            msgWindow.ShowDialog();
        }
    }
}
