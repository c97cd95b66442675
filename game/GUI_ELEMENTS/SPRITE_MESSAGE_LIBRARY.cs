/*
 * Shows message boxes over the game, each made of a translucent background, text and a round OK
 * button. Each box fades in and is closed by Enter or by releasing a gamepad's X or Start button.
 * SPRITE_MESSAGE holds one box's layout rectangles, text, fade colour and a destroyed flag.
 * SPRITE_MESSAGE_MANAGER loads its font and textures through its own ContentManager, builds and
 * places boxes in AddMessage and keeps them in a list with one focused index. Each frame Update
 * reads input, closes the focused box on a release, removes closed boxes and raises the others'
 * alpha; Draw then paints them in list order, so later boxes lie on top.
 */
using System;

using System.Collections.Generic;


using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GUI_ELEMENTS
    {
        /// <summary>
        /// State of one box; all positions are screen pixels, kept consistent by moving them
        /// together through SetPosition.
        /// </summary>
        public class SPRITE_MESSAGE
            {
                public Vector2 position;
                public Rectangle okRectangle;
                /// <summary>
                /// Index into the manager's okButton textures; Update resets it to 0 for every box
                /// still in the list.
                /// </summary>
                public int okButtonIndex;
                public Vector2 okTextPosition;
                public Rectangle destinationRectangle;
                public string text;
                public bool destroyed;
                /// <summary>
                /// Colour as a vector whose W is the alpha; it starts at 0 so the box fades in.
                /// </summary>
                public Vector4 color;

                public SPRITE_MESSAGE()
                    {
                        color = new Vector4(1, 1, 1, 0);
                        destroyed = false;
                        this.okButtonIndex = 0;
                    }

                /// <summary>
                /// Shifts every stored position by the same delta, so the button and its label keep
                /// their place relative to the background. The rectangles take the delta truncated
                /// to whole pixels.
                /// </summary>
                public void SetPosition(Vector2 newPosition)
                    {
                        Vector2 delta = newPosition - this.position;
                        this.position += delta;
                        this.okRectangle.X += (int)delta.X;
                        this.okRectangle.Y += (int)delta.Y;
                        this.destinationRectangle.X += (int)delta.X;
                        this.destinationRectangle.Y += (int)delta.Y;
                        this.okTextPosition += delta;
                    }
            }

        public class SPRITE_MESSAGE_MANAGER
            {
                int viewPortWidth;
                int viewPortHeight;

                // the content and the spritebatch to display the messages
                ContentManager content;
                SpriteBatch spriteBatch;

                // informations about the widget's form
                SpriteFont spriteFont;
                /// <summary>
                /// Size of one "O" in the font, used as a character-size unit when placing the OK
                /// label.
                /// </summary>
                Vector2 charSize;

                // the background image of the message
                Texture2D backgroundImage;

                // the ok button

                Texture2D[] okButton;
                /// <summary>
                /// Gap between the text and the button, and between the button and the bottom of
                /// the box.
                /// </summary>
                int buttonDistanceFromText;
                int buttonMarginFromBottom;

                // the mouse cursor
                Texture2D cursor;

                // the position of the form
                Vector2 formPosition;
                // the position of the text
                Vector2 textPosition;
                // Margin, the distance of the content from the form borders
                Vector2 margin;

                /// <summary>
                /// Current and previous input states; comparing the two detects a release rather
                /// than a held button.
                /// </summary>
                GamePadState currentPadState, oldPadState;
                KeyboardState oldKeyBoardState;
                KeyboardState currentKeyboardState;

                List<SPRITE_MESSAGE> messagesList;

                Color color;
                /// <summary>
                /// Index in messagesList of the box that input acts on.
                /// </summary>
                int focus;

                // constructor

                public SPRITE_MESSAGE_MANAGER(ref GraphicsDeviceManager graphics, GameServiceContainer services)
                    {
                        // get Display dimensions
                        this.viewPortWidth = graphics.GraphicsDevice.Viewport.Width;
                        this.viewPortHeight = graphics.GraphicsDevice.Viewport.Height;

                        // load the content
                        this.content = new ContentManager(services);
                        this.spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
                        // Assets load through this manager's own ContentManager, so Unload
                        // releases only what this class loaded.
                        this.spriteFont = content.Load<SpriteFont>("Content\\FONTS\\Peric_23_green_gui");
                        this.charSize = spriteFont.MeasureString("O");
                        this.backgroundImage = content.Load<Texture2D>("Content\\TEXTURES\\neroTrasparente");
                        // Slot 0 is the normal button and slot 1 the hover image; Draw picks a
                        // slot by each box's okButtonIndex.
                        this.okButton = new Texture2D[3];
                        this.okButton[0] = content.Load<Texture2D>("Content\\TEXTURES\\roundButton");
                        this.okButton[1] = content.Load<Texture2D>("Content\\TEXTURES\\roundButton_hover");
                        this.buttonDistanceFromText = 10;
                        this.buttonMarginFromBottom = 10;
                        this.cursor = content.Load<Texture2D>("Content\\TEXTURES\\cursore");

                        this.formPosition = new Vector2(0, 0);
                        this.margin = new Vector2(10, 10);
                        this.textPosition = this.formPosition + this.margin;

                        this.messagesList = new List<SPRITE_MESSAGE>();
                    }

                /// <summary>
                /// Boxes already added keep the margins baked into their rectangles, but Draw reads
                /// margin on every frame for the text position.
                /// </summary>
                public void Set(Vector2 textMargin, int buttonMarginFromText, int buttonBottomMargin)
                    {
                        this.margin = textMargin;
                        this.buttonDistanceFromText = buttonMarginFromText;
                        this.buttonMarginFromBottom = buttonBottomMargin;
                    }

                ~SPRITE_MESSAGE_MANAGER()
                    {
                        this.Unload();
                    }

                public void Unload()
                    {
                        content.Unload();
                    }

            public int GetMessagesCount()
                {
                    return this.messagesList.Count;
                }

                public void Update(float timeDelta)
                    {

                        if (messagesList.Count > 0)
                            {
                                PlayerIndex playerIndex = new PlayerIndex();
                                // Takes the highest-numbered pad that has any input; if all four
                                // are at rest it stays at the default, player one.
                                for (int i = 0; i < 4; ++i)
                                    {
                                        if (!AUX_LIBRARY.AuxLibrary.GamepadIsAtRest((PlayerIndex)i))
                                            playerIndex = (PlayerIndex)i;
                                    }
                                oldPadState = currentPadState;
                                currentPadState = GamePad.GetState(playerIndex);

                                oldKeyBoardState = currentKeyboardState;
                                currentKeyboardState = Keyboard.GetState();
                                // Triggers only on a release: the key or button was down at the
                                // previous Update and is up now. One release closes only the
                                // focused box.
                                if ((currentKeyboardState.IsKeyUp(Keys.Enter) && oldKeyBoardState.IsKeyDown(Keys.Enter))
                                    || (currentPadState.Buttons.X == ButtonState.Released && oldPadState.Buttons.X == ButtonState.Pressed)
                                    || (currentPadState.Buttons.Start == ButtonState.Released && oldPadState.Buttons.Start == ButtonState.Pressed) )
                                    messagesList[this.focus].destroyed = true;


                                // Decrementing i after RemoveAt rechecks the slot the next entry
                                // moved into, so neighbouring closed boxes are all removed.
                                for (int i = 0; i < messagesList.Count; ++i)
                                    {
                                        if (messagesList[i].destroyed)
                                            {
                                                this.messagesList.RemoveAt(i);
                                                --i;
                                            }
                                        else
                                            {
                                                messagesList[i].okButtonIndex = 0;
                                            }

                                    }

                                // Keeps focus inside the list after removals; it becomes -1 when
                                // the list empties, and the next AddMessage sets it again.
                                if (this.focus >= this.messagesList.Count)
                                    this.focus = this.messagesList.Count - 1;

                                // Alpha rises by 5 per second, so a box goes from transparent to
                                // opaque in about 0.2 seconds; the last step may leave W slightly
                                // above 1.
                                for (int i = this.messagesList.Count - 1; i >= 0; --i)
                                    {
                                        if (this.messagesList[i].color.W < 1)
                                            this.messagesList[i].color.W += 5.0f * timeDelta;
                                    }
                            }
                    }

                /// <summary>
                /// Places each new box 50 pixels right of and below the last box in the list, or at
                /// the top-left corner when the list is empty.
                /// </summary>
                public void AddMessage(string message)
                    {
                        Vector2 position;
                        if (this.messagesList.Count > 0)
                            {
                                position = this.messagesList[this.messagesList.Count - 1].position + new Vector2(50, 50);
                            }
                        else
                            {
                                position = Vector2.Zero;
                            }
                        this.AddMessage(message, position);

                    }

                /// <summary>
                /// The box is built at the origin first so that its size is known, then moved. For
                /// a viewport 800 wide and a box 220 wide, CENTER gives X = 400 - 110 = 290. This
                /// reads the box at focus, which the inner AddMessage has just set to the new box.
                /// </summary>
                public void AddMessage(string message, AlignModes xAlignment, AlignModes yAlignment)
                    {
                        Vector2 position = Vector2.Zero;
                        this.AddMessage(message, position);
                        switch (xAlignment)
                            {
                                case AlignModes.LEFT:
                                    position.X = 0;
                                    break;
                                case AlignModes.RIGHT:
                                    position.X = this.viewPortWidth - this.messagesList[this.focus].destinationRectangle.Width;
                                    break;
                                case AlignModes.CENTER:
                                    position.X = this.viewPortWidth / 2 - this.messagesList[this.focus].destinationRectangle.Width / 2;
                                    break;
                            }
                        switch (yAlignment)
                            {
                                case AlignModes.TOP:
                                    position.Y = 0;
                                    break;
                                case AlignModes.BOTTOM:
                                    position.Y = this.viewPortHeight - this.messagesList[this.focus].destinationRectangle.Height;
                                    break;
                                case AlignModes.CENTER:
                                    position.Y = this.viewPortHeight / 2 - this.messagesList[this.focus].destinationRectangle.Height / 2;
                                    break;
                            }

                        this.messagesList[this.focus].SetPosition(position);
                    }

                public void AddMessage(string message, Vector2 position)
                    {
                        // Clearing the stored input states means the first Update after this sees
                        // a blank previous state, so a key already down when the box is added does
                        // not count as released on that Update.
                        this.currentKeyboardState = new KeyboardState();
                        this.oldKeyBoardState = new KeyboardState();
                        this.currentPadState = new GamePadState();
                        this.oldPadState = new GamePadState();
                        SPRITE_MESSAGE newMessage = new SPRITE_MESSAGE();

                        newMessage.position = position;
                        newMessage.text = message;
                        // Example: for text 200x30 with margin 10, the width becomes 200 + 20 =
                        // 220, which is above minimumX.
                        Vector2 toFormCharSize = spriteFont.MeasureString(message);
                        toFormCharSize.X += this.margin.X * 2;
                        newMessage.destinationRectangle = new Rectangle((int)position.X, (int)position.Y, (int)toFormCharSize.X, (int)toFormCharSize.Y);


                        // The minimums leave room for the button below the text. For a 40x40
                        // button and both gaps at 10, minimumX is 60, and minimumY is 10 + 30 + 40
                        // + 10 + 10 = 100, which raises the height of 30 in the example.
                        int minimumX = (int)margin.X * 2 + okButton[0].Width;
                        int minimumY = (int)margin.Y + (int)toFormCharSize.Y + okButton[0].Height + this.buttonDistanceFromText + this.buttonMarginFromBottom;

                        if (newMessage.destinationRectangle.Width < minimumX)
                            newMessage.destinationRectangle.Width = minimumX;
                        if (newMessage.destinationRectangle.Height < minimumY)
                            newMessage.destinationRectangle.Height = minimumY;

                        newMessage.okRectangle = new Rectangle();

                        // The button sits 10 pixels in from the box's right edge and one gap below
                        // the text; in the example at (0,0) it lands at (170, 50).
                        newMessage.okRectangle.X = newMessage.destinationRectangle.Width - this.okButton[0].Width - 10 + (int)newMessage.position.X;
                        newMessage.okRectangle.Y = (int)toFormCharSize.Y + (int)margin.Y + this.buttonDistanceFromText + (int)newMessage.position.Y;
                        newMessage.okRectangle.Width = okButton[0].Width;
                        newMessage.okRectangle.Height = okButton[0].Height;
                        // The label starts at the button's centre, moved left by one full
                        // character width and up by half a character height.
                        newMessage.okTextPosition = new Vector2(newMessage.okRectangle.Width / 2 - (int)this.charSize.X + newMessage.okRectangle.X, newMessage.okRectangle.Height / 2 - (int)this.charSize.Y / 2 + newMessage.okRectangle.Y);

                        this.messagesList.Add(newMessage);
                        // The newest box takes the focus, so input closes the most recent message
                        // first.
                        this.focus = this.messagesList.Count - 1;
                    }
                public void Draw()
                    {
                        if (messagesList.Count > 0)
                            {
                                // SaveStateMode.SaveState makes End restore the device state, so
                                // drawing the boxes leaves the render states set by other drawing
                                // in place.
                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                                for (int i = 0; i < messagesList.Count; ++i)
                                    {
                                        // The vector colour carries the fade alpha into every draw
                                        // for this box, so background, button and text fade
                                        // together.
                                        this.color = new Color(messagesList[i].color);
                                        spriteBatch.Draw(backgroundImage, messagesList[i].destinationRectangle, this.color);
                                        spriteBatch.Draw(okButton[messagesList[i].okButtonIndex], messagesList[i].okRectangle, this.color);
                                        this.formPosition = messagesList[i].position;
                                        this.textPosition = messagesList[i].position + margin;
                                        spriteBatch.DrawString(spriteFont, messagesList[i].text, this.textPosition, this.color);
                                    }

                                spriteBatch.End();
                            }
                    }
            }
    }
