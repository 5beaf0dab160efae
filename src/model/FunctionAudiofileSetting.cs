namespace DTDR_Next.model
{
    /// <summary>
    /// ファンクションキー・制御入力が鳴らす音源ファイル。type は chime/announce/bgm、
    /// src は preset/user、media は internal/sd、id はファイル番号。
    /// </summary>
    public class FunctionAudiofileSetting
    {
        public string type { get; set; }
        public string src { get; set; }
        public string media { get; set; }
        public string id { get; set; }
    }
}
