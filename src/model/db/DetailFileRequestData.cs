namespace DTDR_Next.model.db
{
    /// <summary>
    /// 音源ファイル。src は preset/user、media は internal/sd、type は chime/announce/bgm。
    /// </summary>
    public class DetailFileRequestData
    {
        public string id { get; set; }
        public string src { get; set; }
        public string media { get; set; }
        public string type { get; set; }
        public string filename { get; set; }
    }
}
