namespace DTDR_Next.model.db
{
    /// <summary>
    /// operation/datetime: 時刻の設定。
    /// </summary>
    public class WsTimeRequest
    {
        public WsHeader header { get; set; }
        public TimeRequestData request { get; set; }
    }
}
