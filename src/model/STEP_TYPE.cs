/*
 * Four-member enum with explicit zero start, so STEP_CTRL equals 3.
 */
namespace DTDR_Next.model
{
    internal enum STEP_TYPE
    {
        STEP_CHIME = 0,
        STEP_ANC,
        STEP_BGM,
        STEP_CTRL
    }
}
