namespace DTDR_Next.model.db
{
    /// <summary>
    /// datetime は "yyyy/MM/dd HH:mm:ss"。
    /// </summary>
    public class TimeRequestData
    {
        public string id { get; set; }
        public string datetime { get; set; }
    }
}
