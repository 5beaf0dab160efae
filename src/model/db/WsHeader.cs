namespace DTDR_Next.model.db
{
    /// <summary>
    /// ユニットへの要求の共通ヘッダ。sequence だけが数値。
    /// </summary>
    public class WsHeader
    {
        public string method { get; set; }
        public string uri { get; set; }
        public int sequence { get; set; }
        public string sessionid { get; set; }
    }
}
