/*
 * Parses once in the constructor; all four properties are get-only, so an instance never changes.
 */
using System;

namespace DTDR_Next.model
{
    /// <summary>
    /// カレンダーの 1 日。年月日は呼び出し側によって "1" や "01" と書き方が違うので、
    /// 日付から "0000"/"00"/"00" の形にそろえて持ち、文字列のままでも比較できるようにする。
    /// </summary>
    public class DateInfo
    {
        public DateInfo(string year, string month, string day)
        {
            // Throws on non-numeric text (int.Parse) or on an impossible date, such as month 13.
            Date = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
            Year = Date.Year.ToString("0000");
            Month = Date.Month.ToString("00");
            Day = Date.Day.ToString("00");
        }

        public DateTime Date { get; }
        public string Year { get; }
        public string Month { get; }
        public string Day { get; }
    }
}
