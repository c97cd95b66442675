/*
 * Item image states, whose last member STATES_COUNT equals three, and a named texture pair.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GUI_ELEMENTS
{
    public enum ItemImageStates : int
    {
        NORMAL,
        HOVER,
        CLICK,

        STATES_COUNT
    }

    public struct ITEM_IMAGE
    {
        public string name;
        public Texture2D texture;
    }
}
