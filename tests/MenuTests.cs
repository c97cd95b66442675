/*
 * Drives engineMain frame by frame through its menus, from the black start screen and the title to
 * the main, how-to-play, credits, high-score, match, table-select and difficulty menus. It presses
 * buttons on the pads and reads back the text drawn for the menu on show. The GameDriver helpers
 * are imported statically; they start the game, step it by frames and presses, and collect the
 * drawn text in Screen. The last tests call the match menu and the record storage directly.
 * Membership in the "game state" xUnit collection keeps these tests from running in parallel with
 * other classes in that collection, and Dispose resets the shared state after each test.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNA_SIMPLE_ENGINE;
using Xunit;
using static SpacePong.Tests.GameDriver;
using Menu = XNA_SIMPLE_ENGINE.engineMain.MenuTypes;

namespace SpacePong.Tests
{
    /// <summary>
    /// The menus, from the start to the difficulty menu, driven frame by frame through engineMain with the pads,
    /// then the rules they rest on: the match options, the records saved and loaded.
    /// </summary>
    [Collection("game state")]
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// The five main-menu items in the order the selection moves through them. Several tests
        /// check that a menu has closed by finding this text at the end of what is shown.
        /// </summary>
        const string MainMenuItems = "PLAY | HOW TO PLAY | HIGHSCORES | CREDITS | EXIT";

        public void Dispose()
        {
            Cleanup();
        }

        // the texts of the menu on show: the surface engineMain draws its current menu on ("" if it shows none)
        static string Shown(engineMain game)
        {
            // Shown expects Screen to join the groups drawn on each render target with " || ",
            // each group led by its target's CreationNumber and ": ". For a current target
            // numbered 3, the group "3: PLAY | ..." yields "PLAY | ...".
            string label = game.currentMenuRenderTarget.CreationNumber + ": ";
            foreach (string group in Screen.Split(" || "))
                if (group.StartsWith(label))
                    return group.Substring(label.Length);
            return "";
        }

        static void Hold(engineMain game, Buttons button, int frames)
        {
            // Unlike Press, the button stays down for the given number of frames, and the pad is
            // put back at rest without running another frame.
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button));
            Frames(game, frames);
            GamePad.SetState(PlayerIndex.One, AtRest);
        }

        // ------------------------------------------------------------ 1. start

        [Fact]
        public void Start_BlackScreenThenTitle_MainMenuAfterTwoAndAHalfSecondsOrOnA()
        {
            engineMain game = Start();
            Assert.Equal(Menu.BLACK_SCREEN, game.currentMenu);
            Assert.Equal("", Shown(game));
            // 18 frames make 0.3 s, so the game runs at 60 frames a second, which every frame
            // count below assumes.
            StepUntil(game, () => game.currentMenu == Menu.TITLE_SCREEN, 18 + 15); // 0.3 s, then the fade
            Assert.Equal(Menu.TITLE_SCREEN, game.currentMenu);

            // The title has not started fading after 145 frames but has after 155, so its wait
            // ends between 2.4 and 2.6 s.
            Frames(game, 145);
            Assert.False(game.menuFadeAnimation); // still the title after 2.4 s
            Frames(game, 10);
            Assert.True(game.menuFadeAnimation);
            Assert.Equal(Menu.MAIN_MENU, game.nextMenu);
            Settle(game);
            Assert.Equal(Menu.MAIN_MENU, game.currentMenu);
            Assert.EndsWith(MainMenuItems, Shown(game));

            // A fresh game checks the other way out: A on the title starts the same fade before
            // the wait is over.
            game = Start();
            StepUntil(game, () => game.currentMenu == Menu.TITLE_SCREEN && !game.menuFadeAnimation);
            Frames(game, 30);
            Press(game, Buttons.A);
            Assert.True(game.menuFadeAnimation);
            Assert.Equal(Menu.MAIN_MENU, game.nextMenu);
        }

        [Fact]
        public void Start_WithMultiThreadingTheGameIsBuilt_WithoutBloomTheMenusShow()
        {
            try
            {
                // Building engineMain with multi-threading on must not throw. The setting is
                // turned off again before MainMenu builds the game used below.
                ENGINE_GLOBALS.gameSettings.multiThreading = true;
                new engineMain();
                ENGINE_GLOBALS.gameSettings.multiThreading = false;

                ENGINE_GLOBALS.gameSettings.bloom = false;
                engineMain game = MainMenu();
                Assert.Equal("MenuEffect", game.menuEffect.CurrentTechnique.Name); // the menus fade through the named technique
            }
            finally
            {
                // These settings are global to all tests, so they go back to false and true even
                // when an assert fails.
                ENGINE_GLOBALS.gameSettings.multiThreading = false;
                ENGINE_GLOBALS.gameSettings.bloom = true;
            }
        }

        // ------------------------------------------------------------ 2. main menu

        [Fact]
        public void MainMenu_YTurnsMusicOffAndOn_BInTrialShowsInvalidProfile_MovesWrapAndExitEnds()
        {
            engineMain game = MainMenu();
            Assert.Equal("y DISABLE MUSIC | b BUY THE FULL VERSION | " + MainMenuItems, Shown(game));

            // Y flips the label between DISABLE and ENABLE and the music volume between 0 and 1.
            Press(game, Buttons.Y);
            Assert.StartsWith("y ENABLE MUSIC |", Shown(game));
            Assert.Equal(0f, World(game).gameAudio.GetMusicVolume());
            Press(game, Buttons.Y);
            Assert.StartsWith("y DISABLE MUSIC |", Shown(game));
            Assert.Equal(1f, World(game).gameAudio.GetMusicVolume());

            Press(game, Buttons.B); // nobody signed in: no profile may buy
            Assert.Contains("| INVALID PROFILE |", Shown(game));
            // The INVALID PROFILE notice takes the place of the buy item for about 0.7 s, 45
            // frames, and the item comes back afterwards.
            Frames(game, 45); // shown 0.7 s
            Assert.Contains("| b BUY THE FULL VERSION |", Shown(game));
            Assert.False(game.IsExiting);

            // Down from PLAY selects item 1. Two ups go back to PLAY and then wrap to EXIT, the
            // last item, where A ends the game.
            Press(game, Buttons.DPadDown);
            Assert.Equal(1, game.mainMenu.selectedItemIndex);
            Press(game, Buttons.DPadUp);
            Press(game, Buttons.DPadUp);
            Assert.Equal("EXIT", game.mainMenu.items[game.mainMenu.selectedItemIndex].text);
            Press(game, Buttons.A);
            Assert.True(game.IsExiting);
        }

        // ------------------------------------------------------------ 3. how to play, 4. credits

        [Fact]
        public void HowToPlay_OpensAtTheTop_ScrollsWithinThePage_BGoesBack()
        {
            engineMain game = MainMenu();
            Choose(game, 1);
            Assert.StartsWith("BASIC RULES: HIT THE BALL AS HARD AS YOU CAN", Shown(game));
            Assert.Contains("MATCH TYPES: TIME LIMIT:", Shown(game));
            Assert.Equal(0, game.howToPlayMenu.page.Y);

            // Ten frames of down scroll the page to -50, at 5 units a frame, and each description
            // moves with it: the first, drawn at 30, ends at -20. Twenty frames up at that rate
            // would pass the top, yet Y stops at 0.
            Hold(game, Buttons.DPadDown, 10);
            Assert.Equal(-50, game.howToPlayMenu.page.Y);
            Assert.Equal(30 - 50, game.howToPlayMenu.descriptions[0].currentPos.Y);
            Hold(game, Buttons.DPadUp, 20);
            Assert.Equal(0, game.howToPlayMenu.page.Y);

            Press(game, Buttons.B);
            Settle(game);
            Assert.EndsWith(MainMenuItems, Shown(game));
        }

        [Fact]
        public void Credits_OpenAndBGoesBack()
        {
            engineMain game = MainMenu();
            Choose(game, 3);
            Assert.Equal("DEVELOPED BY JOHN EXAMPLE JANE SAMPLEPERSON | b BACK", Shown(game));

            Press(game, Buttons.B);
            Settle(game);
            Assert.EndsWith(MainMenuItems, Shown(game));
        }

        // ------------------------------------------------------------ 5. high scores

        [Fact]
        public void Highscores_SelectStorageDevice_ListSavedRecords_BGoesBack()
        {
            engineMain game = MainMenu();
            // A record is saved with a device. Then the device, the loaded flag and the in-memory
            // records are cleared, so opening the menu has to select a device and load the file
            // again.
            ENGINE_GLOBALS.storageDevice = new StorageDevice();
            ENGINE_GLOBALS.highScoresData.recordData[0] = new RECORD_DATA { playerName = "ACE", score = 900 };
            ENGINE_GLOBALS.SaveHighScoresData();
            // as the records are before the storage device is selected
            ENGINE_GLOBALS.storageDevice = null;
            ENGINE_GLOBALS.highscoresLoaded = false;
            ENGINE_GLOBALS.highScoresData = ENGINE_GLOBALS.DefaultHighScoresData();

            Choose(game, 2);
            Settle(game); // the selector completes a frame after the choice, then the fade starts
            Assert.Equal(Menu.HIGHSCORES_MENU, game.currentMenu);
            Assert.NotNull(ENGINE_GLOBALS.storageDevice);
            // Ten slots are listed: the saved ACE record and nine EMPTY ones.
            Assert.Equal("ACE: 900 | EMPTY | EMPTY | EMPTY | EMPTY | EMPTY | EMPTY | EMPTY | EMPTY | EMPTY | b BACK", Shown(game));
            // A record saved without a picture is drawn with the shared generic image itself.
            Assert.Same(ENGINE_GLOBALS.genericPlayerImage, ENGINE_GLOBALS.highScoresData.recordData[0].playerTexture);

            Press(game, Buttons.B);
            Settle(game);
            Assert.EndsWith(MainMenuItems, Shown(game));
        }

        // ------------------------------------------------------------ 6. match menu

        [Fact]
        public void MatchMenu_TypeLimitAndBoostChangeOnScreen_ANextSetsThem()
        {
            engineMain game = MainMenu();
            Choose(game, 0);
            // These are the defaults: a TIME match, a 2-minute limit and infinite boost on. The
            // second player is the CPU, so its side offers "a JOIN".
            Assert.Equal("b BACK a NEXT | y DISABLE VIBRATION | a JOIN | VS | MATCH TYPE < TIME > | TIME LIMIT < 2 MIN > | INFINITE BOOST < ON >", Shown(game));

            // Changing the type to SCORE replaces the limit row with score limits, starting at 300
            // points. Down and right then step the limit to 500, and down and left turn boost off.
            Press(game, Buttons.DPadRight);
            Assert.EndsWith("MATCH TYPE < SCORE > | SCORE LIMIT < 300 PTS > | INFINITE BOOST < ON >", Shown(game));
            Press(game, Buttons.DPadDown);
            Press(game, Buttons.DPadRight);
            Assert.Contains("| SCORE LIMIT < 500 PTS > |", Shown(game));
            Press(game, Buttons.DPadDown);
            Press(game, Buttons.DPadLeft);
            Assert.EndsWith("| INFINITE BOOST < OFF >", Shown(game));

            Press(game, Buttons.A);
            Assert.Equal(GameModes.SCORE_LIMIT, ENGINE_GLOBALS.currentGameMode);
            Assert.Equal(500, ENGINE_GLOBALS.currentScoreLimit);
            Assert.False(ENGINE_GLOBALS.infiniteBoost);
            Settle(game);
            Assert.Equal(Menu.TABLE_SELECT_MENU, game.currentMenu);
        }

        [Fact]
        public void MatchMenu_SecondPadJoinsWithA_YTogglesEachPadsVibration_BGoesBack()
        {
            engineMain game = MainMenu();
            Choose(game, 0);
            Assert.True(ENGINE_GLOBALS.playerIsCpu[1]);

            // Player two's A makes the second slot human and binds it to pad two, and its label
            // switches from JOIN to a vibration toggle.
            Press(game, PlayerIndex.Two, Buttons.A);
            Assert.False(ENGINE_GLOBALS.playerIsCpu[1]);
            Assert.Equal(PlayerIndex.Two, ENGINE_GLOBALS.playerIndex[1]);
            Assert.StartsWith("b BACK a NEXT | y DISABLE VIBRATION | y DISABLE VIBRATION | VS", Shown(game));
            Assert.DoesNotContain("a JOIN", Shown(game));
            Assert.Equal(Menu.MATCH_MENU, game.currentMenu); // the second pad's A is not the leader's NEXT

            // Each pad's Y toggles its own entry in padVibrationActive and its own label. Player
            // one's second Y turns its entry back on.
            Press(game, Buttons.Y);
            Assert.StartsWith("b BACK a NEXT | y ENABLE VIBRATION | y DISABLE VIBRATION |", Shown(game));
            Press(game, PlayerIndex.Two, Buttons.Y);
            Assert.StartsWith("b BACK a NEXT | y ENABLE VIBRATION | y ENABLE VIBRATION |", Shown(game));
            Assert.Equal(new[] { false, false }, ENGINE_GLOBALS.padVibrationActive);
            Press(game, Buttons.Y);
            Assert.True(ENGINE_GLOBALS.padVibrationActive[0]);

            Press(game, Buttons.B);
            Settle(game);
            Assert.EndsWith(MainMenuItems, Shown(game));
        }

        // ------------------------------------------------------------ 7. table select

        [Fact]
        public void TableSelect_TrialShowsTheNoticeAndKeepsTheTable_FullVersionSwapsTablesBothWays()
        {
            engineMain game = TableSelect();
            // In trial the notice replaces the table arrows, and right leaves table 0 selected.
            Assert.Equal("THIS IS A TRIAL VERSION | PLEASE BUY THE FULL GAME TO SWAP TABLE AND SAVE HIGHSCORES | b BACK a NEXT", Shown(game));
            Press(game, Buttons.DPadRight);
            Assert.Equal(0, World(game).currentFloor);

            game = TableSelect();
            Guide.SetTrialModeForTests(false); // the full version (Start sets the trial)
            Frames(game, 30);
            Assert.Equal("% | % | b BACK a NEXT", Shown(game)); // the arrows around the preview
            Assert.InRange(game.tableSelectMenu.floorRectangle.Y, 260, 270); // the preview slid down into place (y 270)
            Assert.Equal(0, World(game).currentFloor);
            // With two tables, right from 0 gives 1, right again wraps to 0, and left from 0 wraps
            // back to 1.
            Press(game, Buttons.DPadRight);
            Assert.Equal(1, World(game).currentFloor);
            Press(game, Buttons.DPadRight);
            Assert.Equal(0, World(game).currentFloor); // two tables: wraps
            Press(game, Buttons.DPadLeft);
            Assert.Equal(1, World(game).currentFloor);

            Press(game, Buttons.B);
            Settle(game);
            Assert.Equal(Menu.MATCH_MENU, game.currentMenu);
            Assert.Contains("| MATCH TYPE < TIME > |", Shown(game));
        }

        // ------------------------------------------------------------ 8. difficulty

        [Theory]
        [InlineData(Buttons.DPadUp, Difficulty.EASY)]
        [InlineData(Buttons.None, Difficulty.MEDIUM)]
        [InlineData(Buttons.DPadDown, Difficulty.HARD)]
        public void Difficulty_ChoiceSetsTheLevelAndStartsTheMatchIntro(Buttons move, Difficulty level)
        {
            engineMain game = TableSelect();
            Choose(game, 0);
            // The hardest level is labelled CHALLENGING on screen but stored as Difficulty.HARD.
            // MEDIUM is selected on opening, so pressing A with no move picks it.
            Assert.Equal("b BACK a PLAY | EASY | MEDIUM | CHALLENGING", Shown(game));

            // An out-of-range value is stored first, so the assert can only pass if the choice
            // wrote the level.
            ENGINE_GLOBALS.difficultyLevel = (Difficulty)(-1);
            if (move != Buttons.None)
                Press(game, move);
            Press(game, Buttons.A);
            Assert.Equal(level, ENGINE_GLOBALS.difficultyLevel);
            Assert.Equal(engineMain.GameState.GAME_WORLD, game.currentState);
            Assert.Equal(WorldStates.INTRO, World(game).currentState);
            Assert.Contains("VS | 3", Screen);
        }

        [Fact]
        public void Difficulty_TwoHumansSkipIt_APlayStartsTheMatch()
        {
            // With both pads human there is no CPU level to choose, so table select offers PLAY
            // and A starts the match at INTRO.
            engineMain game = TableSelect(secondPadJoins: true);
            Assert.EndsWith("b BACK a PLAY", Shown(game));

            Press(game, Buttons.A);
            Assert.Equal(engineMain.GameState.GAME_WORLD, game.currentState);
            Assert.Equal(WorldStates.INTRO, World(game).currentState);
            Assert.False(ENGINE_GLOBALS.playerIsCpu[1]);
        }

        // ------------------------------------------------------------ the rules

        [Fact]
        public void MatchOptions_TimeLimitInSeconds_ScoreLimitInPoints_BoostOnOrOff()
        {
            MATCH_MENU menu = Start().matchMenu;
            // The option rows are 0 match type, 1 limit and 2 boost. The fade-in frame builds the
            // limit list for the current type, so it has to run before options[1] is set.
            menu.UpdateFadeIn(1f / 60f); // builds the time limits of the default type, TIME
            menu.options[1].selectedOption = 2;
            menu.options[2].selectedOption = 0;
            menu.SetMatchOptions();
            Assert.Equal(GameModes.TIME_LIMIT, ENGINE_GLOBALS.currentGameMode);
            // Time limits are stored in seconds: entry 2 of the TIME list is 180. Boost entry 0
            // means on.
            Assert.Equal(180f, ENGINE_GLOBALS.currentTimeLimit);
            Assert.True(ENGINE_GLOBALS.infiniteBoost);

            menu.selectedItemIndex = 0;
            // Moving item 0 to its next option switches the type to SCORE. In the rebuilt list,
            // entry 3 is 800 points, and boost entry 1 means off.
            menu.SelectNextItemOption();
            menu.UpdateFadeIn(1f / 60f); // builds the score limits
            menu.options[1].selectedOption = 3;
            menu.options[2].selectedOption = 1;
            menu.SetMatchOptions();
            Assert.Equal(GameModes.SCORE_LIMIT, ENGINE_GLOBALS.currentGameMode);
            Assert.Equal(800, ENGINE_GLOBALS.currentScoreLimit);
            Assert.False(ENGINE_GLOBALS.infiniteBoost);
        }

        [Fact]
        public void Records_SavedAndLoadedBack_PictureRebuiltAtItsSize_GenericImageWithoutPicture()
        {
            GraphicsDeviceManager graphics = Device();
            ResetState();
            Texture2D generic = ENGINE_GLOBALS.genericPlayerImage;
            // A new 64 by 64 image replaces the generic one, so the identity check below can only
            // match the image this test set. The finally puts the old one back.
            ENGINE_GLOBALS.genericPlayerImage = new Texture2D(graphics.GraphicsDevice, 64, 64);
            try
            {
                Texture2D picture = new Texture2D(graphics.GraphicsDevice, 8, 4);
                Color[] pixels = new Color[32];
                // The 8 by 4 picture has 32 pixels. One orange pixel at index 5 among default ones
                // lets the compare catch a shifted rebuild.
                pixels[5] = Color.Orange;
                picture.SetData(pixels);
                RECORD_DATA record = new RECORD_DATA { playerName = "ACE", score = 1200 };
                record.SetPicture(picture);
                ENGINE_GLOBALS.highScoresData.recordData[0] = record;
                ENGINE_GLOBALS.storageDevice = new StorageDevice();
                ENGINE_GLOBALS.SaveHighScoresData();

                // Memory is reset to defaults before loading, so the ACE record can only come from
                // the saved file.
                ENGINE_GLOBALS.highScoresData = ENGINE_GLOBALS.DefaultHighScoresData();
                ENGINE_GLOBALS.LoadHighScoresData();
                Assert.True(ENGINE_GLOBALS.highscoresLoaded);
                RECORD_DATA[] loaded = ENGINE_GLOBALS.highScoresData.recordData;
                Assert.Equal(("ACE", 1200), (loaded[0].playerName, loaded[0].score));
                Assert.Equal(("EMPTY", 0), (loaded[1].playerName, loaded[1].score));

                // BuildPlayerTexture recreates the picture at its saved size, 8 by 4, with the
                // same pixels. A record without a picture gets the generic image instance instead.
                loaded[0].BuildPlayerTexture(ref graphics);
                Assert.Equal((8, 4), (loaded[0].playerTexture.Width, loaded[0].playerTexture.Height));
                Color[] back = new Color[32];
                loaded[0].playerTexture.GetData(back);
                Assert.Equal(pixels, back);
                loaded[1].BuildPlayerTexture(ref graphics);
                Assert.Same(ENGINE_GLOBALS.genericPlayerImage, loaded[1].playerTexture);
            }
            finally
            {
                ENGINE_GLOBALS.genericPlayerImage = generic;
            }
        }

        [Fact]
        public void Records_NothingSavedOrNoDevice_TenEmptyRecords()
        {
            ResetState();
            // A device with nothing saved and no device at all must both give recordsCount fresh
            // EMPTY records, dropping the OLD entry placed in slot 3 before loading.
            foreach (StorageDevice device in new[] { new StorageDevice(), null })
            {
                ENGINE_GLOBALS.storageDevice = device;
                ENGINE_GLOBALS.highScoresData.recordData[3] = new RECORD_DATA { playerName = "OLD", score = 50 };
                ENGINE_GLOBALS.LoadHighScoresData();
                Assert.Equal(ENGINE_GLOBALS.recordsCount, ENGINE_GLOBALS.highScoresData.recordData.Length);
                Assert.All(ENGINE_GLOBALS.highScoresData.recordData, r => Assert.Equal(("EMPTY", 0), (r.playerName, r.score)));
            }
        }
    }
}
