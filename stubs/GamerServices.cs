// Stand-in for Microsoft.Xna.Framework.GamerServices, which MonoGame does not carry. It has no
// marketplace and no sign-in service behind it: the game is always a trial (unpaid) unless a
// test's own call clears SimulateTrialMode, nobody is ever signed in, and the guide calls only
// say on the console what was asked for.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system guide: trial state, marketplace and sign-in.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True until a test sets it false; nothing in the game changes it.
        /// </summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("GamerServices stand-in: the marketplace was asked for by " + player + "; there is none here.");
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("GamerServices stand-in: the sign-in guide was asked for (" + paneCount + " pane); nobody can sign in here.");
        }
    }

    /// <summary>
    /// A profile; SignedInGamers holds the one signed in at each controller.
    /// </summary>
    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
        public bool IsSignedInToLive;
        public GamerPrivileges Privileges = new GamerPrivileges();
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent;
    }

    /// <summary>
    /// The signed-in profile of each controller; here every slot is empty.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }
}
