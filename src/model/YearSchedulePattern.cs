using System;
using System.ComponentModel;

namespace DTDR_Next.model
{
    /// <summary>
    /// 年間スケジュールの 1 日分の割り当て。Id は日パターン番号、Name は表示用の「007 パターン名」。
    /// </summary>
    public class YearSchedulePattern : INotifyPropertyChanged
    {
        public YearSchedulePattern(DateTime date, int id)
        {
            Date = date;
            // Date and Id are read-only, so giving a day another pattern means a new object; only
            // Name notifies.
            Id = id;
        }

        public DateTime Date { get; }
        /// <summary>
        /// Year, Month and Day derive from Date, so they cannot disagree with it.
        /// </summary>
        public int Year { get { return Date.Year; } }
        public int Month { get { return Date.Month; } }
        public int Day { get { return Date.Day; } }
        public int Id { get; }

        /// <summary>
        /// This starts empty rather than null, so bindings show blank until a name is set.
        /// </summary>
        private string _Name = "";
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
