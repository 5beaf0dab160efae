namespace DTDR_Next.model.db
{
    /// <summary>
    /// {id, filename} を送る要求(ログ、設定、更新、完了通知など)。
    /// </summary>
    public class WsFileNameRequest
    {
        public WsHeader header { get; set; }
        public FileNameRequestData request { get; set; }
    }
}
