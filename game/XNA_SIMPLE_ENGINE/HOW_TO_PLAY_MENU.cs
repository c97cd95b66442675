/*
 * Holds a scrollable help page made of text blocks and images whose positions are stored relative
 * to a page rectangle. ScrollUp and ScrollDown move the page 5 pixels within fixed vertical bounds
 * and then call UpdatePosition. UpdatePosition rewrites each element's on-screen position as the
 * page offset plus its relative position. Because this is a struct, these changes persist only on
 * the stored instance, not on copies of it.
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
    public struct HOW_TO_PLAY_MENU
    {
        /// <summary>
        /// The page can move up at most 1730 pixels from its top position of 0, which from 0 is 346
        /// steps of 5.
        /// </summary>
        public const int minPagePosY = -1730;          //limits the scrolling
        public const int maxPagePosY = 0;

        public Rectangle page;                  //menu content

        public DESCRIPTION[] descriptions;

        public IMAGE[] images;

        //--------------------------------------------------------------
        public void ScrollUp()
        {
            if (page.Y > minPagePosY)
            {
                page.Y -= 5;            //scroll up
                UpdatePosition();
            }

        }

        //--------------------------------------------------------------
        public void ScrollDown()
        {
            if (page.Y < maxPagePosY)
            {
                page.Y += 5;            //scroll down
                UpdatePosition();
            }
        }

        //--------------------------------------------------------------
        public void UpdatePosition()
        {
            for (int i = 0; i < descriptions.Length; i++)
            {
                //update current posittion to the page.Y value
                descriptions[i].currentPos.X = page.X + descriptions[i].pos.X;
                // For example, a page at Y -50 puts a block whose pos.Y is 300 at Y 250.
                descriptions[i].currentPos.Y = page.Y + descriptions[i].pos.Y;
            }

            for(int i = 0; i < images.Length; i++)
            {
                //update the current position to the page.Y value
                images[i].currentRectangle.X = page.X + images[i].rectangle.X;
                images[i].currentRectangle.Y = page.Y + images[i].rectangle.Y;
                // The size is copied unchanged; only the location follows the page.
                images[i].currentRectangle.Width = images[i].rectangle.Width;
                images[i].currentRectangle.Height = images[i].rectangle.Height;
            }
        }

        //--------------------------------------------------------------
        public struct DESCRIPTION
        {
            public Color color;

            public float textSize;

            public Vector2 pos;

            /// <summary>
            /// The on-screen position is derived by UpdatePosition, while pos stays fixed.
            /// </summary>
            public Vector2 currentPos;

            public string text;
        }

        //--------------------------------------------------------------
        public struct IMAGE
        {
            public Rectangle rectangle;

            public Rectangle currentRectangle;

            public Texture2D image;
        }
        //--------------------------------------------------------------
    }
}
