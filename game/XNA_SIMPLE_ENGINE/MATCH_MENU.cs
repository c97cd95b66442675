using System;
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
    /// <summary>
    /// Pre-match setup with three option rows (match type, limit, infinite boost), two player icons
    /// with a hint line under each and a VS label between them. Rows are found by their label text
    /// and choices by their exact strings, including the leading space and brackets.
    /// </summary>
    public class MATCH_MENU
    {
        private SpriteBatch spriteBatch;                //draw method

        private SpriteFont spriteFont;                  // spriteFont    /menu Font

        private Vector2 position;                         //1st option position
        private Vector2[] iconsPositions;                 //player icons position
        private Vector2[] iconsDestinations;              // left and right position of each icon

        //the option text under each player icon
        private Vector2[] playersOptionPos;
        private string[] playersOptionText;

        private Vector2 iconsCenter;                       //icons images center
        private float iconsScale;                       //icons scale
        private float iconsDelay;                       //the delay to hold the icons out before updating the options menu
        private float elapsedIconsDelay;                //elapsed time
        private Vector2 vsPos;                          //vs icon position

        //---------
        public int selectedItemIndex;                   //selected menu item variable

        public MATCH_MENU_OPTION[] options;





        //--------------------------------------------------------------
        public MATCH_MENU(ref GraphicsDeviceManager graphics, Vector2 position,
            Vector2 leftIconPosition, Vector2 rightIconPosition, ref SpriteFont spriteFont)
        {
            //create the sprite batch object
            this.spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            //get the reference to the spritefont object from the engine
            this.spriteFont = spriteFont;

            //get the references to the menu items   /////////////////////
            this.position = position;

            //create the array with match menu options
            this.options = new MATCH_MENU_OPTION[3];

            //define this char icons derstonation position
            this.iconsDestinations = new Vector2[2];

            this.iconsDestinations[0] = leftIconPosition;               //left
            this.iconsDestinations[1] = rightIconPosition;              //right

            //create and set the option text for the char icons
            this.playersOptionPos = new Vector2[2];
            this.playersOptionText = new string[2];

            this.playersOptionText[0] = "y DISABLE\n VIBRATION";
            this.playersOptionText[1] = "a JOIN";

            //coordinates are relative and are based on the reference resolution, so we must
            //update the coordinates to match the actual resolution the game is running on
            /////////////////////////////////
            this.position.X = graphics.GraphicsDevice.Viewport.Width * (position.X / ENGINE_GLOBALS.referenceResolution.X);                           //xpos
            // The ratio is taken first, e.g. Y 360 with a 720 reference height on a 480-high
            // viewport gives 240.
            this.position.Y = graphics.GraphicsDevice.Viewport.Height * (position.Y / ENGINE_GLOBALS.referenceResolution.Y);                         //ypos
            //////////////////////////////////
            this.iconsDestinations[0].X = graphics.GraphicsDevice.Viewport.Width * (this.iconsDestinations[0].X / ENGINE_GLOBALS.referenceResolution.X);        //x
            // Icon destinations get the same conversion, and vsPos is later derived from these
            // converted values.
            this.iconsDestinations[0].Y = graphics.GraphicsDevice.Viewport.Height * (this.iconsDestinations[0].Y / ENGINE_GLOBALS.referenceResolution.Y);       //y
            this.iconsDestinations[1].X = graphics.GraphicsDevice.Viewport.Width * (this.iconsDestinations[1].X / ENGINE_GLOBALS.referenceResolution.X);        //x
            this.iconsDestinations[1].Y = graphics.GraphicsDevice.Viewport.Height * (this.iconsDestinations[1].Y / ENGINE_GLOBALS.referenceResolution.Y);       //y



            //initialize the menu
            this.Initialize(ref graphics);
        }
        //--------------------------------------------------------------
        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            //we have to define the current selected option
            selectedItemIndex = 0;

            // SelectNextItemOption, SelectPreviousItemOption and SetMatchOptions find rows by
            // these labels, so renaming a label breaks them.
            this.options[0].text = "MATCH TYPE";

            //init options array
            this.options[0].options = new string[2];

            //define the options and the default selected option
            this.options[0].options[0] = " < TIME >";
            this.options[0].options[1] = " < SCORE >";
            this.options[0].selectedOption = 0;

            this.options[1].text = "TIME LIMIT";

            //init options array
            this.options[1].options = new string[2];

            //define the options and the default selected option
            this.options[1].options[0] = " < OPTION1 >";
            // UpdateFadeIn replaces this list with ten entries on every call and keeps
            // selectedOption, so index 1 becomes " < 2 MIN >" or " < 300 PTS >". SetMatchOptions
            // parses this row and expects that replacement to have happened first.
            this.options[1].options[1] = " < OPTION2 >";
            this.options[1].selectedOption = 1;
            //----

            this.options[2].text = "INFINITE BOOST";

            //init options array
            this.options[2].options = new string[2];

            //define the options and the default selected option
            this.options[2].options[0] = " < ON >";
            this.options[2].options[1] = " < OFF >";
            this.options[2].selectedOption = 0;


            /////////items position and scale

            int i;

            for (i = 0; i < options.Length; i += 2)
            {
                //get current selected option text
                string currentText = this.options[i].text + this.options[i].options[this.options[i].selectedOption];

                //start outside the right side of the screen
                this.options[i].textPos.X = graphics.GraphicsDevice.Viewport.Width + (this.spriteFont.MeasureString(currentText).X / 2);
            }

            for (i = 1; i < options.Length; i += 2)
            {
                //get current selected option text
                string currentText = this.options[i].text + this.options[i].options[this.options[i].selectedOption];

                // Odd rows start half their width past the left edge, just hidden because text is
                // drawn around its centre.
                this.options[i].textPos.X = 0 - (this.spriteFont.MeasureString(currentText).X / 2);   //xpos
            }


            //delay of each option
            float totalHeight = 0;      //placement and delay of menu contents

            // Delays are 0.21, 0.14 and 0.07 seconds, so the last row starts moving first.
            float itemDelay = 0.07f * (options.Length); //first item come in first

            float itemHeight = this.position.Y;       //ypos
            //
            for (i = 0; i < options.Length; i++)
            {
                //the delay for each menu item
                this.options[i].delay = itemDelay;

                //initialize with 0 so it will only look normal when the fadeout phase has ended
                this.options[i].elapsedDelayTime = 0;

                itemDelay -= 0.07f;

                //get current selected option text
                string currentText = this.options[i].text + this.options[i].options[this.options[i].selectedOption];
                /////////////////////////
                totalHeight += this.spriteFont.MeasureString(currentText).Y + 0;                  //distance between options
                this.options[i].textPos.Y = itemHeight;                                           //ypos
                // No gap is added, so rows are exactly one font line height apart.
                itemHeight += this.spriteFont.MeasureString(currentText).Y + 0;

                this.options[i].origin = new Vector2();        //the center point of item text
                // The origin is measured once, from the text shown now. It is not recomputed when
                // the label or choice changes later.
                this.options[i].origin.X = this.spriteFont.MeasureString(currentText).X / 2;
                this.options[i].origin.Y = this.spriteFont.MeasureString(currentText).Y / 2;


                this.options[i].currentScale = 1.0f;
                this.options[i].newScale = 1.0f;
            }


            ////////////icons
            iconsScale = 1.5f;                                              //icons scale
            // 0.07 x 5 = 0.35 seconds, after every row has started moving.
            iconsDelay = 0.07f * (options.Length + 2);            //the delay to hold the icons in before updating the options menu
            elapsedIconsDelay = 0;                                         //elapsed time

            //set the player icons positions
            this.iconsPositions = new Vector2[2];
            iconsCenter = new Vector2(32, 32);
            // Each icon starts one scaled icon width off screen: 32 x 2 x 1.5 = 96 pixels left of
            // 0, or right of the viewport width for the right icon. Y is placed at the destination
            // directly and only X animates.
            this.iconsPositions[0].X = -(iconsCenter.X * 2) * iconsScale;
            this.iconsPositions[0].Y = iconsDestinations[0].Y;

            //the option text follows the icon
            this.playersOptionPos[0] = (this.iconsPositions[0]);

            this.iconsPositions[1].X = graphics.GraphicsDevice.Viewport.Width + (iconsCenter.X * 2) * iconsScale;
            this.iconsPositions[1].Y = iconsDestinations[1].Y;

            //the option text follows the icon
            this.playersOptionPos[1] = (this.iconsPositions[1]);


            //vs pos
            this.vsPos = new Vector2();
            // Midpoint of the final icon destinations, so VS stays fixed while the icons slide in.
            this.vsPos.X = (iconsDestinations[1].X + iconsDestinations[0].X) / 2;
            this.vsPos.Y = (iconsDestinations[1].Y + iconsDestinations[0].Y) / 2;
        }

        //--------------------------------------------------------------
        public void SelectNextItem()
        {
            //increase selectedItem index by one ot the limit
            selectedItemIndex++;
            if (selectedItemIndex == options.Length)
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
                selectedItemIndex = options.Length - 1;
            }
        }

        //--------------------------------------------------------------
        public void SelectNextItemOption()
        {
            options[selectedItemIndex].selectedOption++;
            // Wraps using the current list length: 2 before UpdateFadeIn has run, 10 after.
            if (options[selectedItemIndex].selectedOption == options[selectedItemIndex].options.Length)
            {
                options[selectedItemIndex].selectedOption = 0;
            }
            ////////////////

            if (options[selectedItemIndex].text == "MATCH TYPE")
            {
                // Changing the match type resets the limit row to its second entry, 2 minutes or
                // 300 points. Changing any other row leaves the rest alone.
                if (options[selectedItemIndex].options[options[selectedItemIndex].selectedOption] == " < TIME >")
                {
                    options[1].selectedOption = 1;
                    return;
                }

                if (options[selectedItemIndex].options[options[selectedItemIndex].selectedOption] == " < SCORE >")
                {
                    options[1].selectedOption = 1;
                    return;
                }

            }
        }

        //--------------------------------------------------------------
        public void SelectPreviousItemOption()
        {
            //decreate selectedItem index by one until the minumum
            options[selectedItemIndex].selectedOption--;
            // Same wrap and limit reset as SelectNextItemOption, in the other direction.
            if (options[selectedItemIndex].selectedOption < 0)
            {
                options[selectedItemIndex].selectedOption = options[selectedItemIndex].options.Length - 1;
            }

            ////////////////

            if (options[selectedItemIndex].text == "MATCH TYPE")
            {
                if (options[selectedItemIndex].options[options[selectedItemIndex].selectedOption] == " < TIME >")
                {
                    options[1].selectedOption = 1;
                    return;
                }

                if (options[selectedItemIndex].options[options[selectedItemIndex].selectedOption] == " < SCORE >")
                {
                    options[1].selectedOption = 1;
                    return;
                }
            }
        }

        //--------------------------------------------------------------
        public void SetMatchOptions()
        {
            // Rows 0 and 1 must hold the strings built by UpdateFadeIn. The limit row has no case
            // of its own and is read inside MATCH TYPE.
            for (int i = 0; i < options.Length; i++)
            {
                switch (options[i].text)
                {
                    //this will set the matchtype variables ok
                    case "MATCH TYPE":

                        switch (options[0].options[options[0].selectedOption])
                        {
                            case " < TIME >":
                                //these lines will set the proper time limit for this match variables
                                ENGINE_GLOBALS.currentGameMode = GameModes.TIME_LIMIT;

                                //this will exclude all chars as well as the word "MIN", format " < 2 MIN > "
                                string fixedString = options[1].options[options[1].selectedOption];
                                // " < 3 MIN >" becomes "  3  "; float.Parse accepts the
                                // surrounding spaces, and 3 x 60 gives 180 seconds.
                                fixedString = fixedString.Replace(@"MIN", @"");
                                fixedString = fixedString.Replace(@"<", @"");
                                fixedString = fixedString.Replace(@">", @"");

                                float itemValue = float.Parse(fixedString) * 60;            //minutes in seconds

                                //set the current game time limit
                                ENGINE_GLOBALS.currentTimeLimit = itemValue;
                                break;


                            case " < SCORE >":
                                //these lines will set the proper score limit for this match variables
                                ENGINE_GLOBALS.currentGameMode = GameModes.SCORE_LIMIT;

                                //this will exclude all chars as well as the word "PTS", format " < 1000 PTS > "
                                string fixedString2 = options[1].options[options[1].selectedOption];
                                // " < 500 PTS >" becomes "  500  ", which int.Parse reads as 500.
                                fixedString2 = fixedString2.Replace(@"PTS", @"");
                                fixedString2 = fixedString2.Replace(@"<", @"");
                                fixedString2 = fixedString2.Replace(@">", @"");

                                int itemValue2 = int.Parse(fixedString2);            //points

                                //set the current game score limit
                                ENGINE_GLOBALS.currentScoreLimit = itemValue2;
                                break;
                        }

                        break;

                    case "INFINITE BOOST":

                        //this will give infinite boost to the players
                        if (options[i].options[options[i].selectedOption] == " < ON >")
                        {
                            // Any choice other than ON turns boost off.
                            ENGINE_GLOBALS.infiniteBoost = true;
                        }
                        else
                        {
                            ENGINE_GLOBALS.infiniteBoost = false;
                        }

                        break;


                }
            }
        }
        //--------------------------------------------------------------
        public void UpdateFadeIn(float timeDelta)
        {
            //build the values of the time limit and score limit options accordign to the player selection
            switch (options[0].options[options[0].selectedOption])
            {
                // The limit list is rebuilt on every call with ten entries and selectedOption is
                // kept. The index carries over between the time and score lists, e.g. index 4 is 5
                // MIN or 1000 PTS.
                case " < TIME >":

                    //these lines will set the proper time limit for this match
                    this.options[1].text = @"TIME LIMIT";
                    this.options[1].options = new string[10];

                    //set all the values of the options
                    for (int i = 0; i < options[1].options.Length; i++)
                    {
                        // i + 1 gives 1 to 10 minutes.
                        this.options[1].options[i] = " < " + (i + 1) + " MIN >";
                    }
                    break;

                case " < SCORE >":

                    //these lines will set the proper score limit for this match
                    this.options[1].text = @"SCORE LIMIT";
                    this.options[1].options = new string[10];

                    //set all the values of the options
                    this.options[1].options[0] = " < 100 PTS >";
                    this.options[1].options[1] = " < 300 PTS >";
                    this.options[1].options[2] = " < 500 PTS >";
                    this.options[1].options[3] = " < 800 PTS >";
                    this.options[1].options[4] = " < 1000 PTS >";
                    this.options[1].options[5] = " < 1500 PTS >";
                    this.options[1].options[6] = " < 2000 PTS >";
                    this.options[1].options[7] = " < 3000 PTS >";
                    this.options[1].options[8] = " < 4000 PTS >";
                    this.options[1].options[9] = " < 5000 PTS >";
                    break;
            }

            //the menu icons will change accoridng to the player menu data
            for (int i = 0; i < 2; i++)            //for both players
            {
                // CPU slots always show the join hint; human slots show the vibration toggle that
                // matches padVibrationActive.
                if (ENGINE_GLOBALS.playerIsCpu[i])
                {
                    playersOptionText[i] = "a JOIN";
                }
                else
                {
                    if (ENGINE_GLOBALS.padVibrationActive[i])
                    {
                        playersOptionText[i] = "y DISABLE\n VIBRATION";
                    }
                    else
                    {
                        playersOptionText[i] = "y ENABLE\n VIBRATION";
                    }
                }
            }



            //the icons should be out an option should be shown
            if (elapsedIconsDelay >= iconsDelay)
            {
                //interpolate icons position
                iconsPositions[0].X = MathHelper.Lerp(iconsPositions[0].X, iconsDestinations[0].X, 5.0f * timeDelta);        //left side
                // Lerp closes 5 x timeDelta of the remaining gap per frame, so the icons approach
                // their destinations without reaching them exactly.
                iconsPositions[1].X = MathHelper.Lerp(iconsPositions[1].X, iconsDestinations[1].X, 5.0f * timeDelta);        //right side  

                //update the option text position
                playersOptionPos[0] = iconsPositions[0];        //left
                // Only X follows the icon here; Draw sets Y to 90 pixels below the icon.
                playersOptionPos[1] = iconsPositions[1];        //right

            }
            else
            {
                //measure elapsed time
                elapsedIconsDelay += timeDelta;
            }



            //the menu
            for (int i = 0; i < options.Length; i++)
            {
                // The frame that completes the delay only counts time; movement starts on the next
                // frame.
                if (this.options[i].elapsedDelayTime >= this.options[i].delay)        //the current item delay has passed
                {
                    //control the position of menu items to show it
                    this.options[i].textPos.X = MathHelper.Lerp(this.options[i].textPos.X, position.X, 5.0f * timeDelta);

                }
                else
                {
                    options[i].elapsedDelayTime += timeDelta;
                }

                // Scale lerps toward the target set on the previous frame: 1.0 for the selected
                // row, 0.7 for the others.
                options[i].currentScale = MathHelper.Lerp(options[i].currentScale, options[i].newScale, 10.0f * timeDelta);      //scale given by lerp r

                if (i == selectedItemIndex)
                {
                    options[i].newScale = 1.0f;
                }
                else
                {
                    options[i].newScale = 0.7f;
                }
            }

        }

        //--------------------------------------------------------------
        public void Draw()
        {
            //call sprite batch draw method with correct args
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

            //VARIABLES FOR DRAWING
            Color memberColor;

            ///////////////////////
            //drawing the icons
            Vector2 origin = new Vector2();         //clear
            // CPU slots use cpuImage; humans use their own image, or genericPlayerImage when it is
            // null. iconsCenter is the draw origin, so iconsPositions marks the icon centre.
            for (int i = 0; i < 2; i++)             //for both icons
            {
                //since draw position start at the top left corner of the image, and the icon
                //gotta stay in the center of each side, we must define the center of each image
                if (ENGINE_GLOBALS.playerIsCpu[i])                //if is the cpu
                {
                    spriteBatch.Draw(ENGINE_GLOBALS.cpuImage,
                        iconsPositions[i], null, Color.White, 0, iconsCenter, iconsScale, SpriteEffects.None, 0);
                }
                else                                                //if is a player
                {
                    if (ENGINE_GLOBALS.currentPlayerImage[i] != null)                                 //if the player has an image, draw the icon
                    {

                        spriteBatch.Draw(ENGINE_GLOBALS.currentPlayerImage[i],
                            iconsPositions[i], null, Color.White, 0, iconsCenter, iconsScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(ENGINE_GLOBALS.genericPlayerImage,
                            iconsPositions[i], null, Color.White, 0, iconsCenter, iconsScale, SpriteEffects.None, 0);
                    }

                }

                //////////////
                //player option text
                origin.X = (this.spriteFont.MeasureString(playersOptionText[i]).X / 2);
                origin.Y = (this.spriteFont.MeasureString(playersOptionText[i]).Y / 2);

                // Y follows the icon on every draw, keeping the hint 90 pixels below the icon
                // centre.
                playersOptionPos[i].Y = iconsPositions[i].Y + 90;

                // Drawn at 0.6 scale around its own centre. origin is shared scratch and is
                // measured again for each string.
                spriteBatch.DrawString(this.spriteFont, playersOptionText[i],
                    playersOptionPos[i], Color.White, 0.0f, origin, 0.6f, SpriteEffects.None, 0.0f);

            }

            //vs icon
            origin.X = (this.spriteFont.MeasureString(@"VS").X / 2);
            origin.Y = (this.spriteFont.MeasureString(@"VS").Y / 2);

            spriteBatch.DrawString(this.spriteFont, "VS",
                this.vsPos, Color.DarkViolet, 0.0f, origin, 1f, SpriteEffects.None, 0.0f);
            //////////////////////////
            ////////drawing the options

            for (int i = 0; i < options.Length; i++)      //options
            {
                //draw the menu item text with correct scaling factor and color
                if (i == selectedItemIndex)
                {
                    memberColor = Color.Orange;
                }
                else
                {
                    memberColor = Color.DarkKhaki;
                }

                // Label and choice are joined into one string and centred with the origin measured
                // in Initialize.
                string currentText = this.options[i].text + this.options[i].options[this.options[i].selectedOption];

                spriteBatch.DrawString(this.spriteFont, currentText, this.options[i].textPos,
                    memberColor, 0.0f, options[i].origin, options[i].currentScale, SpriteEffects.None, 0.0f);
            }

            spriteBatch.End();

        }

        //--------------------------------------------------------------
        public struct MATCH_MENU_OPTION
        {
            public Vector2 textPos;                       //option text properties at the 1st options menu
            public Vector2 origin;
            public float currentScale;
            public float newScale;

            public string text;
            public float delay;
            public float elapsedDelayTime;

            ////////////////////////
            public string[] options;               //extra options for this menu
            /// <summary>
            /// Index into options. Initialize sets it, and the select methods wrap it to stay
            /// within 0 and options.Length - 1.
            /// </summary>
            public int selectedOption;                    //current selected option
        }

        //--------------------------------------------------------------
    }
}
