namespace DTDR_Next.model
{
    /// <summary>
    /// 1 日分の割り当て。id は日パターン番号。
    /// </summary>
    public class ScheduleDay
    {
        /// <summary>
        /// Month and day stay text; the year comes from the enclosing ScheduleInfo.
        /// </summary>
        public string month { get; set; }
        public string day { get; set; }
        public string id { get; set; }
    }
}
