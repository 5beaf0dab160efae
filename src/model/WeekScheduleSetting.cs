namespace DTDR_Next.model
{
    /// <summary>
    /// schedule_week.json。曜日ごとの日パターン番号、割り当てなしは "none"。
    /// </summary>
    public class WeekScheduleSetting
    {
        /// <summary>
        /// Property names match the JSON keys, so renaming one changes how the file is read.
        /// </summary>
        public string monday { get; set; }
        public string tuesday { get; set; }
        public string wednesday { get; set; }
        public string thursday { get; set; }
        public string friday { get; set; }
        public string saturday { get; set; }
        public string sunday { get; set; }
        public string saveDate { get; set; }
    }
}
