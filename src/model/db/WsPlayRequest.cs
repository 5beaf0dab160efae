namespace DTDR_Next.model.db
{
    /// <summary>
    /// operation/play/start: リモート再生。
    /// </summary>
    public class WsPlayRequest
    {
        public WsHeader header { get; set; }
        public RemotePlayInfo request { get; set; }
    }
}
