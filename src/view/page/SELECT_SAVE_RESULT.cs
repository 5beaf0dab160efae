/*
 * Three-member enum: RESULT_CANCEL is explicitly 0, followed by RESULT_SAVE and RESULT_NO_SAVE.
 */
namespace DTDR_Next.view.page
{
    internal enum SELECT_SAVE_RESULT
    {
        RESULT_CANCEL = 0,
        RESULT_SAVE,
        RESULT_NO_SAVE
    }
}
