using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Core.Engine
{
    /// <summary>
    /// General purpose utility class
    /// </summary>
    public class GameUtil
    {
        /// <summary>
        /// Sets the presence of every signed in gamer
        /// </summary>
        /// <param name="gamerPresenceMode"></param>
        /// <param name="value"></param>
        public static void SetPresence(GamerPresenceMode gamerPresenceMode, int value)
        {
            // Does nothing when no gamer is signed in; every signed-in gamer gets the same mode
            // and value.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = gamerPresenceMode;
                gamer.Presence.PresenceValue = value;

            }
        }

        /// <summary>
        /// Replaces characters missing from the font with '*'
        /// </summary>
        /// <param name="szText"></param>
        /// <param name="font"></param>
        public static string GetCleanedText(string szText, SpriteFont font)
        {
            // The output keeps the input length, one character per position, so indexes still line
            // up; a null string throws here.
            char[] c = new char[szText.Length];
            for (int i = 0; i < szText.Length; i++)
            {
                if (!font.Characters.Contains(szText[i]))
                    c[i] = '*';
                else
                    c[i] = szText[i];
            }
            return new string(c);
        }


        public static bool IsPlayerSignedIn(PlayerIndex currentPlayer)
        {
            if (SignedInGamer.SignedInGamers.Count == 0)
            {
                return false;
            }
            // With no gamer at this index the name is "Anonymous", so the loop matches only a
            // gamer carrying that tag.
            string aliasName = GetNameFromPlayerIndex(currentPlayer);
            foreach (SignedInGamer g in (Gamer.SignedInGamers))
            {// This can be null if the player index is not a local user, which MIGHT just happen
                if (g.Gamertag == aliasName)
                {
                    // Reports Live sign-in, not just local sign-in.
                    return g.IsSignedInToLive;
                }
            }
            return false;
        }

        public static string GetNameFromPlayerIndex(PlayerIndex player)
        {
            // Find the tag name
            string aliasName = "Anonymous";

            // The first gamer holding the index wins.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == player)
                {
                    aliasName = gamer.Gamertag;
                    break;
                }
            }

            return aliasName;
        }
    }      
}
