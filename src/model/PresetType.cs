namespace DTDR_Next
{
    /// <summary>
    /// 音源の種別。src "preset" が 1、ユーザー登録("user")が 0。
    /// </summary>
    internal enum PresetType
    {
        USER = 0,
        PRESET = 1
    }
}
