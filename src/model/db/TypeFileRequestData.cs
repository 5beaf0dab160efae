namespace DTDR_Next.model.db
{
    /// <summary>
    /// type は "preset"/"internal"/"sd"。
    /// </summary>
    public class TypeFileRequestData
    {
        public string id { get; set; }
        public string type { get; set; }
        public string filename { get; set; }
    }
}
