using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DTDR_Next.vm;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DTDR_Next.utl
{
    /// <summary>
    /// 印刷データ (FixedDocument) を PDF ファイルに出力する
    /// </summary>
    public static class PdfFilePrinter
    {
        /// <summary>
        /// 描画解像度 (WPF の 96dpi の 2 倍)
        /// </summary>
        private const double Dpi = 192;

        /// <summary>
        /// FixedDocument の各ページを画像にして PDF の 1 ページずつに描く
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <param name="path">出力先ファイルパス</param>
        /// <returns>成功：true、失敗：false</returns>
        public static bool FixedDocument2Pdf(FixedDocument doc, string path)
        {
            try
            {
                using (PdfDocument pdf = new PdfDocument())
                {
                    foreach (PageContent pageContent in doc.Pages)
                    {
                        FixedPage fixedPage = pageContent.GetPageRoot(false);
                        Size size = new Size(fixedPage.Width, fixedPage.Height);

                        // The pages are never shown: lay them out here, let the bindings of the
                        // print views resolve, then lay them out again with their data.
                        fixedPage.Measure(size);
                        fixedPage.Arrange(new Rect(size));
                        DoEvents.Exec();
                        fixedPage.Measure(size);
                        fixedPage.Arrange(new Rect(size));
                        fixedPage.UpdateLayout();

                        RenderTargetBitmap bitmap = new RenderTargetBitmap(
                            (int)(size.Width * Dpi / 96), (int)(size.Height * Dpi / 96), Dpi, Dpi, PixelFormats.Pbgra32);
                        bitmap.Render(fixedPage);

                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));
                        using (MemoryStream stream = new MemoryStream())
                        {
                            encoder.Save(stream);
                            stream.Position = 0;

                            // 1/96 インチ単位のページサイズをポイント (1/72 インチ) にする
                            PdfPage page = pdf.AddPage();
                            page.Width = XUnit.FromPoint(size.Width * 72 / 96);
                            page.Height = XUnit.FromPoint(size.Height * 72 / 96);

                            using (XGraphics gfx = XGraphics.FromPdfPage(page))
                            using (XImage image = XImage.FromStream(stream))
                            {
                                gfx.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
                            }
                        }
                    }
                    pdf.Save(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.Error, ex.Message);
                return false;
            }
        }
    }
}
