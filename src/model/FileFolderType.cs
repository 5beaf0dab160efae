namespace DTDR_Next
{
    /// <summary>
    /// 音源の格納先。プロジェクトファイルの media "internal" が 0、それ以外("sd")が 1。
    /// </summary>
    internal enum FileFolderType
    {
        INTERNAL = 0,
        SD = 1
    }
}
