namespace DTDR_Next.model.db
{
    /// <summary>
    /// 試聴する音源。filenae はユニットの項目名のつづりのまま。
    /// </summary>
    public class TryalRequestData
    {
        public string id { get; set; }
        public string list { get; set; }
        public string audio { get; set; }
        public string filenae { get; set; }
    }
}
