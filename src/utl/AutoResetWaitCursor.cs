using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace DTDR_Next.utl
{
    /// <summary>
    /// マウスカーソルを砂時計にし、UIスレッドが手すきになったら自動で元に戻す
    /// </summary>
    public static class AutoResetWaitCursor
    {
        public static void Start()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                Mouse.OverrideCursor = null;
            }), DispatcherPriority.ApplicationIdle);
        }
    }
}
