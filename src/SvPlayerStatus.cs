using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
#if !LOCKED_CONTENT
using Microsoft.Xna.Framework.Storage;
#endif
using Microsoft.Xna.Framework.Input;


namespace DiggGame
{
    public class SvPlayerStatus
    {
        private static bool playerLockedToController = false;
        private static PlayerIndex playerIndex = PlayerIndex.One;

        public static SignedInGamer signedInGamer;

        public enum PlayerLoginState
        {
            Empty,
            SignedOut,
            SignedInLocal,
            SignedInLIVESilver,
            SignedInLIVEGold,
        }

        private static SignedInGamer GetFirstSignedGamer()
        {
            if (Gamer.SignedInGamers.Count <= 0)
                return null;
            foreach (SignedInGamer signedLocalPlayer in Gamer.SignedInGamers)
                return signedLocalPlayer;
            return null;
        }

        public static bool PauseGame()
        {
            try
            {
                if (Guide.IsVisible)
                    return true;
            }
            catch (Exception)
            {
            }
            if (!GamePad.GetState(playerIndex).IsConnected)
                return true;
            return false;
        }
        public static PlayerLoginState GetSignedInStatus()
        {
            if (!playerLockedToController)
            {
                //Detect any signed in player and set first to active player if exist
                if (IsCurrentPlayerIndexActive(PlayerIndex.One))
                    playerIndex = PlayerIndex.One;
                else if (IsCurrentPlayerIndexActive(PlayerIndex.Two))
                    playerIndex = PlayerIndex.Two;
                else if (IsCurrentPlayerIndexActive(PlayerIndex.Three))
                    playerIndex = PlayerIndex.Three;
                else if (IsCurrentPlayerIndexActive(PlayerIndex.Four))
                    playerIndex = PlayerIndex.Four;
            }
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];
            signedInGamer = gamer;
            if (gamer != null)
            {

                if (gamer.IsSignedInToLive)
                {
                    if (gamer.Privileges.AllowOnlineSessions)
                        return PlayerLoginState.SignedInLIVEGold;
                    else
                        return PlayerLoginState.SignedInLIVESilver;
                }
                else
                    return PlayerLoginState.SignedInLocal;
            }
            else
                return PlayerLoginState.SignedOut;
        }
        public static void LockPlayerController(bool btLockController)
        {
            playerLockedToController = btLockController;
        }
        public static PlayerIndex GetCurrentPlayerIndex()
        {
            return playerIndex;
        }
        public static string GetSignedInGamerTag()
        {
            if (signedInGamer != null)
                return signedInGamer.Gamertag;
            else
                return "Guest";
        }
        private static bool IsCurrentPlayerIndexActive(PlayerIndex playerIndex)
        {
            //Run our active player detection code to figure out who is currently attempting to sign in.
            if (GamePad.GetState(playerIndex).IsConnected)
            {
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.A))
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.B))
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.Start))
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).DPad.Down == ButtonState.Pressed)
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).DPad.Left == ButtonState.Pressed)
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).DPad.Right == ButtonState.Pressed)
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).DPad.Up == ButtonState.Pressed)
                {
                    return true;
                }
                else if (GamePad.GetState(playerIndex).ThumbSticks.Left.Length() > 0.85f)
                {
                    return true;
                }
            }
            return false;
        }
        public static void SetSignedInGamersPresenceMode(GamerPresenceMode presenceMode)
        {
            foreach (SignedInGamer gamerSignedIn in Gamer.SignedInGamers)
            {
                if (gamerSignedIn.IsSignedInToLive)
                {
                    gamerSignedIn.Presence.PresenceMode = presenceMode;
                }
            }
        }
    }
}
