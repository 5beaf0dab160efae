namespace DTDR_Next.model.db
{
    /// <summary>
    /// request を持たない要求。
    /// </summary>
    public class WsHeaderOnly
    {
        public WsHeader header { get; set; }
    }
}
