/*
 * Holds a SpriteBatch and a base SpriteFont for drawing the game GUI.
 */
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public struct GAME_GUI
    {
        public SpriteBatch spritebatch;
        public SpriteFont baseFont;
    }
}
