namespace DTDR_Next.model.db
{
    /// <summary>
    /// {id} を送る要求(GET 全般、再起動、転送開始・終了など)。
    /// </summary>
    public class WsIdRequest
    {
        public WsHeader header { get; set; }
        public IdRequestData request { get; set; }
    }
}
