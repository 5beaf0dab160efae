namespace DTDR_Next.model
{
    /// <summary>
    /// One registered audio file in audio_user_internal.json / audio_user_sd.json. All values are
    /// strings, as in the other project files; ch is "1" (mono) or "2" (stereo), size is in bytes.
    /// </summary>
    public class AudioUserFileSetting
    {
        public string id { get; set; }
        public string name { get; set; }
        public string filename { get; set; }
        public string ch { get; set; }
        public string minute { get; set; }
        public string second { get; set; }
        public string size { get; set; }
    }

    /// <summary>
    /// 登録音データ: the files of one medium (internal memory or SD), by category.
    /// </summary>
    public class AudioUserSetting
    {
        public AudioUserFileSetting[] chime { get; set; }
        public AudioUserFileSetting[] announce { get; set; }
        public AudioUserFileSetting[] bgm { get; set; }
        public string saveDate { get; set; }
    }
}
