/*
 * Shows a three-entry difficulty list whose entries slide in from alternating screen edges one
 * after another, and the selected entry grows. The constructor converts the anchor position from
 * the reference resolution to the current viewport, then calls Initialize, which sets the texts,
 * off-screen start points, stagger delays and row heights. Each frame the caller runs UpdateFadeIn
 * with the elapsed seconds to move and rescale entries, then Draw. SelectNextItem and
 * SelectPreviousItem change selectedItemIndex, which both of those methods read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace XNA_SIMPLE_ENGINE
{
    public class DIFFICULTY_MENU
    {
        private SpriteBatch spriteBatch;

        public SpriteFont spriteFont;

        private Vector2 position;

        /// <summary>
        /// Index into items of the highlighted entry, kept within 0..2 by the wrap-around in the
        /// select methods.
        /// </summary>
        public int selectedItemIndex;

        public MAIN_MENU.MAIN_MENU_ITEM[] items;

        //--------------------------------------------------------------
        public DIFFICULTY_MENU(ref GraphicsDeviceManager graphics, Vector2 position, ref SpriteFont spriteFont)
        {
            //create the sprite batch object
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            this.spriteFont = spriteFont;
            ///////////get the displayed options
            this.position = position;
            // Maps the reference coordinate to the real viewport, e.g. an X of 640 with a
            // reference width of 1280 on a 1920-wide viewport becomes 960.
            this.position.X = graphics.GraphicsDevice.Viewport.Width * (position.X / ENGINE_GLOBALS.referenceResolution.X);             //xpos
            this.position.Y = graphics.GraphicsDevice.Viewport.Height * (position.Y / ENGINE_GLOBALS.referenceResolution.Y);            //ypos

            ///////////////////////////////////////
            this.items = new MAIN_MENU.MAIN_MENU_ITEM[3];

            // Initialize must run after spriteFont and items are set, because it measures the text
            // with the font and fills the array.
            Initialize(ref graphics);
        }

        //--------------------------------------------------------------
        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            // The menu starts with the middle entry highlighted.
            selectedItemIndex = 1;

            items[0].text = @"EASY";
            items[1].text = @"MEDIUM";
            items[2].text = @"CHALLENGING";
            

            ///////////////////////////////////
            for (int i = 0; i < items.Length; i += 2)
            {
                // The origin is the text center, so adding half the width puts the left edge
                // exactly on the right border of the viewport; this covers indices 0 and 2.
                items[i].textPos.X = graphics.GraphicsDevice.Viewport.Width + (spriteFont.MeasureString(items[i].text).X / 2);
            }

            for (int i = 1; i < items.Length; i += 2)
            {
                // Index 1 starts a full text width left of zero, so its right edge sits half a
                // width past the left border.
                items[i].textPos.X = 0 - spriteFont.MeasureString(items[i].text).X;     //xpos
            }

            //////////////////////////////////////
            float totalHeight = 0;      //placement and delay of menu contents

            // Delays count down per row, about 0.21 s, 0.14 s and 0.07 s for indices 0, 1 and 2,
            // so the bottom row starts moving first.
            float itemDelay = 0.07f * (items.Length);       //first item come in first

            float itemHeight = this.position.Y;    //ypos
            //
            for (int i = 0; i < items.Length; i++)
            {
                //the delay for each menu item
                items[i].delay = itemDelay;

                //initialize with 0 so it will only look normal when the fadeout phase has ended
                items[i].elapsedDelayTime = 0;

                itemDelay -= 0.07f;
                /////////////////////////
                totalHeight += spriteFont.MeasureString(items[i].text).Y + 10;                  //distance between options
                // Rows stack down from the converted anchor Y, each one line height plus 10 pixels
                // below the previous row.
                items[i].textPos.Y = itemHeight;                                                //ypos
                itemHeight += spriteFont.MeasureString(items[i].text).Y + 10;

                // DrawString uses this origin, so textPos and scaling both refer to the text
                // center.
                items[i].origin = new Vector2();        //the center point of item text
                items[i].origin.X = spriteFont.MeasureString(items[i].text).X / 2;
                items[i].origin.Y = spriteFont.MeasureString(items[i].text).Y / 2;

                // Both scales start at 1; UpdateFadeIn then sets the real targets.
                items[i].currentScale = 1.0f;
                items[i].newScale = 1.0f;
            }
        }

        //--------------------------------------------------------------
        public void SelectNextItem()
        {
            //increase selectedItem index by one ot the limit
            selectedItemIndex++;
            // Wraps from the last index back to 0, e.g. 2 becomes 0.
            if (selectedItemIndex == items.Length)
            {
                selectedItemIndex = 0;
            }
        }

        //--------------------------------------------------------------
        public void SelectPreviousItem()
        {
            //decreate selectedItem index by one until the minumum
            selectedItemIndex--;
            if (selectedItemIndex < 0)
            {
                // Wraps from 0 to the last index, e.g. 0 becomes 2.
                selectedItemIndex = items.Length - 1;
            }
        }

        //--------------------------------------------------------------
        public void UpdateFadeIn(float timeDelta)
        {
            for (int i = 0; i < items.Length; i++)
            {
                // An entry stays put and accumulates time until its delay is reached. After that
                // it eases toward the anchor X, covering 5·timeDelta of the remaining gap per call
                // (about 8% at 60 frames per second). Because the elapsed time stops growing once
                // it reaches the delay, this check stays true from then on.
                if (items[i].elapsedDelayTime >= items[i].delay)        //the current item delay has passed
                {
                    //control the position of menu items to show it
                    items[i].textPos.X = MathHelper.Lerp(items[i].textPos.X, this.position.X, 5.0f * timeDelta);
                }
                else
                {
                    items[i].elapsedDelayTime += timeDelta;
                }

                // The scale eases toward the target set in the previous call, so a selection
                // change shows up one call later and settles over several frames.
                items[i].currentScale = MathHelper.Lerp(items[i].currentScale, items[i].newScale, 10.0f * timeDelta);      //scale given by lerp r

                if (i == selectedItemIndex)
                {
                    // The selected entry aims for full size, and all others aim for 0.7.
                    items[i].newScale = 1.0f;
                }
                else
                {
                    items[i].newScale = 0.7f;
                }
            }
        }

        //--------------------------------------------------------------
        public void Draw()
        {
            //call sprite batch draw method with correct args
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

            //font drawing////////////////////////
            for (int i = 0; i < items.Length; i++)
            {
                Color memberColor;
                //draw the menu item text with correct scaling factor and color
                if (i == selectedItemIndex)
                {
                    memberColor = Color.Orange;
                }
                else
                {
                    memberColor = Color.DarkKhaki;
                }

                // Each entry is drawn around its center with the eased currentScale, so it grows
                // or shrinks in place.
                spriteBatch.DrawString(this.spriteFont, items[i].text, items[i].textPos, memberColor, 0.0f, items[i].origin, items[i].currentScale, SpriteEffects.None, 0.0f);
            }

            // End flushes the batch; with SaveStateMode.SaveState the device state the batch
            // changed is restored.
            spriteBatch.End();
        }
    }
}
