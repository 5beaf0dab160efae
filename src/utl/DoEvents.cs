using System.Windows.Threading;

namespace DTDR_Next.utl
{
    /// <summary>
    /// UIスレッドに溜まっているメッセージを処理させる
    /// </summary>
    public static class DoEvents
    {
        public static void Exec()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(obj =>
            {
                ((DispatcherFrame)obj).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
