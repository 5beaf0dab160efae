/*
 * Holiday setting data: an array of years, each with events given as month, day and name strings,
 * plus a saveDate string.
 */
namespace DTDR_Next.model
{
    public class holidayYear
    {
        public string year { get; set; }

        public HolidayInfo[] events { get; set; }
    }

    public class HolidayInfo
    {
        public string month { get; set; }

        public string day { get; set; }

        public string name { get; set; }
    }

    public class HolidaySetting
    {
        public holidayYear[] holiday { get; set; }
        public string saveDate { get; set; }
    }
}
