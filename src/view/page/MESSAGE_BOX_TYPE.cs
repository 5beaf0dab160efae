/*
 * Three-member enum: OK is explicitly 0, followed by YES_NO and SELECT_SAVE.
 */
namespace DTDR_Next.view.page
{
    internal enum MESSAGE_BOX_TYPE
    {
        OK = 0,
        YES_NO,
        SELECT_SAVE
    }
}
