namespace DTDR_Next.vm
{
    /// <summary>
    /// error detail information
    /// </summary>
    public enum SEND_ERR_INF
    {
        /// <summary>
        /// The only member is negative; default(SEND_ERR_INF) is 0, which names no member.
        /// </summary>
        NO_CAPACITY = -2 // Insufficient Capacity
    };
}
