/*
 * Interface requiring parameterless, non-returning Show and Hide methods.
 */
namespace DTDR_Next.utl
{
    internal interface IOverlayDark
    {
        void Show();
        void Hide();
    }
}
