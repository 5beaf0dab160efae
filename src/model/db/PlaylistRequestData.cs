namespace DTDR_Next.model.db
{
    /// <summary>
    /// list は "chime"/"bgm"。
    /// </summary>
    public class PlaylistRequestData
    {
        public string id { get; set; }
        public string list { get; set; }
        public string filename { get; set; }
    }
}
