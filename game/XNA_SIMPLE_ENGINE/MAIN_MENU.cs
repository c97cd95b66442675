/*
 * A five-entry main menu whose items slide in from alternating edges; the selected entry is drawn
 * larger and in orange. The constructor scales the anchor from the reference resolution and calls
 * Initialize itself. After that, UpdateFadeIn animates the slide and the scale each frame and Draw
 * renders the entries. SelectNextItem and SelectPreviousItem move the selection and wrap around at
 * both ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public class MAIN_MENU
    {
        public struct MAIN_MENU_ITEM
        {
            public Vector2 textPos;
            public Vector2 bgPos;
            public Vector2 origin;
            public float currentScale;
            public float newScale;
            public string text;
            public float delay;
            public float elapsedDelayTime;
        }

        SpriteBatch spriteBatch;
        public SpriteFont spriteFont;
        Vector2 position;

        /// <summary>
        /// Index into items; the Select methods keep it in the range 0 to 4.
        /// </summary>
        public int selectedItemIndex;
        public MAIN_MENU_ITEM[] items;

        public MAIN_MENU(
            ref GraphicsDeviceManager graphics,
            Vector2 position,
            ref SpriteFont spriteFont)
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            this.spriteFont = spriteFont;
            this.position = position;
            this.position.X = graphics.GraphicsDevice.Viewport.Width * position.X / ENGINE_GLOBALS.referenceResolution.X;
            this.position.Y = graphics.GraphicsDevice.Viewport.Height * position.Y / ENGINE_GLOBALS.referenceResolution.Y;
            this.items = new MAIN_MENU_ITEM[5];
            this.Initialize(ref graphics);
        }

        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            selectedItemIndex = 0;

            this.items[0].text = "PLAY";
            this.items[1].text = "HOW TO PLAY";
            this.items[2].text = "HIGHSCORES";
            this.items[3].text = "CREDITS";
            this.items[4].text = "EXIT";

            // Items 0, 2 and 4 start right of the viewport by half their width; items 1 and 3
            // start their full width left of zero.
            for (int i = 0; i < this.items.Length; i += 2)
            {
                items[i].textPos.X = graphics.GraphicsDevice.Viewport.Width +
                    (this.spriteFont.MeasureString(this.items[i].text).X / 2.0f);
            }

            for (int i = 1; i < this.items.Length; i += 2)
            {
                items[i].textPos.X = -this.spriteFont.MeasureString(this.items[i].text).X;
            }

            float totalHeight = 0.0f;
            // Delays run from 0.35 down to 0.07, so EXIT at the bottom starts moving first.
            float delay = 0.07f * 5.0f;
            float yPos = this.position.Y;
            for (int i = 0; i < this.items.Length; i++)
            {
                items[i].delay = delay;
                items[i].elapsedDelayTime = 0.0f;
                delay -= 0.07f;
                totalHeight += this.spriteFont.MeasureString(this.items[i].text).Y+10.0f;
                items[i].textPos.Y = yPos;
                // Each row's Y is the previous row's Y plus the text height plus 10 pixels.
                yPos += this.spriteFont.MeasureString(this.items[i].text).Y + 10.0f;
                items[i].origin = new Vector2(0.0f, 0.0f);
                // The origin is the centre of the unscaled text, so textPos marks each entry's
                // centre and scaling keeps it centred.
                items[i].origin.X = this.spriteFont.MeasureString(this.items[i].text).X / 2.0f;
                items[i].origin.Y = this.spriteFont.MeasureString(this.items[i].text).Y / 2.0f;
                items[i].currentScale = 1.0f;
                items[i].newScale = 1.0f;
            }
        }// end Initialize

        public void SelectNextItem()
        {
            this.selectedItemIndex++;
            // Wraps from 4 back to 0.
            if (this.selectedItemIndex == this.items.Length)
                this.selectedItemIndex = 0;
        }

        public void SelectPreviousItem()
        {
            this.selectedItemIndex--;
            // Wraps from 0 to 4.
            if (this.selectedItemIndex < 0)
                this.selectedItemIndex = this.items.Length-1;
        }

        public void UpdateFadeIn(float timeDelta)
        {
            for (int i = 0; i < this.items.Length; i++)
            {
                // The slide covers 5 × timeDelta of the remaining gap per frame, about 8.3% at 60
                // fps.
                if (this.items[i].elapsedDelayTime >= this.items[i].delay)
                    this.items[i].textPos.X = MathHelper.Lerp(
                        this.items[i].textPos.X, position.X, 5.0f * timeDelta);
                else
                    this.items[i].elapsedDelayTime += timeDelta;
                // The scale eases toward newScale at 10 × timeDelta. newScale is set only after
                // this lerp, so a selection change starts to show on the following call. Every
                // entry starts at 1.0, so the unselected entries shrink toward 0.7 from the first
                // call.
                this.items[i].currentScale = MathHelper.Lerp(
                    this.items[i].currentScale, this.items[i].newScale, 10.0f * timeDelta);
                if (i == this.selectedItemIndex)
                    this.items[i].newScale = 1.0f;
                else
                    this.items[i].newScale = 0.7f;
            }
        }   //end UpdateFadeIn

        public void Draw()
        {
            // SaveStateMode.SaveState restores the device states after End, so whatever is drawn
            // after the menu keeps its own render state.
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);
            Color color;
            for (int i = 0; i < this.items.Length; i++)
            {
                if (i == this.selectedItemIndex)
                    color = Color.Orange;
                else
                    color = Color.DarkKhaki;

                this.spriteBatch.DrawString(
                    this.spriteFont, //font
                    this.items[i].text, // text
                    this.items[i].textPos, // position
                    color, // color
                    0.0f, // rotation
                    this.items[i].origin, // origin
                    this.items[i].currentScale,
                    SpriteEffects.None,
                    0.0f);
            }
            this.spriteBatch.End();
        }
    }
}
