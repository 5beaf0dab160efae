namespace DTDR_Next.model.db
{
    /// <summary>
    /// 要求の対象。EtherClient は常に "100" を送る。
    /// </summary>
    public class IdRequestData
    {
        public string id { get; set; }
    }
}
