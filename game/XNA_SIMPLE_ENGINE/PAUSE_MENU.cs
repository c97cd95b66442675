using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace XNA_SIMPLE_ENGINE
{
    public class PAUSE_MENU
    {
        //local variables/////////////////////////////
        private SpriteFont spriteFont;                    //menu Font

        private Vector2 position;                         //1st option position

        public int selectedItemIndex;                   //selected menu item variable
        public PAUSE_MENU_ITEM[] items;                 //member that hold the pause menu items

        //--------------------------------------------------------------
        public PAUSE_MENU(int screenWidth, int screenHeight, Vector2 position, ref SpriteFont spriteFont)
        {
            //get the reference to the spritefont object from the engine
            this.spriteFont = spriteFont;

            //get the references to the menu items
            this.position = position;

            //create the array
            this.items = new PAUSE_MENU_ITEM[4];

            //initialize the menu
            this.Initialize(screenWidth, screenHeight);
        }

        //--------------------------------------------------------------
        public void Initialize(int screenWidth, int screenHeight)
        {
            //we have to define the current selected option
            selectedItemIndex = 0;

            items[0].text = @"RESUME";

            items[1].text = @"RESTART MATCH";

            items[2].text = @"SWAP TABLE";

            //EXIT GAME to main menu

            items[3].text = @"QUIT";

            // Text is drawn around its center, so X = screenWidth + half the width puts an even
            // item just off the right edge.
            for (int i = 0; i < items.Length; i += 2)
            {
                items[i].textPos.X = screenWidth + (this.spriteFont.MeasureString(items[i].text).X / 2);
            }

            for (int i = 1; i < items.Length; i += 2)
            {
                // Odd items start off the left edge, so the items slide in from alternating sides.
                items[i].textPos.X = 0 - this.spriteFont.MeasureString(items[i].text).X;   //xpos
            }

            //////////////////////////////////////
            float totalHeight = 0;      //placement and delay of menu contents

            // With four items the delays are 0.28, 0.21, 0.14 and 0.07, so the last item starts
            // moving first.
            float itemDelay = 0.07f * (items.Length); //first item come in first

            float itemHeight = this.position.Y;       //ypos
            //
            for (int i = 0; i < items.Length; i++)
            {
                //the delay for each menu item
                items[i].delay = itemDelay;

                //initialize with 0 so it will only look normal when the fadeout phase has ended
                items[i].elapsedDelayTime = 0;

                itemDelay -= 0.07f;
                /////////////////////////
                totalHeight += this.spriteFont.MeasureString(items[i].text).Y * 0.7f;                  //distance between options
                // Rows are spaced at 0.7 of the line height, the same as the unselected scale.
                items[i].textPos.Y = itemHeight;                                                //ypos
                itemHeight += this.spriteFont.MeasureString(items[i].text).Y * 0.7f;

                items[i].origin = new Vector2();        //the center point of item text
                items[i].origin.X = this.spriteFont.MeasureString(items[i].text).X / 2;
                items[i].origin.Y = this.spriteFont.MeasureString(items[i].text).Y / 2;

                // Both scales start at 1.0, so every item shrinks to 0.7 or 0.9 as the menu fades
                // in.
                items[i].currentScale = 1.0f;
                items[i].newScale = 1.0f;
            }
        }

        //--------------------------------------------------------------
        public void SelectNextItem()
        {
            //increase selectedItem index by one ot the limit
            selectedItemIndex++;
            // After the last item the selection wraps to the first; SelectPreviousItem wraps the
            // other way.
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
                selectedItemIndex = items.Length - 1;
            }
        }

        //--------------------------------------------------------------
        public void UpdateFadeIn(float timeDelta)
        {

            for (int i = 0; i < items.Length; i++)
            {
                // Once an item's delay has passed, its timer stops growing and it eases toward
                // position.X, closing 5 * timeDelta of the gap each call; above 0.2 that fraction
                // exceeds 1 and overshoots.
                if (items[i].elapsedDelayTime >= items[i].delay)        //the current item delay has passed
                {
                    this.items[i].textPos.X = MathHelper.Lerp(this.items[i].textPos.X, this.position.X, 5.0f * timeDelta);

                }
                else
                {
                    items[i].elapsedDelayTime += timeDelta;
                }

                // newScale is set after this lerp, so a change of selection shows from the next
                // call.
                items[i].currentScale = MathHelper.Lerp(items[i].currentScale, items[i].newScale, 10.0f * timeDelta);      //scale given by lerp r

                if (i == selectedItemIndex)
                {
                    items[i].newScale = 0.9f;
                }
                else
                {
                    items[i].newScale = 0.7f;
                }
            }

        }

        //--------------------------------------------------------------
        public void Draw(ref SpriteBatch beginnedSpriteBatch)
        {
            for (int i = 0; i < items.Length; i++)
            {
                Color memberColor;
                //draw the menu item text with correct scaling factor and color
                if (i == selectedItemIndex)
                {
                    memberColor = Color.White;
                }
                else
                {
                    memberColor = Color.Gray;
                }

                // The batch must already be begun; because of origin, textPos is the center of the
                // text.
                beginnedSpriteBatch.DrawString(this.spriteFont, items[i].text, items[i].textPos,
                    memberColor, 0.0f, items[i].origin, items[i].currentScale, SpriteEffects.None, 0.0f);
            }
        }

        //--------------------------------------------------------------
        public struct PAUSE_MENU_ITEM
        {
            public Vector2 textPos;                       //font properties
            public Vector2 origin;
            public float currentScale;
            public float newScale;

            public string text;
            public float delay;
            public float elapsedDelayTime;
        }
        //--------------------------------------------------------------
    }
}
