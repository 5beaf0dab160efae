namespace DTDR_Next
{
    /// <summary>
    /// MainViewModel.GetPLaylistName/GetPLaylistTime に渡す種別。0 はチャイム・アナウンス用、2 は BGM 用のプレイリスト。
    /// </summary>
    internal enum PlaylistAudioType
    {
        Chime = 0,
        BGM = 2
    }
}
