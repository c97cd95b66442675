/*
 * Runs one match on a loaded map: the constructor loads the map and the assets, builds the tables,
 * the glasses and the in-game screen, and allocates fixed-size arrays for two players and up to
 * four balls. Update reads the pads, then runs the part of the state machine for currentState
 * (intro countdown, playing, pause menu, or the match ending sequence of winner screen, name
 * entry, record place and final menu), and then updates the camera, the messengers and the map.
 * While playing, balls move in several sub-steps per frame with collisions against players, side
 * walls, goal walls, bumpers and each other; hits, bonuses and stars raise the shared jackpot in
 * ingameScreenGui, and a goal gives it to the scorer multiplied by his combo. Only the first
 * ballsCount entries of the ball arrays are live, and RemoveBall keeps them packed. Draw renders
 * the scene, DrawDistortionMap and DrawIngameScreenContent render into their own targets and put
 * the previous render target back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GAME_MAP;

namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// the match: the arena map, the players, the balls, the bonuses and the in-game screen gui
    /// </summary>
    public class GAME_WORLD
    {
        #region constants
        /// <summary>
        /// caps the balls, ballTrails and starDropElapsed arrays; AddBall ignores requests beyond
        /// it and a multiball bonus spawned when the cap is reached turns into ADD_10.
        /// </summary>
        public const int maxBalls = 4;
        /// <summary>
        /// UpdateCpu also multiplies ball velocities by this count when estimating how soon a ball
        /// arrives.
        /// </summary>
        public const int ballSubSteps = 8;              // ball movement steps every frame, each one checked for collisions
        /// <summary>
        /// the jackpot goes back to this value after every goal and every blown ball.
        /// </summary>
        public const int startJackpot = 10;
        public const int bonusJackpot = 10;             // ADD_10 bonus
        public const int starJackpot = 5;               // a star hit by a ball
        /// <summary>
        /// stars are no longer dropped while trailElements holds this many.
        /// </summary>
        public const int maxStars = 30;
        public const float starDropTime = 0.4f;         // seconds between two stars dropped by a super fast ball
        /// <summary>
        /// also used by the in-game gui, which shows a combo only while this window is still open.
        /// </summary>
        public const float comboTime = 6.0f;            // seconds within a new goal makes a combo
        public const float maxSideTime = 10.0f;         // seconds a ball can stay in the same half
        /// <summary>
        /// applies only to balls added by bonuses, never to ball 0.
        /// </summary>
        public const int addedBallGoals = 3;            // goals after which an added ball explodes
        public const float introDuration = 3.0f;
        public const float transitionDuration = 1.0f;
        public const float winnerDuration = 4.0f;
        public const float recordPlaceDuration = 3.0f;
        public const float complimentDuration = 2.0f;
        /// <summary>
        /// size of the in-game screen render target; every gui position below is in these pixels,
        /// so x 320 is its center column.
        /// </summary>
        public const int ingameScreenWidth = 640;
        public const int ingameScreenHeight = 360;
        /// <summary>
        /// name entry cycles through these characters; the space is the last one, at index 36.
        /// </summary>
        public const string validChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 ";
        public const int nameLength = 10;
        /// <summary>
        /// picked by combo count minus two and clamped to the last entry: combo 2 shows GOOD!,
        /// combo 5 or more shows UNSTOPPABLE!.
        /// </summary>
        static readonly string[] compliments = { "GOOD!", "GREAT!", "AMAZING!", "UNSTOPPABLE!" };
        #endregion

        #region public members
        public GAME_GUI gameGui;
        public WORLD_AUDIO gameAudio;
        /// <summary>
        /// TERMINATED after construction; Update does no match logic in that state.
        /// </summary>
        public WorldStates currentState;

        public MAP mainMap;
        public SKYBOX skyBox;
        public INGAME_SCREEN ingameScreen;
        public Texture2D ingameScreenTexture;
        public INGAME_SCREEN_GUI ingameScreenGui;

        public int floorBaseModel;
        public int floorBaseMaterial;
        public Matrix floorBaseMatrix;
        public GAME_FLOOR[] gameFloors;
        /// <summary>
        /// index into gameFloors, changed only through SelectFloor.
        /// </summary>
        public int currentFloor;
        public int floorMaterial;

        public GLASS[] glasses;
        public int glassesMaterial;

        public Rectangle fullScreenRectangle;
        public Texture2D distortionMap;

        public CAMERA camera;
        public BoundingBox playingField;

        public PLAYER_INFO[] players;
        public string[] playerNames;
        /// <summary>
        /// highest combo reached by each player in the current match, shown on the winner screen.
        /// </summary>
        public int[] bestCombo;
        /// <summary>
        /// matchTime of each player's last goal, compared with comboTime to decide combos.
        /// </summary>
        public float[] lastGoalTime;

        public BALL[] balls;
        public BALL_TRAIL_EMITTER[] ballTrails;
        public float[] starDropElapsed;
        /// <summary>
        /// number of live balls; entries at and after this index are stale and ignored.
        /// </summary>
        public int ballsCount;

        public List<BONUS_PLACE> bonusPlaces;
        public List<TRAIL_ELEMENT_BONUS> trailElements;
        public List<SHOCKWAVE> shockwaves;
        public List<EXPLOSION> explosions;
        /// <summary>
        /// seconds since the last bonus spawn attempt, compared with the table's bonusSpawnRate.
        /// </summary>
        public float elapsedBonusTime;

        public TIMER timer;
        public float matchTime;
        public float guiElapsedTime;
        /// <summary>
        /// -1 until EndMatch sets the winning player.
        /// </summary>
        public int winnerIndex;
        public string complimentText;
        public float complimentElapsedTime;
        /// <summary>
        /// only this player's pad drives the pause menu.
        /// </summary>
        public int pausingPlayer;
        #endregion

        #region private members
        GraphicsDeviceManager graphics;
        ContentManager content;
        RenderTarget2D ingameScreenRenderTarget;
        RenderTarget2D distortionRenderTarget;
        VertexDeclaration trailVertexDeclaration;
        Random random;

        GamePadState[] currentPadStates, oldPadStates;
        KeyboardState oldKeyboardState;
        /// <summary>
        /// the pad handed to the camera shake; null means no pad vibrates.
        /// </summary>
        PlayerIndex? vibratingPad;

        /// <summary>
        /// seconds since each cpu last chose a new target, compared with the reaction time of the
        /// difficulty.
        /// </summary>
        float[] cpuReactionElapsed;
        /// <summary>
        /// the Z each cpu moves towards until its next reaction.
        /// </summary>
        float[] cpuTargetZ;

        Vector3[] playerSpawnPositions;
        Vector3 ballSpawnPosition;

        /// <summary>
        /// indices into the map's models, materials and textures, looked up by name once in the
        /// constructor.
        /// </summary>
        int playerModel, ballModel, bonusModel, starModel, shockwaveModel;
        int[] playerMaterials;
        int ballMaterial, bonusMaterial, starMaterial, shockwaveMaterial;
        int shadowTexture, energyHaloTexture, distortionTexture;
        #endregion

        public GAME_WORLD(ref GraphicsDeviceManager graphics, GameServiceContainer services, string mapAssetName, int playersCount)
        {
            this.graphics = graphics;
            random = new Random();
            content = new ContentManager(services);

            // taken from the viewport at construction time.
            fullScreenRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

            camera = new CAMERA(graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height,
                MathHelper.ToRadians(45.0f), 1.0f, 10000.0f);

            // map loading
            mainMap = content.Load<MAP>("Content\\" + mapAssetName);
            // the map is loaded first because every index lookup below asks it by name; the camera
            // projection is passed to it by reference.
            mainMap.LoadData(ref content, ref graphics, "Content\\MODELS", "Content\\TEXTURES", "Content\\EFFECTS", ShadingQuality.HIGH, ref camera.projection);

            // every limit of the match (player halves, walls, goals, glasses, bonus heights)
            // derives from this box.
            playingField = mainMap.GetGenericBoxBounds("PlayingField");

            // gui
            gameGui.spritebatch = new SpriteBatch(graphics.GraphicsDevice);
            gameGui.baseFont = content.Load<SpriteFont>("Content\\FONTS\\baseFont");
            LoadIngameScreenGui(ref graphics);

            // audio
            gameAudio.Initialize("Content\\AUDIO");

            // render targets
            ingameScreenRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, ingameScreenWidth, ingameScreenHeight, 1, SurfaceFormat.Color);
            ingameScreenTexture = ingameScreenRenderTarget.GetTexture();
            // the distortion map is a quarter of the viewport on each side, so 1280x720 gives
            // 320x180.
            distortionRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width / 4,
                graphics.GraphicsDevice.Viewport.Height / 4, 1, SurfaceFormat.Color);
            distortionMap = distortionRenderTarget.GetTexture();
            // vertex layout of the point sprites used by the ball trails.
            trailVertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice, VertexPointSprite.VertexElements);

            // models, materials and textures of the match objects
            playerModel = mainMap.GetModelIndex("PlayerModel");
            playerMaterials = new int[] { mainMap.GetMaterialIndex("PlayerMaterial0"), mainMap.GetMaterialIndex("PlayerMaterial1") };
            ballModel = mainMap.GetModelIndex("BallModel");
            ballMaterial = mainMap.GetMaterialIndex("BallMaterial");
            bonusModel = mainMap.GetModelIndex("BonusModel");
            bonusMaterial = mainMap.GetMaterialIndex("BonusMaterial");
            starModel = mainMap.GetModelIndex("StarModel");
            starMaterial = mainMap.GetMaterialIndex("StarMaterial");
            shockwaveModel = mainMap.GetModelIndex("ShockwaveModel");
            shockwaveMaterial = mainMap.GetMaterialIndex("ShockwaveMaterial");
            shadowTexture = mainMap.GetTextureIndex("Shadow");
            energyHaloTexture = mainMap.GetTextureIndex("EnergyHalo");
            distortionTexture = mainMap.GetTextureIndex("Distortion");

            // tables
            BuildGameFloors();
            SelectFloor(0);

            // glasses around the playing field
            glassesMaterial = mainMap.GetMaterialIndex("GlassMaterial");
            glasses = new GLASS[4];
            // the four glasses are placed from the field's center and size: two span X at the
            // minimum and maximum Z, two span Z at the minimum and maximum X, all 60 high, 2 thick
            // and centered at height 10; a field from X -500 to 500 gives the first two a width of
            // 1000 centered on X 0.
            Vector3 center = (playingField.Min + playingField.Max) / 2;
            Vector3 size = playingField.Max - playingField.Min;
            glasses[0].world = Matrix.CreateScale(size.X, 60, 2) * Matrix.CreateTranslation(center.X, 10, playingField.Min.Z);
            glasses[1].world = Matrix.CreateScale(size.X, 60, 2) * Matrix.CreateTranslation(center.X, 10, playingField.Max.Z);
            glasses[2].world = Matrix.CreateScale(2, 60, size.Z) * Matrix.CreateTranslation(playingField.Min.X, 10, center.Z);
            glasses[3].world = Matrix.CreateScale(2, 60, size.Z) * Matrix.CreateTranslation(playingField.Max.X, 10, center.Z);
            for (int i = 0; i < glasses.Length; i++)
                glasses[i].modelIndex = mainMap.GetModelIndex("GlassModel");

            // sky box, floor base and in-game screen
            skyBox.modelIndex = mainMap.GetModelIndex("SkyBoxModel");
            skyBox.materialIndex = mainMap.GetMaterialIndex("SkyBoxMaterial");
            // the sky box is scaled by 5000 around the origin.
            skyBox.world = Matrix.CreateScale(5000.0f);

            floorBaseModel = mainMap.GetModelIndex("FloorBaseModel");
            floorBaseMaterial = mainMap.GetMaterialIndex("FloorBaseMaterial");
            // the base is 100 wider than the field on X and Z (50 on each side), 20 thick and
            // centered 11 below the field floor, so its top lies 1 unit below Min.Y.
            floorBaseMatrix = Matrix.CreateScale(size.X + 100, 20, size.Z + 100) * Matrix.CreateTranslation(center.X, playingField.Min.Y - 11, center.Z);

            // the screen floats 250 up and 260 behind the minimum Z edge; its 400 by 225 scale has
            // the same 16:9 ratio as the 640 by 360 texture.
            ingameScreen.position = new Vector3(0, 250, playingField.Min.Z - 260);
            ingameScreen.scale = new Vector3(400, 225, 1);
            ingameScreen.world = Matrix.CreateScale(ingameScreen.scale) * Matrix.CreateTranslation(ingameScreen.position);

            // players and balls
            playerSpawnPositions = new Vector3[playersCount];
            for (int i = 0; i < playersCount; i++)
                playerSpawnPositions[i] = mainMap.body.spawnPoints[mainMap.GetSpawnPointIndex("Player" + i)].position;
            ballSpawnPosition = mainMap.body.spawnPoints[mainMap.GetSpawnPointIndex("Ball")].position;

            // later code reads players[0] and players[1] directly and the ENGINE_GLOBALS player
            // arrays hold two entries, so playersCount must be 2.
            players = new PLAYER_INFO[playersCount];
            playerNames = new string[playersCount];
            bestCombo = new int[playersCount];
            lastGoalTime = new float[playersCount];
            cpuReactionElapsed = new float[playersCount];
            cpuTargetZ = new float[playersCount];
            currentPadStates = new GamePadState[playersCount];
            oldPadStates = new GamePadState[playersCount];

            // ball arrays always have maxBalls entries; each trail holds 10 positions.
            balls = new BALL[maxBalls];
            ballTrails = new BALL_TRAIL_EMITTER[maxBalls];
            starDropElapsed = new float[maxBalls];
            for (int i = 0; i < maxBalls; i++)
            {
                ballTrails[i].positions = new Vector3[10];
                ballTrails[i].scales = new float[10];
                ballTrails[i].colors = new Vector4[10];
                ballTrails[i].vertices = new VertexPointSprite[10];
            }

            bonusPlaces = new List<BONUS_PLACE>();
            trailElements = new List<TRAIL_ELEMENT_BONUS>();
            shockwaves = new List<SHOCKWAVE>();
            explosions = new List<EXPLOSION>();

            // ResetMatch uses every array and index set above, so it must come last.
            ResetMatch();

            // no match is running until the menu starts one
            currentState = WorldStates.TERMINATED;
        }

        private void LoadIngameScreenGui(ref GraphicsDeviceManager graphics)
        {
            // positions in in-game screen pixels: left items at x 70 and right items at x 570
            // mirror each other around the 320 center.
            ingameScreenGui.leftPlayerIconPos = new Vector2(70, 60);
            ingameScreenGui.rightPlayerIconPos = new Vector2(570, 60);
            ingameScreenGui.leftPlayerScorePos = new Vector2(70, 150);
            ingameScreenGui.rightPlayerScorePos = new Vector2(570, 150);
            ingameScreenGui.jackpotTextPos = new Vector2(320, 40);
            ingameScreenGui.jackpotScorePos = new Vector2(320, 95);
            ingameScreenGui.timerPos = new Vector2(320, 160);
            ingameScreenGui.ballIconPos = new Vector2(320, 290);
            ingameScreenGui.complimentsPosition = new Vector2(320, 225);
            ingameScreenGui.winnerTextPos = new Vector2(320, 40);
            ingameScreenGui.winnerIconPos = new Vector2(320, 120);
            ingameScreenGui.winnerScorePos = new Vector2(320, 210);
            ingameScreenGui.winnerComboPos = new Vector2(320, 260);
            ingameScreenGui.pixelGridRectangle = new Rectangle(0, 0, ingameScreenWidth, ingameScreenHeight);
            ingameScreenGui.jackPotColor = Color.Orange;
            ingameScreenGui.comboColor = Color.Yellow.ToVector4();

            ingameScreenGui.pixelGridElement = content.Load<Texture2D>("Content\\TEXTURES\\pixelGrid");
            ingameScreenGui.ballIcon = content.Load<Texture2D>("Content\\TEXTURES\\ballIcon");
            ingameScreenGui.combo = content.Load<Texture2D>("Content\\TEXTURES\\combo");
            ingameScreenGui.jackpot = content.Load<Texture2D>("Content\\TEXTURES\\jackpot");
            ingameScreenGui.arrow = content.Load<Texture2D>("Content\\TEXTURES\\arrow");

            ingameScreenGui.leftBoostBar = new GUI_ELEMENTS.PROGRESSBAR(ref graphics, ref content, "Content\\TEXTURES\\boostBar", false, new Vector2(20, 330), 100);
            // the right bar sits at 640 - 20 - 256 = 364, mirroring the left bar placed 20 from
            // the left edge for a 256 wide bar.
            ingameScreenGui.rightBoostBar = new GUI_ELEMENTS.PROGRESSBAR(ref graphics, ref content, "Content\\TEXTURES\\boostBar", false, new Vector2(ingameScreenWidth - 20 - 256, 330), 100);

            // both menus take the screen size and the base font already loaded in the constructor.
            ingameScreenGui.pauseMenu = new PAUSE_MENU(ingameScreenWidth, ingameScreenHeight, new Vector2(320, 110), ref gameGui.baseFont);
            ingameScreenGui.finalMatchMenu = new MATCH_FINISHED_MENU(ingameScreenWidth, ingameScreenHeight,
                ingameScreenGui.leftPlayerIconPos, ingameScreenGui.rightPlayerIconPos, ref gameGui.baseFont);
        }

        #region tables
        /// <summary>
        /// builds a table for each "Table(i)" generic box of the map
        /// </summary>
        private void BuildGameFloors()
        {
            List<GAME_FLOOR> floors = new List<GAME_FLOOR>();
            // stops at the first missing index, so boxes Table0, Table1 and Table3 give only two
            // tables.
            for (int i = 0; mainMap.GetGenericBoxIndex("Table" + i) > -1; i++)
            {
                string tableName = "Table" + i;
                GAME_FLOOR floor = new GAME_FLOOR();
                // the material is named by the box's floorMaterial value and looked up in the map.
                floor.materialIndex = mainMap.GetMaterialIndex(mainMap.GetGenericBoxValue(tableName, "floorMaterial"));
                // invariant culture, so a value written as 2.5 parses the same on any system
                // locale.
                floor.bonusSpawnRate = float.Parse(mainMap.GetGenericBoxValue(tableName, "bonusSpawnRate"), CultureInfo.InvariantCulture);

                floor.lightsPositions = new List<Vector3>();
                // reads light0, light1 and so on until the map answers NOT_FOUND.
                for (int j = 0; mainMap.GetGenericBoxValue(tableName, "light" + j) != "NOT_FOUND"; j++)
                    floor.lightsPositions.Add(ParseVector3(mainMap.GetGenericBoxValue(tableName, "light" + j)));

                floor.bonusSpawnPoints = new List<SPAWN_POINT>();
                for (int j = 0; j < mainMap.body.spawnPointsCount; j++)
                    if (mainMap.body.spawnPoints[j].name.StartsWith(tableName + "Bonus"))
                        floor.bonusSpawnPoints.Add(mainMap.body.spawnPoints[j]);

                floors.Add(floor);
            }
            gameFloors = floors.ToArray();
        }

        private static Vector3 ParseVector3(string value)
        {
            // space separated with empty entries dropped, so "10  20 -5" gives (10, 20, -5); fewer
            // than three numbers throws.
            string[] parts = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                float.Parse(parts[1], CultureInfo.InvariantCulture),
                float.Parse(parts[2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// selects the table: its floor material and the positions of the lights
        /// </summary>
        public void SelectFloor(int floorIndex)
        {
            currentFloor = floorIndex;
            floorMaterial = gameFloors[floorIndex].materialIndex;

            // moves the first N map lights to the table's positions, with N the smaller of the two
            // counts; lights beyond that keep where they were.
            for (int i = 0; i < gameFloors[floorIndex].lightsPositions.Count && i < mainMap.body.lightsCount; i++)
            {
                mainMap.body.lights[i].position = gameFloors[floorIndex].lightsPositions[i];
                // the collision sphere follows the light.
                mainMap.body.lights[i].collisionSphere.Center = mainMap.body.lights[i].position;
                // the light moved, so its shadow view and projection must be rebuilt.
                mainMap.body.lights[i].BuildMatrices();
            }
        }

        public void SelectNextFloor()
        {
            // wraps around: with 3 tables, table 2 goes to table 0.
            SelectFloor((currentFloor + 1) % gameFloors.Length);
        }

        public void SelectPreviousFloor()
        {
            // adding the length before the modulo keeps the result non-negative: table 0 goes to
            // table 2 with 3 tables.
            SelectFloor((currentFloor + gameFloors.Length - 1) % gameFloors.Length);
        }
        #endregion

        #region match
        /// <summary>
        /// resets players, balls, bonuses, jackpot and timer: the match starts with the intro or immediately
        /// </summary>
        public void InitializeMatch(bool showIntro)
        {
            ResetMatch();
            // every sound of the previous match or menu stops before the new match begins.
            gameAudio.StopAllSounds();

            // with the intro the ball is served only after introDuration; without it StartPlaying
            // serves at once.
            if (showIntro)
            {
                currentState = WorldStates.INTRO;
                ingameScreenGui.currentGui = IngameScreenGuiTypes.INTRO_GUI;
                gameAudio.PlayReady();
            }
            else
                StartPlaying();
        }

        private void ResetMatch()
        {
            for (int i = 0; i < players.Length; i++)
            {
                // pad indices come from ENGINE_GLOBALS, so the menu must fill playerIndex before a
                // match is reset.
                players[i].playerIndex = ENGINE_GLOBALS.playerIndex[i];
                players[i].player = new PLAYER();
                // player 0 always plays the left half and player 1 the right half.
                players[i].player.leftSide = (i == 0);
                players[i].player.cpuControlled = ENGINE_GLOBALS.playerIsCpu[i];
                // the cpu of player i drives ENGINE_GLOBALS.cpuPad[i].
                players[i].player.cpuPadIndex = i;
                players[i].player.modelIndex = playerModel;
                // the modulo keeps the index inside the two player materials.
                players[i].player.materialIndex = playerMaterials[i % playerMaterials.Length];
                players[i].player.position = playerSpawnPositions[i];
                players[i].player.trailPosition = playerSpawnPositions[i];
                players[i].player.boostPoints = 100;
                players[i].player.BuildWorldMatrix();
                // collision spheres are moved after the world matrix is rebuilt.
                players[i].player.TrasformCollisionSpheres();

                ENGINE_GLOBALS.cpuPad[i].SetAtRest();
                playerNames[i] = GetPlayerName(i);
                bestCombo[i] = 0;
                // places each player's last goal a full comboTime before the start.
                lastGoalTime[i] = -comboTime;
                cpuReactionElapsed[i] = 0;
                cpuTargetZ[i] = playerSpawnPositions[i].Z;

                // old and current pad states are made equal, so a button still held from the menu
                // (such as the A that chose RETRY) does not count as a new press in the next
                // frame.
                currentPadStates[i] = GamePad.GetState(ENGINE_GLOBALS.playerIndex[i]);
                oldPadStates[i] = currentPadStates[i];
            }

            // the match always begins with exactly one ball, still at the spawn point;
            // StartPlaying gives it a velocity.
            ballsCount = 0;
            AddBall(ref ballSpawnPosition, Vector3.Zero);

            bonusPlaces.Clear();
            trailElements.Clear();
            shockwaves.Clear();
            explosions.Clear();
            elapsedBonusTime = 0;

            // the jackpot and both boost bars restart full for the new match.
            ingameScreenGui.totalJackpot = startJackpot;
            ingameScreenGui.leftBoostBar.SetPercentage(100);
            ingameScreenGui.rightBoostBar.SetPercentage(100);
            ingameScreenGui.pauseMenu.Initialize(ingameScreenWidth, ingameScreenHeight);
            ingameScreenGui.finalMatchMenu.Initialize(ingameScreenWidth, ingameScreenHeight);
            complimentText = null;
            complimentElapsedTime = 0;
            winnerIndex = -1;

            // the limit in seconds is split for the timer: 120 gives 2 minutes and 0 seconds, 90
            // gives 1 and 30.
            timer.Initialize((int)ENGINE_GLOBALS.currentTimeLimit / 60, (int)ENGINE_GLOBALS.currentTimeLimit % 60);
            matchTime = 0;
            guiElapsedTime = 0;
            vibratingPad = null;

            // the camera starts aimed at the ball spawn from 900 units back along its backward
            // direction.
            camera.target = ballSpawnPosition;
            camera.position = ballSpawnPosition + camera.backward * 900;
        }

        private void StartPlaying()
        {
            currentState = WorldStates.INGAME;
            ingameScreenGui.currentGui = IngameScreenGuiTypes.INGAME_GUI;
            gameAudio.PlayBgMusic();
            // ball 0 is the only ball at this point.
            ServeBall(0);
        }

        /// <summary>
        /// a human is his gamer tag when signed in, else PLAYER 1 / PLAYER 2; the cpu has its name
        /// </summary>
        private string GetPlayerName(int playerIndex)
        {
            if (ENGINE_GLOBALS.playerIsCpu[playerIndex])
                return ENGINE_GLOBALS.currentCpuName;

            // a human with a signed-in gamer on his pad is shown by gamer tag.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                if (gamer.PlayerIndex == ENGINE_GLOBALS.playerIndex[playerIndex])
                    return gamer.Gamertag;

            // player index 0 becomes PLAYER 1 and index 1 becomes PLAYER 2.
            return "PLAYER " + (playerIndex + 1);
        }

        private void AddBall(ref Vector3 position, Vector3 velocity)
        {
            // a full set of balls silently ignores the request.
            if (ballsCount == maxBalls)
                return;

            PlaceBall(ballsCount, ref position, velocity);
            balls[ballsCount].BuildWorldMatrix();
            // every trail position starts at the ball, so the new trail does not stretch from an
            // old place.
            for (int i = 0; i < ballTrails[ballsCount].positions.Length; i++)
            {
                ballTrails[ballsCount].positions[i] = position;
                // sizes shrink linearly along the trail: entry 0 is 30 and entry 9 is 3.
                ballTrails[ballsCount].scales[i] = 30.0f * (1.0f - (float)i / ballTrails[ballsCount].positions.Length);
                ballTrails[ballsCount].colors[i] = new Vector4(1, 1, 1, 0.5f);
            }
            ballTrails[ballsCount].particleToSpawn = 0;
            starDropElapsed[ballsCount] = 0;
            // the count grows only after the slot at the old count is filled.
            ballsCount++;
        }

        /// <summary>
        /// a new ball (goals and hits forgotten) at the position, with the velocity
        /// </summary>
        private void PlaceBall(int ballIndex, ref Vector3 position, Vector3 velocity)
        {
            // Initialize clears the ball's state, including goalsCount and its last hitter;
            // ServeBall restores the goal count afterwards.
            balls[ballIndex].Initialize();
            balls[ballIndex].position = position;
            balls[ballIndex].velocity = velocity;
            balls[ballIndex].collisionSphere.Center = position;
            balls[ballIndex].surroundingArea.Center = position;
        }

        private void RemoveBall(int ballIndex)
        {
            // later balls shift down one place; trail emitters are swapped rather than copied so
            // each slot keeps its own arrays, and the removed trail ends up in the freed last slot
            // for reuse.
            for (int i = ballIndex; i < ballsCount - 1; i++)
            {
                // removing ball 1 of 3 moves ball 2 into slot 1 and leaves 2 live balls.
                balls[i] = balls[i + 1];
                BALL_TRAIL_EMITTER trail = ballTrails[i];
                ballTrails[i] = ballTrails[i + 1];
                ballTrails[i + 1] = trail;
                starDropElapsed[i] = starDropElapsed[i + 1];
            }
            ballsCount--;
        }

        /// <summary>
        /// the ball starts again from the center towards a random player
        /// </summary>
        private void ServeBall(int ballIndex)
        {
            float direction;
            // the serve goes towards either player with equal chance.
            if (random.Next(2) == 0)
                direction = -1;
            else
                direction = 1;
            // X speed is 25 towards the chosen side and Z speed is random in the range -10 to 10.
            Vector3 velocity = new Vector3(direction * 25.0f, 0, ((float)random.NextDouble() - 0.5f) * 20.0f);
            // the goal count survives the serve, so an added ball that is blown keeps counting
            // goals towards its own explosion.
            int lastGoals = balls[ballIndex].goalsCount;

            PlaceBall(ballIndex, ref ballSpawnPosition, velocity);
            balls[ballIndex].goalsCount = lastGoals;
        }

        public void Update(float deltaTime, ref KeyboardState keyboardState)
        {
            // pad states shift before any state runs, so Pressed sees the edges of this frame in
            // every state.
            for (int i = 0; i < players.Length; i++)
            {
                oldPadStates[i] = currentPadStates[i];
                currentPadStates[i] = GamePad.GetState(ENGINE_GLOBALS.playerIndex[i]);
            }

            // TERMINATED and any other state skip match logic, but the camera, messengers and map
            // still update below.
            switch (currentState)
            {
                case WorldStates.INTRO:
                    UpdateIntro(deltaTime);
                    break;
                case WorldStates.INGAME:
                    UpdateIngame(deltaTime, ref keyboardState);
                    break;
                case WorldStates.PAUSED:
                    UpdatePause(deltaTime);
                    break;
                case WorldStates.MATCH_ENDING:
                    UpdateMatchEnding(deltaTime);
                    break;
            }

            UpdateCamera(deltaTime);
            UpdateMessengers();
            mainMap.Update(ref deltaTime);
            // the keyboard state is kept for the players' update in the next frame.
            oldKeyboardState = keyboardState;
        }

        private bool Pressed(int player, Buttons button)
        {
            // true only in the frame the button goes from up to down; holding it does not repeat.
            return ButtonDown(ref currentPadStates[player], button) && !ButtonDown(ref oldPadStates[player], button);
        }

        private static bool ButtonDown(ref GamePadState state, Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return state.Buttons.A == ButtonState.Pressed;
                case Buttons.B: return state.Buttons.B == ButtonState.Pressed;
                case Buttons.Start: return state.Buttons.Start == ButtonState.Pressed;
                // the left stick pushed past half way counts as the matching D-pad direction, so
                // menus work with either.
                case Buttons.DPadUp: return state.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > 0.5f;
                case Buttons.DPadDown: return state.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -0.5f;
                case Buttons.DPadLeft: return state.DPad.Left == ButtonState.Pressed || state.ThumbSticks.Left.X < -0.5f;
                case Buttons.DPadRight: return state.DPad.Right == ButtonState.Pressed || state.ThumbSticks.Left.X > 0.5f;
            }
            // buttons not listed are never reported as down.
            return false;
        }

        private void UpdateIntro(float deltaTime)
        {
            // the players wait at their spawn points, placed by ResetMatch
            guiElapsedTime += deltaTime;
            // after introDuration seconds the match starts and the ball is served.
            if (guiElapsedTime >= introDuration)
                StartPlaying();
        }

        private void UpdateIngame(float deltaTime, ref KeyboardState keyboardState)
        {
            // matchTime grows only while playing, so pauses and the intro never use up a combo
            // window.
            matchTime += deltaTime;

            // pause
            for (int i = 0; i < players.Length; i++)
            {
                // cpu players never pause; the first human in index order pressing Start owns the
                // pause menu.
                if (!ENGINE_GLOBALS.playerIsCpu[i] && Pressed(i, Buttons.Start))
                {
                    pausingPlayer = i;
                    currentState = WorldStates.PAUSED;
                    ingameScreenGui.currentGui = IngameScreenGuiTypes.PAUSE_GUI;
                    ingameScreenGui.pauseMenu.Initialize(ingameScreenWidth, ingameScreenHeight);
                    // returning skips the rest of the frame, so nothing moves in the frame the
                    // pause begins.
                    return;
                }
            }

            UpdatePlayers(deltaTime, ref keyboardState);
            UpdateBalls(deltaTime);
            UpdateBonuses(deltaTime);
            UpdateEffects(deltaTime);

            if (complimentText != null)
            {
                complimentElapsedTime += deltaTime;
                if (complimentElapsedTime >= complimentDuration)
                    complimentText = null;
            }

            // boost points are cast to whole percentages for the bars.
            ingameScreenGui.leftBoostBar.SetPercentage((int)players[0].player.boostPoints);
            ingameScreenGui.rightBoostBar.SetPercentage((int)players[1].player.boostPoints);
            ingameScreenGui.leftBoostBar.Update(deltaTime);
            ingameScreenGui.rightBoostBar.Update(deltaTime);

            // match limits
            if (ENGINE_GLOBALS.currentGameMode == GameModes.TIME_LIMIT)
            {
                // the timer stops counting once time is up.
                if (!timer.TimeIsUp())
                {
                    timer.UpdateCountDown(deltaTime);
                    // a beep plays once for each second of the last ten.
                    if (timer.newSecond && timer.GetMinutes() == 0 && timer.GetSeconds() < 10)
                        gameAudio.PlayTimeBeep();
                }
                // with equal scores the next goal decides
                if (timer.TimeIsUp() && players[0].player.score != players[1].player.score)
                {
                    if (players[0].player.score > players[1].player.score)
                        EndMatch(0);
                    else
                        EndMatch(1);
                }
            }
            else
            {
                // in score mode the first player in index order over the limit wins, so player 0
                // wins if both pass it in the same frame.
                for (int i = 0; i < players.Length; i++)
                    if (players[i].player.score >= ENGINE_GLOBALS.currentScoreLimit)
                    {
                        EndMatch(i);
                        break;
                    }
            }
        }

        private void UpdatePlayers(float deltaTime, ref KeyboardState keyboardState)
        {
            for (int i = 0; i < players.Length; i++)
            {
                PLAYER player = players[i].player;
                // the cpu fills its virtual pad before the player's own update runs in the same
                // frame.
                if (player.cpuControlled)
                    UpdateCpu(i, deltaTime);

                player.Update(ref deltaTime, ref keyboardState, ref oldKeyboardState, ref oldPadStates[i], ref currentPadStates[i], ref camera);

                // every player stays in his own half of the playing field
                float minX, maxX;
                // the left player keeps X between Min.X + 50 and -40, the right one between 40 and
                // Max.X - 50, leaving an 80 wide strip around X 0 that neither can enter; with
                // Min.X -500 the left range is -450 to -40.
                if (player.leftSide)
                {
                    minX = playingField.Min.X + 50;
                    maxX = -40;
                }
                else
                {
                    minX = 40;
                    maxX = playingField.Max.X - 50;
                }
                if (player.position.X < minX || player.position.X > maxX)
                {
                    // only the velocity on the clamped axis is cancelled, so sliding along the
                    // limit still works.
                    player.position.X = MathHelper.Clamp(player.position.X, minX, maxX);
                    player.velocity.X = 0;
                }
                // both players keep 60 units from the side walls.
                if (player.position.Z < playingField.Min.Z + 60 || player.position.Z > playingField.Max.Z - 60)
                {
                    player.position.Z = MathHelper.Clamp(player.position.Z, playingField.Min.Z + 60, playingField.Max.Z - 60);
                    player.velocity.Z = 0;
                }

                // world matrix and collision spheres are rebuilt after clamping, so the ball
                // collisions use the clamped place.
                player.BuildWorldMatrix();
                player.TrasformCollisionSpheres();
                // the trail is placed at trailPosition with the player's Y rotation.
                player.trailWorld = Matrix.CreateRotationY(player.rotationY) * Matrix.CreateTranslation(player.trailPosition);
            }
        }

        /// <summary>
        /// the cpu fills its virtual pad following the ball: the easier, the later it reacts and the worse it aims
        /// </summary>
        private void UpdateCpu(int playerIndex, float deltaTime)
        {
            PLAYER player = players[playerIndex].player;
            // the virtual pad is released every frame, so only the inputs set below remain.
            ENGINE_GLOBALS.cpuPad[playerIndex].SetAtRest();

            // easy: late, careless and blind to where the ball goes; challenging: quick and precise
            float reactionTime, aimError;
            bool predicts = true;
            switch (ENGINE_GLOBALS.difficultyLevel)
            {
                // EASY reacts every 1 second with up to 220 of random aim error and no prediction;
                // MEDIUM every 0.3 seconds with 80; any other level every 0.05 seconds with 10.
                case Difficulty.EASY: reactionTime = 1.0f; aimError = 220.0f; predicts = false; break;
                case Difficulty.MEDIUM: reactionTime = 0.3f; aimError = 80.0f; break;
                default: reactionTime = 0.05f; aimError = 10.0f; break;
            }

            // the ball to follow: the first coming towards this player, else the nearest
            float direction;
            // for the left player a ball coming towards him has negative X velocity, so
            // multiplying by -1 makes approaching speeds positive.
            if (player.leftSide)
                direction = -1;
            else
                direction = 1;
            int target = -1;
            float bestTime = float.MaxValue;
            for (int i = 0; i < ballsCount; i++)
            {
                float speedX = balls[i].velocity.X * direction * ballSubSteps;
                // positive while the ball is still in front of the player, negative once it has
                // passed him.
                float distanceX = (player.position.X - balls[i].position.X) * direction;
                float time;
                // an approaching ball gets its arrival estimate; with the player at X -400, a ball
                // at X 0 moving at -25 gives speedX 200, distance 400 and time 2.
                if (speedX > 0)
                    time = distanceX / speedX;
                else
                    time = 1000000 + Math.Abs(distanceX);
                // an approaching ball already behind the player gives a negative time and is
                // skipped.
                if (time >= 0 && time < bestTime)
                {
                    bestTime = time;
                    target = i;
                }
            }
            // with no usable ball the pad stays at rest.
            if (target < 0)
                return;

            // a new target is chosen only once per reaction time; in between the cpu keeps moving
            // towards the previous one.
            cpuReactionElapsed[playerIndex] += deltaTime;
            if (cpuReactionElapsed[playerIndex] >= reactionTime)
            {
                cpuReactionElapsed[playerIndex] = 0;
                float predictedZ = balls[target].position.Z;
                // the ball's Z is extrapolated only when prediction is on and the ball arrives
                // within 5.
                if (predicts && bestTime < 5.0f)
                    predictedZ += balls[target].velocity.Z * ballSubSteps * bestTime;

                // the walls reflect the ball: fold the prediction inside the field
                float minZ = playingField.Min.Z + balls[target].collisionSphere.Radius;
                float maxZ = playingField.Max.Z - balls[target].collisionSphere.Radius;
                float width = maxZ - minZ;
                float folded = (predictedZ - minZ) % (2 * width);
                // the C# remainder keeps the sign of the dividend, so negative values are shifted
                // into the 0 to 2*width range.
                if (folded < 0)
                    folded += 2 * width;
                if (folded > width)
                    predictedZ = minZ + 2 * width - folded;
                else
                    predictedZ = minZ + folded;

                // the error is uniform between -aimError and +aimError.
                cpuTargetZ[playerIndex] = predictedZ + ((float)random.NextDouble() * 2 - 1) * aimError;
            }

            float dz = cpuTargetZ[playerIndex] - player.position.Z;
            // on X the cpu always heads back to its spawn X.
            float homeX = playerSpawnPositions[playerIndex].X;
            float dx = homeX - player.position.X;

            // a full stick beyond 40 units of distance, proportional inside it; dz 20 gives -0.5,
            // since the stick Y takes the opposite sign of dz.
            ENGINE_GLOBALS.cpuPad[playerIndex].leftThumbStick.Y = MathHelper.Clamp(-dz / 40.0f, -1, 1);
            ENGINE_GLOBALS.cpuPad[playerIndex].leftThumbStick.X = MathHelper.Clamp(dx / 40.0f, -1, 1);

            // boost to reach far balls
            if (ENGINE_GLOBALS.difficultyLevel != Difficulty.EASY && Math.Abs(dz) > 120 && player.boostPoints > 20)
                ENGINE_GLOBALS.cpuPad[playerIndex].leftTrigger = 1;

            // rotation for a powerful hit when the ball is close and well aimed
            float ballDistanceX = Math.Abs(player.position.X - balls[target].position.X);
            // HARD always tries a powerful hit, MEDIUM in one frame out of three on average, EASY
            // never.
            bool rotate = ENGINE_GLOBALS.difficultyLevel == Difficulty.HARD || (ENGINE_GLOBALS.difficultyLevel == Difficulty.MEDIUM && random.Next(3) == 0);
            // the hit is pressed only when the ball arrives within 1, is less than 150 away on X
            // and the player is within 30 of the target Z.
            if (rotate && bestTime < 1.0f && ballDistanceX < 150 && Math.Abs(dz) < 30)
                ENGINE_GLOBALS.cpuPad[playerIndex].buttons.A = ButtonState.Pressed;
        }

        private void UpdateBalls(float deltaTime)
        {
            // in each sub-step every ball moves and is checked against players, walls and bumpers,
            // and then every pair of balls is checked once.
            for (int step = 0; step < ballSubSteps; step++)
            {
                for (int b = 0; b < ballsCount; b++)
                {
                    balls[b].Update(deltaTime);
                    // velocity Y is zeroed and position Y pinned to the spawn height, so balls
                    // always move in the horizontal plane.
                    balls[b].velocity.Y = 0;
                    balls[b].position.Y = ballSpawnPosition.Y;
                    balls[b].collisionSphere.Center = balls[b].position;
                    // the spheres follow the ball before collisions are tested.
                    balls[b].surroundingArea.Center = balls[b].position;

                    CheckPlayersCollision(b);
                    CheckWallsCollision(b);
                    CheckBumpersCollision(b);
                }
                CheckBallsCollision();
            }

            // the per-frame rules below run once after all sub-steps.
            for (int b = 0; b < ballsCount; b++)
            {
                // the ten seconds rule
                if (balls[b].position.X < 0)
                    balls[b].currentSide = Side.LEFT;
                else
                    balls[b].currentSide = Side.RIGHT;
                // crossing the center line restarts the clock of the new half.
                if (balls[b].currentSide != balls[b].oldSide)
                {
                    balls[b].sideTime = 0;
                    balls[b].oldSide = balls[b].currentSide;
                }
                balls[b].sideTime += deltaTime;
                // after more than maxSideTime seconds without crossing, the ball explodes and is
                // served again, and the rest of this frame's rules are skipped for it.
                if (balls[b].sideTime > maxSideTime)
                {
                    BlowBall(b);
                    continue;
                }

                // super fast balls burn and drop stars
                if (balls[b].superFast)
                {
                    // the burning sound plays once per superfast stretch; the flag is set again
                    // when the ball is no longer superfast.
                    if (balls[b].canPlayBurningSound)
                    {
                        gameAudio.PlayBurningBall(ref balls[b].position);
                        balls[b].canPlayBurningSound = false;
                    }
                    UpdateEnergyHalo(b, deltaTime);

                    starDropElapsed[b] += deltaTime;
                    // a star drops every starDropTime seconds; when maxStars are on the table the
                    // clock keeps running, so a star drops as soon as there is room.
                    if (starDropElapsed[b] >= starDropTime && trailElements.Count < maxStars)
                    {
                        starDropElapsed[b] = 0;
                        DropStar(b);
                    }
                }
                else
                    balls[b].canPlayBurningSound = true;

                // the added balls explode after a few goals, the first one never
                if (b > 0 && balls[b].goalsCount >= addedBallGoals)
                {
                    Vector3 position = balls[b].position;
                    AddExplosion(ref position);
                    RemoveBall(b);
                    // RemoveBall shifted the next ball into slot b, so the index steps back to
                    // process it in this loop.
                    b--;
                    continue;
                }

                balls[b].BuildWorldMatrix();
                UpdateBallTrail(b);
            }

            // the rolling sound follows ball 0 only.
            if (ballsCount > 0)
                gameAudio.PlayRoll(ref balls[0].position, balls[0].velocity.Length());
        }

        /// <summary>
        /// a player hitting a ball reflects it off the sphere it touched and pushes it with his hit power
        /// </summary>
        private void CheckPlayersCollision(int b)
        {
            for (int i = 0; i < players.Length; i++)
            {
                PLAYER player = players[i].player;
                // the cheap test against the player's surrounding sphere filters out far balls
                // before the single collision spheres are tested.
                if (!player.collidable || !AUX_LIBRARY.AuxLibrary.SpheresIntersection(ref player.surroundingArea, ref balls[b].collisionSphere))
                    continue;

                // among the spheres touching the ball, the one whose center is nearest to the ball
                // is used for the response.
                int touched = -1;
                float nearest = float.MaxValue;
                for (int s = 0; s < player.collisionSpheres.Length; s++)
                {
                    if (!AUX_LIBRARY.AuxLibrary.SpheresIntersection(ref player.collisionSpheres[s], ref balls[b].collisionSphere))
                        continue;
                    float distance = Vector3.DistanceSquared(player.collisionSpheres[s].Center, balls[b].position);
                    if (distance < nearest)
                    {
                        nearest = distance;
                        touched = s;
                    }
                }
                if (touched < 0)
                    continue;

                BoundingSphere sphere = player.collisionSpheres[touched];
                float towardsOpponent;
                if (player.leftSide)
                    towardsOpponent = 1;
                else
                    towardsOpponent = -1;
                // the bounce normal points from the sphere center to the ball, flattened to the
                // ground plane; if the centers coincide it points towards the opponent.
                Vector3 normal = balls[b].position - sphere.Center;
                normal.Y = 0;
                if (normal.LengthSquared() < 0.0001f)
                    normal = new Vector3(towardsOpponent, 0, 0);
                normal.Normalize();

                // out of the paddle
                balls[b].position = sphere.Center + normal * (sphere.Radius + balls[b].collisionSphere.Radius + 0.1f);
                balls[b].position.Y = ballSpawnPosition.Y;
                balls[b].collisionSphere.Center = balls[b].position;

                // the back of the shuttle only bounces the ball
                if (normal.X * towardsOpponent <= 0)
                {
                    if (Vector3.Dot(balls[b].velocity, normal) < 0)
                        balls[b].velocity = Vector3.Reflect(balls[b].velocity, normal);
                    continue;
                }
                // a ball already moving away from this player's last hit is skipped, so one touch
                // is not counted again in later sub-steps.
                if (Vector3.Dot(balls[b].velocity, normal) >= 0 && balls[b].lastHitPlayerIndex == i)
                    continue;

                // the hit
                if (Vector3.Dot(balls[b].velocity, normal) < 0)
                    balls[b].velocity = Vector3.Reflect(balls[b].velocity, normal);
                // the push along the normal is 8 plus hitPower times 0.005, so hitPower 1000 adds
                // 13.
                balls[b].velocity += normal * (8.0f + player.hitPower * 0.005f);
                // the ball always leaves towards the opponent with at least 10 of X speed.
                if (balls[b].velocity.X * towardsOpponent < 10.0f)
                    balls[b].velocity.X = 10.0f * towardsOpponent;
                balls[b].velocity.Y = 0;

                balls[b].hit = true;
                balls[b].hitSpeed = balls[b].velocity.Length();
                balls[b].lastHitPlayerIndex = i;
                // the ball turns superfast once the speed after the hit reaches its threshold.
                if (balls[b].hitSpeed >= balls[b].minSpeedToBeSuperFast)
                    balls[b].superFast = true;

                // the jackpot grows by 1 plus hitPower / 1000 rounded down, so hitPower 2500 adds
                // 3.
                ingameScreenGui.totalJackpot += 1 + (int)(player.hitPower / 1000.0f);
                gameAudio.PlayBallHit(ref balls[b].position, balls[b].hitSpeed);
            }
        }

        /// <summary>
        /// side walls bounce the balls; the walls behind the players are the goals
        /// </summary>
        private void CheckWallsCollision(int b)
        {
            float radius = balls[b].collisionSphere.Radius;

            // side walls on Z: the ball is put back inside and its Z velocity is forced inwards
            // with Abs, so a ball still touching the wall next sub-step is not sent back out.
            if (balls[b].position.Z - radius < playingField.Min.Z || balls[b].position.Z + radius > playingField.Max.Z)
            {
                if (balls[b].position.Z - radius < playingField.Min.Z)
                {
                    balls[b].position.Z = playingField.Min.Z + radius;
                    balls[b].velocity.Z = Math.Abs(balls[b].velocity.Z);
                }
                else
                {
                    balls[b].position.Z = playingField.Max.Z - radius;
                    balls[b].velocity.Z = -Math.Abs(balls[b].velocity.Z);
                }
                balls[b].bumperHit = true;
                gameAudio.PlayBumperHit(ref balls[b].position, balls[b].velocity.Length());
            }

            // goal walls on X: the wall is chosen by the ball's half and the X velocity is forced
            // back into the field the same way.
            if (balls[b].position.X - radius < playingField.Min.X || balls[b].position.X + radius > playingField.Max.X)
            {
                // the wall behind the player 0 (left) or the player 1 (right)
                int wallOwner;
                if (balls[b].position.X < 0)
                {
                    wallOwner = 0;
                    balls[b].position.X = playingField.Min.X + radius;
                    balls[b].velocity.X = Math.Abs(balls[b].velocity.X);
                }
                else
                {
                    wallOwner = 1;
                    balls[b].position.X = playingField.Max.X - radius;
                    balls[b].velocity.X = -Math.Abs(balls[b].velocity.X);
                }

                // a goal counts only when the ball was last hit by the player opposite this wall;
                // Goal clears the last hitter, so the bounce back from the same wall cannot score
                // twice.
                int attacker = balls[b].lastHitPlayerIndex;
                if (attacker > -1 && attacker != wallOwner)
                    Goal(b, attacker, wallOwner);
                else
                {
                    // an autogoal (or an untouched ball) only bounces
                    balls[b].bumperHit = true;
                    gameAudio.PlayBumperHit(ref balls[b].position, balls[b].velocity.Length());
                }
            }
        }

        private void Goal(int b, int attacker, int loser)
        {
            PLAYER player = players[attacker].player;

            // a new goal within a short time is a combo that multiplies the jackpot
            if (matchTime - lastGoalTime[attacker] <= comboTime && player.comboCount > 0)
                player.comboCount++;
            else
                player.comboCount = 1;
            lastGoalTime[attacker] = matchTime;
            if (player.comboCount > bestCombo[attacker])
                bestCombo[attacker] = player.comboCount;

            // the scorer gets the jackpot times the combo, so a jackpot of 25 with combo 2 adds
            // 50, and the jackpot restarts at startJackpot.
            player.score += ingameScreenGui.totalJackpot * player.comboCount;
            ingameScreenGui.totalJackpot = startJackpot;

            if (player.comboCount > 1)
            {
                gameAudio.PlayCombo();
                // combo 2 shows the first compliment and every combo above 5 shows the last.
                complimentText = compliments[Math.Min(player.comboCount - 2, compliments.Length - 1)];
                complimentElapsedTime = 0;
            }

            // the ball is not served again after a goal; it has already bounced off the goal wall.
            balls[b].goal = true;
            balls[b].goalsCount++;
            balls[b].goalSpeed = balls[b].velocity.Length();
            // the ball needs a new hit before it can score again.
            balls[b].lastHitPlayerIndex = -1;

            Vector3 position = balls[b].position;
            gameAudio.PlayGoal(ref position);
            shockwaves.Add(new SHOCKWAVE(ref position));
            ShakeForLoser(loser);
        }

        /// <summary>
        /// the camera shakes and the loser's pad vibrates, if he is human and wants it
        /// </summary>
        private void ShakeForLoser(int loser)
        {
            // the camera shakes after every goal or blown ball.
            camera.Shake(-20, 20, 0.05f);
            // only a human loser with vibration enabled gets a vibrating pad; otherwise any
            // earlier vibration is cancelled.
            if (!ENGINE_GLOBALS.playerIsCpu[loser] && ENGINE_GLOBALS.padVibrationActive[loser])
                vibratingPad = ENGINE_GLOBALS.playerIndex[loser];
            else
                vibratingPad = null;
        }

        /// <summary>
        /// a ball too long in the same half explodes: the other player grabs the jackpot
        /// </summary>
        private void BlowBall(int b)
        {
            int owner;
            // the owner is the player whose half held the ball; X 0 counts as the right half, so
            // player 1.
            if (balls[b].currentSide == Side.LEFT)
                owner = 0;
            else
                owner = 1;
            // the other player takes the whole jackpot, with no combo multiplier, and the jackpot
            // restarts at startJackpot.
            int grabber = 1 - owner;
            players[grabber].player.score += ingameScreenGui.totalJackpot;
            ingameScreenGui.totalJackpot = startJackpot;

            Vector3 position = balls[b].position;
            AddExplosion(ref position);
            shockwaves.Add(new SHOCKWAVE(ref position));
            gameAudio.PlayBlow(ref position);
            ShakeForLoser(owner);

            // the same slot is served from the center towards a random side.
            ServeBall(b);
        }

        private void CheckBumpersCollision(int b)
        {
            // every collidable static object's world box acts as an axis-aligned bumper.
            for (int i = 0; i < mainMap.body.staticObjectsCount; i++)
            {
                STATIC_OBJECT bumper = mainMap.body.staticObjects[i];
                if (!bumper.collidable || !balls[b].collisionSphere.Intersects(bumper.worldBox))
                    continue;

                // the closest point of the box to the ball's center is found by clamping each
                // coordinate.
                Vector3 closest = new Vector3(MathHelper.Clamp(balls[b].position.X, bumper.worldBox.Min.X, bumper.worldBox.Max.X),
                    MathHelper.Clamp(balls[b].position.Y, bumper.worldBox.Min.Y, bumper.worldBox.Max.Y),
                    MathHelper.Clamp(balls[b].position.Z, bumper.worldBox.Min.Z, bumper.worldBox.Max.Z));
                Vector3 normal = balls[b].position - closest;
                normal.Y = 0;
                // when the center is inside the box the ball leaves through the face on X or Z
                // with the smaller remaining depth: half.X 50 with offset.X 45 leaves 5, half.Z 20
                // with offset.Z 0 leaves 20, so the X face is used.
                if (normal.LengthSquared() < 0.0001f)
                {
                    // the center is inside: out along the nearest face
                    Vector3 center = (bumper.worldBox.Min + bumper.worldBox.Max) / 2;
                    Vector3 half = (bumper.worldBox.Max - bumper.worldBox.Min) / 2;
                    Vector3 offset = balls[b].position - center;
                    if (half.X - Math.Abs(offset.X) < half.Z - Math.Abs(offset.Z))
                    {
                        if (offset.X < 0)
                            normal = new Vector3(-1, 0, 0);
                        else
                            normal = new Vector3(1, 0, 0);
                        closest = new Vector3(center.X + normal.X * half.X, center.Y, balls[b].position.Z);
                    }
                    else
                    {
                        if (offset.Z < 0)
                            normal = new Vector3(0, 0, -1);
                        else
                            normal = new Vector3(0, 0, 1);
                        closest = new Vector3(balls[b].position.X, center.Y, center.Z + normal.Z * half.Z);
                    }
                }
                normal.Normalize();

                // the ball is placed at the contact point, at its own height, plus its radius and
                // 0.1 along the normal.
                balls[b].position = new Vector3(closest.X, balls[b].position.Y, closest.Z) + normal * (balls[b].collisionSphere.Radius + 0.1f);
                balls[b].collisionSphere.Center = balls[b].position;
                // only a ball moving into the box is reflected, so one already leaving is not sent
                // back in.
                if (Vector3.Dot(balls[b].velocity, normal) < 0)
                {
                    balls[b].velocity = Vector3.Reflect(balls[b].velocity, normal);
                    balls[b].bumperHit = true;
                    gameAudio.PlayBumperHit(ref balls[b].position, balls[b].velocity.Length());
                }
            }
        }

        private void CheckBallsCollision()
        {
            // each pair of live balls is tested once.
            for (int i = 0; i < ballsCount; i++)
            {
                for (int j = i + 1; j < ballsCount; j++)
                {
                    if (!AUX_LIBRARY.AuxLibrary.SpheresIntersection(ref balls[i].collisionSphere, ref balls[j].collisionSphere))
                        continue;

                    Vector3 normal = balls[j].position - balls[i].position;
                    normal.Y = 0;
                    // coincident centers get an X normal, so Normalize never works on a zero
                    // vector.
                    if (normal.LengthSquared() < 0.0001f)
                        normal = new Vector3(1, 0, 0);
                    normal.Normalize();

                    // equal masses: the balls exchange their speeds along the normal
                    float vi = Vector3.Dot(balls[i].velocity, normal);
                    float vj = Vector3.Dot(balls[j].velocity, normal);
                    // only approaching balls exchange their normal speeds: vi 10 and vj -5 become
                    // -5 and 10.
                    if (vi - vj > 0)
                    {
                        balls[i].velocity += (vj - vi) * normal;
                        balls[j].velocity += (vi - vj) * normal;
                        gameAudio.PlayBallsCollision(ref balls[i].position);
                    }

                    // each ball moves half the overlap plus 0.05 apart, so the pair no longer
                    // touches.
                    float overlap = balls[i].collisionSphere.Radius + balls[j].collisionSphere.Radius - Vector3.Distance(balls[i].position, balls[j].position);
                    balls[i].position -= normal * (overlap / 2 + 0.05f);
                    balls[j].position += normal * (overlap / 2 + 0.05f);
                    balls[i].collisionSphere.Center = balls[i].position;
                    balls[j].collisionSphere.Center = balls[j].position;
                }
            }
        }

        private void UpdateEnergyHalo(int b, float deltaTime)
        {
            // the halo size swings up and down at 10 units per second between the ball's minimum
            // and maximum sizes.
            if (balls[b].increasingHaloSize)
            {
                balls[b].energyHaloSize += 10 * deltaTime;
                if (balls[b].energyHaloSize >= BALL.maxEnergyHaloSize)
                    balls[b].increasingHaloSize = false;
            }
            else
            {
                balls[b].energyHaloSize -= 10 * deltaTime;
                if (balls[b].energyHaloSize <= BALL.minEnergyHaloSize)
                    balls[b].increasingHaloSize = true;
            }
            balls[b].energyHaloColor = Color.Orange;
        }

        private void UpdateBallTrail(int b)
        {
            int count = ballTrails[b].positions.Length;
            // the trail is a ring buffer: the newest position overwrites the slot at
            // particleToSpawn, which then advances.
            ballTrails[b].positions[ballTrails[b].particleToSpawn] = balls[b].position;
            ballTrails[b].particleToSpawn = (ballTrails[b].particleToSpawn + 1) % count;
            for (int i = 0; i < count; i++)
            {
                // from the newest to the oldest position
                int index = (ballTrails[b].particleToSpawn + count - 1 - i) % count;
                ballTrails[b].vertices[i] = new VertexPointSprite(ballTrails[b].positions[index], ballTrails[b].scales[i], new Color(ballTrails[b].colors[i]));
            }
        }

        private void DropStar(int b)
        {
            // the star is placed under the ball, 5 above the field floor, with a random horizontal
            // direction.
            Vector3 position = new Vector3(balls[b].position.X, playingField.Min.Y + 5, balls[b].position.Z);
            double angle = random.NextDouble() * MathHelper.TwoPi;
            Vector3 direction = new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle));
            Vector4 color = new Vector4(1, 0.9f, 0.2f, 1);
            Vector4 borderColor = new Vector4(1, 0.5f, 0, 1);
            trailElements.Add(new TRAIL_ELEMENT_BONUS(ref position, ref direction, ref color, ref borderColor, 0.5f));
        }

        private void AddExplosion(ref Vector3 position)
        {
            // explosions use the map's first emitter declaration; a map without one shows no
            // explosion.
            if (mainMap.head.emitterDeclarationsCount > 0)
                explosions.Add(new EXPLOSION(ref position, ref mainMap.head.emitterDeclarations[0]));
        }

        /// <summary>
        /// bonus places appear on the table spawn points at its rate; balls take bonuses and stars
        /// </summary>
        private void UpdateBonuses(float deltaTime)
        {
            GAME_FLOOR floor = gameFloors[currentFloor];
            elapsedBonusTime += deltaTime;
            // with no bonus spawn points on the table the timer keeps growing and nothing spawns.
            if (elapsedBonusTime >= floor.bonusSpawnRate && floor.bonusSpawnPoints.Count > 0)
            {
                elapsedBonusTime = 0;
                SPAWN_POINT spawnPoint = floor.bonusSpawnPoints[random.Next(floor.bonusSpawnPoints.Count)];
                // a spawn point is busy when a bonus place sits exactly on it; a busy pick wastes
                // this attempt and the timer still restarts.
                bool free = true;
                foreach (BONUS_PLACE bonus in bonusPlaces)
                    if (bonus.position == spawnPoint.position)
                        free = false;
                if (free)
                {
                    // every type from 0 up to TYPES_COUNT has an equal chance.
                    BonusType type = (BonusType)random.Next((int)BonusType.TYPES_COUNT);
                    if (type == BonusType.MULTIBALL && ballsCount == maxBalls)
                        type = BonusType.ADD_10;
                    Vector3 position = spawnPoint.position;
                    bonusPlaces.Add(new BONUS_PLACE(ref position, type));
                }
            }

            // the list is walked backwards so RemoveAt does not skip the next bonus.
            for (int i = bonusPlaces.Count - 1; i >= 0; i--)
            {
                BONUS_PLACE bonus = bonusPlaces[i];
                bonus.Update(deltaTime);
                if (bonus.currentState == BonusPlaceStates.DESTROYED)
                {
                    bonusPlaces.RemoveAt(i);
                    continue;
                }
                // only an active bonus can be taken by a ball.
                if (bonus.currentState != BonusPlaceStates.ACTIVE)
                    continue;

                for (int b = 0; b < ballsCount; b++)
                {
                    if (!AUX_LIBRARY.AuxLibrary.SpheresIntersection(ref bonus.collisionSphere, ref balls[b].collisionSphere))
                        continue;

                    // ADD_10 adds bonusJackpot to the jackpot; every other type adds a ball.
                    if (bonus.bonusType == BonusType.ADD_10)
                        ingameScreenGui.totalJackpot += bonusJackpot;
                    else
                    {
                        // the new ball starts on the bonus at ball height and heads to the other
                        // half from where it appears, with random Z speed between -15 and 15.
                        Vector3 position = ballSpawnPosition;
                        position.X = bonus.position.X;
                        position.Z = bonus.position.Z;
                        float direction;
                        if (position.X < 0)
                            direction = 1;
                        else
                            direction = -1;
                        AddBall(ref position, new Vector3(direction * 25.0f, 0, ((float)random.NextDouble() - 0.5f) * 30.0f));
                    }
                    bonus.Disappear();
                    // one ball takes a bonus, so the first touching ball ends the search.
                    break;
                }
            }

            for (int i = trailElements.Count - 1; i >= 0; i--)
            {
                TRAIL_ELEMENT_BONUS star = trailElements[i];
                star.Update(deltaTime);
                if (star.currentState == TrailElementBonusStates.ACTIVE)
                {
                    for (int b = 0; b < ballsCount; b++)
                    {
                        BoundingSphere ballOnGround = balls[b].collisionSphere;
                        // the ball's sphere is moved to the star's height, so only the horizontal
                        // distance decides the pickup.
                        ballOnGround.Center.Y = star.collisionSphere.Center.Y;
                        if (AUX_LIBRARY.AuxLibrary.SpheresIntersection(ref star.collisionSphere, ref ballOnGround))
                        {
                            ingameScreenGui.totalJackpot += starJackpot;
                            star.Destroy();
                            break;
                        }
                    }
                }
                // a star goes away when a ball takes it or when its own update destroys it.
                if (star.currentState == TrailElementBonusStates.DESTROYED)
                    trailElements.RemoveAt(i);
            }
        }

        private void UpdateEffects(float deltaTime)
        {
            // both effect lists are walked backwards so finished effects can be removed in place.
            for (int i = shockwaves.Count - 1; i >= 0; i--)
            {
                shockwaves[i].Update(deltaTime);
                if (shockwaves[i].currentState == ShockwaveStates.INACTIVE)
                    shockwaves.RemoveAt(i);
            }
            for (int i = explosions.Count - 1; i >= 0; i--)
            {
                explosions[i].emitter.Update(deltaTime);
                if (explosions[i].emitter.currentState == EmitterStates.DISABLED)
                    explosions.RemoveAt(i);
            }
        }

        private void UpdateCamera(float deltaTime)
        {
            // the camera receives a sphere enclosing both players and every live ball.
            BoundingSphere visible = players[0].player.surroundingArea;
            for (int i = 1; i < players.Length; i++)
                BoundingSphere.CreateMerged(ref visible, ref players[i].player.surroundingArea, out visible);
            for (int b = 0; b < ballsCount; b++)
                BoundingSphere.CreateMerged(ref visible, ref balls[b].collisionSphere, out visible);

            camera.Update(ref deltaTime, ref visible);
            // the shake also receives the pad that must vibrate, or null.
            camera.UpdateShake(ref deltaTime, vibratingPad);
            // the audio listener follows the camera, so positional sounds match the view.
            gameAudio.listener.Position = camera.position;
        }

        /// <summary>
        /// the messengers of the map know when a player enters, touches or leaves them
        /// </summary>
        private void UpdateMessengers()
        {
            // each frame a messenger sends messages while any player's surrounding sphere touches
            // it, and is set empty otherwise.
            for (int i = 0; i < mainMap.body.messengersCount; i++)
            {
                bool colliding = false;
                for (int j = 0; j < players.Length; j++)
                    if (AUX_LIBRARY.AuxLibrary.SpheresIntersection(ref players[j].player.surroundingArea, ref mainMap.body.messengers[i].detectionSphere))
                        colliding = true;
                if (colliding)
                    mainMap.body.messengers[i].SetState(MessengerState.SEND_MESSAGES);
                else
                    mainMap.body.messengers[i].SetState(MessengerState.EMPTY);
            }
        }
        #endregion

        #region pause and match ending
        private void UpdatePause(float deltaTime)
        {
            PAUSE_MENU pauseMenu = ingameScreenGui.pauseMenu;
            pauseMenu.UpdateFadeIn(deltaTime);

            // Start or B resume at once; returning avoids treating the same frame's input as a
            // menu choice.
            if (Pressed(pausingPlayer, Buttons.Start) || Pressed(pausingPlayer, Buttons.B))
            {
                Resume();
                return;
            }
            // up wins over down when both are pressed in the same frame.
            if (Pressed(pausingPlayer, Buttons.DPadUp))
            {
                gameAudio.PlayMenuHover();
                pauseMenu.SelectPreviousItem();
            }
            else if (Pressed(pausingPlayer, Buttons.DPadDown))
            {
                gameAudio.PlayMenuHover();
                pauseMenu.SelectNextItem();
            }

            // the chosen item is carried out by its text.
            if (Pressed(pausingPlayer, Buttons.A))
                ChooseMenuItem(pauseMenu.items[pauseMenu.selectedItemIndex].text);
        }

        /// <summary>
        /// carries out the item chosen in the pause menu or in the final menu
        /// </summary>
        private void ChooseMenuItem(string text)
        {
            // the menu texts must match these strings exactly; any other item does nothing here.
            switch (text)
            {
                case "RESUME":
                    gameAudio.PlayMenuAccept();
                    Resume();
                    break;
                case "RESTART MATCH":
                // RETRY comes from the final menu and restarts like RESTART MATCH, with the intro.
                case "RETRY":
                    gameAudio.PlayMenuAccept();
                    InitializeMatch(true);
                    break;
                case "SWAP TABLE":
                    SwapTable();
                    break;
                case "QUIT":
                    gameAudio.PlayMenuAccept();
                    Terminate();
                    break;
            }
        }

        /// <summary>
        /// only the full version allows to swap the table: the match restarts on the next one
        /// </summary>
        private void SwapTable()
        {
            // in trial mode the choice does nothing, not even a sound.
            if (Guide.IsTrialMode)
                return;
            gameAudio.PlayMenuAccept();
            SelectNextFloor();
            InitializeMatch(true);
        }

        private void Resume()
        {
            // the pause menu keeps its selection until the next pause initializes it.
            currentState = WorldStates.INGAME;
            ingameScreenGui.currentGui = IngameScreenGuiTypes.INGAME_GUI;
        }

        private void Terminate()
        {
            gameAudio.StopAllSounds();
            currentState = WorldStates.TERMINATED;
        }

        private void EndMatch(int winner)
        {
            // the match stops advancing; the transition screen starts counting from zero.
            winnerIndex = winner;
            currentState = WorldStates.MATCH_ENDING;
            ingameScreenGui.currentGui = IngameScreenGuiTypes.TRANSITION_TO_WINNER_GUI;
            guiElapsedTime = 0;
            // any vibration stops with the end of the match.
            vibratingPad = null;
            gameAudio.StopAllSounds();
        }

        /// <summary>
        /// the winner is entitled to a record when the full version can save it and his score enters the ten best
        /// </summary>
        private bool WinnerEntersRecords()
        {
            // trial mode, a cpu winner or a missing storage device never enters the records.
            if (Guide.IsTrialMode || ENGINE_GLOBALS.playerIsCpu[winnerIndex] || ENGINE_GLOBALS.storageDevice == null)
                return false;
            // the table is loaded on first need, so the comparison below never uses an unloaded
            // table by mistake.
            if (!ENGINE_GLOBALS.highscoresLoaded)
                ENGINE_GLOBALS.LoadHighScoresData();
            // the score must beat the tenth record strictly; equalling it is not enough.
            return players[winnerIndex].player.score > ENGINE_GLOBALS.highScoresData.recordData[ENGINE_GLOBALS.recordsCount - 1].score;
        }

        private void UpdateMatchEnding(float deltaTime)
        {
            // each stage restarts guiElapsedTime when it hands over to the next.
            guiElapsedTime += deltaTime;

            switch (ingameScreenGui.currentGui)
            {
                case IngameScreenGuiTypes.TRANSITION_TO_WINNER_GUI:
                    if (guiElapsedTime >= transitionDuration)
                    {
                        guiElapsedTime = 0;
                        // victories are counted once per match, when the winner screen starts.
                        ENGINE_GLOBALS.playersVictories[winnerIndex]++;
                        ingameScreenGui.currentGui = IngameScreenGuiTypes.WINNER_GUI;
                    }
                    break;

                case IngameScreenGuiTypes.WINNER_GUI:
                    // the winner screen ends after winnerDuration or when player 0 presses A,
                    // whoever won.
                    if (guiElapsedTime >= winnerDuration || Pressed(0, Buttons.A))
                    {
                        guiElapsedTime = 0;
                        ingameScreenGui.currentGui = IngameScreenGuiTypes.FADE_OUT_WINNER_GUI;
                    }
                    break;

                case IngameScreenGuiTypes.FADE_OUT_WINNER_GUI:
                    if (guiElapsedTime >= transitionDuration)
                    {
                        guiElapsedTime = 0;
                        // the record check runs once, at the end of the fade out.
                        if (WinnerEntersRecords())
                            StartNameInsertion();
                        else
                            ShowFinalMenu();
                    }
                    break;

                case IngameScreenGuiTypes.INSERT_NAME_GUI:
                    UpdateNameInsertion();
                    break;

                case IngameScreenGuiTypes.SHOWING_RECORD_PLACE:
                    // the record place ends after recordPlaceDuration or when the winner presses
                    // A.
                    if (guiElapsedTime >= recordPlaceDuration || Pressed(winnerIndex, Buttons.A))
                        ShowFinalMenu();
                    break;

                case IngameScreenGuiTypes.FINAL_GUI:
                    UpdateFinalMenu(deltaTime);
                    break;
            }
        }

        private void StartNameInsertion()
        {
            ingameScreenGui.currentGui = IngameScreenGuiTypes.INSERT_NAME_GUI;
            // the suggested name is the winner's name upper-cased, with characters outside
            // validChars turned into spaces and the result padded or cut to nameLength: Ace_99
            // becomes ACE 99 followed by four spaces.
            string name = playerNames[winnerIndex].ToUpperInvariant();
            ingameScreenGui.winnerName = new char[nameLength];
            for (int i = 0; i < nameLength; i++)
                if (i < name.Length && validChars.IndexOf(name[i]) > -1)
                    ingameScreenGui.winnerName[i] = name[i];
                else
                    ingameScreenGui.winnerName[i] = ' ';
            ingameScreenGui.selectedLetterIndex = 0;
            // the character index follows the letter under the cursor, so up and down continue
            // from it.
            ingameScreenGui.validCharIndex = validChars.IndexOf(ingameScreenGui.winnerName[0]);
        }

        /// <summary>
        /// up and down change the selected letter, left and right move to another letter, A confirms
        /// </summary>
        private void UpdateNameInsertion()
        {
            int player = winnerIndex;
            if (Pressed(player, Buttons.DPadUp) || Pressed(player, Buttons.DPadDown))
            {
                int step;
                // up moves forward by one; down adds Length - 1, which is one step back modulo the
                // length: A at index 0 goes down to the space at index 36.
                if (Pressed(player, Buttons.DPadUp))
                    step = 1;
                else
                    step = validChars.Length - 1;
                ingameScreenGui.validCharIndex = (ingameScreenGui.validCharIndex + step) % validChars.Length;
                ingameScreenGui.winnerName[ingameScreenGui.selectedLetterIndex] = validChars[ingameScreenGui.validCharIndex];
                gameAudio.PlayMenuHover();
            }
            else if (Pressed(player, Buttons.DPadRight) || Pressed(player, Buttons.DPadLeft))
            {
                int step;
                if (Pressed(player, Buttons.DPadRight))
                    step = 1;
                else
                    step = -1;
                // the cursor stays between letter 0 and letter nameLength - 1.
                ingameScreenGui.selectedLetterIndex = Math.Max(0, Math.Min(nameLength - 1, ingameScreenGui.selectedLetterIndex + step));
                // the character index is resynced to the letter under the new cursor position.
                ingameScreenGui.validCharIndex = validChars.IndexOf(ingameScreenGui.winnerName[ingameScreenGui.selectedLetterIndex]);
            }
            else if (Pressed(player, Buttons.A))
            {
                gameAudio.PlayMenuAccept();
                SaveWinnerRecord();
                // the record place screen starts counting from zero.
                guiElapsedTime = 0;
                ingameScreenGui.currentGui = IngameScreenGuiTypes.SHOWING_RECORD_PLACE;
            }
        }

        /// <summary>
        /// inserts the winner record at its place in the ten best and saves them
        /// </summary>
        private void SaveWinnerRecord()
        {
            RECORD_DATA record = new RECORD_DATA();
            // a name made only of spaces falls back to the player's name.
            string name = new string(ingameScreenGui.winnerName).Trim();
            if (name.Length > 0)
                record.playerName = name;
            else
                record.playerName = playerNames[winnerIndex];
            record.score = players[winnerIndex].player.score;
            // the picture of the signed-in gamer on the winner's pad is fetched synchronously by
            // ending the profile request at once.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                if (gamer.PlayerIndex == ENGINE_GLOBALS.playerIndex[winnerIndex])
                    record.SetPicture(gamer.EndGetProfile(gamer.BeginGetProfile(null, null)).GamerPicture);

            RECORD_DATA[] records = ENGINE_GLOBALS.highScoresData.recordData;
            int place = 0;
            // the new record goes after every record with an equal or higher score: with 500, 300,
            // 300 on top, a new 300 lands at place 3.
            while (place < records.Length && records[place].score >= record.score)
                place++;
            // records below the place shift down one, and the last one drops out of the table.
            for (int i = records.Length - 1; i > place; i--)
                records[i] = records[i - 1];
            records[place] = record;

            ingameScreenGui.winnerRecordData = record;
            ingameScreenGui.winnerRecordPlace = place;
            // saving does nothing without a connected storage device; the table in memory is still
            // updated.
            ENGINE_GLOBALS.SaveHighScoresData();
        }

        private void ShowFinalMenu()
        {
            guiElapsedTime = 0;
            ingameScreenGui.currentGui = IngameScreenGuiTypes.FINAL_GUI;
            // the final menu restarts its fade in and selection each time it is shown.
            ingameScreenGui.finalMatchMenu.Initialize(ingameScreenWidth, ingameScreenHeight);
        }

        private void UpdateFinalMenu(float deltaTime)
        {
            MATCH_FINISHED_MENU menu = ingameScreenGui.finalMatchMenu;
            menu.UpdateFadeIn(deltaTime);

            // only player 0 drives the final menu.
            if (Pressed(0, Buttons.DPadUp))
            {
                gameAudio.PlayMenuHover();
                menu.SelectPreviousItem();
            }
            else if (Pressed(0, Buttons.DPadDown))
            {
                gameAudio.PlayMenuHover();
                menu.SelectNextItem();
            }

            if (Pressed(0, Buttons.A))
                ChooseMenuItem(menu.items[menu.selectedItemIndex].text);
        }
        #endregion

        #region drawing
        public void Draw(ref GraphicsDeviceManager graphics)
        {
            // the scene is drawn in order: sky, floor base, table floor, map, then players, balls,
            // bonuses, effects, glasses and the in-game screen last.
            graphics.GraphicsDevice.Clear(Color.Black);

            mainMap.DrawObject(skyBox.modelIndex, skyBox.materialIndex, ref skyBox.world, ref camera.view, ref camera.projection, ref camera.position);
            mainMap.DrawObject(floorBaseModel, floorBaseMaterial, ref floorBaseMatrix, ref camera.view, ref camera.projection, ref camera.position);
            mainMap.DrawFloor(floorMaterial, ref camera.view, ref camera.projection, ref camera.position);
            mainMap.Draw(ref camera.view, ref camera.projection, ref camera.position, ref graphics);

            // players and their shadows
            for (int i = 0; i < players.Length; i++)
            {
                PLAYER player = players[i].player;
                // each shadow quad is drawn before its player.
                mainMap.DrawTexturedQuad(shadowTexture, ref player.shadowColor, ref player.shadowWorld, ref camera.view, ref camera.projection, ref camera.position);
                mainMap.DrawPlayer(player.modelIndex, player.materialIndex, ref player.world, ref camera.view, ref camera.projection, ref camera.position);
            }

            // balls with trails, halos and shadows
            for (int b = 0; b < ballsCount; b++)
            {
                mainMap.DrawTexturedQuad(shadowTexture, ref balls[b].shadowColor, ref balls[b].shadowWorld, ref camera.view, ref camera.projection, ref camera.position);
                mainMap.DrawBall(ballModel, ballMaterial, ref balls[b].world, ref camera.view, ref camera.projection, ref camera.position, ref balls[b].color);
                if (balls[b].superFast)
                {
                    Vector4 haloColor = balls[b].energyHaloColor.ToVector4();
                    // the halo is a quad facing the camera at the ball position, scaled by the
                    // pulsing halo size.
                    Matrix haloWorld = Matrix.CreateScale(balls[b].energyHaloSize) * Matrix.CreateBillboard(balls[b].position, camera.position, Vector3.Up, null);
                    mainMap.DrawTexturedQuad(energyHaloTexture, ref haloColor, ref haloWorld, ref camera.view, ref camera.projection, ref camera.position);
                    // trails are drawn only for superfast balls.
                    mainMap.DrawPointSprites(ref graphics, ref trailVertexDeclaration, ref ballTrails[b].vertices, ballTrails[b].vertices.Length,
                        ballMaterial, ref camera.view, ref camera.projection);
                }
            }

            // bonuses and stars
            foreach (BONUS_PLACE bonus in bonusPlaces)
                mainMap.DrawObject(bonusModel, bonusMaterial, ref bonus.world, ref camera.view, ref camera.projection, ref camera.position);
            foreach (TRAIL_ELEMENT_BONUS star in trailElements)
                mainMap.DrawObject(starModel, starMaterial, ref star.world, ref camera.view, ref camera.projection, ref camera.position);

            // shockwaves and explosions
            foreach (SHOCKWAVE shockwave in shockwaves)
                mainMap.DrawObject(shockwaveModel, shockwaveMaterial, ref shockwave.world, ref camera.view, ref camera.projection, ref camera.position);
            foreach (EXPLOSION explosion in explosions)
                mainMap.DrawEmitter(ref explosion.emitter, ref camera.view, ref camera.projection, ref camera.position);

            // glasses and in-game screen
            for (int i = 0; i < glasses.Length; i++)
                mainMap.DrawObject(glasses[i].modelIndex, glassesMaterial, ref glasses[i].world, ref camera.view, ref camera.projection, ref camera.position);
            mainMap.DrawIngameScreen(ref ingameScreenTexture, ref ingameScreen.world, ref camera.view, ref camera.projection, ref camera.position);
        }

        /// <summary>
        /// draws the boosting players and the bonuses in the distortion map
        /// </summary>
        public void DrawDistortionMap(ref GraphicsDeviceManager graphics)
        {
            // the current render target is kept and restored at the end, so the caller's rendering
            // continues where it was.
            RenderTarget2D lastRenderTarget = (RenderTarget2D)graphics.GraphicsDevice.GetRenderTarget(0);
            graphics.GraphicsDevice.SetRenderTarget(0, distortionRenderTarget);
            graphics.GraphicsDevice.Clear(Color.Black);

            // only players whose isSuperFast is set leave a distortion quad.
            for (int i = 0; i < players.Length; i++)
                if (players[i].player.isSuperFast)
                    mainMap.DrawTexturedQuad(distortionTexture, ref players[i].player.distortionColor, ref players[i].player.trailWorld, ref camera.view, ref camera.projection, ref camera.position);

            foreach (BONUS_PLACE bonus in bonusPlaces)
            {
                Matrix distortionWorld = Matrix.CreateScale(bonus.distortionScale) * Matrix.CreateTranslation(bonus.position);
                mainMap.DrawTexturedQuad(distortionTexture, ref bonus.distortionColor, ref distortionWorld, ref camera.view, ref camera.projection, ref camera.position);
            }
            foreach (TRAIL_ELEMENT_BONUS star in trailElements)
            {
                Matrix distortionWorld = Matrix.CreateScale(star.distortionScale) * Matrix.CreateTranslation(star.position);
                mainMap.DrawTexturedQuad(distortionTexture, ref star.distortionColor, ref distortionWorld, ref camera.view, ref camera.projection, ref camera.position);
            }

            // the texture is taken again after restoring the previous target, so distortionMap
            // holds this frame's result.
            graphics.GraphicsDevice.SetRenderTarget(0, lastRenderTarget);
            distortionMap = distortionRenderTarget.GetTexture();
        }

        /// <summary>
        /// draws the gui of the match in the texture shown by the in-game screen
        /// </summary>
        public void DrawIngameScreenContent(ref GraphicsDeviceManager graphics)
        {
            RenderTarget2D lastRenderTarget = (RenderTarget2D)graphics.GraphicsDevice.GetRenderTarget(0);
            graphics.GraphicsDevice.SetRenderTarget(0, ingameScreenRenderTarget);
            graphics.GraphicsDevice.Clear(Color.Black);

            // when no match runs the screen is only cleared to black.
            if (currentState != WorldStates.TERMINATED)
            {
                SpriteBatch spriteBatch = gameGui.spritebatch;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                switch (ingameScreenGui.currentGui)
                {
                    case IngameScreenGuiTypes.INTRO_GUI:
                        DrawPlayersIcons(ref spriteBatch);
                        DrawCenteredText(ref spriteBatch, "VS", ingameScreenGui.jackpotTextPos, Color.DarkViolet, 1.0f);
                        // the countdown rounds up: 0.2 seconds elapsed shows 3, 2.5 seconds shows
                        // 1.
                        int countdown = (int)Math.Ceiling(introDuration - guiElapsedTime);
                        DrawCenteredText(ref spriteBatch, countdown.ToString(), ingameScreenGui.timerPos, Color.Orange, 1.5f);
                        break;

                    case IngameScreenGuiTypes.INGAME_GUI:
                        DrawMatchGui(ref spriteBatch);
                        break;

                    case IngameScreenGuiTypes.PAUSE_GUI:
                        DrawCenteredText(ref spriteBatch, "PAUSE", new Vector2(320, 40), Color.Khaki, 1.0f);
                        ingameScreenGui.pauseMenu.Draw(ref spriteBatch);
                        break;

                    case IngameScreenGuiTypes.TRANSITION_TO_WINNER_GUI:
                        DrawPlayersScores(ref spriteBatch);
                        DrawCenteredText(ref spriteBatch, "MATCH OVER", ingameScreenGui.jackpotTextPos, Color.Orange, 1.0f);
                        break;

                    case IngameScreenGuiTypes.WINNER_GUI:
                    case IngameScreenGuiTypes.FADE_OUT_WINNER_GUI:
                        DrawCenteredText(ref spriteBatch, "WINNER", ingameScreenGui.winnerTextPos, Color.Orange, 1.0f);
                        spriteBatch.Draw(GetPlayerImage(winnerIndex), ingameScreenGui.winnerIconPos, null, Color.White, 0, new Vector2(32, 32), 1.2f, SpriteEffects.None, 0);
                        DrawCenteredText(ref spriteBatch, playerNames[winnerIndex], ingameScreenGui.winnerIconPos + new Vector2(0, 55), Color.White, 0.8f);
                        DrawCenteredText(ref spriteBatch, "SCORE " + players[winnerIndex].player.score, ingameScreenGui.winnerScorePos, Color.Khaki, 0.8f);
                        DrawCenteredText(ref spriteBatch, "BEST COMBO x" + bestCombo[winnerIndex], ingameScreenGui.winnerComboPos, Color.Khaki, 0.7f);
                        DrawCenteredText(ref spriteBatch, "VICTORIES " + ENGINE_GLOBALS.playersVictories[winnerIndex], ingameScreenGui.winnerComboPos + new Vector2(0, 40), Color.Khaki, 0.7f);
                        break;

                    case IngameScreenGuiTypes.INSERT_NAME_GUI:
                        DrawCenteredText(ref spriteBatch, "NEW HIGHSCORE!", ingameScreenGui.winnerTextPos, Color.Orange, 1.0f);
                        DrawCenteredText(ref spriteBatch, "ENTER YOUR NAME", ingameScreenGui.winnerTextPos + new Vector2(0, 50), Color.Khaki, 0.7f);
                        DrawCenteredText(ref spriteBatch, new string(ingameScreenGui.winnerName), ingameScreenGui.winnerScorePos, Color.White, 1.0f);
                        Vector2 nameSize = gameGui.baseFont.MeasureString(new string(ingameScreenGui.winnerName));
                        // the arrow sits under the selected letter: its x starts at the width of
                        // the letters before it, measured from the left end of the centered name.
                        Vector2 arrowPos = ingameScreenGui.winnerScorePos - nameSize / 2 + new Vector2(gameGui.baseFont.MeasureString(new string(ingameScreenGui.winnerName, 0, ingameScreenGui.selectedLetterIndex)).X, nameSize.Y);
                        spriteBatch.Draw(ingameScreenGui.arrow, arrowPos, null, Color.Lime, 0, Vector2.Zero, 0.1f, SpriteEffects.None, 0);
                        break;

                    case IngameScreenGuiTypes.SHOWING_RECORD_PLACE:
                        DrawCenteredText(ref spriteBatch, "NEW RECORD!", ingameScreenGui.winnerTextPos, Color.Orange, 1.0f);
                        DrawCenteredText(ref spriteBatch, ingameScreenGui.winnerRecordData.playerName + " " + ingameScreenGui.winnerRecordData.score, ingameScreenGui.winnerScorePos - new Vector2(0, 50), Color.White, 0.8f);
                        DrawCenteredText(ref spriteBatch, "PLACE " + (ingameScreenGui.winnerRecordPlace + 1), ingameScreenGui.winnerScorePos, Color.Khaki, 1.0f);
                        break;

                    case IngameScreenGuiTypes.FINAL_GUI:
                        ingameScreenGui.finalMatchMenu.Draw(ref spriteBatch);
                        DrawPlayersScores(ref spriteBatch);
                        break;
                }

                // the pixel grid covers every gui drawn above, as the last sprite of the batch.
                spriteBatch.Draw(ingameScreenGui.pixelGridElement, ingameScreenGui.pixelGridRectangle, Color.White);
                spriteBatch.End();
            }

            graphics.GraphicsDevice.SetRenderTarget(0, lastRenderTarget);
            // the texture is taken again after restoring the target, so the in-game screen shows
            // this frame's gui.
            ingameScreenTexture = ingameScreenRenderTarget.GetTexture();
        }

        private void DrawMatchGui(ref SpriteBatch spriteBatch)
        {
            DrawPlayersIcons(ref spriteBatch);

            spriteBatch.Draw(ingameScreenGui.jackpot, ingameScreenGui.jackpotTextPos, null, Color.White, 0, new Vector2(32, 32), 0.2f, SpriteEffects.None, 0);
            DrawCenteredText(ref spriteBatch, "JACKPOT", ingameScreenGui.jackpotTextPos, ingameScreenGui.jackPotColor, 0.8f);
            DrawCenteredText(ref spriteBatch, ingameScreenGui.totalJackpot.ToString(), ingameScreenGui.jackpotScorePos, ingameScreenGui.jackPotColor, 1.2f);

            if (ENGINE_GLOBALS.currentGameMode == GameModes.TIME_LIMIT)
                DrawCenteredText(ref spriteBatch, timer.GetTimeString(), ingameScreenGui.timerPos, Color.White, 1.0f);
            else
                DrawCenteredText(ref spriteBatch, "LIMIT " + ENGINE_GLOBALS.currentScoreLimit, ingameScreenGui.timerPos, Color.White, 0.8f);

            spriteBatch.Draw(ingameScreenGui.ballIcon, ingameScreenGui.ballIconPos, null, Color.White, 0, new Vector2(32, 32), 0.2f, SpriteEffects.None, 0);
            DrawCenteredText(ref spriteBatch, "BALLS " + ballsCount, ingameScreenGui.ballIconPos, Color.White, 0.6f);

            for (int i = 0; i < players.Length; i++)
            {
                // a combo is shown only above 1 and only while the window since that player's last
                // goal is still open.
                if (players[i].player.comboCount > 1 && matchTime - lastGoalTime[i] <= comboTime)
                {
                    Vector2 comboPos;
                    if (i == 0)
                        comboPos = ingameScreenGui.leftPlayerScorePos + new Vector2(0, 50);
                    else
                        comboPos = ingameScreenGui.rightPlayerScorePos + new Vector2(0, 50);
                    spriteBatch.Draw(ingameScreenGui.combo, comboPos, null, Color.White, 0, new Vector2(32, 32), 0.2f, SpriteEffects.None, 0);
                    DrawCenteredText(ref spriteBatch, "COMBO x" + players[i].player.comboCount, comboPos, new Color(ingameScreenGui.comboColor), 0.6f);
                }
            }
            if (complimentText != null)
                DrawCenteredText(ref spriteBatch, complimentText, ingameScreenGui.complimentsPosition, Color.Lime, 0.9f);

            spriteBatch.Draw(ingameScreenGui.leftBoostBar.texture, ingameScreenGui.leftBoostBar.destinationRectangle, ingameScreenGui.leftBoostBar.sourceRectangle, ingameScreenGui.leftBoostBar.color);
            spriteBatch.Draw(ingameScreenGui.rightBoostBar.texture, ingameScreenGui.rightBoostBar.destinationRectangle, ingameScreenGui.rightBoostBar.sourceRectangle, ingameScreenGui.rightBoostBar.color);
        }

        private void DrawPlayersIcons(ref SpriteBatch spriteBatch)
        {
            for (int i = 0; i < players.Length; i++)
            {
                Vector2 iconPos;
                if (i == 0)
                    iconPos = ingameScreenGui.leftPlayerIconPos;
                else
                    iconPos = ingameScreenGui.rightPlayerIconPos;
                spriteBatch.Draw(GetPlayerImage(i), iconPos, null, Color.White, 0, new Vector2(32, 32), 1.0f, SpriteEffects.None, 0);
            }
            DrawPlayersScores(ref spriteBatch);
        }

        private void DrawPlayersScores(ref SpriteBatch spriteBatch)
        {
            for (int i = 0; i < players.Length; i++)
            {
                Vector2 scorePos;
                if (i == 0)
                    scorePos = ingameScreenGui.leftPlayerScorePos;
                else
                    scorePos = ingameScreenGui.rightPlayerScorePos;
                DrawCenteredText(ref spriteBatch, playerNames[i], scorePos - new Vector2(0, 40), Color.Khaki, 0.6f);
                DrawCenteredText(ref spriteBatch, players[i].player.score.ToString(), scorePos, Color.White, 1.0f);
            }
        }

        private Texture2D GetPlayerImage(int playerIndex)
        {
            // a cpu player shows the cpu image, a human his own image if set, otherwise the
            // generic one.
            if (ENGINE_GLOBALS.playerIsCpu[playerIndex])
                return ENGINE_GLOBALS.cpuImage;
            if (ENGINE_GLOBALS.currentPlayerImage[playerIndex] != null)
                return ENGINE_GLOBALS.currentPlayerImage[playerIndex];
            return ENGINE_GLOBALS.genericPlayerImage;
        }

        private void DrawCenteredText(ref SpriteBatch spriteBatch, string text, Vector2 position, Color color, float scale)
        {
            // the origin is half the text's unscaled size, so the text stays centered on position
            // at any scale.
            Vector2 origin = gameGui.baseFont.MeasureString(text) / 2;
            spriteBatch.DrawString(gameGui.baseFont, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }
        #endregion

        public void Unload()
        {
            // sounds are stopped before the audio is disposed, then the render targets, vertex
            // declaration and sprite batch, and finally every asset loaded through this world's
            // content manager.
            gameAudio.StopAllSounds();
            gameAudio.Dispose();
            ingameScreenRenderTarget.Dispose();
            distortionRenderTarget.Dispose();
            trailVertexDeclaration.Dispose();
            gameGui.spritebatch.Dispose();
            content.Unload();
        }
    }
}
