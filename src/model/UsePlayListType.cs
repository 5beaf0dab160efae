namespace DTDR_Next
{
    /// <summary>
    /// ステップが鳴らすもの。audio.type "file" が 0、"playlist" が 1。
    /// </summary>
    internal enum UsePlayListType
    {
        USE_FILE = 0,
        USE_LIST = 1
    }
}
