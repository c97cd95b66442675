/*
 * Two animation choices for GUI elements, either NONE or SCROLL.
 */
namespace GUI_ELEMENTS
{
    public enum AnimationModes : int
    {
        NONE,
        SCROLL
    }
}
