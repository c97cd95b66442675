/*
 * Selection directions for GUI lists: vertical up-down or horizontal left-right.
 */
namespace GUI_ELEMENTS
{
    public enum SelectionModes : int
    {
        UP_DOWN = 0,
        LEFT_RIGHT = 1,
    }
}
