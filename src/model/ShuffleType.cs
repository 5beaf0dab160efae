namespace DTDR_Next
{
    /// <summary>
    /// プレイリストの再生順。shuffle "false" が 0、"true" が 1。
    /// </summary>
    internal enum ShuffleType
    {
        NORMAL = 0,
        RANDOM = 1
    }
}
