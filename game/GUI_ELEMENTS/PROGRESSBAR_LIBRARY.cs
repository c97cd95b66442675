/*
 * Draws a progress bar from one texture by clipping it: the vertical form shows the image from the
 * bottom up, and the horizontal form shows it from left to right. The constructor loads the
 * texture, records its full size and passes the starting percentage to SetPercentage.
 * SetPercentage works out a target source and destination rectangle and copies it into the current
 * rectangles, which a caller hands to a sprite batch. Update, fed the elapsed time each frame,
 * moves the current height or width one pixel toward its target whenever enough time has built up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AUX_LIBRARY;


namespace GUI_ELEMENTS
    {
        public class PROGRESSBAR
            {

                // the texture
                public Texture2D texture;

                //different states of the sprite
                public Vector2 position;
                /// <summary>
                /// Integer copy of position, with element 0 for X and 1 for Y, used to offset the
                /// destination rectangle in whole pixels.
                /// </summary>
                public int[] intPosition;
                public int percentage;

                private bool vertical;

                public int fullHeight;
                public int fullWidth;

                /// <summary>
                /// Pixels per percentage point along the filling axis, so a percentage times this
                /// value gives a length in pixels; a 300-pixel-wide horizontal bar gives 3.
                /// </summary>
                public float minimumStep;

                public Rectangle destinationRectangle;
                public Rectangle sourceRectangle;
                public Rectangle newSourceRectangle;
                public Rectangle newDestRectangle;
                public Rectangle fullImageRectangle;

                public Color color;


                // time
                private float time;
                /// <summary>
                /// Compared with time, which Update builds up as timeDelta times 1000.
                /// </summary>
                private float frameDuration = 100;

                public PROGRESSBAR(ref GraphicsDeviceManager graphics, ref ContentManager content, string textureAssetDir, bool isVertical, Vector2 spritePosition, int startPecentage)
                    {
                        texture = content.Load<Texture2D>(textureAssetDir);


                        this.position = spritePosition;
                        this.intPosition = new int[2];
                        this.intPosition[0] = (int)this.position.X;
                        this.intPosition[1] = (int)this.position.Y;

                        this.fullWidth = texture.Width;
                        this.fullHeight = texture.Height;
                        this.fullImageRectangle = new Rectangle(this.intPosition[0], this.intPosition[1], this.fullWidth, this.fullHeight);

                        this.vertical = isVertical;
                        // A vertical bar starts with the full image visible and a horizontal one
                        // with zero width; SetPercentage below then sets both to the starting
                        // value.
                        if (this.vertical)
                            {
                                this.destinationRectangle = new Rectangle((int)this.position.X, (int)this.position.Y, this.fullWidth, this.fullHeight);
                                this.newDestRectangle = this.destinationRectangle;

                                this.sourceRectangle = new Rectangle(0, 0, this.fullWidth, this.fullHeight);
                                this.newSourceRectangle = this.sourceRectangle;

                                this.minimumStep = this.fullHeight / 100f;

                            }
                        else
                            {
                                this.destinationRectangle = new Rectangle((int)this.position.X, (int)this.position.Y, 0, this.fullHeight);
                                this.newDestRectangle = this.destinationRectangle;

                                this.sourceRectangle = new Rectangle(0, 0, 0, this.fullHeight);
                                this.newSourceRectangle = this.sourceRectangle;

                                this.minimumStep = this.fullWidth / 100f;
                            }




                        // Must run after minimumStep and the rectangles are set, since it reads
                        // both.
                        this.SetPercentage(startPecentage);
                        this.color = Color.White;
                        this.frameDuration = 100;


                    }

                /// <summary>
                /// fissa la percentuale di completamento della barra di caricamento
                /// </summary>
                public void SetPercentage(int perc)
                    {
                        this.percentage = perc;

                        if (this.vertical)
                            {
                                // The missing share is cut from the top of the source, so the bar
                                // fills from the bottom. With fullHeight 200 and 25 percent, the
                                // step is 2 and Y = Round(75 * 2) = 150, leaving a visible height
                                // of 50. The clamp keeps Y between 0 and fullHeight.
                                this.newSourceRectangle.Y = AuxLibrary.Round((100 - this.percentage) * this.minimumStep);
                                if (this.newSourceRectangle.Y > this.fullHeight)
                                    this.newSourceRectangle.Y = this.fullHeight;
                                else if (this.newSourceRectangle.Y < 0)
                                    this.newSourceRectangle.Y = 0;
                                this.newSourceRectangle.Height = this.fullHeight - this.newSourceRectangle.Y;
                                // The destination moves down by the same amount as the source cut,
                                // so the visible part keeps its place within the full image.
                                this.newDestRectangle.Y = this.newSourceRectangle.Y + this.intPosition[1];
                                this.newDestRectangle.Height = this.newSourceRectangle.Height;
                            }
                        else
                            {
                                // With fullWidth 300 at 40 percent this gives Round(40 * 3) = 120
                                // pixels, and values past fullWidth are capped. The source width
                                // follows, so the image is clipped rather than scaled.
                                this.newDestRectangle.Width = AuxLibrary.Round(this.percentage * this.minimumStep);
                                if (this.newDestRectangle.Width > this.fullWidth)
                                    this.newDestRectangle.Width = this.fullWidth;

                                this.newSourceRectangle.Width = this.newDestRectangle.Width;
                            }

                        // The current rectangles take the targets at once, so the new value shows
                        // without waiting for Update.
                        this.destinationRectangle = this.newDestRectangle;
                        this.sourceRectangle = this.newSourceRectangle;
                    }

                /// <summary>
                /// imposta la durata delle varie transizioni. Minore sarà il valore, maggiore sarà la velocità dell'animazione
                /// utile per impostare barre a velocità diverse
                /// </summary>
                public void SetFrameDuration(float millisec)
                    {
                        this.frameDuration = millisec;
                    }

                public void Update(float timeDelta)
                    {
                        // With timeDelta in seconds, the factor of 1000 makes frameDuration a
                        // count of milliseconds.
                        this.time += timeDelta * 1000;
                        if (this.time >= this.frameDuration)
                            {
                                // Resetting to zero instead of subtracting frameDuration drops the
                                // leftover time, so each call moves at most one pixel.
                                this.time = 0;
                                if (this.vertical)
                                    {
                                        // In the vertical case only the heights change; the Y
                                        // values stay where SetPercentage put them.
                                        if (this.destinationRectangle.Height < this.newDestRectangle.Height)
                                            this.destinationRectangle.Height = this.destinationRectangle.Height + 1;
                                        else if (this.destinationRectangle.Height > this.newDestRectangle.Height)
                                            this.destinationRectangle.Height = this.destinationRectangle.Height - 1;

                                        if (this.sourceRectangle.Height < this.newSourceRectangle.Height)
                                            this.sourceRectangle.Height = this.sourceRectangle.Height + 1;
                                        else if (this.sourceRectangle.Height > this.newSourceRectangle.Height)
                                            this.sourceRectangle.Height = this.sourceRectangle.Height - 1;
                                    }
                                else
                                    {
                                        if (this.destinationRectangle.Width < this.newDestRectangle.Width)
                                            this.destinationRectangle.Width = this.destinationRectangle.Width + 1;
                                        else if (this.destinationRectangle.Width > this.newDestRectangle.Width)
                                            this.destinationRectangle.Width = this.destinationRectangle.Width - 1;

                                        if (this.sourceRectangle.Width < this.newSourceRectangle.Width)
                                            this.sourceRectangle.Width = this.sourceRectangle.Width + 1;
                                        else if (this.sourceRectangle.Width > this.newSourceRectangle.Width)
                                            this.sourceRectangle.Width = this.sourceRectangle.Width - 1;
                                    }
                            }
                    }
            }
    }
