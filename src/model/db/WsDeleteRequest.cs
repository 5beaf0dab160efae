namespace DTDR_Next.model.db
{
    /// <summary>
    /// file/delete: ファイルの削除。
    /// </summary>
    public class WsDeleteRequest
    {
        public WsHeader header { get; set; }
        public DeleteRequestData request { get; set; }
    }
}
