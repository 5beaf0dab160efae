namespace DTDR_Next.model
{
    /// <summary>
    /// カレンダーの年選択コンボボックスの 1 項目。
    /// </summary>
    public class YearInfo
    {
        public YearInfo(string year)
        {
            Year = year;
        }

        public string Year { get; }

        /// <summary>
        /// コンボボックスの表示(DisplayMemberPath)。例: 2026年
        /// </summary>
        public string YearJp
        {
            get { return Year + "年"; }
        }

        /// <summary>
        /// 年の文字列。例: 2026
        /// </summary>
        public override string ToString()
        {
            return Year;
        }
    }
}
