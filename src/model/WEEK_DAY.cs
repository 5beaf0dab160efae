/*
 * Sunday-first enum from 0 to 6; WEEK_MAX equals 7, the number of members before it.
 */
namespace DTDR_Next.model
{
    public enum WEEK_DAY
    {
        WEEK_SUN = 0,
        WEEK_MON,
        WEEK_TUE,
        WEEK_WED,
        WEEK_THU,
        WEEK_FRI,
        WEEK_SAT,
        WEEK_MAX
    }
}
