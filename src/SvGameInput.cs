/*
 * Turns gamepad and keyboard state into per-frame game actions and drives controller rumble. Each
 * instance keeps a current and a previous snapshot of the pad and the keyboard. ReadInputStatus
 * shifts current to previous and samples again, so it must run once per frame before any query.
 * Every edge check compares the two snapshots. For movement and the editor buttons, a connected
 * pad replaces the keyboard. The vibration part is static and shared by all instances:
 * SetVibration records levels and durations, UpdateVibration ramps and times them out each frame
 * and throttles sends, and PauseVibration and StopVibration silence the pad.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace DiggGame
{
    public class SvGameInput
    {
        /// <summary>
        /// Previous and current pad snapshots; a button counts as newly pressed only when it is up
        /// in padStateOld and down in padState.
        /// </summary>
        private GamePadState padState, padStateOld;
        /// <summary>
        /// Keyboard counterpart of the pad snapshots, compared the same way by IsNewKeyPress and
        /// the btPressedButton methods.
        /// </summary>
        private KeyboardState keyState, keyStateOld;
        //
        private static PlayerIndex vibratePlayerIx;
        /// <summary>
        /// Wanted low-frequency level. vibrateMilliSecTimeLow holds the milliseconds left,
        /// vibrateMilliSecDecreaseLow the drop per millisecond, and vibrateDecreaseLow chooses
        /// between ramping down and holding steady until time runs out. The high-frequency fields
        /// below work the same way.
        /// </summary>
        private static float vibrateLowFreqMotor = 0;
        private static long vibrateMilliSecTimeLow = 0;
        private static float vibrateMilliSecDecreaseLow = 0;
        private static bool vibrateDecreaseLow = false;
        private static float vibrateHighFreqMotor = 0;
        private static long vibrateMilliSecTimeHigh = 0;
        private static float vibrateMilliSecDecreaseHigh = 0;
        private static bool vibrateDecreaseHigh = false;
        /// <summary>
        /// Milliseconds left before UpdateVibration may send new levels again; set to 100 after
        /// each send.
        /// </summary>
        private static int vibrateUpdateTimer = 0;
        /// <summary>
        /// Levels last sent by UpdateVibration, so it calls GamePad.SetVibration only when a wanted
        /// level differs from them.
        /// </summary>
        private static float vibrateLowFreqMotorSet = 0;
        private static float vibrateHighFreqMotorSet = 0;
        //
        private int repeatLeftCounter = 0;
        /// <summary>
        /// Count consecutive reads of MenuLeft/MenuRight with the direction held; they drive
        /// auto-repeat and drop to 0 on release.
        /// </summary>
        private int repeatRightCounter = 0;

        /// <summary>
        /// Taking a reading here means a button already held when the object is created is not
        /// reported as a new press on the first frame, because that reading becomes the first old
        /// snapshot.
        /// </summary>
        public SvGameInput()
        {
            ReadInputStatus();
        }

        public void ReadInputStatus()
        {
            // The player index is looked up on every read, so a change of current player takes
            // effect on the next frame; the circular dead zone measures small stick deflection by
            // radius rather than per axis.
            PlayerIndex playerIndex = SvPlayerStatus.GetCurrentPlayerIndex();
            // The old snapshot must be taken before the new read; otherwise old and new would be
            // equal and no edge would ever be seen.
            padStateOld = padState;
            padState = GamePad.GetState(playerIndex, GamePadDeadZone.Circular);
            keyStateOld = keyState;
            keyState = Keyboard.GetState();
        }
        // **********************************************************************************
        // GAME
        // **********************************************************************************
        public bool GameExit
        {
            get
            {
                // Edge-triggered: holding Back or Escape reports true only on the first frame.
                return IsNewPadButtonPress(Buttons.Back) || IsNewKeyPress(Keys.Escape);
            }
        }

        public bool GameStart
        {
            get
            {
                // Start is also tested by btPauseGame, MenuSelect and btPressedStartOnce, so one
                // press is seen by all of them in the same frame.
                return IsNewPadButtonPress(Buttons.Start) || IsNewKeyPress(Keys.Space);
            }
        }
        // **********************************************************************************
        // MENU
        // **********************************************************************************
        public bool MenuUp
        {
            get
            {
                // Fires on a new D-pad press, or when the stick rises above 0.85 having been at or
                // below 0.75 on the previous read. Because of the gap between the thresholds, a
                // stick hovering near 0.85 does not fire again and again. For example, 0.70 then
                // 0.90 fires, but 0.80 then 0.90 does not.
                if ((padState.DPad.Up == ButtonState.Pressed && padStateOld.DPad.Up == ButtonState.Released) ||
                    (padState.ThumbSticks.Left.Y > 0.85f && padStateOld.ThumbSticks.Left.Y <= 0.75f))
                {
                    return true;
                }
                // The keyboard is checked even with a pad connected, so either device can navigate
                // menus.
                return IsNewKeyPress(Keys.Up);
            }
        }

        public bool MenuDown
        {
            get
            {
                // Mirror of MenuUp with negated thresholds: below -0.85 now, at or above -0.75
                // before.
                if ((padState.DPad.Down == ButtonState.Pressed && padStateOld.DPad.Down == ButtonState.Released) ||
                    (padState.ThumbSticks.Left.Y < -0.85f && padStateOld.ThumbSticks.Left.Y >= -0.75f))
                {
                    return true;
                }
                return IsNewKeyPress(Keys.Down);
            }
        }

        public bool MenuRight
        {
            get
            {
                // The counter advances once per read while the direction is held, so this getter
                // is meant to be read once per frame; extra reads speed up the repeat.
                if (padState.DPad.Right == ButtonState.Pressed || padState.ThumbSticks.Left.X > 0.85f)
                {
                    repeatRightCounter++;
                    // Dropping back from 41 to 30 keeps the counter bounded and inside the repeat
                    // window for as long as the direction is held.
                    if (repeatRightCounter > 40)
                    {
                        repeatRightCounter = 30;
                    }
                }
                else
                {
                    repeatRightCounter = 0;
                }

                // Fires on a fresh press, or on every even count once the hold passes 30 reads.
                // Trace: 31 no, 32 yes, 33 no and so on up to 40 yes; then 41 wraps to 30 no, 31
                // no, 32 yes. The stick path uses the same 0.85/0.75 edge as MenuUp.
                if ((padState.DPad.Right == ButtonState.Pressed && (padStateOld.DPad.Right == ButtonState.Released || (repeatRightCounter > 30 && (repeatRightCounter & 1) == 0))) ||
                    (padState.ThumbSticks.Left.X > 0.85f && (padStateOld.ThumbSticks.Left.X <= 0.75f || (repeatRightCounter > 30 && (repeatRightCounter & 1) == 0))))
                {
                    return true;
                }
                return IsNewKeyPress(Keys.Right);
            }
        }

        public bool MenuLeft
        {
            get
            {
                // Same repeat scheme as MenuRight with its own counter, so left and right repeat
                // independently.
                if (padState.DPad.Left == ButtonState.Pressed || padState.ThumbSticks.Left.X < -0.85f)
                {
                    repeatLeftCounter++;
                    if (repeatLeftCounter > 40)
                    {
                        repeatLeftCounter = 30;
                    }
                }
                else
                {
                    repeatLeftCounter = 0;
                }

                if ((padState.DPad.Left == ButtonState.Pressed && (padStateOld.DPad.Left == ButtonState.Released || (repeatLeftCounter > 30 && (repeatLeftCounter & 1) == 0))) ||
                    (padState.ThumbSticks.Left.X < -0.85f && (padStateOld.ThumbSticks.Left.X >= -0.75f || (repeatLeftCounter > 30 && (repeatLeftCounter & 1) == 0))))
                {
                    return true;
                }
                return IsNewKeyPress(Keys.Left);
            }
        }

        public bool MenuSelect
        {
            get
            {
                // Any of four inputs selects, each edge-triggered, so a held button selects once.
                return IsNewPadButtonPress(Buttons.A) || IsNewPadButtonPress(Buttons.Start) || IsNewKeyPress(Keys.Space) || IsNewKeyPress(Keys.Enter);
            }
        }

        public bool MenuExit
        {
            get
            {
                return IsNewPadButtonPress(Buttons.B) || IsNewKeyPress(Keys.B);
            }
        }

        public bool MarkReady
        {
            get
            {
                return IsNewPadButtonPress(Buttons.X) || IsNewKeyPress(Keys.X);
            }
        }

        // **********************************************************************************
        // PAUSE
        // **********************************************************************************
        public bool btPauseGame
        {
            get
            {
                // Shares Start with GameStart; P is the keyboard alternative.
                return IsNewPadButtonPress(Buttons.Start) || IsNewKeyPress(Keys.P);
            }
        }

        // **********************************************************************************
        // GameScreen
        // **********************************************************************************
        private void GetKeyboardMove(ref Vector2 playerDir)
        {
            // LEFT
            if (keyState.IsKeyDown(Keys.Left))
            {
                // Left wins over Right, and both win over plain Up/Down, so opposite keys never
                // cancel. Diagonals are normalized, e.g. Left+Up gives (-0.707, 0.707), so
                // diagonal speed matches straight speed. Y is positive for Up here. Components not
                // set keep the caller's value, so callers pass a zero vector.
                if (keyState.IsKeyDown(Keys.Up))
                {
                    playerDir.Y = 1.0f;
                    playerDir.X = -1.0f;
                    playerDir.Normalize();
                }
                else if (keyState.IsKeyDown(Keys.Down))
                {
                    playerDir.Y = -1.0f;
                    playerDir.X = -1.0f;
                    playerDir.Normalize();
                }
                else
                {
                    playerDir.X = -1.0f;
                }
            }
            // RIGHT
            else if (keyState.IsKeyDown(Keys.Right))
            {
                if (keyState.IsKeyDown(Keys.Up))
                {
                    playerDir.Y = 1.0f;
                    playerDir.X = 1.0f;
                    playerDir.Normalize();
                }
                else if (keyState.IsKeyDown(Keys.Down))
                {
                    playerDir.Y = -1.0f;
                    playerDir.X = 1.0f;
                    playerDir.Normalize();
                }
                else
                {
                    playerDir.X = 1.0f;
                }
            }
            // UP
            else if (keyState.IsKeyDown(Keys.Up))
            {
                playerDir.Y = 1.0f;
            }
            // DOWN
            else if (keyState.IsKeyDown(Keys.Down))
            {
                playerDir.Y = -1.0f;
            }
        }

        public Vector2 PlayerMoveAcc()
        {
            // A connected pad supplies the raw left stick with magnitude 0..1. Otherwise the
            // arrows move the player unless LeftShift is held; in that case the arrows steer the
            // view instead and movement stays zero.
            Vector2 playerDir = Vector2.Zero;
            if (padState.IsConnected)
                playerDir = padState.ThumbSticks.Left;
            else if (!keyState.IsKeyDown(Keys.LeftShift))
                GetKeyboardMove(ref playerDir);

            // Flips Y so up becomes negative; the Up arrow alone yields (0, -1).
            playerDir.Y *= -1.0f;
            return playerDir;
        }

        public bool IsPlayerRunning()
        {
            // Pad: clicking the left stick; keyboard: LeftShift, which also diverts the arrows
            // from movement to view.
            if (padState.IsConnected)
                return padState.IsButtonDown(Buttons.LeftStick);
            else
                return keyState.IsKeyDown(Keys.LeftShift);
        }

        public Vector2 PlayerViewSelect()
        {
            Vector2 playerDir = new Vector2(0, 0);
            // Right stick with a pad; on keyboard only while LeftShift is held, so the same arrows
            // either move or look but never both.
            if (padState.IsConnected)
                playerDir = padState.ThumbSticks.Right;
            else if (keyState.IsKeyDown(Keys.LeftShift))
                GetKeyboardMove(ref playerDir);
            // Flips Y for both, as PlayerMoveAcc does.
            playerDir.Y *= -1.0f;
            return playerDir;
        }

        // **********************************************************************************
        // EDITOR
        // **********************************************************************************
        // CLICK BUTTON LEFT
        public bool btMoveLeft()
        {
            // Reports held state, not an edge, so it is true on every frame the direction is held;
            // the keyboard is ignored whenever a pad is connected.
            if (padState.IsConnected) {
                if (padState.IsButtonDown(Buttons.LeftThumbstickLeft)) {
                    return true;
                }
            }
            else
            {
                if (keyState.IsKeyDown(Keys.Left))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON RIGHT
        public bool btMoveRight()
        {
            // Same held-state, one-device rule as btMoveLeft.
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    return true;
                }
            }
            else
            {
                if (keyState.IsKeyDown(Keys.Right))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON UP
        public bool btMoveUp()
        {
            // Same held-state, one-device rule as btMoveLeft.
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    return true;
                }
            }
            else
            {
                if (keyState.IsKeyDown(Keys.Up))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON DOWN
        public bool btMoveDown()
        {
            // Same held-state, one-device rule as btMoveLeft.
            if (padState.IsConnected)
            {
                if (padState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    return true;
                }
            }
            else
            {
                if (keyState.IsKeyDown(Keys.Down))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON - A
        public bool btPressedButtonA()
        {
            // Edge-triggered. Unlike MenuSelect, only one device is consulted: the pad when
            // connected, otherwise Space.
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.A) && padState.IsButtonDown(Buttons.A))
                {
                    return true;
                }
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.Space) && keyState.IsKeyDown(Keys.Space))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON - B
        public bool btPressedButtonB()
        {
            // Keyboard B stands in for pad B only when no pad is connected.
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.B) && padState.IsButtonDown(Buttons.B))
                {
                    return true;
                }
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.B) && keyState.IsKeyDown(Keys.B))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON - X
        public bool btPressedButtonX()
        {
            // Same one-device edge rule as btPressedButtonA, with X on both devices.
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.X) && padState.IsButtonDown(Buttons.X))
                {
                    return true;
                }
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.X) && keyState.IsKeyDown(Keys.X))
                    return true;
            }

            return false;
        }

        // CLICK BUTTON - Y
        public bool btPressedButtonY()
        {
            // Same one-device edge rule as btPressedButtonA, with Y on both devices.
            if (padState.IsConnected)
            {
                if (padStateOld.IsButtonUp(Buttons.Y) && padState.IsButtonDown(Buttons.Y))
                {
                    return true;
                }
            }
            else
            {
                if (keyStateOld.IsKeyUp(Keys.Y) && keyState.IsKeyDown(Keys.Y))
                    return true;
            }

            return false;
        }

        // CLICK TRIGGER
        public bool RightTriggerPress()
        {
            // Pad-only and edge-triggered; false whenever no pad is connected, with no keyboard
            // equivalent.
            return IsNewPadButtonPress(Buttons.RightTrigger);
        }

        // CLICK TRIGGER
        public bool LeftTriggerPress()
        {
            return IsNewPadButtonPress(Buttons.LeftTrigger);
        }

        // CLICK BUTTON LEFT BUMPER
        public bool btPressedLeftBumper()
        {
            return IsNewPadButtonPress(Buttons.LeftShoulder);
        }

        // CLICK BUTTON RIGHT BUMPER
        public bool btPressedRightBumper()
        {
            return IsNewPadButtonPress(Buttons.RightShoulder);
        }

        // CLICK BUTTON BACK
        public bool btPressedBackOnce()
        {
            // Same test as the Back half of GameExit, without Escape.
            return IsNewPadButtonPress(Buttons.Back);
        }

        // CLICK BUTTON START
        public bool btPressedStartOnce()
        {
            return IsNewPadButtonPress(Buttons.Start);
        }

        // **********************************************************************************
        // NEW BUTTON PRESSED
        // **********************************************************************************
        public  bool IsNewPadButtonPress(Buttons button)
        {
            // True only on the frame the button goes from up to down on a connected pad.
            if (padState.IsConnected && padStateOld.IsButtonUp(button) && padState.IsButtonDown(button))
            {
                return true;
            }
            return false;
        }

        // **********************************************************************************
        // KEY PRESSED
        // **********************************************************************************
        public  bool IsPadButtonPressed(Buttons button)
        {
            // Held-state counterpart: true on every frame the button is down.
            if (padState.IsConnected && padState.IsButtonDown(button))
            {
                return true;
            }
            return false;
        }

        //*******************************************************************
        // NEW KEY PRESSED
        //*******************************************************************
        public bool IsNewKeyPress(Keys key)
        {
            // No device condition, so keys keep working alongside a connected pad.
            if (keyState.IsKeyDown(key) && keyStateOld.IsKeyUp(key))
                return true;
            return false;
        }
        //*******************************************************************
        // KEY PRESSED
        //*******************************************************************
        public bool IsKeyPressed(Keys key)
        {
            if (keyState.IsKeyDown(key))
                return true;
            return false;
        }

        public bool IsXboxControlConnected()
        {
            // Reflects the snapshot from the last ReadInputStatus, not a live query.
            return padState.IsConnected;
        }

        // **********************************************************************************
        // Set Vibration
        // **********************************************************************************
        public static void SetVibration(float lowFreqMotor, float highFreqMotor, long vibrateMilliSec, bool slowDown)
        {
            // A motor is changed only when its new level is positive; passing 0 for one motor
            // leaves any earlier request on it running. The drop per millisecond is level over
            // duration, e.g. 0.8 over 400 ms gives 0.002, so a ramped motor reaches zero as its
            // time ends.
            if (lowFreqMotor > 0.0f)
            {
                vibrateLowFreqMotor = lowFreqMotor;
                vibrateMilliSecTimeLow = vibrateMilliSec;
                vibrateMilliSecDecreaseLow = lowFreqMotor / vibrateMilliSec;
                vibrateDecreaseLow = slowDown;
            }
            if (highFreqMotor > 0.0f)
            {
                vibrateHighFreqMotor = highFreqMotor;
                vibrateMilliSecTimeHigh = vibrateMilliSec;
                vibrateMilliSecDecreaseHigh = highFreqMotor / vibrateMilliSec;
                vibrateDecreaseHigh = slowDown;
            }

            // The pad is chosen here and remembered, so later updates and stops reach the same
            // player even if the current player changes.
            vibratePlayerIx = SvPlayerStatus.GetCurrentPlayerIndex();
            // Sends at once, bypassing the 100 ms throttle; the last-sent fields are left as they
            // were, so the next unthrottled UpdateVibration resends these levels.
            GamePad.SetVibration(vibratePlayerIx, vibrateLowFreqMotor, vibrateHighFreqMotor);
        }

        public static void UpdateVibration(GameTime gameTime)
        {
            // Trace for SetVibration(0.8, 0, 400, true) with 16 ms frames: time goes 400 to 384
            // and level 0.8 to 0.768. When time reaches 0 the level is forced to zero and ramping
            // stops. Without ramping the level stays at 0.8 until time runs out.
            if (vibrateMilliSecTimeLow > 0)
            {
                vibrateMilliSecTimeLow -= gameTime.ElapsedGameTime.Milliseconds;
                if (vibrateMilliSecTimeLow <= 0)
                {
                    vibrateLowFreqMotor = 0.0f;
                    vibrateMilliSecTimeLow = 0;
                    vibrateDecreaseLow = false;
                }
                if (vibrateDecreaseLow == true)
                {
                    vibrateLowFreqMotor -= gameTime.ElapsedGameTime.Milliseconds * vibrateMilliSecDecreaseLow;
                    if (vibrateLowFreqMotor < 0.0f)
                    {
                        vibrateLowFreqMotor = 0.0f;
                        vibrateDecreaseLow = false;
                    }
                }
            }
            // Identical countdown for the high-frequency motor.
            if (vibrateMilliSecTimeHigh > 0)
            {
                vibrateMilliSecTimeHigh -= gameTime.ElapsedGameTime.Milliseconds;
                if (vibrateMilliSecTimeHigh <= 0)
                {
                    vibrateHighFreqMotor = 0.0f;
                    vibrateMilliSecTimeHigh = 0;
                    vibrateDecreaseHigh = false;
                }
                if (vibrateDecreaseHigh == true)
                {
                    vibrateHighFreqMotor -= gameTime.ElapsedGameTime.Milliseconds * vibrateMilliSecDecreaseHigh;
                    if (vibrateHighFreqMotor < 0.0f)
                    {
                        vibrateHighFreqMotor = 0.0f;
                        vibrateDecreaseHigh = false;
                    }
                }
            }
            // Within 100 ms of the last send it returns before sending; the countdowns above have
            // already advanced, so the newest levels go out once the wait ends.
            if (vibrateUpdateTimer > 0)
            {
                vibrateUpdateTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (vibrateUpdateTimer <= 0)
                    vibrateUpdateTimer = 0;
                else
                    return;
            }
            // Only changed levels are sent, so a ramp reaches the pad in steps at most once every
            // 100 ms.
            if (vibrateLowFreqMotor != vibrateLowFreqMotorSet || vibrateHighFreqMotor != vibrateHighFreqMotorSet)
            {
                GamePad.SetVibration(vibratePlayerIx, vibrateLowFreqMotor, vibrateHighFreqMotor);
                vibrateLowFreqMotorSet = vibrateLowFreqMotor;
                vibrateHighFreqMotorSet = vibrateHighFreqMotor;
                vibrateUpdateTimer = 100;
            }
        }

        public static void PauseVibration()
        {
            // Sends a brief 0.1 level, then zero. Stored and last-sent levels are untouched, so
            // UpdateVibration sends again only when a wanted level changes, as it does on every
            // frame while ramping.
            GamePad.SetVibration(vibratePlayerIx, 0.1f, 0.1f);
            GamePad.SetVibration(vibratePlayerIx, 0f, 0f);
        }

        public static void StopVibration()
        {
            // Zeros the wanted levels but not the remaining times or ramp flags; running timers
            // just count down with levels held at zero.
            vibrateLowFreqMotor = 0.0f;
            vibrateHighFreqMotor = 0.0f;
            GamePad.SetVibration(vibratePlayerIx, 0.0f, 0.0f);
        }
    }
}
