namespace DTDR_Next.model
{
    /// <summary>
    /// 1 年分の日パターン割り当て。
    /// </summary>
    public class ScheduleInfo
    {
        public string year { get; set; }
        /// <summary>
        /// Each entry carries only month and day; this year completes the date.
        /// </summary>
        public ScheduleDay[] events { get; set; }
    }
}
