// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework: Game, GameTime, services, components, GraphicsDeviceManager):
// not the real framework, written for this game's calls. It runs the game loop without a window or a GPU.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }

    public class GameTime
    {
        public TimeSpan ElapsedGameTime;
        public TimeSpan TotalGameTime;
    }

    public class GameServiceContainer : IServiceProvider
    {
        /// <summary>
        /// Every lookup gives null in this stub, whereas XNA's container returns the service added
        /// for that type.
        /// </summary>
        public object GetService(Type type) { return null; }
    }

    public class GameComponent
    {
        public GameComponent(Game game) { }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class GameComponentCollection : List<GameComponent> { }

    public class Game : IDisposable
    {
        public const double FrameSeconds = 1.0 / 60.0;

        public GameServiceContainer Services = new GameServiceContainer();
        public GameComponentCollection Components = new GameComponentCollection();
        public bool IsFixedTimeStep = true;
        public bool IsExiting;

        internal GraphicsDeviceManager graphicsManager;
        bool started;
        GameTime gameTime = new GameTime();
        Stopwatch clock = new Stopwatch();

        public void Exit() { IsExiting = true; }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in Components)
                component.Initialize();
            LoadContent();
        }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in Components)
                component.Update(gameTime);
        }
        protected virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Runs the game until Exit: pads follow the script read from standard input, the game ends with its input.
        /// Fixed time step frames last 1/60 s and keep real time.
        /// </summary>
        public void Run()
        {
            GamePad.script = Console.In;
            clock.Start();
            TimeSpan next = TimeSpan.Zero;
            while (!IsExiting)
            {
                if (!GamePad.AdvanceScript())
                {
                    Exit();
                    break;
                }
                Step();
                if (IsFixedTimeStep)
                {
                    next += TimeSpan.FromSeconds(FrameSeconds);
                    TimeSpan wait = next - clock.Elapsed;
                    // The stub makes up a late frame by skipping the sleep on the following
                    // frames, each still running one Update and one Draw, whereas XNA's fixed step
                    // calls Update more times between Draws to catch up.
                    if (wait > TimeSpan.Zero)
                        Thread.Sleep(wait);
                }
            }
            UnloadContent();
        }

        /// <summary>
        /// One frame: the first call creates the device and initializes the game; then Update and Draw run once.
        /// Tests call it to advance the game frame by frame.
        /// </summary>
        public void Step()
        {
            if (!started)
            {
                started = true;
                if (graphicsManager != null)
                    graphicsManager.CreateDevice();
                Initialize();
                clock.Start();
            }
            if (IsExiting)
                return;
            TimeSpan elapsed = IsFixedTimeStep ? TimeSpan.FromSeconds(FrameSeconds) : clock.Elapsed - gameTime.TotalGameTime;
            gameTime.ElapsedGameTime = elapsed;
            gameTime.TotalGameTime += elapsed;
            Update(gameTime);
            if (IsExiting)
                return;
            Draw(gameTime);
            if (graphicsManager != null && graphicsManager.GraphicsDevice != null)
                graphicsManager.GraphicsDevice.Present();
        }

        public void Dispose() { }
    }

    public class GraphicsDeviceInformation
    {
        public PresentationParameters PresentationParameters = new PresentationParameters();
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public GraphicsDeviceInformation GraphicsDeviceInformation = new GraphicsDeviceInformation();
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDevice GraphicsDevice;
        public bool SynchronizeWithVerticalRetrace;
        public DepthFormat PreferredDepthStencilFormat;
        public int PreferredBackBufferWidth = 1280;
        public int PreferredBackBufferHeight = 720;
        public bool IsFullScreen;
        public bool PreferMultiSampling;
        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public GraphicsDeviceManager(Game game)
        {
            game.graphicsManager = this;
        }

        internal void CreateDevice()
        {
            PreparingDeviceSettingsEventArgs args = new PreparingDeviceSettingsEventArgs();
            if (PreparingDeviceSettings != null)
                PreparingDeviceSettings(this, args);
            GraphicsDevice = new GraphicsDevice(args.GraphicsDeviceInformation.PresentationParameters);
            ApplyChanges();
        }

        public void ApplyChanges()
        {
            // Only the back buffer size and the viewport follow the preferences, and IsFullScreen,
            // SynchronizeWithVerticalRetrace, PreferMultiSampling and PreferredDepthStencilFormat
            // are ignored, whereas XNA applies them to the device.
            if (GraphicsDevice == null)
                return;
            GraphicsDevice.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            GraphicsDevice.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            GraphicsDevice.Viewport = new Viewport { Width = PreferredBackBufferWidth, Height = PreferredBackBufferHeight };
        }
    }

    /// <summary>Xbox 360 only: pins a thread to a hardware thread. It has no effect here.</summary>
    public static class ThreadExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, int[] hardwareThreads) { }
    }
}
