namespace DTDR_Next
{
    /// <summary>
    /// 音源の種類。ステップ種別と同じ並びで、チャイム 0、アナウンス 1、BGM 2。
    /// </summary>
    internal enum TypeKind
    {
        CHIME = 0,
        AUDIO = 1,
        AREA = 2
    }
}
