/*
 * Shows a preview of the chosen table that drops in from above the screen. The constructor
 * converts the anchor to viewport coordinates and sizes the preview at 512×256. Initialize then
 * centers it horizontally and parks it just above the top edge. The select methods step the game
 * world's floor and cache its index; Draw turns that index into a texture name, and UpdateFadeIn
 * moves the rectangle down each frame.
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
    public class TABLE_SELECT_MENU
    {
        private SpriteBatch spriteBatch;

        public SpriteFont spriteFont;              //menu font

        private Vector2 position;

        public Rectangle floorRectangle;            //fadeIn fadeOut rectangle

        /// <summary>
        /// Copy of gameWorld.currentFloor, refreshed only by the two select methods; Initialize
        /// resets it to 0 without touching the game world.
        /// </summary>
        private int selectedFloorIndex;

        //--------------------------------------------------------------
        public TABLE_SELECT_MENU(ref GraphicsDeviceManager graphics, Vector2 position, ref SpriteFont spriteFont)
        {
            //create the sprite batch object
            this.spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            this.spriteFont = spriteFont;
            ///////////get the displayed options
            this.position = position;
            this.position.X = graphics.GraphicsDevice.Viewport.Width * (position.X / ENGINE_GLOBALS.referenceResolution.X);             //xpos
            // UpdateFadeIn brings the rectangle's top edge to this Y, covering 10·timeDelta of the
            // gap per call and truncating to int. For example, from -256 toward 100 at 1/60 s, the
            // first step lands at -196.
            this.position.Y = graphics.GraphicsDevice.Viewport.Height * (position.Y / ENGINE_GLOBALS.referenceResolution.Y);            //ypos

            /////////////////////
            //for the floor
            floorRectangle = new Rectangle(0, 0, 512, 256);
            //renctangle size

            this.Initialize(ref graphics);
        }

        //--------------------------------------------------------------
        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            this.selectedFloorIndex = 0;

            // Centers the preview; on a 1280-wide viewport X is 640 - 256 = 384.
            floorRectangle.X = (graphics.GraphicsDevice.Viewport.Width / 2) - (floorRectangle.Width / 2);         //xPosition
            // Y is -256, so the bottom edge touches the top of the viewport and nothing shows
            // until UpdateFadeIn moves it.
            floorRectangle.Y = -floorRectangle.Height;       //start just above the upper side of the viewport
        }

        //--------------------------------------------------------------
        public void SelectNextTable(ref GAME_WORLD gameWorld)
        {
            gameWorld.SelectNextFloor();
            // The index is read back after the call, so the menu shows whatever floor the game
            // world now reports.
            this.selectedFloorIndex = gameWorld.currentFloor;
        }

        //--------------------------------------------------------------
        public void SelectPreviousTable(ref GAME_WORLD gameWorld)
        {
            gameWorld.SelectPreviousFloor();
            this.selectedFloorIndex = gameWorld.currentFloor;
        }

        //--------------------------------------------------------------
        public void UpdateFadeIn(float timeDelta)
        {
            ////////////////////////////////////
            //slide the floor down into place
            floorRectangle.Y = (int)MathHelper.Lerp(floorRectangle.Y, this.position.Y, 10.0f * timeDelta);
        }

        //--------------------------------------------------------------
        public void Draw(ref GAME_WORLD gameWorld)
        {
            //call sprite batch draw method with correct args
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend , SpriteSortMode.Deferred, SaveStateMode.SaveState);

            //floor sprite is demanded, draw it
            int currentIndex = gameWorld.mainMap.GetTextureIndex(@"Table" + selectedFloorIndex);
            // The name looked up is "Table" plus the cached index, e.g. "Table2" for floor 2, and
            // the texture is stretched to fill the 512×256 rectangle.
            spriteBatch.Draw(gameWorld.mainMap.head.textures[currentIndex].texture, this.floorRectangle, Color.White);

            //////////
            spriteBatch.End();
        }
    }
}
