/*
 * Keeps state shared by the whole game in static fields: display settings, the two players' pads
 * and cpu flags, match options, audio options, the high score table and the signed-in gamers. The
 * high score table starts as ten empty records and is read from and written to an XML file in a
 * storage container, but only while a connected storage device is set. GetGamersData snapshots the
 * signed-in gamers and asks for every profile asynchronously; the callbacks fill the matching slot
 * and the last one to finish sets gamersDataLoaded. Other code polls highscoresLoaded and
 * gamersDataLoaded to know when the data is ready.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// display options; gameSettings below gives their starting values.
    /// </summary>
    public struct GAME_SETTINGS
    {
        public bool v_sync;
        public int screenWidth;
        public int screenHeight;
        public bool fullScreen;
        public bool useMultisampling;
        public bool multiThreading;
        public bool bloom;
    }

    /// <summary>
    /// the whole table is serialized as one XML document holding the record array.
    /// </summary>
    public struct HIGHSCORES_DATA
    {
        public RECORD_DATA[] recordData;
    }

    /// <summary>
    /// data shared by the engine, the menus and the game world
    /// </summary>
    public static class ENGINE_GLOBALS
    {
        /// <summary>
        /// the container name and the file name are combined into the path of the high score file
        /// on the storage device.
        /// </summary>
        public const string storageContainerName = "SpacePong";
        public const string highScoresFileName = "highscores.xml";
        /// <summary>
        /// number of records in the table; loading copies at most this many entries.
        /// </summary>
        public const int recordsCount = 10;

        public static GAME_SETTINGS gameSettings = new GAME_SETTINGS
        {
            v_sync = true,
            screenWidth = 1280,
            screenHeight = 720,
            fullScreen = false,
            useMultisampling = false,
            multiThreading = false,
            bloom = true
        };

        public static Vector2 referenceResolution = new Vector2(1280, 720);

        // players
        public static PlayerIndex[] playerIndex = new PlayerIndex[2];
        public static PlayerIndex leaderPlayerIndex = PlayerIndex.One;
        /// <summary>
        /// by default player 0 is human and player 1 is the cpu.
        /// </summary>
        public static bool[] playerIsCpu = new bool[] { false, true };
        public static bool[] padVibrationActive = new bool[] { true, true };
        public static int[] playersVictories = new int[2];

        // players images
        public static Texture2D[] currentPlayerImage = new Texture2D[2];
        public static Texture2D genericPlayerImage;
        public static Texture2D cpuImage;

        // cpu
        public static string[] cpuNames = new string[] { "ZORG", "MEGATRON", "HAL", "ROBOPONG", "KRONOS" };
        /// <summary>
        /// starts as the first entry of cpuNames.
        /// </summary>
        public static string currentCpuName = "ZORG";
        public static VIRTUAL_PAD[] cpuPad = new VIRTUAL_PAD[2];
        public static Difficulty difficultyLevel = Difficulty.MEDIUM;

        // match options
        public static GameModes currentGameMode = GameModes.TIME_LIMIT;
        /// <summary>
        /// the match code splits this into minutes and seconds, so 120 becomes 2:00.
        /// </summary>
        public static float currentTimeLimit = 120; // seconds
        public static int currentScoreLimit = 300;
        public static bool infiniteBoost = true;

        // audio
        public static float musicVolume = 1.0f;
        public static bool musicEnabled = true;

        // storage and highscores
        public static StorageDevice storageDevice;
        /// <summary>
        /// initialized with the default table, so recordData is never null before anything is
        /// loaded.
        /// </summary>
        public static HIGHSCORES_DATA highScoresData = DefaultHighScoresData();
        /// <summary>
        /// set by LoadHighScoresData even when no file could be read; the match code loads lazily
        /// when this is false.
        /// </summary>
        public static bool highscoresLoaded;

        // signed in gamers
        public static GAMER_DATA[] gamersData = new GAMER_DATA[0];
        public static bool gamersDataLoaded;
        public static int currentlySignedInGamers;
        /// <summary>
        /// profiles still expected; decremented by each callback and reset by every call of
        /// GetGamersData.
        /// </summary>
        static int profilesToLoad;

        /// <summary>
        /// ten records without score: the table used when nothing has been saved yet
        /// </summary>
        public static HIGHSCORES_DATA DefaultHighScoresData()
        {
            HIGHSCORES_DATA data = new HIGHSCORES_DATA();
            data.recordData = new RECORD_DATA[recordsCount];
            // every record is named EMPTY with score 0, so any positive score beats the tenth
            // place.
            for (int i = 0; i < recordsCount; i++)
            {
                data.recordData[i].playerName = "EMPTY";
                data.recordData[i].score = 0;
            }
            return data;
        }

        /// <summary>
        /// loads the records from the storage device (the default records if nothing has been saved)
        /// </summary>
        public static void LoadHighScoresData()
        {
            // the table is reset first, so a missing device or a missing file leaves the default
            // records in place.
            highScoresData = DefaultHighScoresData();

            // without a connected device the table stays at its defaults but still counts as
            // loaded.
            if (storageDevice != null && storageDevice.IsConnected)
            {
                using (StorageContainer container = storageDevice.OpenContainer(storageContainerName))
                {
                    string fileName = Path.Combine(container.Path, highScoresFileName);
                    if (File.Exists(fileName))
                    {
                        using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                        {
                            HIGHSCORES_DATA loadedData = (HIGHSCORES_DATA)new XmlSerializer(typeof(HIGHSCORES_DATA)).Deserialize(stream);
                            // copies element by element up to recordsCount: a file with 4 records
                            // fills places 0 to 3 and leaves 4 to 9 as EMPTY with 0, while a file
                            // with 12 records is cut to the first 10.
                            for (int i = 0; i < recordsCount && loadedData.recordData != null && i < loadedData.recordData.Length; i++)
                                highScoresData.recordData[i] = loadedData.recordData[i];
                        }
                    }
                }
            }
            highscoresLoaded = true;
        }

        /// <summary>
        /// saves the records in the storage device
        /// </summary>
        public static void SaveHighScoresData()
        {
            // without a connected device nothing is saved and no error is reported.
            if (storageDevice == null || !storageDevice.IsConnected)
                return;

            using (StorageContainer container = storageDevice.OpenContainer(storageContainerName))
            {
                string fileName = Path.Combine(container.Path, highScoresFileName);
                // FileMode.Create replaces any earlier file, so the XML always holds only the
                // current table.
                using (FileStream stream = File.Open(fileName, FileMode.Create))
                {
                    new XmlSerializer(typeof(HIGHSCORES_DATA)).Serialize(stream, highScoresData);
                }
            }
        }

        /// <summary>
        /// collects the signed in gamers and requests their profiles asyncronously
        /// </summary>
        public static void GetGamersData()
        {
            // the flag is cleared first so readers wait for the new profiles rather than use the
            // old ones.
            gamersDataLoaded = false;
            currentlySignedInGamers = Gamer.SignedInGamers.Count;
            gamersData = new GAMER_DATA[currentlySignedInGamers];
            profilesToLoad = currentlySignedInGamers;

            // with nobody signed in no callback would ever run, so the data counts as loaded at
            // once.
            if (profilesToLoad == 0)
            {
                gamersDataLoaded = true;
                return;
            }

            for (int i = 0; i < currentlySignedInGamers; i++)
            {
                gamersData[i].signedInGamer = Gamer.SignedInGamers[i];
                // the slot index travels as the async state so the callback knows where to store
                // the profile.
                gamersData[i].signedInGamer.BeginGetProfile(new AsyncCallback(GetProfileCallback), i);
            }
        }

        private static void GetProfileCallback(IAsyncResult result)
        {
            int index = (int)result.AsyncState;
            // the index is checked against the current array, because a later GetGamersData call
            // can replace gamersData with one of another length.
            if (index < gamersData.Length && gamersData[index].signedInGamer != null)
            {
                gamersData[index].gamerProfile = gamersData[index].signedInGamer.EndGetProfile(result);
                // callbacks can run on other threads, so the counter is decremented atomically and
                // only the call that brings it to zero sets the flag.
                if (Interlocked.Decrement(ref profilesToLoad) == 0)
                    gamersDataLoaded = true;
            }
        }
    }
}
