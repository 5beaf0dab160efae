/*
 * Plain holder: no parsing or checks, so any string is kept as given.
 */
namespace DTDR_Next.model
{
    /// <summary>
    /// 再生間隔(分・秒)。JSON の値どおり文字列で持つ。
    /// </summary>
    public class IntervalSetting
    {
        public string minute { get; set; }
        public string second { get; set; }
    }
}
