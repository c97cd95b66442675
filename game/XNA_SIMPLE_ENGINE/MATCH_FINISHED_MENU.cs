/*
 * Animates and draws the end-of-match menu: three text items, RETRY, SWAP TABLE and QUIT, slide in
 * from alternating screen sides with staggered delays, and two player icons slide in from the
 * edges after them. The constructor stores the font and icon destinations and then calls
 * Initialize, which can be called again to restart the animation. Each frame the caller runs
 * UpdateFadeIn with the elapsed seconds, while SelectNextItem and SelectPreviousItem move
 * selectedItemIndex with wrap-around. Draw renders everything into a SpriteBatch the caller has
 * already begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public class MATCH_FINISHED_MENU
    {     
        private SpriteFont spriteFont; 
        /// <summary>
        /// X is the horizontal screen center that item text slides toward; Y is the row of the
        /// first item, 70 pixels down.
        /// </summary>
        private Vector2 position;
        public Vector2[] iconsPositions;
        /// <summary>
        /// Target positions of the left and right icons; UpdateFadeIn eases only X toward them,
        /// while Y is copied once in Initialize.
        /// </summary>
        private Vector2[] iconsDestinations;
        /// <summary>
        /// Origin passed to Draw for the icons, and the unscaled half-width used to compute their
        /// off-screen start positions.
        /// </summary>
        private Vector2 iconsCenter;
        private float iconsScale;
        /// <summary>
        /// Seconds the icons wait before moving; elapsedIconsDelay counts up to this value.
        /// </summary>
        private float iconsDelay;
        private float elapsedIconsDelay;

        public int selectedItemIndex;

        /// <summary>
        /// Per-item animation state: textPos slides toward the center once elapsedDelayTime reaches
        /// delay, and currentScale eases toward newScale on every update.
        /// </summary>
        public struct MATCH_FINISHED_MENU_ITEM
        {
            public Vector2 textPos;
            public Vector2 origin;
            public float currentScale, newScale;
            public string text;
            public float delay;
            public float elapsedDelayTime;
        }

        public MATCH_FINISHED_MENU_ITEM[] items;

        public MATCH_FINISHED_MENU(int screenWidth, int screenHeight, Vector2 leftIconPosition, Vector2 rightIconPosition, ref SpriteFont spriteFont)
        {
            this.spriteFont = spriteFont;
            this.position.X = (float)screenWidth / 2;
            this.position.Y = 70f;
            this.items = new MATCH_FINISHED_MENU_ITEM[3];
            this.iconsDestinations = new Vector2[2];
            this.iconsDestinations[0] = leftIconPosition;
            this.iconsDestinations[1] = rightIconPosition;
            // Initialize reads items and iconsDestinations, so it has to run after both arrays are
            // created above.
            this.Initialize(screenWidth, screenHeight);
        }

        public void Initialize(int screenWidth, int screenHeight)
        {
            this.selectedItemIndex = 0;
            this.items[0].text = "RETRY";
            this.items[1].text = "SWAP TABLE";
            this.items[2].text = "QUIT";
            // Even-indexed items, RETRY and QUIT, start half their width past screenWidth; since
            // the origin is the text center, their left edge sits just off the right edge.
            for (int i = 0; i < this.items.Length; i += 2)
            {
                this.items[i].textPos.X = screenWidth + this.spriteFont.MeasureString(this.items[i].text).X / 2f;
            }
            // Odd-indexed items, here SWAP TABLE, start half their width left of zero, fully off
            // the left edge.
            for (int i = 1; i < this.items.Length; i += 2)
            {
                this.items[i].textPos.X = -this.spriteFont.MeasureString(this.items[i].text).X / 2f;
            }
            float totalHeight = 0f;
            // Delays count down by 0.07 s per item: with three items they are 0.21, 0.14 and 0.07
            // s, so the bottom item moves first and the top item last.
            float delay = 0.07f * this.items.Length;
            float destinationY = this.position.Y;
            // Negative padding packs the rows 10 pixels tighter than the font's line height.
            float vPadding = -10f;
            for (int i = 0; i < this.items.Length; i++)
            {
                this.items[i].delay = delay;
                this.items[i].elapsedDelayTime = 0f;
                delay -= 0.07f;
                totalHeight += this.spriteFont.MeasureString(this.items[i].text).Y + vPadding;
                this.items[i].textPos.Y = destinationY;
                destinationY += this.spriteFont.MeasureString(this.items[i].text).Y + vPadding;
                // Origin at the text's center makes textPos the text's center and makes scaling
                // shrink or grow around the middle.
                this.items[i].origin = default(Vector2);
                this.items[i].origin.X = this.spriteFont.MeasureString(this.items[i].text).X / 2f;
                this.items[i].origin.Y = this.spriteFont.MeasureString(this.items[i].text).Y / 2f;
                this.items[i].currentScale = 1f;
                this.items[i].newScale = 1f;
            }
            this.iconsScale = 1.2f;
            // Icons wait 0.07 s times the item count plus two, 0.35 s for three items, which is
            // later than the longest item delay of 0.21 s.
            this.iconsDelay = 0.07f * (this.items.Length + 2);
            this.elapsedIconsDelay = 0f;
            this.iconsPositions = new Vector2[2];
            this.iconsCenter = new Vector2(32f, 32f);
            // The left icon starts at minus 2 × 32 × 1.2 = 76.8 pixels, and the right icon mirrors
            // this past screenWidth, so both begin off screen.
            this.iconsPositions[0].X = -(this.iconsCenter.X * 2f * this.iconsScale);
            this.iconsPositions[0].Y = this.iconsDestinations[0].Y;
            this.iconsPositions[1].X = screenWidth + this.iconsCenter.X * 2f * this.iconsScale;
            this.iconsPositions[1].Y = this.iconsDestinations[1].Y;
        }

        /// <summary>
        /// Moves the selection to the next item, wrapping from the last back to index zero.
        /// </summary>
        public void SelectNextItem()
        {
            this.selectedItemIndex++;
            if (this.selectedItemIndex == this.items.Length)
            {
                this.selectedItemIndex = 0;
            }
        }

        /// <summary>
        /// Moves the selection to the previous item, wrapping from index zero to the last item.
        /// </summary>
        public void SelectPreviousItem()
        {
            this.selectedItemIndex--;
            if (this.selectedItemIndex < 0)
            {
                this.selectedItemIndex = this.items.Length - 1;
            }
        }

        public void UpdateFadeIn(float timeDelta)
        {
            // Icons stay still until their delay has passed; afterwards each update covers 5 ×
            // timeDelta of the remaining X distance, for example about 8.3% per frame at 60 frames
            // per second, which gives an easing that slows near the target.
            if (this.elapsedIconsDelay >= this.iconsDelay)
            {
                this.iconsPositions[0].X = MathHelper.Lerp(this.iconsPositions[0].X, this.iconsDestinations[0].X, 5f * timeDelta);
                this.iconsPositions[1].X = MathHelper.Lerp(this.iconsPositions[1].X, this.iconsDestinations[1].X, 5f * timeDelta);
            }
            else
            {
                this.elapsedIconsDelay += timeDelta;
            }
            for (int i = 0; i < this.items.Length; i++)
            {
                // Each item waits out its own delay, then eases its X toward the screen center at
                // the same 5 × timeDelta rate.
                if (this.items[i].elapsedDelayTime >= this.items[i].delay)
                {
                    this.items[i].textPos.X = MathHelper.Lerp(this.items[i].textPos.X, this.position.X, 5f * timeDelta);
                }
                else
                {
                    this.items[i].elapsedDelayTime += timeDelta;
                }
                // Scale eases twice as fast as position, toward the newScale set on the previous
                // pass, so a change in selection shows up one update later.
                this.items[i].currentScale = MathHelper.Lerp(this.items[i].currentScale, this.items[i].newScale, 10f * timeDelta);
                // The selected item aims for 0.9 and the others for 0.7, so all items shrink from
                // their starting scale of 1 and the selected one stays larger.
                if (i == this.selectedItemIndex)
                {
                    this.items[i].newScale = 0.9f;
                }
                else
                {
                    this.items[i].newScale = 0.7f;
                }
            }
        }

        /// <summary>
        /// Only queues sprites; the caller must have called Begin on the batch beforehand and must
        /// call End afterwards.
        /// </summary>
        public void Draw(ref SpriteBatch beginnedSpriteBatch)
        {
            // Index 0 is the left icon and 1 the right; a CPU player shows the CPU image,
            // otherwise the player's own image if it is not null, falling back to the generic
            // image.
            for (int i = 0; i < 2; i++)
            {
                if (ENGINE_GLOBALS.playerIsCpu[i])
                {
                    beginnedSpriteBatch.Draw(ENGINE_GLOBALS.cpuImage, this.iconsPositions[i], null, Color.White, 0f, this.iconsCenter, this.iconsScale, SpriteEffects.None, 0f);
                }
                else if (ENGINE_GLOBALS.currentPlayerImage[i] != null)
                {
                    beginnedSpriteBatch.Draw(ENGINE_GLOBALS.currentPlayerImage[i], this.iconsPositions[i], null, Color.White, 0f, this.iconsCenter, this.iconsScale, SpriteEffects.None, 0f);
                }
                else
                {
                    beginnedSpriteBatch.Draw(ENGINE_GLOBALS.genericPlayerImage, this.iconsPositions[i], null, Color.White, 0f, this.iconsCenter, this.iconsScale, SpriteEffects.None, 0f);
                }
            }
            // The selected item is drawn white and the others gray, centered on textPos through
            // its origin at currentScale.
            for (int i = 0; i < this.items.Length; i++)
            {
                Color itemColor;
                if (i == this.selectedItemIndex)
                {
                    itemColor = Color.White;
                }
                else
                {
                    itemColor = Color.Gray;
                }
                beginnedSpriteBatch.DrawString(this.spriteFont, this.items[i].text, this.items[i].textPos, itemColor, 0f, this.items[i].origin, this.items[i].currentScale, SpriteEffects.None, 0f);
            }
        }
    }
}
