using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNA_SIMPLE_ENGINE;

namespace SpacePong.Tests
{
    /// <summary>
    /// Drives the game frame by frame as the program joins it, with the stand-in's pads; resets the shared state first.
    /// </summary>
    public static class GameDriver
    {
        /// <summary>
        /// A bare game whose only use is to own the graphics device that Device hands out.
        /// </summary>
        class DeviceGame : Game { }

        /// <summary>
        /// Both sticks centred, both triggers at 0 and no button held.
        /// </summary>
        public static readonly GamePadState AtRest = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0);

        /// <summary>A graphics device outside a running game (the stand-in creates it on the first frame).</summary>
        public static GraphicsDeviceManager Device()
        {
            DeviceGame game = new DeviceGame();
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
            game.Step();
            return graphics;
        }

        /// <summary>The settings, pads, gamers and storage as a new run of the program finds them; records in a new folder.</summary>
        public static void ResetState()
        {
            // Pads One to Four.
            for (int i = 0; i < 4; i++)
                GamePad.SetState((PlayerIndex)i, AtRest);
            Keyboard.SetState(new KeyboardState());
            // Every test starts in trial mode.
            Guide.SetTrialModeForTests(true);
            Gamer.SignedInGamers.Clear();
            // Each reset gives a new folder under the temp path, so records one test writes are
            // never read by the next; Cleanup deletes it.
            StorageDevice.RootDirectory = Path.Combine(Path.GetTempPath(), "spacepong-" + Guid.NewGuid().ToString("N"));
            // With no device and nothing loaded, the next high-score load goes through storage
            // again, into the new folder.
            ENGINE_GLOBALS.storageDevice = null;
            ENGINE_GLOBALS.highscoresLoaded = false;
            // A fresh default table, never one a previous test changed.
            ENGINE_GLOBALS.highScoresData = ENGINE_GLOBALS.DefaultHighScoresData();
            // By default player 2 is the CPU.
            ENGINE_GLOBALS.playerIsCpu = new bool[] { false, true };
            ENGINE_GLOBALS.padVibrationActive = new bool[] { true, true };
            ENGINE_GLOBALS.playersVictories = new int[2];
            ENGINE_GLOBALS.playerIndex = new PlayerIndex[] { PlayerIndex.One, PlayerIndex.Two };
            ENGINE_GLOBALS.currentGameMode = GameModes.TIME_LIMIT;
            ENGINE_GLOBALS.currentTimeLimit = 120;
            ENGINE_GLOBALS.currentScoreLimit = 300;
            ENGINE_GLOBALS.infiniteBoost = true;
            ENGINE_GLOBALS.difficultyLevel = Difficulty.MEDIUM;
            ENGINE_GLOBALS.musicVolume = 1.0f;
            ENGINE_GLOBALS.gamersData = new GAMER_DATA[0];
        }

        /// <summary>A new game world on the arena with the given players, as engineMain creates it.</summary>
        public static GAME_WORLD NewWorld(bool secondPlayerIsCpu)
        {
            ResetState();
            // Set after ResetState, which sets it back to true, and before the world is built from
            // it.
            ENGINE_GLOBALS.playerIsCpu[1] = secondPlayerIsCpu;
            GraphicsDeviceManager graphics = Device();
            return new GAME_WORLD(ref graphics, new GameServiceContainer(), "mainArena", 2);
        }

        public static void Update(GAME_WORLD world, int frames)
        {
            KeyboardState keyboard = new KeyboardState();
            for (int i = 0; i < frames; i++)
                world.Update(1.0f / 60.0f, ref keyboard);
        }

        /// <summary>A new run of the program, past its first frame (black screen).</summary>
        public static engineMain Start()
        {
            ResetState();
            engineMain game = new engineMain();
            game.Step();
            return game;
        }

        public static void Frames(Game game, int frames)
        {
            for (int i = 0; i < frames; i++)
                game.Step();
        }

        /// <summary>Holds the buttons for one frame, then the pad is at rest for one frame.</summary>
        public static void Press(Game game, PlayerIndex player, params Buttons[] buttons)
        {
            GamePad.SetState(player, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
            // The release frame matters, because menus choose an item when A is released, not when
            // it is pressed.
            game.Step();
            // Any later press is then read as a new one.
            GamePad.SetState(player, AtRest);
            game.Step();
        }

        public static void Press(Game game, params Buttons[] buttons)
        {
            Press(game, PlayerIndex.One, buttons);
        }

        /// <summary>Deletes the test's records folder and resets the shared state.</summary>
        public static void Cleanup()
        {
            // The folder exists only if something was saved.
            if (Directory.Exists(StorageDevice.RootDirectory))
                Directory.Delete(StorageDevice.RootDirectory, true);
            // Also points storage at a new folder, so nothing refers to the deleted one.
            ResetState();
        }

        public static void StepUntil(engineMain game, Func<bool> done, int maxFrames = 600)
        {
            // Ends after maxFrames even if done never holds; the caller's assert then fails.
            for (int i = 0; i < maxFrames && !done(); i++)
                game.Step();
        }

        /// <summary>To the end of the fade between two menus, then a frame for the new menu to read the pads at rest.</summary>
        public static void Settle(engineMain game)
        {
            StepUntil(game, () => !game.menuFadeAnimation, 60);
            game.Step();
        }

        /// <summary>Moves down the given items of the menu on show and chooses with A.</summary>
        public static void Choose(engineMain game, int downs, PlayerIndex pad = PlayerIndex.One)
        {
            for (int i = 0; i < downs; i++)
                Press(game, pad, Buttons.DPadDown);
            Press(game, pad, Buttons.A);
            Settle(game);
        }

        /// <summary>A new run on its main menu: the title screen skipped with A.</summary>
        public static engineMain MainMenu()
        {
            engineMain game = Start();
            // Presses only once the title screen is up and its fade is over.
            StepUntil(game, () => game.currentMenu == engineMain.MenuTypes.TITLE_SCREEN && !game.menuFadeAnimation);
            Press(game, Buttons.A);
            Settle(game);
            Xunit.Assert.Equal(engineMain.MenuTypes.MAIN_MENU, game.currentMenu);
            return game;
        }

        /// <summary>A new run on the table select: PLAY, then NEXT in the match menu (a second pad joins first if asked).</summary>
        public static engineMain TableSelect(bool secondPadJoins = false)
        {
            engineMain game = MainMenu();
            // A on the first item, PLAY.
            Choose(game, 0);
            if (secondPadJoins)
                Press(game, PlayerIndex.Two, Buttons.A);
            Choose(game, 0);
            Xunit.Assert.Equal(engineMain.MenuTypes.TABLE_SELECT_MENU, game.currentMenu);
            return game;
        }

        /// <summary>The screen of the last frame: the texts drawn, grouped by surface.</summary>
        public static string Screen { get { return GraphicsDevice.LastScreen; } }

        public static T Field<T>(object owner, string name)
        {
            // Throws NullReferenceException if no instance field has that name, since GetField
            // then gives null.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        public static GAME_WORLD World(engineMain game)
        {
            return Field<GAME_WORLD>(game, "gameWorld");
        }
    }
}
