using Microsoft.Xna.Framework.Graphics;

namespace BITMAP_BUTTONS_DEFINITION
{
    /// <summary>
    /// the font whose characters are the xbox controller buttons
    /// </summary>
    public struct BITMAP_BUTTONS
    {
        /// <summary>
        /// Set by whoever loads the font; a default instance holds null.
        /// </summary>
        public SpriteFont xboxControllerFont;
    }
}
