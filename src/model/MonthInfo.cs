namespace DTDR_Next.model
{
    /// <summary>
    /// カレンダーの 1 か月。見出しには「2024年1月」の形を使う。
    /// </summary>
    public class MonthInfo
    {
        public MonthInfo(string year, string month)
        {
            Year = year;
            Month = month;
        }

        public string Year { get; }
        public string Month { get; }

        public string YearMonthWithKanji
        {
            // int.Parse drops the leading zero, so Month "01" gives "1月"; a non-numeric Month
            // throws.
            get { return Year + "年" + int.Parse(Month).ToString() + "月"; }
        }
    }
}
