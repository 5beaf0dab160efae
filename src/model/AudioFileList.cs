/*
 * Plain settable record with no checks, so any value, including negative times or a non-numeric
 * size, is stored as given.
 */
namespace DTDR_Next.model
{
    /// <summary>
    /// 音源一覧の 1 件。minute/second は再生時間、size はファイルサイズ(バイト数の文字列)。
    /// </summary>
    public class AudioFileList
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public string Channel { get; set; }
        public string FileName { get; set; }
        public int minute { get; set; }
        public int second { get; set; }
        public string size { get; set; }
    }
}
