namespace DTDR_Next.model.db
{
    /// <summary>
    /// configuration/system: 動作モードの設定。
    /// </summary>
    public class WsSystemRequest
    {
        public WsHeader header { get; set; }
        public SystemRequestData request { get; set; }
    }
}
