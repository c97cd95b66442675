/*
 * Alignment choices for GUI elements: top, bottom, left, right or center.
 */
namespace GUI_ELEMENTS
{
    public enum AlignModes : int
    {
        TOP = 0,
        BOTTOM = 1,
        LEFT = 2,
        RIGHT = 3,
        CENTER = 4,
    }
}
