/*
 * Drives a GAME_WORLD frame by frame through GameDriver to test the pause menu, the end of a match
 * and the final menu. Press holds player one's pad for one update and releases it for the next.
 * Moves turns a string of d-pad letters into presses, and Screen draws the in-game screen and
 * returns its text. WinMatch forces a score-limit win and records each gui state change until the
 * name entry or the final menu appears. xUnit builds a new instance for each test and calls
 * Dispose after it, so GameDriver.Cleanup resets the global state between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNA_SIMPLE_ENGINE;
using Xunit;

namespace SpacePong.Tests
{
    /// <summary>The pause menu and the match end: winner, name entry, records, final menu.</summary>
    public class MatchEndTests : IDisposable
    {
        // the trial mode, the signed-in gamers, the storage and the victories go back as a new run finds them
        public void Dispose()
        {
            GameDriver.Cleanup();
        }

        // ---------------------------------------------------------------- helpers

        // player one's pad holds the buttons for one Update, then rests for one Update
        static void Press(GAME_WORLD world, params Buttons[] buttons)
        {
            // The pad reads as pressed for one update and at rest for the next, so two Press calls
            // in a row are two separate presses with a release between them.
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
            GameDriver.Update(world, 1);
            GamePad.SetState(PlayerIndex.One, GameDriver.AtRest);
            GameDriver.Update(world, 1);
        }

        // U D L R: the d-pad, one press each
        static void Moves(GAME_WORLD world, string moves)
        {
            // Only U, D and L are tested for; R and any other character press right.
            foreach (char move in moves)
                Press(world, move == 'U' ? Buttons.DPadUp : move == 'D' ? Buttons.DPadDown : move == 'L' ? Buttons.DPadLeft : Buttons.DPadRight);
        }

        // the in-game screen as the program draws it this frame
        static string Screen(GAME_WORLD world)
        {
            // The device manager is read from GAME_WORLD's field named "graphics", so renaming
            // that field breaks every screen check.
            GraphicsDeviceManager graphics = GameDriver.Field<GraphicsDeviceManager>(world, "graphics");
            world.DrawIngameScreenContent(ref graphics);
            // Present ends the frame before the text GameDriver collected from it is read.
            graphics.GraphicsDevice.Present();
            return GameDriver.Screen;
        }

        static string RecordsFile
        {
            // The records file sits under the storage root, inside the container folder, with both
            // names taken from ENGINE_GLOBALS. The match-end test checks that no file exists
            // before a name is entered.
            get { return Path.Combine(StorageDevice.RootDirectory, ENGINE_GLOBALS.storageContainerName, ENGINE_GLOBALS.highScoresFileName); }
        }

        // a match against the CPU, running, with player one holding a score
        static GAME_WORLD Playing(bool trial)
        {
            GAME_WORLD world = GameDriver.NewWorld(true);
            // Trial mode is set after the world is built but before InitializeMatch. The score of
            // 5 lets a test tell a resumed match, which keeps it, from a restarted one, which goes
            // back to 0.
            Guide.SetTrialModeForTests(trial);
            world.InitializeMatch(false);
            world.players[0].player.score = 5;
            return world;
        }

        // a SCORE_LIMIT match won with the score: the gui states met until the name entry or the final menu
        static List<IngameScreenGuiTypes> WinMatch(GAME_WORLD world, int winner, int score, out string winnerScreen)
        {
            ENGINE_GLOBALS.currentGameMode = GameModes.SCORE_LIMIT;
            ENGINE_GLOBALS.currentScoreLimit = 100;
            world.InitializeMatch(false);
            // A score of 150 or 200 passes the limit of 100, so the single update that follows
            // puts the world in MATCH_ENDING.
            world.players[winner].player.score = score;
            GameDriver.Update(world, 1);
            Assert.Equal(WorldStates.MATCH_ENDING, world.currentState);

            List<IngameScreenGuiTypes> seen = new List<IngameScreenGuiTypes> { world.ingameScreenGui.currentGui };
            winnerScreen = null;
            // Only changes are recorded, so the list is the order of distinct gui states. The 600
            // frames bound the wait, and the caller's asserts fail if neither INSERT_NAME_GUI nor
            // FINAL_GUI arrived in time.
            for (int frame = 0; frame < 600 && seen.Last() != IngameScreenGuiTypes.INSERT_NAME_GUI && seen.Last() != IngameScreenGuiTypes.FINAL_GUI; frame++)
            {
                GameDriver.Update(world, 1);
                if (world.ingameScreenGui.currentGui != seen.Last())
                    seen.Add(world.ingameScreenGui.currentGui);
                // The winner text is captured on the first frame in which WINNER_GUI is current,
                // before it fades out.
                if (winnerScreen == null && seen.Last() == IngameScreenGuiTypes.WINNER_GUI)
                    winnerScreen = Screen(world);
            }
            return seen;
        }

        // ---------------------------------------------------------------- pause menu

        [Theory]
        [InlineData("", true, WorldStates.INGAME, 0, 5)]        // RESUME
        [InlineData("D", true, WorldStates.INTRO, 0, 0)]        // RESTART MATCH
        [InlineData("DD", false, WorldStates.INTRO, 1, 0)]      // SWAP TABLE, full version: the next table, restarted
        [InlineData("DD", true, WorldStates.PAUSED, 0, 5)]      // SWAP TABLE, trial: nothing
        [InlineData("U", true, WorldStates.TERMINATED, 0, 5)]   // QUIT (up from RESUME wraps to it)
        public void PauseMenu_StartOpensIt_AChoosesTheItem(string moves, bool trial, WorldStates expected, int table, int score)
        {
            GAME_WORLD world = Playing(trial);
            Press(world, Buttons.Start);
            Assert.Equal(WorldStates.PAUSED, world.currentState);
            Assert.Equal(IngameScreenGuiTypes.PAUSE_GUI, world.ingameScreenGui.currentGui);
            Assert.Contains("PAUSE | RESUME | RESTART MATCH | SWAP TABLE | QUIT", Screen(world));

            Moves(world, moves);
            Press(world, Buttons.A);

            // Score 5 means the match went on, and 0 means it restarted through INTRO. Only a swap
            // in the full version also moves currentFloor to 1.
            Assert.Equal(expected, world.currentState);
            Assert.Equal(table, world.currentFloor);
            Assert.Equal(score, world.players[0].player.score);
        }

        [Theory]
        [InlineData(Buttons.Start)]
        [InlineData(Buttons.B)]
        public void PauseMenu_StartOrB_Resumes(Buttons button)
        {
            GAME_WORLD world = Playing(true);
            Press(world, Buttons.Start);
            Moves(world, "DD");
            // The cursor is left on SWAP TABLE, so Start and B are shown to resume whatever item
            // is selected.
            Press(world, button);

            Assert.Equal(WorldStates.INGAME, world.currentState);
            Assert.Equal(IngameScreenGuiTypes.INGAME_GUI, world.ingameScreenGui.currentGui);
            Assert.Equal(5, world.players[0].player.score);
        }

        [Fact]
        public void PauseMenu_Quit_EngineReturnsToTheMainMenu()
        {
            // Follows the same path through engineMain itself: quitting ends the world, and the
            // engine returns to its main menu rather than to the table or difficulty menu it came
            // from.
            engineMain game = GameDriver.TableSelect();
            GameDriver.Choose(game, 0);             // the difficulty: MEDIUM
            GameDriver.Press(game, Buttons.A);
            Assert.Equal(engineMain.GameState.GAME_WORLD, game.currentState);
            GAME_WORLD world = GameDriver.World(game);
            GameDriver.StepUntil(game, () => world.currentState == WorldStates.INGAME);

            GameDriver.Press(game, Buttons.Start);
            Assert.Contains("PAUSE | RESUME", GameDriver.Screen);
            GameDriver.Press(game, Buttons.DPadUp);
            GameDriver.Press(game, Buttons.A);

            Assert.Equal(WorldStates.TERMINATED, world.currentState);
            Assert.Equal(engineMain.GameState.GAME_MENU, game.currentState);
            Assert.Equal(engineMain.MenuTypes.MAIN_MENU, game.currentMenu);
            Assert.Contains("PLAY | HOW TO PLAY | HIGHSCORES | CREDITS | EXIT", GameDriver.Screen);
        }

        // ---------------------------------------------------------------- match end

        [Theory]
        [InlineData(false, true, 0, true)]     // full version, storage, human winner: the name entry
        [InlineData(true, true, 0, false)]     // trial: no record
        [InlineData(false, false, 0, false)]   // no storage device
        [InlineData(false, true, 1, false)]    // the CPU won
        public void MatchEnd_WinnerShown_ThenNameEntryOnlyForARecordThatCanBeSaved(bool trial, bool storage, int winner, bool nameEntry)
        {
            GAME_WORLD world = GameDriver.NewWorld(true);
            Guide.SetTrialModeForTests(trial);
            if (storage)
                ENGINE_GLOBALS.storageDevice = new StorageDevice();

            string winnerScreen;
            List<IngameScreenGuiTypes> seen = WinMatch(world, winner, 150, out winnerScreen);

            // Four states are always seen. The last is the name entry only when the full version,
            // a storage device and a human winner all hold, as in the first row.
            Assert.Equal(new[] { IngameScreenGuiTypes.TRANSITION_TO_WINNER_GUI, IngameScreenGuiTypes.WINNER_GUI, IngameScreenGuiTypes.FADE_OUT_WINNER_GUI,
                nameEntry ? IngameScreenGuiTypes.INSERT_NAME_GUI : IngameScreenGuiTypes.FINAL_GUI }, seen);
            // Without a signed-in gamer, player one is shown as PLAYER 1; a CPU winner shows
            // ENGINE_GLOBALS.currentCpuName.
            string name = winner == 0 ? "PLAYER 1" : ENGINE_GLOBALS.currentCpuName;
            Assert.Contains("WINNER | " + name + " | SCORE 150 | BEST COMBO x0 | VICTORIES 1", winnerScreen);
            // The winner's slot in playersVictories goes from 0 to 1, and Cleanup in Dispose puts
            // the victories back for the next test.
            Assert.Equal(winner == 0 ? new[] { 1, 0 } : new[] { 0, 1 }, ENGINE_GLOBALS.playersVictories);
            Assert.Contains(nameEntry ? "NEW HIGHSCORE!" : "RETRY | SWAP TABLE | QUIT", Screen(world));
            // Nothing is saved at the match end itself: no records file exists and the first
            // record is still empty.
            Assert.False(File.Exists(RecordsFile));
            Assert.Equal(0, ENGINE_GLOBALS.highScoresData.recordData[0].score);
        }

        [Fact]
        public void NameEntry_LettersEdited_RecordInsertedAtItsPlaceSavedWithThePicture()
        {
            GAME_WORLD world = GameDriver.NewWorld(true);
            Guide.SetTrialModeForTests(false);
            ENGINE_GLOBALS.storageDevice = new StorageDevice();
            SignedInGamer gamer = SignedInGamer.SignInForTests(PlayerIndex.One, "TAG");
            Texture2D picture = gamer.EndGetProfile(gamer.BeginGetProfile(null, null)).GamerPicture;
            // Colours are built from each pixel's index, so a reordered or truncated picture would
            // fail the compare after loading.
            Color[] pixels = Enumerable.Range(0, picture.Width * picture.Height).Select(i => new Color(i % 256, i / 256, 7)).ToArray();
            picture.SetData(pixels);

            // three records already saved
            ENGINE_GLOBALS.highScoresData = ENGINE_GLOBALS.DefaultHighScoresData();
            string[] names = { "AAA", "BBB", "CCC" };
            int[] scores = { 500, 300, 100 };
            for (int i = 0; i < 3; i++)
            {
                ENGINE_GLOBALS.highScoresData.recordData[i].playerName = names[i];
                ENGINE_GLOBALS.highScoresData.recordData[i].score = scores[i];
            }
            ENGINE_GLOBALS.SaveHighScoresData();
            // The file keeps the three records while memory is reset to defaults. The final order
            // AAA, BBB, UBF, CCC then shows that the new record was placed among the saved ones.
            ENGINE_GLOBALS.highScoresData = ENGINE_GLOBALS.DefaultHighScoresData();

            string winnerScreen;
            Assert.Equal(IngameScreenGuiTypes.INSERT_NAME_GUI, WinMatch(world, 0, 200, out winnerScreen).Last());
            // The signed-in gamer's tag replaces PLAYER 1 as the winner's name, and it is also the
            // name the entry starts from.
            Assert.Contains("WINNER | TAG |", winnerScreen);
            Assert.Contains("NEW HIGHSCORE! | ENTER YOUR NAME | TAG", Screen(world));

            Moves(world, "URRDLU");   // T->U, right twice, G->F, left, A->B
            Assert.Contains("ENTER YOUR NAME | UBF", Screen(world));
            Press(world, Buttons.A);

            Assert.Equal(IngameScreenGuiTypes.SHOWING_RECORD_PLACE, world.ingameScreenGui.currentGui);
            // 200 falls between BBB's 300 and CCC's 100, which gives place 3.
            Assert.Contains("NEW RECORD! | UBF 200 | PLACE 3", Screen(world));

            // Reloading from the file shows the record was saved and not only kept in memory. CCC
            // has moved down to fourth, and the fifth slot is still the default EMPTY 0.
            ENGINE_GLOBALS.LoadHighScoresData();
            RECORD_DATA[] records = ENGINE_GLOBALS.highScoresData.recordData;
            Assert.Equal(new[] { "AAA 500", "BBB 300", "UBF 200", "CCC 100", "EMPTY 0" },
                records.Take(5).Select(r => r.playerName + " " + r.score));
            // The gamer picture's pixels are stored with the record.
            Assert.Equal(pixels, records[2].pictureData);

            Press(world, Buttons.A);
            Assert.Equal(IngameScreenGuiTypes.FINAL_GUI, world.ingameScreenGui.currentGui);
        }

        // ---------------------------------------------------------------- final menu

        [Theory]
        [InlineData("", true, WorldStates.INTRO, 0)]          // RETRY
        [InlineData("D", false, WorldStates.INTRO, 1)]        // SWAP TABLE, full version: the next table, restarted
        [InlineData("D", true, WorldStates.MATCH_ENDING, 0)]  // SWAP TABLE, trial: nothing
        [InlineData("U", true, WorldStates.TERMINATED, 0)]    // QUIT (up from RETRY wraps to it)
        public void FinalMenu_AChoosesTheItem(string moves, bool trial, WorldStates expected, int table)
        {
            // The CPU wins in every row, so no name entry comes and the final menu follows the
            // winner screen even in the full version.
            GAME_WORLD world = GameDriver.NewWorld(true);
            Guide.SetTrialModeForTests(trial);
            string winnerScreen;
            Assert.Equal(IngameScreenGuiTypes.FINAL_GUI, WinMatch(world, 1, 150, out winnerScreen).Last());

            Moves(world, moves);
            Press(world, Buttons.A);

            Assert.Equal(expected, world.currentState);
            Assert.Equal(table, world.currentFloor);
            // A restart through INTRO clears the CPU's 150, while QUIT and the trial SWAP TABLE
            // keep it.
            Assert.Equal(expected == WorldStates.INTRO ? 0 : 150, world.players[1].player.score);
        }
    }
}
