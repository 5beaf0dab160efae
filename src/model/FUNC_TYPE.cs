/*
 * Seven-member enum with implicit values 0 to 6, ending with FUNC_NONE.
 */
namespace DTDR_Next.model
{
    internal enum FUNC_TYPE
    {
        FUNC_CHIME,
        FUNC_ANNOUNCE,
        FUNC_BGM,
        FUNC_CTRL,
        FUNC_PATTERN,
        FUNC_STOP,
        FUNC_NONE
    }
}
