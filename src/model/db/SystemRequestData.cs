namespace DTDR_Next.model.db
{
    /// <summary>
    /// system は "Normal"/"Extension"。
    /// </summary>
    public class SystemRequestData
    {
        public string system { get; set; }
    }
}
