namespace DTDR_Next.model.db
{
    /// <summary>
    /// 対象のファイル名。
    /// </summary>
    public class FileNameRequestData
    {
        public string id { get; set; }
        public string filename { get; set; }
    }
}
