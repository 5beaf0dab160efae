namespace DTDR_Next.model.db
{
    /// <summary>
    /// 削除するファイル。
    /// </summary>
    public class DeleteRequestData
    {
        public string id { get; set; }
        public string filename { get; set; }
        public string type { get; set; }
        public string media { get; set; }
    }
}
