// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, the console's sign-in and store
// service, which MonoGame lacks. Nobody is ever signed in, nothing is bought: the game stays in
// trial mode, and only the tests (InternalsVisibleTo) may set IsTrialMode.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

[assembly: InternalsVisibleTo("DiggGame.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        public static bool IsVisible { get; internal set; }

        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>How often a sign-in was asked for.</summary>
        internal static int SignInRequests;

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignInRequests++;
        }
    }

    public enum GamerPresenceMode
    {
        WaitingInLobby,
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; internal set; }
    }

    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(new List<SignedInGamer>());

        public string Gamertag { get; internal set; }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; internal set; }

        public bool IsSignedInToLive { get; internal set; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public GamerPresence Presence { get; } = new GamerPresence();
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>The gamer signed in on that pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }
}
