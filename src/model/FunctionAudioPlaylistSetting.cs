namespace DTDR_Next.model
{
    /// <summary>
    /// ファンクションキー・制御入力が鳴らすプレイリスト。type は chime_announce/bgm、
    /// shuffle は "true"/"false"。
    /// </summary>
    public class FunctionAudioPlaylistSetting
    {
        public string type { get; set; }
        public string id { get; set; }
        public string shuffle { get; set; }
    }
}
