/*
 * Tells a left hand from a right one.
 */
namespace Eltalix
{
    public enum HandSide
    {
        Left,
        Right
    }
}
