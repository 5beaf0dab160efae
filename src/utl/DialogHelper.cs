using DTDR_Next.vm;
using System.Windows;

namespace DTDR_Next.utl
{
    /// <summary>
    /// ダイアログをモーダルで開き、開いている間は表示中のページを暗くする
    /// </summary>
    public static class DialogHelper
    {
        public static void Show(Window window)
        {
            IOverlayDark? overlay = MainViewModel.Instance.MainWindowPage as IOverlayDark;
            overlay?.Show();
            try
            {
                window.ShowDialog();
            }
            finally
            {
                overlay?.Hide();
            }
        }
    }
}
