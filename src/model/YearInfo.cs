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
        /// コンボボックスは項目をこの文字列で表示する。
        /// </summary>
        public override string ToString()
        {
            return Year;
        }
    }
}
