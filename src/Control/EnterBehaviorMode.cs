/*
 * Enum with two explicit values: None is 0 and UpdateSource is 1.
 */
namespace DTDR_Next.Control
{
    public enum EnterBehaviorMode
    {
        None = 0,
        UpdateSource = 1
    }
}
