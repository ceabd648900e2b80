// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices): one local profile, a Guide that shows for the step Guide and signs the profile in, trial mode and no purchases.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode { None, ConfiguringSettings, Level, Paused, Score, WonTheGame }

    public sealed class GamerPresence
    {
        internal GamerPresence() { }

        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public sealed class GamerPrivileges
    {
        internal GamerPrivileges() { }

        public bool AllowPurchaseContent { get; internal set; }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(new List<SignedInGamer>());

        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            // Live and purchase rights are fixed to true here; XNA takes them from the account.
            IsSignedInToLive = true;
            Privileges = new GamerPrivileges { AllowPurchaseContent = true };
            Presence = new GamerPresence();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
        public GamerPresence Presence { get; private set; }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal static void OnSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }
        }

        /// <summary>
        /// A console starts with nobody signed in: Game.Run signs out whoever an earlier run signed in; the step SignOut signs the profile out.
        /// </summary>
        internal static void SignOutAll()
        {
            foreach (SignedInGamer gamer in SignedInGamers.ToList())
            {
                SignedInGamers.Remove(gamer);
                if (SignedOut != null)
                {
                    SignedOut(null, new SignedOutEventArgs(gamer));
                }
            }
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers) { }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return this.FirstOrDefault(g => g.PlayerIndex == index); }
        }

        internal void Add(SignedInGamer gamer)
        {
            Items.Add(gamer);
        }

        internal void Remove(SignedInGamer gamer)
        {
            Items.Remove(gamer);
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class GuideAlreadyVisibleException : Exception
    {
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game) { }
    }

    public static class Guide
    {
        private static bool simulateTrialMode = true;

        public static bool IsVisible { get { return Input.Steps.Guide; } }
        public static bool IsTrialMode { get { return simulateTrialMode; } }

        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers.Count == 0)
            {
                // Signs in the operating system's user name as player one at once, without any UI,
                // and only while nobody is signed in; XNA shows the sign-in Guide.
                SignedInGamer gamer = new SignedInGamer(Environment.UserName, PlayerIndex.One);
                Gamer.SignedInGamers.Add(gamer);
                SignedInGamer.OnSignedIn(gamer);
                Console.Out.WriteLine("Guide: " + gamer.Gamertag + " signed in");
            }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            // Only prints a line; XNA opens the Marketplace.
            Console.Out.WriteLine("Guide: marketplace shown; nothing bought in the stand-in");
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            // Returns a device on a SavedGames folder under the current directory without any UI;
            // XNA may first show the selector.
            return CompletedResult.Complete(new StorageDevice(Path.GetFullPath("SavedGames")), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }
    }
}
