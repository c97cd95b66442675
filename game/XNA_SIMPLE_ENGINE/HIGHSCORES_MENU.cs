/*
 * A highscore list whose rows slide in from alternating screen edges, each drawn with an optional
 * player picture. The constructor maps a reference-resolution position to the real viewport and
 * allots one row per record. Initialize must then build the texts, start positions and delays from
 * ENGINE_GLOBALS.highScoresData. After that, UpdateFadeIn and Draw run each frame. Draw indexes
 * recordData by row number, so rows and records stay paired by position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNA_SIMPLE_ENGINE
{
    public class HIGHSCORES_MENU
    {
        public struct HIGHSCORES_MENU_ITEM
        {
            public Vector2 textPos;
            public Vector2 iconPos;
            public Vector2 textSize;
            public Rectangle iconRectangle;
            public Vector2 origin;
            public float currentScale;
            public float newScale;
            public string text;
            public float delay;
            public float elapsedDelayTime;
        }

        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        public Vector2 position;

        /// <summary>
        /// Width of the widest unscaled row text, set by Initialize. It is used for the right-edge
        /// start and to line up the icons.
        /// </summary>
        float biggerSizeX;
        public HIGHSCORES_MENU_ITEM[] items;

        public HIGHSCORES_MENU(
            ref GraphicsDeviceManager graphics,
            Vector2 position,
            ref SpriteFont spriteFont)
        {
            this.spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            this.spriteFont = spriteFont;
            this.position = position;
            // Example: 640 on a 1280-wide reference maps to 960 on a 1920-wide viewport.
            this.position.X = graphics.GraphicsDevice.Viewport.Width * position.X / ENGINE_GLOBALS.referenceResolution.X;
            this.position.Y = graphics.GraphicsDevice.Viewport.Height * position.Y / ENGINE_GLOBALS.referenceResolution.Y;
            this.items = new HIGHSCORES_MENU_ITEM[ENGINE_GLOBALS.recordsCount];
        }

        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            this.biggerSizeX = 0.0f;
            float textWidth;
            for (int i = 0; i < this.items.Length; i++)
            {
                // Records with a positive score show "name: score"; the others show only the name.
                if (ENGINE_GLOBALS.highScoresData.recordData[i].score > 0)
                    this.items[i].text = ENGINE_GLOBALS.highScoresData.recordData[i].playerName + ": " + ENGINE_GLOBALS.highScoresData.recordData[i].score;
                else this.items[i].text = ENGINE_GLOBALS.highScoresData.recordData[i].playerName;
                textWidth = this.spriteFont.MeasureString(this.items[i].text).X;
                if (textWidth > this.biggerSizeX)
                    this.biggerSizeX = textWidth;
            }

            // Even rows start past the right edge by the widest text width. Odd rows start their
            // own width to the left of zero.
            for (int i = 0; i < this.items.Length; i += 2)
            {
                items[i].textPos.X = graphics.GraphicsDevice.Viewport.Width + this.biggerSizeX;
            }

            for (int i = 1; i < this.items.Length; i += 2)
            {
                items[i].textPos.X = -this.spriteFont.MeasureString(this.items[i].text).X;
            }

            float sizeY = 0.0f;
            // Delays count down by 0.07. For five rows they are 0.35, 0.28, 0.21, 0.14 and 0.07,
            // so the bottom row moves first and the top row last.
            float delay = 0.07f * this.items.Length;
            float yPos = this.position.Y;
            for (int i = 0; i < this.items.Length; i++)
            {
                
                items[i].currentScale = 0.8f;
                items[i].newScale = 0.8f;
                items[i].iconPos = new Vector2(0.0f, 0.0f);
                // 50 × 0.8 gives a 40-pixel square icon.
                items[i].iconRectangle = new Rectangle(0, 0, (int)(50.0f * items[i].currentScale), (int)(50.0f * items[i].currentScale));
                items[i].delay = delay;
                items[i].elapsedDelayTime = 0.0f;
                delay -= 0.07f;
                items[i].textSize = this.spriteFont.MeasureString(this.items[i].text) * items[i].currentScale;
                // Rows are spaced by the scaled text height plus 10 pixels.
                sizeY += items[i].textSize.Y + 10.0f;
                items[i].textPos.Y = yPos;
                yPos += items[i].textSize.Y + 10.0f;
                items[i].origin = new Vector2(0.0f, 0.0f);
                // The origin is half the scaled text size, and DrawString places each row relative
                // to this origin.
                items[i].origin.X = items[i].textSize.X / 2.0f;
                items[i].origin.Y = items[i].textSize.Y / 2.0f;
                
            }
        }// end Initialize

        public void UpdateFadeIn(float timeDelta)
        {
            for (int i = 0; i < this.items.Length; i++)
            {
                // Once its delay has passed, a row's X covers 6 × timeDelta of the remaining gap
                // per frame, about 10% at 60 fps, easing toward position.X. The delay timer stops
                // counting once it is reached.
                if (items[i].elapsedDelayTime >= items[i].delay)
                    items[i].textPos.X = MathHelper.Lerp(
                        items[i].textPos.X, position.X, 6.0f * timeDelta);
                else
                    items[i].elapsedDelayTime += timeDelta;


            }
        }

        public void Draw(ref GraphicsDeviceManager graphics)
        {
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

            for (int i = 0; i < this.items.Length; i++)
            {
                this.spriteBatch.DrawString(
                    this.spriteFont, //font
                    this.items[i].text, // text
                    this.items[i].textPos, // position
                    Color.Khaki, // color
                    0.0f, // rotation
                    this.items[i].origin, // origin
                    this.items[i].currentScale,
                    SpriteEffects.None,
                    0.0f);
                // Only records with a positive score get an icon.
                if (ENGINE_GLOBALS.highScoresData.recordData[i].score > 0)
                {
                    
                    if (ENGINE_GLOBALS.highScoresData.recordData[i].playerTexture != null)
                    {
                        // The icon sits 80 pixels left of the row's text position, plus half the
                        // scaled widest width. This keeps the icons in a column that moves with
                        // the sliding text, centred vertically on textPos.Y.
                        items[i].iconPos.X = items[i].textPos.X - 80.0f - ((this.biggerSizeX * items[i].currentScale) / 2.0f);
                        items[i].iconPos.Y = items[i].textPos.Y - (items[i].iconRectangle.Height / 2);
                        items[i].iconRectangle.X = (int)items[i].iconPos.X;
                        items[i].iconRectangle.Y = (int)items[i].iconPos.Y;
                        spriteBatch.Draw(
                            ENGINE_GLOBALS.highScoresData.recordData[i].playerTexture,
                            items[i].iconRectangle, Color.White);
                    }
                    else ENGINE_GLOBALS.highScoresData.recordData[i].BuildPlayerTexture(ref graphics);
                }
            }
            this.spriteBatch.End();
        }
    }
}
