// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics.SpriteBatch and SpriteFont):
// not the real framework, written for this game's calls. Sprites are not drawn; the texts that DrawString draws are
// handed to the device, which prints them as the frame's screen line. The font is monospace.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Deferred, Texture }
    public enum SaveStateMode { SaveState }
    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }

    public class SpriteFont
    {
        /// <summary>
        /// A fixed value here; XNA takes the line spacing from the font.
        /// </summary>
        public int LineSpacing = 40;

        /// <summary>The size of a text: the longest line's characters, 20 wide each, by the number of lines.</summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(longest * 20.0f, lines.Length * LineSpacing);
        }
    }

    public class SpriteBatch
    {
        public GraphicsDevice GraphicsDevice;

        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public void Dispose() { }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }

        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            // Position, colour and the other arguments are ignored; only the text is recorded.
            GraphicsDevice.RecordText(text);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            GraphicsDevice.RecordText(text);
        }
    }
}
