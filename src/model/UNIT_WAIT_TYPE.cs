/*
 * Three-member enum with implicit values 0 to 2, with NONE first.
 */
namespace DTDR_Next.model
{
    internal enum UNIT_WAIT_TYPE
    {
        NONE,
        UPLOAD,
        DOWNLOAD
    }
}
