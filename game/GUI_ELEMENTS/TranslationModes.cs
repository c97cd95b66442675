/*
 * Two translation modes for GUI elements, IMMEDIATE or SMOOTH.
 */
namespace GUI_ELEMENTS
{
    public enum TranslationModes
    {
        IMMEDIATE = 0,
        SMOOTH = 1,
    }
}
