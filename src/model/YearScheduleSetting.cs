namespace DTDR_Next.model
{
    /// <summary>
    /// schedule_year.json。年ごとの日パターン割り当て。
    /// </summary>
    public class YearScheduleSetting
    {
        public ScheduleInfo[] schedule { get; set; }
        public string saveDate { get; set; }
    }
}
