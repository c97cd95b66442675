#region Using Statements
using System;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>

    public class engineMain : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Holds the requested device settings; the constructor fills its preferred values and
        /// Initialize then overrides the back-buffer size from the display mode and calls
        /// ApplyChanges.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Every texture, font and effect this class loads goes through this manager, so
        /// UnloadContent can release them with a single Unload call.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Static so it survives across frames; Update reads it only in multithreaded mode, to
        /// start updateThread once on the first frame.
        /// </summary>
        static bool firstFrame = true;
        /// <summary>
        /// Set once BeginShowStorageDeviceSelector has been called without throwing; the HIGHSCORES
        /// entry clears it when no storage device is present, so UpdateMenu opens the selector
        /// again on its next call.
        /// </summary>
        static bool StorageDeviceSelectorShowed = false; // used to avoid continuos initializations of the storage device
        /// <summary>
        /// Guards ENGINE_GLOBALS.GetGamersData so the match menu calls it once per reload instead
        /// of every frame; cleared by the PLAY entry and whenever the signed-in gamer count
        /// changes.
        /// </summary>
        static bool getProfileStarted = false; // to start getProfileAsyncronously

        /// <summary>
        /// Parameterless signatures for the per-frame routines; SetState assigns UpdateDelegate and
        /// DrawDelegate from methods matching these types.
        /// </summary>
        private delegate void UpdateMethod();
        private delegate void DrawMethod();
        /// <summary>
        /// Seconds since the previous Update, taken from ElapsedGameTime; Update writes it and
        /// UpdateMenu, UpdateGameWorld and DrawMenu read it, so drawing uses the step of the last
        /// update.
        /// </summary>
        private float deltaTime;
        /// <summary>
        /// Full-screen quad owning the post-process effect and the frame, downsampledFrame and
        /// frameToBlur targets; it is used both for the menu blend and for the bloom chain.
        /// </summary>
        private SCREEN_ALIGNED_QUAD screenQuad; // class to manage HDR rendering
        public enum GameState { GAME_MENU, GAME_WORLD };
        /// <summary>
        /// Mirrors the last value passed to SetState; the two delegates, not this field, decide
        /// what Update and Draw actually run.
        /// </summary>
        public GameState currentState;

        /// <summary>
        /// Blends the two menu render targets; SetState loads it only while it is still null, so
        /// returning from a match reuses it.
        /// </summary>
        public Effect menuEffect;
        public enum MenuTypes { BLACK_SCREEN, TITLE_SCREEN, MAIN_MENU, MATCH_MENU, HIGHSCORES_MENU, HOW_TO_PLAY_MENU, CREDITS_MENU, TABLE_SELECT_MENU, DEFFICULTY_SELECT };
        /// <summary>
        /// currentMenu is the screen that takes input; nextMenu is the screen fading in during a
        /// transition, or the previous screen after the swap. Both are updated and drawn on every
        /// menu frame.
        /// </summary>
        public MenuTypes currentMenu, nextMenu;
        /// <summary>
        /// One render target per screen of the pair, sized to the viewport with the device's
        /// multisample settings; SetState creates them once.
        /// </summary>
        public RenderTarget2D currentMenuRenderTarget, nextMenuRenderTarget;

        /// <summary>
        /// Menu art loaded in LoadMenu; commands and screen also serve as pictures in the help page
        /// and the trial notice, and menuBackground is both stretched full-screen and sampled
        /// through sub-rectangles.
        /// </summary>
        public Texture2D menuBackground, titleScreen, boltTexture, commands, screen;
        /// <summary>
        /// Transition progress from 0 to 1, advanced by 5 * deltaTime at the end of UpdateMenu and
        /// passed to menuEffect as menuFadeAmount.
        /// </summary>
        public float menuFadeAmount;
        /// <summary>
        /// True while a transition runs; every menu case ignores input while it is set, so a second
        /// transition cannot start mid-fade.
        /// </summary>
        public bool menuFadeAnimation;
        /// <summary>
        /// Camera for the 3D arena behind the menus; UpdateMenu moves it and DrawMenu rebuilds its
        /// projection each frame for the zoom effect.
        /// </summary>
        public CAMERA menuCamera;
        /// <summary>
        /// The screen objects below are built in LoadMenu at fixed positions; apart from the help
        /// menu, each one's Initialize is called just before it is shown.
        /// </summary>
        public MAIN_MENU mainMenu;
        public MATCH_MENU matchMenu;
        public HIGHSCORES_MENU highscoresMenu;
        public HOW_TO_PLAY_MENU howToPlayMenu;
        public TABLE_SELECT_MENU tableSelectMenu;
        public DIFFICULTY_MENU difficultyMenu;
        /// <summary>
        /// Seconds accumulated on the black and title screens; reset to 0 when the black screen
        /// hands over, so the title screen starts its 2.5 s count fresh.
        /// </summary>
        static float elapsedWaitTime = 0;

        /// <summary>
        /// Set when HIGHSCORES is chosen without a storage device; the main menu then jumps to the
        /// highscores screen as soon as a device appears, and that screen clears the flag.
        /// </summary>
        static bool needToShowHighscores = false; // to show highscore when the storage is selected

        KeyboardState keyboardState, oldKeyboardState;
        /// <summary>
        /// Four-entry arrays of the latest and previous pad readings; slot 0 is always read from
        /// the leader's pad and slot 1 from player two's pad in the match menu, and comparing the
        /// pair yields press edges.
        /// </summary>
        GamePadState[] currentPadsState, oldPadsState;

        /// <summary>
        /// How long, in milliseconds, the main menu shows the invalid-profile notice; DrawMenu
        /// advances elapsedInvalidProfileTime by deltaTime * 1000 toward this limit.
        /// </summary>
        public const float invalidProfileDuration = 700.0f; // milliseconds
        public float elapsedInvalidProfileTime;
        /// <summary>
        /// Raised when a trial purchase is refused for the leader's profile; it is not cleared, but
        /// the notice stops once elapsedInvalidProfileTime passes invalidProfileDuration.
        /// </summary>
        public bool invalidProfile;

        /// <summary>
        /// Created only when multiThreading is enabled; its start routine invokes whatever
        /// UpdateDelegate holds at the moment the thread begins.
        /// </summary>
        Thread updateThread;


        // to use when multithreading is enabled. this delegate should never be null. it point to update() when multi-threading is disabled, it point to gameWolrldLoop & menuLoop when multithreading is enabled
        UpdateMethod UpdateDelegate;

        /// <summary>
        /// Chosen by SetState: DrawMenu for the menu, SimpleDraw or DrawWithPostProcess for the
        /// world depending on the bloom setting; Draw invokes it every frame, so it must be
        /// assigned before the first Draw.
        /// </summary>
        DrawMethod DrawDelegate;

        SpriteBatch spriteBatch;
        /// <summary>
        /// Holds the controller-button font loaded in LoadContent.
        /// </summary>
        public BITMAP_BUTTONS_DEFINITION.BITMAP_BUTTONS bitmapButtons;
        /// <summary>
        /// Loop variables for the two passes over currentMenu and nextMenu in UpdateMenu and
        /// DrawMenu.
        /// </summary>
        MenuTypes menuToUpdate, menuToDraw;

        /// <summary>
        /// The arena world; besides running matches it supplies the audio, the menu font and the 3D
        /// scene drawn behind the menus, so it must exist before the menus are built.
        /// </summary>
        GAME_WORLD gameWorld;
        /// <summary>
        /// Asset names of the selectable maps, filled by LoadMapAssetNames.
        /// </summary>
        string[] mapAssetNames;
        /// <summary>
        /// Number of valid entries in mapAssetNames; LoadWorld indexes that array directly, so a
        /// world index must stay below this count.
        /// </summary>
        int mapAssetCount;

        /// <summary>
        /// White at half alpha; DrawWithPostProcess tints the previous frame with it, so that frame
        /// is blended at 50% over the new one and leaves a short trail.
        /// </summary>
        static Color frameBlur = new Color(new Vector4(1.0f, 1.0f, 1.0f, 0.5f));


        /// <summary>
        /// Configures vertical sync, time step, depth-stencil format, back-buffer size, full screen
        /// and multisampling from ENGINE_GLOBALS.gameSettings before the device exists; the size
        /// requested here is replaced later in Initialize.
        /// </summary>
        public engineMain()
        {
            graphics = new GraphicsDeviceManager(this);
            // Created on the game's Services as a manager separate from the Game's built-in
            // Content property.
            content = new ContentManager(Services);

            if (ENGINE_GLOBALS.gameSettings.v_sync)
            {
                // Vertical sync and the fixed time step are switched together: on, frames follow
                // the refresh rate; off, Update runs as often as possible with a variable
                // ElapsedGameTime, which deltaTime then carries.
                graphics.SynchronizeWithVerticalRetrace = true;

                // if the vertical retrace sync. is enabled the fixed time step should be enabled (synchronized with refresh rate)
                this.IsFixedTimeStep = true;
            }
            else
            {
                // refresh rate of monitor is ignored
                graphics.SynchronizeWithVerticalRetrace = false;

                // the fixed time step is disabled
                this.IsFixedTimeStep = false;
            }

            // setting the depth stencil format
            graphics.PreferredDepthStencilFormat = AUX_LIBRARY.AuxLibrary.SelectStencilMode();


            // setting the size of the buffers to fill the xbox360 viewport
            graphics.PreferredBackBufferWidth = ENGINE_GLOBALS.gameSettings.screenWidth;
            graphics.PreferredBackBufferHeight = ENGINE_GLOBALS.gameSettings.screenHeight;
            // These sizes are only a first request; Initialize picks the final back-buffer size
            // from the display mode.
            graphics.IsFullScreen = ENGINE_GLOBALS.gameSettings.fullScreen;

            // setting multisampling
            graphics.PreferMultiSampling = ENGINE_GLOBALS.gameSettings.useMultisampling;


            // enables multisampling when the device is created
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);

            // With multithreading on, the thread is created here but started in Update on the
            // first frame; otherwise updateThread stays null, and only the multithreaded code
            // paths touch it.
            if (ENGINE_GLOBALS.gameSettings.multiThreading)
                updateThread = new Thread(new ThreadStart(delegate { UpdateDelegate.Invoke(); }));

        }





        /// <summary>
        /// Handler for GraphicsDeviceManager.PreparingDeviceSettings; when the settings ask for
        /// multisampling it requests four samples at quality level 1 in the presentation
        /// parameters, and otherwise leaves them unchanged.
        /// </summary>
        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            if (ENGINE_GLOBALS.gameSettings.useMultisampling)
            {
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleQuality = 1;
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleType = MultiSampleType.FourSamples;
            }

        }





        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // if is a standard definition monitor the 720p resolution is used ...
            if (graphics.GraphicsDevice.DisplayMode.Width == 640 && graphics.GraphicsDevice.DisplayMode.Height == 480)
            {
                // A 640x480 display mode still gets a 1280x720 back buffer; the size is written
                // both to the settings and to the manager, and ApplyChanges applies it to the
                // device.
                ENGINE_GLOBALS.gameSettings.screenWidth = graphics.PreferredBackBufferWidth = 1280;
                ENGINE_GLOBALS.gameSettings.screenHeight = graphics.PreferredBackBufferHeight = 720;
                graphics.ApplyChanges();

            }
            // if is a hd monitor ...
            else if (graphics.GraphicsDevice.DisplayMode.Width == 1920 && graphics.GraphicsDevice.DisplayMode.Height == 1080)
            {
                // A 1920x1080 display mode keeps its native size.
                ENGINE_GLOBALS.gameSettings.screenWidth = graphics.PreferredBackBufferWidth = 1920;
                ENGINE_GLOBALS.gameSettings.screenHeight = graphics.PreferredBackBufferHeight = 1080;
                graphics.ApplyChanges();
            }
            else
            {
                // default is widescreen 720p resolution
                ENGINE_GLOBALS.gameSettings.screenWidth = graphics.PreferredBackBufferWidth = 1280;
                // Every other mode falls back to 1280x720; the fixed pixel positions used in
                // LoadMenu, such as x = 640, are the horizontal centre of a 1280-wide buffer.
                ENGINE_GLOBALS.gameSettings.screenHeight = graphics.PreferredBackBufferHeight = 720;
                graphics.ApplyChanges();
            }



            // Slot i of playerIndex starts as pad i; the menus later overwrite slot 0 with the
            // leader and slot 1 with player two's pad.
            for (int i = 0; i < ENGINE_GLOBALS.playerIndex.Length; i++)
                ENGINE_GLOBALS.playerIndex[i] = (PlayerIndex)i;

            // at the beginning the music volume is setted to maximum
            ENGINE_GLOBALS.musicVolume = 1.0f;

            // the game services component is added
            this.Components.Add(new GamerServicesComponent(this));


            // Global alpha blending: source alpha over inverse source alpha, so a pixel with alpha
            // 0.5 mixes half its colour with half of what lies behind it.
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Alpha testing is on but with CompareFunction.Always, so every pixel passes the test.
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
            graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Always;
            graphics.GraphicsDevice.RenderState.AlphaBlendOperation = BlendFunction.Add;
            graphics.GraphicsDevice.RenderState.PointSizeMax = 5000;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            // Created before SetState so DrawMenu can read its texelSize on the first menu frame.
            screenQuad = new SCREEN_ALIGNED_QUAD(ref graphics, ref content);

            // SetState(GAME_MENU) creates the menu render targets, loads menuEffect and sets
            // currentMenu to MAIN_MENU; the next call overrides that with BLACK_SCREEN while
            // nextMenu keeps MATCH_MENU, so the game opens on the black screen.
            SetState(GameState.GAME_MENU);

            SetCurrentMenu(MenuTypes.BLACK_SCREEN);


            // Default GamePadState values read as every button released and sticks at 0, so the
            // first real reading can register a press edge.
            currentPadsState = new GamePadState[4];
            oldPadsState = new GamePadState[4];

            for (int i = 0; i < 4; i++)
            {
                currentPadsState[i] = new GamePadState();
                // Old and current start equal, so no change is seen before the first read.
                oldPadsState[i] = currentPadsState[i];
            }

            invalidProfile = false;
            elapsedInvalidProfileTime = 0;

            // base.Initialize initializes the components added above, including the gamer services
            // component that the Guide calls depend on, and in XNA it also calls LoadContent.
            base.Initialize();

            // Turns off the system screen saver so it does not start while the game runs without
            // input.
            if (Guide.IsScreenSaverEnabled)
                Guide.IsScreenSaverEnabled = false;

            // Highscores are loaded lazily, the first time a highscores screen is opened with a
            // storage device present.
            ENGINE_GLOBALS.highscoresLoaded = false;

        }

        /// <summary>
        /// Loads the menu textures and builds every menu screen plus the menu camera. It reads
        /// gameWorld.gameGui.baseFont, so LoadWorld must already have run, and LoadHowToPlayMenu
        /// measures text with mainMenu.spriteFont and sizes images from commands and screen, so it
        /// has to follow both the texture loads and the MAIN_MENU construction.
        /// </summary>
        private void LoadMenu()
        {

            menuBackground = content.Load<Texture2D>("Content\\TEXTURES\\background");
            titleScreen = content.Load<Texture2D>("Content\\TEXTURES\\titleScreen");
            boltTexture = content.Load<Texture2D>("Content\\TEXTURES\\vite");
            commands = content.Load<Texture2D>("Content\\TEXTURES\\commands");
            // commands and screen must be loaded before LoadHowToPlayMenu, which places its images
            // using their sizes.
            screen = content.Load<Texture2D>("Content\\TEXTURES\\screen");

            // Menu anchor points are fixed pixel coordinates; x = 640 is the centre of a 1280-wide
            // back buffer.
            Vector2 pos = new Vector2();
            pos.X = 640;
            pos.Y = 260;
            // Every menu takes the world's base font by reference.
            mainMenu = new MAIN_MENU(ref graphics, pos, ref gameWorld.gameGui.baseFont);

            pos.X = 640;
            pos.Y = 460;
            // Cursor positions for the match menu, 150 px either side of the centre line.
            Vector2 leftCursorPos = new Vector2(490, 280);
            Vector2 rightCursorPos = new Vector2(790, 280);
            matchMenu = new MATCH_MENU(ref graphics, pos, leftCursorPos, rightCursorPos, ref gameWorld.gameGui.baseFont);


            pos.X = 640;
            pos.Y = 110;
            highscoresMenu = new HIGHSCORES_MENU(ref graphics, pos, ref gameWorld.gameGui.baseFont);


            // x = 384 is 640 minus 256, as the trailing comment states.
            pos.X = 384; // 640 - 256 background
            pos.Y = 270;
            tableSelectMenu = new TABLE_SELECT_MENU(ref graphics, pos, ref gameWorld.gameGui.baseFont);

            pos.X = 640;
            pos.Y = 310;
            difficultyMenu = new DIFFICULTY_MENU(ref graphics, pos, ref gameWorld.gameGui.baseFont);

            LoadHowToPlayMenu();



            // Perspective camera with the viewport's size, a 45° field of view and near/far planes
            // of 0.1 and 10000; DrawMenu replaces this projection every frame.
            menuCamera = new CAMERA(graphics.GraphicsDevice.Viewport.Width,
                graphics.GraphicsDevice.Viewport.Height,
                MathHelper.ToRadians(45.0f), 0.1f, 10000.0f);

            menuCamera.position = new Vector3(0, -50, 900);
            // Both pairs start equal; UpdateMenu then overwrites newPosition and newTarget every
            // frame.
            menuCamera.newPosition = menuCamera.position;
            menuCamera.target = new Vector3(0, 0, 0);
            menuCamera.newTarget = menuCamera.target;
        }

        /// <summary>
        /// Lays out the help page as a vertical stack: each description or image is placed below
        /// the previous one using its measured text height scaled by textSize, or a texture height.
        /// The page is 750 px wide and 2000 px tall and centred horizontally; UpdatePosition is
        /// called at the end, once every base position is set.
        /// </summary>
        private void LoadHowToPlayMenu()
        {
            int pageWidth =  750;
            int pageHeight = 2000;

            // Centred page: on a 1280-wide viewport X = 640 - 375 = 265.
            howToPlayMenu.page = new Rectangle(graphics.GraphicsDevice.Viewport.Width / 2 - pageWidth / 2, 0, pageWidth, pageHeight);

            // creates all descriptions
            howToPlayMenu.descriptions = new HOW_TO_PLAY_MENU.DESCRIPTION[4];

            // first description
            howToPlayMenu.descriptions[0].textSize = 0.7f;
            howToPlayMenu.descriptions[0].color = Color.Khaki;
            howToPlayMenu.descriptions[0].text =
                "\nBASIC RULES:" + "\n" +
                "\n" +
                "HIT THE BALL AS HARD AS YOU CAN" + "\n" +
                "TO INCREASE THE SCORE JACKPOT" + "\n" +
                "\n" +
                "SLAM THE BALL ON YOUR OPPONENT'S WALL" + "\n" +
                "TO GRAB THE JACKPOT" + "\n" +
                "NOTE: YOU CAN'T DO AN AUTOGOAL" + "\n" +
                "\n" +
                "SLAM IT AGAIN IN A SHORT PERIOD" + "\n" +
                "TO MAKE A COMBO" + "\n" +
                "\n" +
                "HIT THE STARS ON THE GROUND TO" + "\n" +
                "INCREASE THE JACKPOT EVEN MORE!" + "\n" +
                "\n" +
                "SOMETIMES A MULTIBALL BONUS WILL" + "\n" +
                "APPEAR ON THE GROUND. THE ADDITIONAL" + "\n" +
                "BALL WILL DISAPPEAR AFTER A FEW GOALS" + "\n" +
                "\n" +
                "NOTE: EVERY BALL CAN'T REMAIN IN THE" + "\n" +
                "SAME HALF OF THE PLAYING-FIELD FOR" + "\n" +
                "MORE THEN 10 SECONDS" + "\n" +
                "\n" +
                "\n" +
                "COMMANDS:";
            howToPlayMenu.descriptions[0].pos = new Vector2(30, 30);

            // Two images and four descriptions; DrawMenu loops over both arrays, so their lengths
            // decide what the help page shows.
            howToPlayMenu.images = new HOW_TO_PLAY_MENU.IMAGE[2];

            // The first image sits 50 px below the end of description 0: if that text measures 600
            // px tall, its top is 30 + 600 * 0.7 + 50 = 500. It is drawn into a fixed 600 x 275
            // rectangle.
            howToPlayMenu.images[0].rectangle = new Rectangle(30, (int)(howToPlayMenu.descriptions[0].pos.Y + (mainMenu.spriteFont.MeasureString(howToPlayMenu.descriptions[0].text).Y * howToPlayMenu.descriptions[0].textSize)) + 50,
                600, 275);
            howToPlayMenu.images[0].image = commands;

            howToPlayMenu.descriptions[1].textSize = 0.7f;
            howToPlayMenu.descriptions[1].color = Color.Khaki;
            howToPlayMenu.descriptions[1].text = "PRESS START TO PAUSE THE GAME" + "\nDURING THE MATCH" + "\n" + "\n" + "\n" + "IN-GAME GUI:" + "\n";

            // Description 1 starts at the image's top plus the commands texture's own height minus
            // 30, so its gap follows that texture's size rather than the 275 px rectangle.
            howToPlayMenu.descriptions[1].pos = new Vector2(30, howToPlayMenu.images[0].rectangle.Y + commands.Height - 30);



            // The second image starts where description 1's scaled text ends and keeps the screen
            // texture's native size.
            howToPlayMenu.images[1].rectangle = new Rectangle(30, (int)howToPlayMenu.descriptions[1].pos.Y + (int)(mainMenu.spriteFont.MeasureString(howToPlayMenu.descriptions[1].text).Y * howToPlayMenu.descriptions[1].textSize), screen.Width, screen.Height);
            howToPlayMenu.images[1].image = screen;

            howToPlayMenu.descriptions[2].textSize = 0.7f;
            howToPlayMenu.descriptions[2].color = Color.Khaki;
            howToPlayMenu.descriptions[2].text =
                "MATCH TYPES:" + "\n" +
                "\n" +
                "   TIME LIMIT:" + "\n" +
                "   AT THE END OF THE MATCH THE" + "\n" +
                "   PLAYER WITH THE HIGHEST SCORE WINS" + "\n" +
                "\n" +
                "   SCORE LIMIT:" + "\n" +
                "   TIME IS INFINITE AND THE FIRST PLAYER" + "\n" +
                "   WHO REACHES THE SCORE LIMIT WINS" + "\n" +
                "\n";

            // 40 px gap after the second image.
            howToPlayMenu.descriptions[2].pos = new Vector2(30, (howToPlayMenu.images[1].rectangle.Y + screen.Height + 40)); // 40 is the blank space


            howToPlayMenu.descriptions[3].textSize = 0.7f;
            howToPlayMenu.descriptions[3].color = Color.White;
            howToPlayMenu.descriptions[3].text =
                "b BACK";

            // The back hint follows directly under description 2's scaled text; UpdatePosition
            // must run after this so every element has its final base position.
            howToPlayMenu.descriptions[3].pos = new Vector2(30, howToPlayMenu.descriptions[2].pos.Y + (mainMenu.spriteFont.MeasureString(howToPlayMenu.descriptions[2].text).Y * howToPlayMenu.descriptions[2].textSize));



            // updates the position of the main rectangle containing the help
            howToPlayMenu.UpdatePosition();

        }


        /// <summary>
        /// Completion callback for the storage device selector; when the Guide finishes it stores
        /// the chosen device in ENGINE_GLOBALS.storageDevice, which the main menu and highscores
        /// entries poll. A null or incomplete result is ignored.
        /// </summary>
        private static void StorageDeviceSelectorCallback(IAsyncResult result)
        {
            // test if an arguemnts passed to this method are correct
            if (result != null && result.IsCompleted)
                ENGINE_GLOBALS.storageDevice = Guide.EndShowStorageDeviceSelector(result);
        }



        /// <summary>
        /// Switches between menu and world by repointing UpdateDelegate and DrawDelegate; each
        /// branch assigns both, because Update and Draw invoke them without null checks. The menu
        /// branch creates resources only when they are missing, so returning from a match reuses
        /// them, and it resets the pair to MAIN_MENU / MATCH_MENU.
        /// </summary>
        private void SetState(GameState state)
        {
            if (state == GameState.GAME_WORLD)
            {
                UpdateDelegate = this.UpdateGameWorld;

                // The bloom flag is read each time a match starts, so a change takes effect on the
                // next SetState(GAME_WORLD).
                if (ENGINE_GLOBALS.gameSettings.bloom)
                    DrawDelegate = this.DrawWithPostProcess;
                else
                    DrawDelegate = this.SimpleDraw;

            }
            else if (state == GameState.GAME_MENU)
            {
                // if the render targets for the traslation effect between 2 menus are null, they need to be created
                if (currentMenuRenderTarget == null)
                {
                    // Both targets share the viewport size and the device's multisample type and
                    // quality, taken from the presentation parameters.
                    currentMenuRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width,
                        graphics.GraphicsDevice.Viewport.Height, 1, SurfaceFormat.Color, graphics.GraphicsDevice.PresentationParameters.MultiSampleType,
                        graphics.GraphicsDevice.PresentationParameters.MultiSampleQuality);

                    nextMenuRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width,
                        graphics.GraphicsDevice.Viewport.Height, 1, SurfaceFormat.Color, graphics.GraphicsDevice.PresentationParameters.MultiSampleType,
                        graphics.GraphicsDevice.PresentationParameters.MultiSampleQuality);
                }

                // loads the shader for the menu transation effect
                if (menuEffect == null)
                    menuEffect = content.Load<Effect>("Content\\EFFECTS\\menuEffect");

                // Callers wanting another screen call SetCurrentMenu afterwards, as Initialize and
                // UpdateGameWorld do.
                currentMenu = MenuTypes.MAIN_MENU;
                nextMenu = MenuTypes.MATCH_MENU;

                UpdateDelegate = this.UpdateMenu;
                DrawDelegate = this.DrawMenu;
            }

            currentState = state;

        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            // Shared player pictures are stored in ENGINE_GLOBALS so the other screens can reach
            // them.
            ENGINE_GLOBALS.genericPlayerImage = content.Load<Texture2D>("Content\\TEXTURES\\genericPlayerImage");
            ENGINE_GLOBALS.cpuImage = content.Load<Texture2D>("Content\\TEXTURES\\cpu");

            // BITMAP_BUTTONS!!!
            bitmapButtons = new BITMAP_BUTTONS_DEFINITION.BITMAP_BUTTONS();
            bitmapButtons.xboxControllerFont = content.Load<SpriteFont>("Content\\FONTS\\xboxControllerSpriteFont");

            // One SpriteBatch serves all 2D menu drawing and the trail blend.
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            // The order below matters: the map names feed LoadWorld, and LoadMenu reads the
            // world's font.
            LoadMapAssetNames();

            // World 0 is the only entry in mapAssetNames.
            LoadWorld(0);
            LoadMenu();
        }


        /// <summary>
        /// Fills the table of map asset names that LoadWorld indexes; it holds a single entry, so
        /// index 0 is the only valid world.
        /// </summary>
        private void LoadMapAssetNames()
        {
            mapAssetCount = 1;

            mapAssetNames = new string[mapAssetCount];

            mapAssetNames[0] = "mainArena";
            // used to load other scenes later...

        }

        /// <summary>
        /// Replaces gameWorld with a new GAME_WORLD built from mapAssetNames[worldIndex]; an index
        /// at or beyond mapAssetCount throws IndexOutOfRangeException.
        /// </summary>
        private void LoadWorld(int worldIndex)
        {

            gameWorld = new GAME_WORLD(ref graphics, Services, mapAssetNames[worldIndex], 2);

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Releases everything loaded through this class's content manager.
            content.Unload();
        }

        /// <summary>
        /// Sets only currentMenu; it neither starts a fade nor touches nextMenu, so the switch is
        /// immediate.
        /// </summary>
        private void SetCurrentMenu(MenuTypes menuType)
        {
            currentMenu = menuType;
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Stored in a field because the delegate targets take no parameters.
            deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Single-threaded: the current update routine runs once per frame. Multithreaded:
            // Update never invokes the delegate itself; the first frame starts updateThread and
            // later frames only run base.Update.
            if (!ENGINE_GLOBALS.gameSettings.multiThreading)
                UpdateDelegate.Invoke();
            else
            {
                if (firstFrame)
                {
                    // Started only once; the static firstFrame flag is cleared right after.
                    updateThread.Start();
                    firstFrame = false;
                }
            }
            // base.Update updates the registered components, including the gamer services
            // component.
            base.Update(gameTime);
        }

        /// <summary>
        /// Per-frame menu logic: keeps the menu music playing, opens the storage selector once,
        /// moves the camera, then runs the handler for currentMenu (pass 0) and nextMenu (pass 1).
        /// Input is handled only on pass 0, only with no fade running and the Guide hidden; pass 1
        /// still advances fade-ins and profile loading. Finally it advances an active transition
        /// and swaps the pair when it completes.
        /// </summary>
        private void UpdateMenu()
        {
            // Restarts the menu track whenever it is not playing, which also loops it after it
            // ends.
            if (!(gameWorld.gameAudio.menuMusic.IsPlaying))
                gameWorld.gameAudio.PlayMenuMusic();


            // if the song finished re-run it

            // if the guide is NOT visible and the storage device selector has not been showed yet, it shows it
            if (!(Guide.IsVisible) && !StorageDeviceSelectorShowed)
            {
                // If the call throws, the flag stays false and the selector is attempted again on
                // the next frame.
                try
                {
                    Guide.BeginShowStorageDeviceSelector(new AsyncCallback(StorageDeviceSelectorCallback), null);
                    StorageDeviceSelectorShowed = true;
                }
                catch
                {
                }
            }

            // The camera looks at the arena origin from above; adding shakeVector to both position
            // and target shifts the view without rotating it.
            menuCamera.newPosition = new Vector3(0.0f, 480.0f, 50.0f) + menuCamera.shakeVector;
            menuCamera.newTarget = new Vector3(0.0f, 0.0f, 0.0f) + menuCamera.shakeVector;



            menuCamera.Update(ref deltaTime);
            menuCamera.UpdateShake(ref deltaTime, null);


            // updates the 2 possible menus which need to be rendered
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                    menuToUpdate = currentMenu;
                else
                    menuToUpdate = nextMenu;

                switch (menuToUpdate)
                {
                    // Waits 0.3 s, then fades to the title screen; time does not accumulate while
                    // the Guide is open or a fade runs.
                    case MenuTypes.BLACK_SCREEN:
                        {
                            // if that's not the end of the menu fade animation or means the second menu dosen't need to be updated ( time = elapsedWait time) or the guide is visible, skip it
                            if (menuFadeAnimation || (i != 0) || Guide.IsVisible)
                                break;

                            elapsedWaitTime += deltaTime;


                            // At 60 fps each call adds about 0.0167 s, so the threshold is reached
                            // after about 18 frames.
                            if (elapsedWaitTime >= 0.3f)
                            {
                                elapsedWaitTime = 0;
                                menuFadeAnimation = true;
                                menuFadeAmount = 0;
                                nextMenu = MenuTypes.TITLE_SCREEN;
                               
                            }


                            break;

                        }
                    // Advances to the main menu after 2.5 s or on an A press, whichever comes
                    // first.
                    case MenuTypes.TITLE_SCREEN:
                        {
                            // if that's not the end of the menu fade animation or means the second menu dosen't need to be updated ( menuToUpdate == currentMenu) or the guide is visible, skip it
                            if (menuFadeAnimation || (i != 0) || Guide.IsVisible)
                                break;

                            // Shares elapsedWaitTime with the black screen, which reset it to 0
                            // before this screen appeared.
                            elapsedWaitTime += deltaTime;

                            // sets teh pad which provides the menu to the first playing  gamer
                            for (int j = 0; j < 4; j++)
                                if (AUX_LIBRARY.AuxLibrary.GamepadIsAtRest((PlayerIndex)j) == false)
                                    ENGINE_GLOBALS.leaderPlayerIndex = (PlayerIndex)j;

                            // The loop above leaves the highest-numbered pad found away from rest
                            // as leader; if every pad is at rest, the previous leader stays.
                            oldPadsState[0] = currentPadsState[0];
                            currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);


                            // Breaks while both hold: under 2.5 s and no A edge. At 1.0 s with A
                            // just pressed the second term is false, so the fade starts.
                            if (elapsedWaitTime <= 2.5f && !(currentPadsState[0].Buttons.A == ButtonState.Pressed && oldPadsState[0].Buttons.A == ButtonState.Released))
                                break;

                            menuFadeAnimation = true;
                            menuFadeAmount = 0;
                            nextMenu = MenuTypes.MAIN_MENU;
                            // Initialize runs before the fade, so the main menu is drawn in its
                            // reset state from the first blended frame.
                            this.mainMenu.Initialize(ref graphics);



                            break;

                        }


                    case MenuTypes.MAIN_MENU:
                        {
                            // Input block; the fade-in update after it runs on both passes.
                            if (!(menuFadeAnimation) && (i == 0) && !(Guide.IsVisible))
                            {
                                // sets teh pad which provides the menu to the first playing  gamer
                                for (int j = 0; j < 4; j++)
                                    if (AUX_LIBRARY.AuxLibrary.GamepadIsAtRest((PlayerIndex)j) == false)
                                    {
                                        // Whichever pad becomes leader here also becomes player
                                        // one.
                                        ENGINE_GLOBALS.leaderPlayerIndex = (PlayerIndex)j;
                                        ENGINE_GLOBALS.playerIndex[0] = ENGINE_GLOBALS.leaderPlayerIndex;
                                    }

                                oldPadsState[0] = currentPadsState[0];
                                currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                                // Stick moves count only when the previous reading was exactly 0,
                                // and D-pad presses only on the released-to-pressed edge, so
                                // holding either moves the selection one step.
                                if ((currentPadsState[0].ThumbSticks.Left.Y > 0.0f && oldPadsState[0].ThumbSticks.Left.Y == 0.0f) ||
                                    (currentPadsState[0].DPad.Up == ButtonState.Pressed && oldPadsState[0].DPad.Up == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();

                                    // Every selection change also shakes the menu camera.
                                    menuCamera.Shake(-600, 600, 0.2f);
                                    mainMenu.SelectPreviousItem();
                                }
                                else if ((currentPadsState[0].ThumbSticks.Left.Y < 0.0f && oldPadsState[0].ThumbSticks.Left.Y == 0.0f) ||
                                    (currentPadsState[0].DPad.Down == ButtonState.Pressed && oldPadsState[0].DPad.Down == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();

                                    menuCamera.Shake(-600, 600, 0.2f);
                                    mainMenu.SelectNextItem();
                                }

                                // music enable / disable
                                if (currentPadsState[0].Buttons.Y == ButtonState.Pressed && oldPadsState[0].Buttons.Y == ButtonState.Released)
                                {
                                    // if the music is not enabled set it to the maximum, else set it to zero
                                    if (ENGINE_GLOBALS.musicVolume == 0)
                                    {
                                        // Y toggles between exactly 0 and 1: any non-zero volume
                                        // counts as on, so the press turns it off.
                                        ENGINE_GLOBALS.musicVolume = 1.0f;
                                        ENGINE_GLOBALS.musicEnabled = true;
                                    }
                                    else
                                    {
                                        ENGINE_GLOBALS.musicVolume = 0.0f;
                                        ENGINE_GLOBALS.musicEnabled = false;
                                    }
                                    // The new volume is pushed to the audio at once; DrawMenu
                                    // reads musicVolume to pick the enable or disable hint.
                                    gameWorld.gameAudio.SetMusicVolume(ENGINE_GLOBALS.musicVolume);
                                }

                                // Purchase path, reachable only in trial mode.
                                if (Guide.IsTrialMode)
                                {
                                    // the player can buy the full version ...
                                    if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released)
                                    {

                                        // looks for the signed in gamer of the player[0]
                                        int index = -1;
                                        // Finds the gamersData entry whose signed-in gamer uses
                                        // player one's pad; index stays -1 when none matches.
                                        for (int k = 0; k < ENGINE_GLOBALS.gamersData.Length; k++)
                                        {
                                            if ((ENGINE_GLOBALS.gamersData[k].signedInGamer != null) && (ENGINE_GLOBALS.playerIndex[0] == ENGINE_GLOBALS.gamersData[k].signedInGamer.PlayerIndex))
                                            {
                                                index = k;
                                                break;
                                            }
                                        }

                                        // if the gamer was not be founded or the gamer player don't have the privileges shows that the profile can't be used
                                        if ((index == -1) || ((ENGINE_GLOBALS.gamersData[index].signedInGamer.Privileges.AllowPurchaseContent == false)))
                                        {
                                            // A missing gamer or one without purchase privileges
                                            // raises the notice instead of opening the
                                            // marketplace; resetting the timer restarts its 700 ms
                                            // display.
                                            invalidProfile = true;
                                            elapsedInvalidProfileTime = 0;
                                        }
                                        else
                                            Guide.ShowMarketplace(ENGINE_GLOBALS.playerIndex[0]);

                                    }
                                }

                                // if the storage device is available (needToShowHighscore has been setted tu true while the user was playing)
                                if (needToShowHighscores == true && ENGINE_GLOBALS.storageDevice != null)
                                {

                                    // Reached without any button press: once the selector callback
                                    // supplies a device after a HIGHSCORES request, the main menu
                                    // moves to the highscores screen by itself.
                                    if (!(ENGINE_GLOBALS.highscoresLoaded))
                                        ENGINE_GLOBALS.LoadHighScoresData();

                                    menuFadeAnimation = true;
                                    menuFadeAmount = 0;
                                    nextMenu = MenuTypes.HIGHSCORES_MENU;
                                    highscoresMenu.Initialize(ref graphics);
                                }




                                // The selected item's text picks the action, so the case strings
                                // must equal the item texts exactly; an unmatched text only plays
                                // the accept sound.
                                if (currentPadsState[0].Buttons.A == ButtonState.Pressed && oldPadsState[0].Buttons.A == ButtonState.Released)
                                {
                                    gameWorld.gameAudio.PlayMenuAccept();

                                    switch (mainMenu.items[mainMenu.selectedItemIndex].text)
                                    {

                                        case "PLAY":

                                            // Sets up a new match: player one is the leader,
                                            // player two starts as CPU with vibration on,
                                            // victories reset and gamer data is forced to reload
                                            // in the match menu.
                                            menuFadeAnimation = true;
                                            menuFadeAmount = 0;
                                            nextMenu = MenuTypes.MATCH_MENU;
                                            matchMenu.Initialize(ref graphics);
                                            // used to load the gamers data (avatars and names) it's more efficient this way then calling the function in the update method

                                            ENGINE_GLOBALS.playerIndex[0] = ENGINE_GLOBALS.leaderPlayerIndex;
                                            ENGINE_GLOBALS.playerIsCpu[0] = false;
                                            ENGINE_GLOBALS.playerIsCpu[1] = true;
                                            ENGINE_GLOBALS.padVibrationActive[1] = true;


                                            // selects a random cpu name
                                            Random myRandom = new Random();
                                            // Next(0, Length) returns an index from 0 to Length -
                                            // 1, so any name in cpuNames can be picked.
                                            int rand = myRandom.Next(0, ENGINE_GLOBALS.cpuNames.Length);
                                            ENGINE_GLOBALS.currentCpuName = ENGINE_GLOBALS.cpuNames[rand];


                                            ENGINE_GLOBALS.playersVictories[0] = 0;
                                            ENGINE_GLOBALS.playersVictories[1] = 0;

                                            // Clearing gamersData, gamersDataLoaded and
                                            // getProfileStarted makes the match menu call
                                            // GetGamersData again on its first update.
                                            ENGINE_GLOBALS.currentPlayerImage = new Texture2D[2];
                                            ENGINE_GLOBALS.gamersDataLoaded = false;
                                            ENGINE_GLOBALS.gamersData = null;
                                            getProfileStarted = false;

                                            // initialize playerIndex[1] with different value from playerIndex[0] (it doesn't matter if it's not a signed in gamer because in the matchMenu this change will call "getProfileAsyncronously")
                                            if (ENGINE_GLOBALS.playerIndex[1] == ENGINE_GLOBALS.leaderPlayerIndex)
                                                for (int j = 0; j < 4; j++)
                                                {
                                                    // When player two shares the leader's pad, it moves
                                                    // to the first other pad: leader One gives Two,
                                                    // leader Three gives One.
                                                    if ((int)ENGINE_GLOBALS.playerIndex[1] != j)
                                                    {
                                                        ENGINE_GLOBALS.playerIndex[1] = (PlayerIndex)j;
                                                        break;
                                                    }
                                                }

                                            break;

                                        case "HIGHSCORES":

                                            // if the storage device is no longer connected it is released
                                            if ((ENGINE_GLOBALS.storageDevice != null) && (ENGINE_GLOBALS.storageDevice.IsConnected == false))
                                            {
                                                // An unplugged device is dropped together with the
                                                // loaded scores, so they are reloaded from the next
                                                // device.
                                                ENGINE_GLOBALS.storageDevice = null;
                                                ENGINE_GLOBALS.highscoresLoaded = false;
                                            }

                                            if (ENGINE_GLOBALS.storageDevice != null)
                                            {

                                                if (!(ENGINE_GLOBALS.highscoresLoaded))
                                                    ENGINE_GLOBALS.LoadHighScoresData();

                                                menuFadeAnimation = true;
                                                menuFadeAmount = 0;
                                                nextMenu = MenuTypes.HIGHSCORES_MENU;
                                                highscoresMenu.Initialize(ref graphics);
                                            }
                                            else
                                            {
                                                // Without a device, the check at the top of
                                                // UpdateMenu reopens the selector, and
                                                // needToShowHighscores lets the main menu continue
                                                // once a device arrives.
                                                StorageDeviceSelectorShowed = false; // if the user doesn't select a storage device in th update method, it presents the plan again
                                                needToShowHighscores = true;
                                            }
                                            break;

                                        case "HOW TO PLAY":
                                            menuFadeAnimation = true;
                                            menuFadeAmount = 0;
                                            nextMenu = MenuTypes.HOW_TO_PLAY_MENU;
                                            // Scrolls the help page back to its top before showing
                                            // it.
                                            howToPlayMenu.page.Y = 0;
                                            howToPlayMenu.UpdatePosition();
                                            break;

                                        case "CREDITS":
                                            menuFadeAnimation = true;
                                            menuFadeAmount = 0;
                                            nextMenu = MenuTypes.CREDITS_MENU;
                                            break;

                                        case "EXIT":
                                            this.Exit();
                                            break;
                                    }
                                }

                            }

                            // Runs on both passes, so the main menu keeps fading in while it is
                            // either screen of a transition.
                            this.mainMenu.UpdateFadeIn(deltaTime);
                            break;
                        }
                    case MenuTypes.MATCH_MENU:
                        {

                            // A sign-in or sign-out changes the count and forces the profile data
                            // to reload.
                            if (Gamer.SignedInGamers.Count != ENGINE_GLOBALS.currentlySignedInGamers)
                            {
                                ENGINE_GLOBALS.gamersDataLoaded = false;
                                getProfileStarted = false;
                            }

                            if (getProfileStarted == false)
                            {
                                // A fresh array replaces the pictures, so no earlier picture
                                // remains until the data loads again.
                                ENGINE_GLOBALS.GetGamersData();
                                getProfileStarted = true;
                                ENGINE_GLOBALS.currentPlayerImage = new Texture2D[2];
                            }


                            // loading the images of all players selectable

                            if (ENGINE_GLOBALS.gamersDataLoaded)
                            {

                                // For each human player slot, copies the picture of the signed-in
                                // gamer on the same pad; CPU slots and pads without a signed-in
                                // gamer are left unchanged.
                                for (int j = 0; j < ENGINE_GLOBALS.playerIndex.Length; j++)
                                {
                                    for (int k = 0; k < ENGINE_GLOBALS.gamersData.Length; k++)
                                    {
                                        if ((ENGINE_GLOBALS.gamersData[k].signedInGamer != null) && (ENGINE_GLOBALS.playerIndex[j] == ENGINE_GLOBALS.gamersData[k].signedInGamer.PlayerIndex) && !(ENGINE_GLOBALS.playerIsCpu[j]))
                                        {
                                            ENGINE_GLOBALS.currentPlayerImage[j] = ENGINE_GLOBALS.gamersData[k].gamerProfile.GamerPicture;
                                            break;
                                        }
                                    }
                                }

                            }

                            if (!(menuFadeAnimation) && (i == 0) && !(Guide.IsVisible))
                            {

                                // While player two is CPU, the highest-numbered active pad other
                                // than the leader's becomes player two's pad, and an A press on
                                // that pad replaces the CPU with a human.
                                if (ENGINE_GLOBALS.playerIsCpu[1])
                                {
                                    // if keybaord or fisrt gamepad is active select wich gamepad already selected!
                                    for (int j = 0; j < 4; j++)
                                        if (j != (int)ENGINE_GLOBALS.leaderPlayerIndex && (AUX_LIBRARY.AuxLibrary.GamepadIsAtRest((PlayerIndex)j) == false))
                                            ENGINE_GLOBALS.playerIndex[1] = (PlayerIndex)j;

                                }


                                this.oldPadsState[0] = this.currentPadsState[0];
                                this.currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                                // Slot 1 tracks player two's pad, so its A and Y edges are
                                // detected apart from the leader's.
                                this.oldPadsState[1] = this.currentPadsState[1];
                                this.currentPadsState[1] = GamePad.GetState(ENGINE_GLOBALS.playerIndex[1]);

                                // enables the player 2 to replace cpu if the person want play with another gamer
                                if (ENGINE_GLOBALS.playerIsCpu[1])
                                {
                                    if (currentPadsState[1].Buttons.A == ButtonState.Pressed && oldPadsState[1].Buttons.A == ButtonState.Released)
                                        ENGINE_GLOBALS.playerIsCpu[1] = false;
                                }

                                // otehr players
                                for (int j = 0; j < 2; j++)
                                {
                                    // Y toggles vibration only for human players; the CPU slot
                                    // keeps the setting PLAY gave it.
                                    if (!(ENGINE_GLOBALS.playerIsCpu[j]))
                                    {

                                        // if the users uses Y the vibration will be disabled
                                        if (currentPadsState[j].Buttons.Y == ButtonState.Pressed && oldPadsState[j].Buttons.Y == ButtonState.Released)
                                            ENGINE_GLOBALS.padVibrationActive[j] = !(ENGINE_GLOBALS.padVibrationActive[j]);
                                    }
                                }


                                // Only the leader's A advances; SetMatchOptions applies the chosen
                                // options, and SelectFloor(0) prepares the floor preview shown on
                                // the table screen.
                                if (currentPadsState[0].Buttons.A == ButtonState.Pressed && oldPadsState[0].Buttons.A == ButtonState.Released)
                                {
                                    gameWorld.gameAudio.PlayMenuAccept();

                                    // sets teh playing field size and speed
                                    this.matchMenu.SetMatchOptions();

                                    menuFadeAnimation = true;
                                    menuFadeAmount = 0;
                                    nextMenu = MenuTypes.TABLE_SELECT_MENU;

                                    // The table screen is initialized before the fade starts, like
                                    // the other destinations.
                                    tableSelectMenu.Initialize(ref graphics);

                                    // used to initialize the quick preview
                                    gameWorld.SelectFloor(0);
                                }

                                // B or Back returns to the main menu; && binds tighter than ||, so
                                // each button is tested as its own edge.
                                if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released || currentPadsState[0].Buttons.Back == ButtonState.Pressed && oldPadsState[0].Buttons.Back == ButtonState.Released)
                                {
                                    menuFadeAnimation = true;
                                    menuFadeAmount = 0;
                                    nextMenu = MenuTypes.MAIN_MENU;
                                    this.mainMenu.Initialize(ref graphics);
                                }



                                // if the thumb is up or DPad up is pressed
                                if ((currentPadsState[0].ThumbSticks.Left.Y > 0.0f && oldPadsState[0].ThumbSticks.Left.Y == 0.0f) ||
                                    (currentPadsState[0].DPad.Up == ButtonState.Pressed && oldPadsState[0].DPad.Up == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();

                                    menuCamera.Shake(-600, 600, 0.2f);
                                    matchMenu.SelectPreviousItem();
                                }
                                else if ((currentPadsState[0].ThumbSticks.Left.Y < 0.0f && oldPadsState[0].ThumbSticks.Left.Y == 0.0f) ||
                                        (currentPadsState[0].DPad.Down == ButtonState.Pressed && oldPadsState[0].DPad.Down == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();

                                    menuCamera.Shake(-600, 600, 0.2f);
                                    matchMenu.SelectNextItem();
                                }

                                // Left and right change the option of the selected item rather
                                // than the item itself.
                                if ((currentPadsState[0].ThumbSticks.Left.X > 0.0f && oldPadsState[0].ThumbSticks.Left.X == 0.0f) ||
                                    (currentPadsState[0].DPad.Right == ButtonState.Pressed && oldPadsState[0].DPad.Right == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();
                                    matchMenu.SelectNextItemOption();
                                }
                                else if ((currentPadsState[0].ThumbSticks.Left.X < 0.0f && oldPadsState[0].ThumbSticks.Left.X == 0.0f) ||
                                   (currentPadsState[0].DPad.Left == ButtonState.Pressed && oldPadsState[0].DPad.Left == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();
                                    matchMenu.SelectPreviousItemOption();
                                }

                            }

                            // Runs on both passes like the other fade-ins.
                            this.matchMenu.UpdateFadeIn(deltaTime);

                            break;
                        }
                    case MenuTypes.HIGHSCORES_MENU:
                        {
                            if (!(menuFadeAnimation) && (i == 0) && !(Guide.IsVisible))
                            {
                                // Reaching this screen clears the pending request, so the main
                                // menu does not jump here again.
                                needToShowHighscores = false;

                                oldPadsState[0] = currentPadsState[0];
                                currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                                if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released || currentPadsState[0].Buttons.Back == ButtonState.Pressed && oldPadsState[0].Buttons.Back == ButtonState.Released)
                                {
                                    menuFadeAnimation = true;
                                    menuFadeAmount = 0;
                                    nextMenu = MenuTypes.MAIN_MENU;
                                    this.mainMenu.Initialize(ref graphics);
                                }
                            }

                            this.highscoresMenu.UpdateFadeIn(deltaTime);
                            break;
                        }
                    case MenuTypes.HOW_TO_PLAY_MENU:
                        {
                            // if that's not the end of the menu fade animation or means the second menu dosen't need to be updated ( i == 0) or the guide is visible, skip it
                            if (menuFadeAnimation || (i != 0) || Guide.IsVisible)
                                break;


                            this.oldPadsState[0] = this.currentPadsState[0];
                            this.currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                            if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released || currentPadsState[0].Buttons.Back == ButtonState.Pressed && oldPadsState[0].Buttons.Back == ButtonState.Released)
                            {
                                menuFadeAnimation = true;
                                menuFadeAmount = 0;
                                nextMenu = MenuTypes.MAIN_MENU;
                                mainMenu.Initialize(ref graphics);
                            }

                            // Scrolling tests the held state, not an edge, so the page keeps
                            // moving every frame the stick or D-pad is held; up calls ScrollDown
                            // and down calls ScrollUp.
                            if (currentPadsState[0].ThumbSticks.Left.Y > 0.0f || currentPadsState[0].DPad.Up == ButtonState.Pressed)
                                howToPlayMenu.ScrollDown();
                            else if (currentPadsState[0].ThumbSticks.Left.Y < 0.0f || currentPadsState[0].DPad.Down == ButtonState.Pressed)
                                howToPlayMenu.ScrollUp();

                            break;
                        }
                    // Only B or Back acts here, and this screen has no fade-in update.
                    case MenuTypes.CREDITS_MENU:
                        {
                            // if that's not the end of the menu fade animation or means the second menu dosen't need to be updated ( i == 0) or the guide is visible, skip it
                            if (menuFadeAnimation || (i != 0) || Guide.IsVisible)
                                break;

                            this.oldPadsState[0] = this.currentPadsState[0];
                            this.currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                            if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released || currentPadsState[0].Buttons.Back == ButtonState.Pressed && oldPadsState[0].Buttons.Back == ButtonState.Released)
                            {
                                menuFadeAnimation = true;
                                menuFadeAmount = 0;
                                nextMenu = MenuTypes.MAIN_MENU;
                                mainMenu.Initialize(ref graphics);
                            }

                            break;
                        }
                    case MenuTypes.TABLE_SELECT_MENU:
                        {


                            if (!(menuFadeAnimation) && (i == 0) && !(Guide.IsVisible))
                            {

                                oldPadsState[0] = currentPadsState[0];
                                currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                                // With a human player two the match starts at once; against the
                                // CPU the difficulty screen comes first.
                                if (currentPadsState[0].Buttons.A == ButtonState.Pressed && oldPadsState[0].Buttons.A == ButtonState.Released)
                                {
                                    // just launch the match
                                    if (!ENGINE_GLOBALS.playerIsCpu[1])
                                    {
                                        gameWorld.gameAudio.PlayMenuAccept();

                                        // InitializeMatch runs before SetState, so the world is
                                        // ready when the world update and draw routines take over
                                        // on the next frame.
                                        gameWorld.InitializeMatch(true);
                                        this.SetState(GameState.GAME_WORLD);
                                    }
                                    else
                                    {
                                        gameWorld.gameAudio.PlayMenuAccept();

                                        menuFadeAnimation = true;
                                        menuFadeAmount = 0;
                                        // The difficulty screen is initialized before the fade
                                        // begins.
                                        nextMenu = MenuTypes.DEFFICULTY_SELECT;
                                        difficultyMenu.Initialize(ref graphics);
                                    }

                                }

                                if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released || currentPadsState[0].Buttons.Back == ButtonState.Pressed && oldPadsState[0].Buttons.Back == ButtonState.Released)
                                {
                                    menuFadeAnimation = true;
                                    menuFadeAmount = 0;
                                    nextMenu = MenuTypes.MATCH_MENU;
                                    matchMenu.Initialize(ref graphics);
                                }

                                // only the full version allows to swap the playing field
                                if (!Guide.IsTrialMode)
                                {
                                    // Table swapping is only reachable outside trial mode,
                                    // matching the trial notice drawn on this screen.
                                    if ((currentPadsState[0].ThumbSticks.Left.X > 0.0f && oldPadsState[0].ThumbSticks.Left.X == 0.0f) ||
                                        (currentPadsState[0].DPad.Right == ButtonState.Pressed && oldPadsState[0].DPad.Right == ButtonState.Released))
                                    {
                                        gameWorld.gameAudio.PlayMenuHover();
                                        tableSelectMenu.SelectNextTable(ref gameWorld);
                                    }
                                    else if ((currentPadsState[0].ThumbSticks.Left.X < 0.0f && oldPadsState[0].ThumbSticks.Left.X == 0.0f) ||
                                            (currentPadsState[0].DPad.Left == ButtonState.Pressed && oldPadsState[0].DPad.Left == ButtonState.Released))
                                    {
                                        gameWorld.gameAudio.PlayMenuHover();
                                        tableSelectMenu.SelectPreviousTable(ref gameWorld);
                                    }
                                }
                            }
                            // Runs on both passes like the other fade-ins.
                            tableSelectMenu.UpdateFadeIn(deltaTime);

                            break;
                        }
                    case MenuTypes.DEFFICULTY_SELECT:
                        {
                            if (!(menuFadeAnimation) && (i == 0) && !(Guide.IsVisible))
                            {
                                oldPadsState[0] = currentPadsState[0];
                                currentPadsState[0] = GamePad.GetState(ENGINE_GLOBALS.leaderPlayerIndex);

                                if (currentPadsState[0].Buttons.B == ButtonState.Pressed && oldPadsState[0].Buttons.B == ButtonState.Released || currentPadsState[0].Buttons.Back == ButtonState.Pressed && oldPadsState[0].Buttons.Back == ButtonState.Released)
                                {
                                    menuFadeAnimation = true;
                                    menuFadeAmount = 0;
                                    nextMenu = MenuTypes.TABLE_SELECT_MENU;
                                    tableSelectMenu.Initialize(ref graphics);
                                }

                                if (currentPadsState[0].Buttons.A == ButtonState.Pressed && oldPadsState[0].Buttons.A == ButtonState.Released)
                                {
                                    // Maps item text to Difficulty, with CHALLENGING selecting
                                    // HARD; if no case matches, difficultyLevel keeps its earlier
                                    // value and the match still starts.
                                    switch (difficultyMenu.items[difficultyMenu.selectedItemIndex].text)
                                    {
                                        case "EASY":
                                            ENGINE_GLOBALS.difficultyLevel = Difficulty.EASY;
                                            break;

                                        case "MEDIUM":
                                            ENGINE_GLOBALS.difficultyLevel = Difficulty.MEDIUM;
                                            break;


                                        case "CHALLENGING":
                                            ENGINE_GLOBALS.difficultyLevel = Difficulty.HARD;
                                            break;

                                    }
                                    gameWorld.gameAudio.PlayMenuAccept();

                                    // Same start sequence as the human-versus-human path on the
                                    // table screen.
                                    gameWorld.InitializeMatch(true);
                                    this.SetState(GameState.GAME_WORLD);

                                }

                                if ((currentPadsState[0].ThumbSticks.Left.Y > 0.0f && oldPadsState[0].ThumbSticks.Left.Y == 0.0f) ||
                                    (currentPadsState[0].DPad.Up == ButtonState.Pressed && oldPadsState[0].DPad.Up == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();

                                    menuCamera.Shake(-600, 600, 0.2f);
                                    difficultyMenu.SelectPreviousItem();
                                }
                                else if ((currentPadsState[0].ThumbSticks.Left.Y < 0.0f && oldPadsState[0].ThumbSticks.Left.Y == 0.0f) ||
                                    (currentPadsState[0].DPad.Down == ButtonState.Pressed && oldPadsState[0].DPad.Down == ButtonState.Released))
                                {
                                    gameWorld.gameAudio.PlayMenuHover();

                                    menuCamera.Shake(-600, 600, 0.2f);
                                    difficultyMenu.SelectNextItem();
                                }
                            }
                            difficultyMenu.UpdateFadeIn(deltaTime);

                            break;
                        }

                }
            }

            // if the menu fade animation is running ....
            if (menuFadeAnimation)
            {
                // increase the menu fade amount
                if (menuFadeAmount < 1.0f)
                    menuFadeAmount += 5 * deltaTime;
                else if (menuFadeAmount >= 1.0f)
                {

                    // invert currentMenu and nextMenu
                    MenuTypes menuToReplace = currentMenu;
                    // At an amount of 1 the pair swaps: the new screen becomes currentMenu and the
                    // old one stays as nextMenu, still updated and drawn on pass 1. At 60 fps each
                    // frame adds 5 * 0.0167 ≈ 0.083, so the swap comes after about 12 frames,
                    // roughly 0.2 s.
                    SetCurrentMenu(nextMenu);
                    nextMenu = menuToReplace;

                    // stops menu changing txansition
                    menuFadeAmount = 0.0f;
                    // Clearing the flag re-enables input on pass 0 from the next frame.
                    menuFadeAnimation = false;
                }
            }
        }



        /// <summary>
        /// Runs the world update. In multithreaded mode it is the body of updateThread: it pins the
        /// thread to processor 4 and loops, reading the deltaTime the main thread keeps writing,
        /// until the world reports TERMINATED, then unloads the world and aborts the thread. In
        /// single-threaded mode it does one world update per call and, once the world is
        /// TERMINATED, switches back to the main menu.
        /// </summary>
        private void UpdateGameWorld()
        {

            // if multithreading is required pins the update thread to the core 4 and use efficent time  
            if (ENGINE_GLOBALS.gameSettings.multiThreading)
            {

                // this system thread will run on core 4 , important to avoid for example thread 5 to run on core 4 dopping its performances
                updateThread.SetProcessorAffinity(new int[1] { 4 });

                // if multithreading is required the engine will never exit from this while(... is required else the thread will be automatically terminated by the main thread (gameWorldUpdateLoop))
                while (gameWorld.currentState != WorldStates.TERMINATED)
                {

                    gameWorld.Update(deltaTime, ref keyboardState);


                }
                // After the loop the world is unloaded and updateThread, the running thread, is
                // aborted.
                gameWorld.Unload();
                updateThread.Abort();


            }
            // if no multithreading is required the engine will exit from this function drawing the other frame
            else
            {
                // One world step per frame while the match runs.
                if (gameWorld.currentState != WorldStates.TERMINATED)
                    gameWorld.Update(deltaTime, ref keyboardState);
                else // if it's exiting ...
                {
                    // SetState resets the pair to MAIN_MENU / MATCH_MENU and reuses the existing
                    // render targets and effect; the main menu is then re-initialized so it opens
                    // in its reset state.
                    SetState(GameState.GAME_MENU);
                    SetCurrentMenu(MenuTypes.MAIN_MENU);
                    mainMenu.Initialize(ref graphics);
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Calls whichever draw routine SetState chose last.
            DrawDelegate.Invoke();
        }




        /// <summary>
        /// Phase of the menu zoom oscillation in radians; it only grows.
        /// </summary>
        private static float menuZoomPhase = 0;

        /// <summary>
        /// Renders currentMenu into currentMenuRenderTarget and nextMenu into nextMenuRenderTarget,
        /// each cleared to black first, then draws both through menuEffect onto the back buffer
        /// with menuFadeAmount as blend factor. A menu type without a case, such as BLACK_SCREEN,
        /// leaves its target plain black. The zoom and the invalid-profile timer advance here too.
        /// </summary>
        private void DrawMenu()
        {
            menuZoomPhase += 3 * deltaTime;

            // zoomAmount swings between 0 and 1; at 3 rad/s the field of view goes from 60° to 45°
            // and back about every 2.1 s (2π / 3).
            float zoomAmount = .5f * (float)Math.Sin(menuZoomPhase) + .5f;

            float fieldOfView = MathHelper.Lerp(MathHelper.ToRadians(60.0f), MathHelper.ToRadians(45.0f), zoomAmount);
            // Rebuilt every frame with near/far planes of 100 and 300000, replacing the projection
            // created in LoadMenu.
            menuCamera.projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, menuCamera.aspectRatio, 100, 300000.0f);
            // draws scenes on render targets
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    menuToDraw = currentMenu;
                    // Render target 0 is switched before clearing, so each screen gets its own
                    // black canvas.
                    graphics.GraphicsDevice.SetRenderTarget(0, currentMenuRenderTarget);
                }
                else
                {
                    menuToDraw = nextMenu;
                    graphics.GraphicsDevice.SetRenderTarget(0, nextMenuRenderTarget);
                }

                graphics.GraphicsDevice.Clear(Color.Black);

                switch (menuToDraw)
                {
                    case MenuTypes.TITLE_SCREEN:
                        {
                            Vector2 pos = new Vector2();
                            // Centres the title image: a 1024-wide image on a 1280 viewport would
                            // start at x = 640 - 512 = 128.
                            pos.X = graphics.GraphicsDevice.Viewport.Width / 2f - titleScreen.Width / 2;
                            pos.Y = graphics.GraphicsDevice.Viewport.Height / 2f - titleScreen.Height / 2;

                            // SaveStateMode.SaveState restores the device render states after the
                            // batch, so the blend settings made in Initialize survive for the 3D
                            // draws.
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

                            spriteBatch.Draw(titleScreen, pos, Color.White);

                            spriteBatch.End();

                            break;
                        }
                    case MenuTypes.MAIN_MENU:
                        {
                            Draw3DMenuBackground();

                            String muteText;
                            // Shows what Y will do next: disable while any volume is set, enable
                            // at 0.
                            if (ENGINE_GLOBALS.musicVolume > 0)
                                muteText = "y DISABLE MUSIC";
                            else
                                muteText = "y ENABLE MUSIC";

                            Vector2 pos = new Vector2();
                            // Centred for the 0.65 scale by subtracting half the scaled width from
                            // the viewport centre; placed 75 px below the last item.
                            pos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(muteText).X * 0.65f) / 2;
                            pos.Y = mainMenu.items[mainMenu.items.Length - 1].textPos.Y + 75;

                            Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                            spriteBatch.Draw(menuBackground, destinationRectangle, Color.White);
                            spriteBatch.DrawString(mainMenu.spriteFont, muteText, pos, Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

                            if (Guide.IsTrialMode)
                            {
                                Color color;
                                String textStr;
                                // The timer advances here in milliseconds, so the notice lasts 700
                                // ms of drawn frames before the purchase hint returns.
                                if (invalidProfile && elapsedInvalidProfileTime <= invalidProfileDuration)
                                {
                                    color = Color.Yellow;
                                    textStr = "INVALID PROFILE";

                                    elapsedInvalidProfileTime += deltaTime * 1000;
                                }
                                else
                                {
                                    color = Color.White;
                                    textStr = "b BUY THE FULL VERSION";
                                }

                                // Using half the measured size as origin centres the text on
                                // textPos, 120 px above the first item.
                                Vector2 origin = mainMenu.spriteFont.MeasureString(textStr) / 2.0f;
                                Vector2 textPos = new Vector2();
                                textPos.X = graphics.GraphicsDevice.Viewport.Width / 2;
                                textPos.Y = mainMenu.items[0].textPos.Y - 120;

                                spriteBatch.DrawString(mainMenu.spriteFont, textStr, textPos, color, 0, origin, 1.0f, SpriteEffects.None, 0);

                            }

                            spriteBatch.End();

                            mainMenu.Draw();

                            break;
                        }
                    case MenuTypes.MATCH_MENU:
                        {
                            Draw3DMenuBackground();

                            // The run of spaces pushes the two hints to opposite ends of one
                            // centred string.
                            String backText = "b BACK                                                                            a NEXT";
                            Vector2 textPos = new Vector2();
                            textPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(backText).X * 0.6f) / 2;
                            // Hints sit 100 px above the bottom edge; on 720 lines that is y =
                            // 620.
                            textPos.Y = graphics.GraphicsDevice.Viewport.Height - 100;

                            Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

                            spriteBatch.Draw(menuBackground, destinationRectangle, Color.White);
                            spriteBatch.DrawString(mainMenu.spriteFont, backText, textPos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);

                            spriteBatch.End();

                            matchMenu.Draw();

                            break;
                        }

                    case MenuTypes.HIGHSCORES_MENU:
                        {
                            Draw3DMenuBackground();

                            // Four bolt positions frame the scores: ±400 px horizontally from the
                            // menu position, with 128 subtracted on the right, and 64 px above the
                            // first and last rows. With position (640, 110) the top pair sits at x
                            // = 240 and x = 912, y = 46.
                            Vector2 boltsTopLeftPos = new Vector2(highscoresMenu.position.X - 400, highscoresMenu.position.Y - 64);
                            Vector2 boltsTopRightPos = new Vector2(highscoresMenu.position.X + 400 - 128, highscoresMenu.position.Y - 64);
                            Vector2 boltsDownLeftPos = new Vector2(highscoresMenu.position.X - 400, highscoresMenu.items[highscoresMenu.items.Length - 1].textPos.Y - 64);
                            Vector2 boltsDownRightPos = new Vector2(highscoresMenu.position.X + 400 - 128, highscoresMenu.items[highscoresMenu.items.Length - 1].textPos.Y - 64);

                            Rectangle sourceRectangle = new Rectangle(0, 0, 10, 10);
                            Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                            // Alpha is 1, so this colour draws the texture untinted.
                            Color transparentColor = new Color(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));

                            String backText = "b BACK";
                            Vector2 textPos = new Vector2();
                            textPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(backText).X * 0.6f) / 2;
                            // Placed 10 px under the last score row, using that row's stored text
                            // height.
                            textPos.Y = highscoresMenu.items[highscoresMenu.items.Length - 1].textPos.Y + highscoresMenu.items[highscoresMenu.items.Length - 1].textSize.Y + 10;

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                            // The 10x10 top-left region of the background is stretched over the
                            // whole screen; the next draw fills the column between the left and
                            // right bolts.
                            spriteBatch.Draw(menuBackground, destinationRectangle, sourceRectangle, transparentColor);

                            // draws the gameplay of the menu and suddenly after the white derectifed rectangle containing the text
                            sourceRectangle = new Rectangle(616, 356, 718, 466);
                            // The strip starts 64 px right of the left bolts and is as wide as the
                            // distance between the left and right bolt positions, 672 px in the
                            // example above.
                            destinationRectangle = new Rectangle((int)(boltsTopLeftPos.X + 64), 0, (int)MathHelper.Distance(boltsTopLeftPos.X, boltsTopRightPos.X), graphics.GraphicsDevice.Viewport.Height);
                            spriteBatch.Draw(menuBackground, destinationRectangle, sourceRectangle, transparentColor);

                            spriteBatch.End();

                            // Scores are drawn between the two sprite batches, so the bolts and
                            // the back hint land on top of them.
                            highscoresMenu.Draw(ref graphics);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

                            spriteBatch.Draw(boltTexture, boltsTopLeftPos, Color.White);
                            // One texture serves all four corners through horizontal, vertical and
                            // combined flips.
                            spriteBatch.Draw(boltTexture, boltsTopRightPos, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
                            spriteBatch.Draw(boltTexture, boltsDownLeftPos, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipVertically, 0.0f);
                            spriteBatch.Draw(boltTexture, boltsDownRightPos, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0.0f);


                            spriteBatch.DrawString(mainMenu.spriteFont, backText, textPos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);

                            spriteBatch.End();

                            break;
                        }
                    case MenuTypes.CREDITS_MENU:
                        {
                            Draw3DMenuBackground();


                            String backText = "b BACK";
                            Vector2 textPos = new Vector2();
                            textPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(backText).X * 0.6f) / 2;


                            String creditText;
                            creditText =
                            "      DEVELOPED BY" + "\n" +
                            "\n" +
                            "   JOHN EXAMPLE" + "\n" +
                            "JANE SAMPLEPERSON";
                            Vector2 creditPos = new Vector2();
                            // Centres the credit block on screen; the back hint goes 80 px below
                            // its bottom.
                            creditPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(creditText).X) / 2;
                            creditPos.Y = graphics.GraphicsDevice.Viewport.Height / 2 - (mainMenu.spriteFont.MeasureString(creditText).Y) / 2;

                            textPos.Y = creditPos.Y + mainMenu.spriteFont.MeasureString(creditText).Y + 80;


                            Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                            spriteBatch.Draw(menuBackground, destinationRectangle, Color.White);
                            spriteBatch.DrawString(mainMenu.spriteFont, creditText, creditPos, Color.Orange);
                            spriteBatch.DrawString(mainMenu.spriteFont, backText, textPos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);

                            spriteBatch.End();
                            break;
                        }

                    case MenuTypes.HOW_TO_PLAY_MENU:
                        {
                            Draw3DMenuBackground();

                            // The same 10x10 top-left region as on the highscores screen,
                            // stretched over the screen.
                            Rectangle sourceRectangle = new Rectangle(0, 0, 10, 10);
                            Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                            // draws background black with white rectangle
                            spriteBatch.Draw(menuBackground, destinationRectangle, sourceRectangle, Color.White);

                            // draws the sletf "textured" scren as first line dividing the white rectangle (sourceRectangle are exactly the same as above to draw a complete black screen)
                            sourceRectangle = new Rectangle(616, 356, 718, 466);
                            // A column of the background as wide as the help page covers the full
                            // viewport height behind the text.
                            destinationRectangle = new Rectangle(this.howToPlayMenu.page.X, 0, this.howToPlayMenu.page.Width, graphics.GraphicsDevice.Viewport.Height);
                            spriteBatch.Draw(menuBackground, destinationRectangle, sourceRectangle, Color.White);







                            // updates every description of help presetn in the help menu
                            for (int j = 0; j < this.howToPlayMenu.descriptions.Length; j++)
                            {
                                // currentPos and currentRectangle are the positions kept by the
                                // help menu after scrolling, not the base positions set in
                                // LoadHowToPlayMenu.
                                spriteBatch.DrawString(mainMenu.spriteFont, this.howToPlayMenu.descriptions[j].text, this.howToPlayMenu.descriptions[j].currentPos, this.howToPlayMenu.descriptions[j].color, 0, Vector2.Zero,
                                   this.howToPlayMenu.descriptions[j].textSize, SpriteEffects.None, 0);
                            }


                            // draws every image
                            for (int j = 0; j < this.howToPlayMenu.images.Length; j++)
                            {
                                spriteBatch.Draw(this.howToPlayMenu.images[j].image, this.howToPlayMenu.images[j].currentRectangle, Color.White);
                            }



                            // draws the 2 arrows which allows the user to know if look upper / lower using sprites ( center of the texture is in 0,0 so  its centered horizontally to diplay half arrow above and half below
                            Color firstArrowColor = Color.Khaki;
                            Color secondArrowColor = Color.Khaki;
                            // Reads the leader state saved by UpdateMenu, so the arrow for the
                            // held direction turns lime.
                            if (currentPadsState[0].ThumbSticks.Left.Y > 0.0f || currentPadsState[0].DPad.Up == ButtonState.Pressed)
                                firstArrowColor = Color.Lime;
                            else if (currentPadsState[0].ThumbSticks.Left.Y < 0.0f || currentPadsState[0].DPad.Down == ButtonState.Pressed)
                                secondArrowColor = Color.Lime;




                            // The "%" glyph of the menu font is measured to size the arrow column
                            // left of the page.
                            Vector2 arrowSize = mainMenu.spriteFont.MeasureString("%");

                            Vector2 arrowPos = new Vector2(this.howToPlayMenu.page.X - arrowSize.X, 50);

                            // draws the bllack rectangle
                            sourceRectangle = new Rectangle(10, 10, 11, 11);
                            // A strip as wide as the glyph runs down the full height behind both
                            // arrows.
                            spriteBatch.Draw(menuBackground, new Rectangle((int)(arrowPos.X), 0, (int)arrowSize.X, graphics.GraphicsDevice.Viewport.Height), sourceRectangle, Color.White);


                            spriteBatch.DrawString(mainMenu.spriteFont, "%", arrowPos, firstArrowColor);

                            // The lower arrow is the same glyph flipped vertically, 50 px above
                            // the bottom edge.
                            arrowPos = new Vector2(this.howToPlayMenu.page.X - arrowSize.X, graphics.GraphicsDevice.Viewport.Height - arrowSize.Y - 50);
                            spriteBatch.DrawString(mainMenu.spriteFont, "%", arrowPos, secondArrowColor, 0, Vector2.Zero, 1.0f, SpriteEffects.FlipVertically, 0);



                            spriteBatch.End();

                            break;
                        }

                    case MenuTypes.TABLE_SELECT_MENU:
                        {
                            String backText;
                            // The right-hand hint reads NEXT when the difficulty screen follows
                            // and PLAY when the match starts directly, matching the A handling in
                            // UpdateMenu.
                            if (ENGINE_GLOBALS.playerIsCpu[1])
                                backText = "b BACK                                                                            a NEXT";
                            else
                                backText = "b BACK                                                                            a PLAY";

                            Vector2 backTextPos = new Vector2();
                            backTextPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(backText).X * 0.6f) / 2;
                            backTextPos.Y = graphics.GraphicsDevice.Viewport.Height - 100;

                            // Trial mode replaces the table preview with the commands picture and
                            // a notice, matching the swap lock in UpdateMenu.
                            if (Guide.IsTrialMode)
                            {
                                Draw3DMenuBackground();

                                // just draws a black rectangle containing the commands and a text above saying that this is a trial and invalidate the score
                                Rectangle sourceRectangle = new Rectangle(0, 0, 10, 10);
                                Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);
                                spriteBatch.Draw(menuBackground, destinationRectangle, sourceRectangle, Color.White);
                                spriteBatch.End();


                                Vector2 commandsPos = new Vector2();
                                // Centres commands and shifts it 30 px down; the two text lines
                                // are then placed 140 and 90 px above its top.
                                commandsPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - commands.Width / 2;
                                commandsPos.Y = graphics.GraphicsDevice.Viewport.Height / 2 - commands.Height / 2;
                                commandsPos.Y += 30;

                                String trialText = "THIS IS A TRIAL VERSION";
                                String trialText2 = "    PLEASE BUY THE FULL GAME TO" + "\n" + "SWAP TABLE AND SAVE HIGHSCORES";

                                float textSize = 0.65f;

                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

                                spriteBatch.Draw(commands, commandsPos, Color.White);

                                // Each line is centred using its width at the 0.65 scale.
                                commandsPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - tableSelectMenu.spriteFont.MeasureString(trialText).X * textSize / 2;
                                commandsPos.Y -= 140;
                                spriteBatch.DrawString(tableSelectMenu.spriteFont, trialText, commandsPos, Color.Khaki, 0, Vector2.Zero, textSize, SpriteEffects.None, 0f);

                                commandsPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - tableSelectMenu.spriteFont.MeasureString(trialText2).X * textSize / 2;
                                commandsPos.Y += 50;
                                spriteBatch.DrawString(tableSelectMenu.spriteFont, trialText2, commandsPos, Color.White, 0, Vector2.Zero, textSize, SpriteEffects.None, 0f);


                                spriteBatch.DrawString(mainMenu.spriteFont, backText, backTextPos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                                spriteBatch.End();

                            }
                            else
                            {
                                Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);


                                Vector2 arrowSize = tableSelectMenu.spriteFont.MeasureString("%");
                                Vector2 firstArrowPos = new Vector2();
                                Vector2 secondArrowPos = new Vector2();

                                // The arrows are rotated -90°, so their on-screen width comes from
                                // the glyph's height and they extend upward from their position;
                                // adding half the glyph width centres them on the floor preview,
                                // 20 px outside each side.
                                firstArrowPos.X = tableSelectMenu.floorRectangle.X - arrowSize.Y - 20;
                                firstArrowPos.Y = tableSelectMenu.floorRectangle.Y + (tableSelectMenu.floorRectangle.Height / 2 + arrowSize.X / 2);


                                secondArrowPos.X = tableSelectMenu.floorRectangle.X + tableSelectMenu.floorRectangle.Width + 20;
                                secondArrowPos.Y = tableSelectMenu.floorRectangle.Y + (tableSelectMenu.floorRectangle.Height / 2 + arrowSize.X / 2);

                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);


                                spriteBatch.Draw(menuBackground, destinationRectangle, Color.White);


                                spriteBatch.DrawString(mainMenu.spriteFont, "%", firstArrowPos, Color.Khaki, MathHelper.ToRadians(-90.0f), Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                                spriteBatch.DrawString(mainMenu.spriteFont, "%", secondArrowPos, Color.Khaki, MathHelper.ToRadians(-90.0f), Vector2.Zero, 1.0f, SpriteEffects.FlipVertically, 0.0f);
                                spriteBatch.DrawString(mainMenu.spriteFont, backText, backTextPos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);

                                spriteBatch.End();

                                // The table preview is drawn after the batch ends, on top of the
                                // background and hints.
                                tableSelectMenu.Draw(ref gameWorld);
                            }

                            break;
                        }
                    case MenuTypes.DEFFICULTY_SELECT:
                        {
                            Draw3DMenuBackground();

                            Rectangle destinationRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                            String backText = "b BACK                                                                            a PLAY";
                            Vector2 textPos = new Vector2();
                            textPos.X = graphics.GraphicsDevice.Viewport.Width / 2 - (mainMenu.spriteFont.MeasureString(backText).X * 0.6f) / 2;
                            textPos.Y = graphics.GraphicsDevice.Viewport.Height - 100;


                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

                            spriteBatch.Draw(menuBackground, destinationRectangle, Color.White);
                            spriteBatch.DrawString(mainMenu.spriteFont, backText, textPos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                            spriteBatch.End();

                            difficultyMenu.Draw();

                            break;
                        }

                }
            }

            // draw real back buffer
            graphics.GraphicsDevice.SetRenderTarget(0, null);

            // draws the final result of the 2 menus fading together
            menuEffect.Parameters["texelSize"].SetValue(screenQuad.texelSize);
            // The menu targets are unbound before their textures are read; the shader gets both
            // textures and the fade amount, and the quad draws them with the MenuEffect technique.
            menuEffect.Parameters["menuFadeAmount"].SetValue(menuFadeAmount);
            menuEffect.Parameters["currentMenu"].SetValue(currentMenuRenderTarget.GetTexture());
            menuEffect.Parameters["nextMenu"].SetValue(nextMenuRenderTarget.GetTexture());

            screenQuad.Draw(ref graphics, menuEffect, "MenuEffect");

        }



        /// <summary>
        /// Draws the arena behind a menu as seen from menuCamera: DrawIngameScreenContent runs
        /// before ingameScreenTexture is drawn, followed by the sky box, the in-game screen, the
        /// floor base, the floor of gameFloors[0], the walls, and the four glasses last in the
        /// order 2, 0, 1, 3. With alpha blending enabled globally in Initialize, changing this
        /// order can change how overlapping surfaces mix.
        /// </summary>
        private void Draw3DMenuBackground()
        {
            this.gameWorld.DrawIngameScreenContent(ref this.graphics);

            // Every object is drawn with menuCamera's view, projection and position rather than
            // the match camera.
            gameWorld.mainMap.DrawObject(gameWorld.skyBox.modelIndex, gameWorld.skyBox.materialIndex, ref gameWorld.skyBox.world, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);


            gameWorld.mainMap.DrawIngameScreen(ref gameWorld.ingameScreenTexture, ref gameWorld.ingameScreen.world, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);

            // draws floor base
            gameWorld.mainMap.DrawObject(gameWorld.floorBaseModel, gameWorld.floorBaseMaterial, ref gameWorld.floorBaseMatrix, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);
            // draws quick preview floor
            gameWorld.mainMap.DrawFloor(gameWorld.gameFloors[0].materialIndex, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);
            // draws walls
            gameWorld.mainMap.Draw(ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position, ref graphics);

            // Glasses come after the walls and floors; keep them last.
            gameWorld.mainMap.DrawObject(gameWorld.glasses[2].modelIndex, gameWorld.glassesMaterial, ref gameWorld.glasses[2].world, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);
            gameWorld.mainMap.DrawObject(gameWorld.glasses[0].modelIndex, gameWorld.glassesMaterial, ref gameWorld.glasses[0].world, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);
            gameWorld.mainMap.DrawObject(gameWorld.glasses[1].modelIndex, gameWorld.glassesMaterial, ref gameWorld.glasses[1].world, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);
            gameWorld.mainMap.DrawObject(gameWorld.glasses[3].modelIndex, gameWorld.glassesMaterial, ref gameWorld.glasses[3].world, ref menuCamera.view, ref menuCamera.projection, ref menuCamera.position);

        }

        /// <summary>
        /// World drawing straight to the current target, used when bloom is off.
        /// </summary>
        private void SimpleDraw()
        {
            gameWorld.Draw(ref graphics);
        }



        /// <summary>
        /// The previous frame's texture, kept for the trail blend; null until the first
        /// post-processed frame has finished.
        /// </summary>
        Texture2D oldFrame;
        /// <summary>
        /// Bloom chain: draw the world into frame, blend the previous frame over it at half alpha,
        /// downsample, extract bright pixels, blur them horizontally then vertically, and add the
        /// result back onto frame together with the distortion map on the back buffer. The blur
        /// alternates between downsampledFrame and frameToBlur because each pass reads one target
        /// while writing the other.
        /// </summary>
        private void DrawWithPostProcess()
        {


            // These are drawn before the frame target is bound; the distortion map is consumed in
            // the final pass.
            this.gameWorld.DrawIngameScreenContent(ref this.graphics);

            // draws the distortion map in a low resolution render target
            this.gameWorld.DrawDistortionMap(ref this.graphics);



            // prepeares the frame to get blurred
            graphics.GraphicsDevice.SetRenderTarget(0, screenQuad.frame);

            // The same call SimpleDraw uses, here rendering into frame.
            gameWorld.Draw(ref graphics);



            // Skipped on the first frame, when no earlier frame exists.
            if (oldFrame != null)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                // Drawn over the whole screen with alpha 0.5, so each pixel mixes half the new
                // frame with half the previous one.
                spriteBatch.Draw(oldFrame, gameWorld.fullScreenRectangle, frameBlur);
                spriteBatch.End();

            }


            // Downsampling step: frame is drawn with the default technique into downsampledFrame.
            graphics.GraphicsDevice.SetRenderTarget(0, screenQuad.downsampledFrame);

            // finally draws frame to rendering surface
            screenQuad.effect.CurrentTechnique = screenQuad.DefaultTechnique;
            screenQuad.frameParameter.SetValue(screenQuad.frame.GetTexture());
            screenQuad.Draw(ref graphics);


            graphics.GraphicsDevice.SetRenderTarget(0, screenQuad.frameToBlur);
            graphics.GraphicsDevice.Clear(Color.Black);

            // extracts the high luminance pixels
            screenQuad.effect.CurrentTechnique = screenQuad.hdrExtractionTechnique;
            // Bright-pixel extraction reads downsampledFrame and writes frameToBlur.
            screenQuad.frameParameter.SetValue(screenQuad.downsampledFrame.GetTexture());
            screenQuad.Draw(ref graphics);


            // blurs the high luminance pixels
            graphics.GraphicsDevice.SetRenderTarget(0, screenQuad.downsampledFrame);
            graphics.GraphicsDevice.Clear(Color.Black);

            screenQuad.effect.CurrentTechnique = screenQuad.HorizontalBlur;
            // Horizontal pass: frameToBlur is the input through downsampledFrameParameter and
            // downsampledFrame is the output.
            screenQuad.downsampledFrameParameter.SetValue(screenQuad.frameToBlur.GetTexture());
            screenQuad.Draw(ref graphics);

            graphics.GraphicsDevice.SetRenderTarget(0, screenQuad.frameToBlur);
            graphics.GraphicsDevice.Clear(Color.Black);

            screenQuad.effect.CurrentTechnique = screenQuad.VerticalBlur;
            // Vertical pass writes back into frameToBlur, which then holds the blurred highlights.
            screenQuad.downsampledFrameParameter.SetValue(screenQuad.downsampledFrame.GetTexture());
            screenQuad.Draw(ref graphics);





            // draws the blurred highlights on the original frame
            graphics.GraphicsDevice.SetRenderTarget(0, null);

            // Composite to the back buffer: AddFakeBloom receives the distortion map, the blurred
            // highlights and the full frame.
            screenQuad.SetCurrentTechnique("AddFakeBloom");

            screenQuad.distortionMapParameter.SetValue(gameWorld.distortionMap);

            screenQuad.downsampledFrameParameter.SetValue(screenQuad.frameToBlur.GetTexture());
            screenQuad.frameParameter.SetValue(screenQuad.frame.GetTexture());

            // Kept for the next frame's trail blend before the final composite is drawn.
            oldFrame = screenQuad.frame.GetTexture();


            screenQuad.Draw(ref graphics);


        }



    }



}
