/*
 * Names the five gesture kinds: a tap and four swipe directions.
 */
namespace Assets._Scripts.Control
{
    public enum SwipeDirection
    {
        Tap,
        Up,
        Down,
        Left,
        Right
    }
}
