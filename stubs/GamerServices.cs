// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices: the Guide, signed-in gamers and profiles,
// the marketplace): not the real framework, written for this game's calls. Nobody is signed in unless a test signs a
// gamer in; the game is the trial (unpaid) unless a test's own call says otherwise; the marketplace changes nothing.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>An operation that completed when it was begun.</summary>
    public class CompletedAsyncResult : IAsyncResult
    {
        public object AsyncState { get; set; }
        public object Result;
        public bool IsCompleted { get { return true; } }
        public bool CompletedSynchronously { get { return true; } }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
    }

    public static class Guide
    {
        static bool trialMode = true;

        public static bool IsVisible { get { return false; } }
        public static bool IsScreenSaverEnabled;
        public static bool IsTrialMode { get { return trialMode; } }

        /// <summary>For tests only: the game never calls it, so the game always runs as the trial.</summary>
        public static void SetTrialModeForTests(bool trial) { trialMode = trial; }

        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>Selects the one storage device at once: the callback runs before this returns.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            CompletedAsyncResult result = new CompletedAsyncResult { AsyncState = state, Result = new StorageDevice() };
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedAsyncResult)result).Result;
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent;
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture = new Texture2D(null, 64, 64);
    }

    public class Gamer
    {
        public string Gamertag;
        public static List<SignedInGamer> SignedInGamers = new List<SignedInGamer>();
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex;
        public GamerPrivileges Privileges = new GamerPrivileges();
        GamerProfile profile = new GamerProfile();

        /// <summary>For tests only: signs a gamer in on a pad.</summary>
        public static SignedInGamer SignInForTests(PlayerIndex playerIndex, string gamertag)
        {
            SignedInGamer gamer = new SignedInGamer { PlayerIndex = playerIndex, Gamertag = gamertag };
            SignedInGamers.Add(gamer);
            return gamer;
        }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            CompletedAsyncResult result = new CompletedAsyncResult { AsyncState = asyncState, Result = profile };
            if (callback != null)
                callback(result);
            return result;
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return (GamerProfile)((CompletedAsyncResult)result).Result;
        }
    }
}
