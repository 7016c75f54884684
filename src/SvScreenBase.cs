/*
 * Provides the shared lifecycle for game screens run by SvScreenManager. LoadContent takes the
 * device, sprite batch and screen bounds from the manager and loads two fonts, and UnloadContent
 * releases the content. The three-argument Update moves a transition position between 0 and 1 each
 * frame and sets ScreenState from it. ExitPopUpScreen either removes the screen at once or sets a
 * flag that Update acts on when the off transition finishes. LoadContent must run before the draw
 * helpers, which need its fonts and sprite batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DiggGame
    {
    public class SvScreenBase
        {
        public SvScreenManager screenManager;
        public GraphicsDevice device;
        protected ContentManager content;
        protected SpriteBatch spriteBatch;
        protected SpriteFont menuFont;
        protected SpriteFont controllerFont;
        protected Rectangle rectScreen;
        protected bool btGamePaused;
        // Control Texts
        protected static readonly string ct_LeftThumbstick = " ";
        protected static readonly string ct_DirectionalPad = "!";
        protected static readonly string ct_RightThumbstick = "\"";
        protected static readonly string ct_BACK           = "#";
        protected static readonly string ct_Guide          = "$";
        protected static readonly string ct_START          = "%";
        protected static readonly string ct_X              = "&";
        protected static readonly string ct_A              = "'";
        protected static readonly string ct_Y              = "(";
        protected static readonly string ct_B              = ")";
        protected static readonly string ct_RightShoulder  = "*";
        protected static readonly string ct_RightTrigger   = "+";
        protected static readonly string ct_LeftTrigger    = ",";
        protected static readonly string ct_LeftShoulder   = "-";
        protected static readonly string ct_PwrUpAttack    = ".";
        protected static readonly string ct_PwrUpShield    = "/";
        protected static readonly string ct_PwrUpHp1      = "0";
        protected static readonly string ct_PwrUpHp2      = "1";
        #region Properties
        /// <summary>
        /// Set by the one-argument constructor; it decides whether the screen gets its own
        /// ContentManager or shares the manager's.
        /// </summary>
        public bool IsPopup
            {
            get { return isPopup; }
            protected set { isPopup = value; }
            }
        bool isPopup;
        #endregion
        #region Transition
        public TimeSpan TransitionOnTime
            {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
            }
        public TimeSpan TransitionOffTime
            {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
            }
        public float TransitionPosition
            {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
            }
        TimeSpan transitionOnTime = TimeSpan.Zero;
        TimeSpan transitionOffTime = TimeSpan.Zero;
        /// <summary>
        /// Starts at 1 (fully off), so a new screen fades in from transparent as Update moves it
        /// toward 0.
        /// </summary>
        float transitionPosition = 1;
        public byte TransitionAlpha
            {
            // Maps position 0 to 255 (opaque) and 1 to 0; at 0.25 this gives 255 - 63.75,
            // truncated to 191.
            get { return (byte)(255 - TransitionPosition * 255); }
            }
        #endregion
        #region ScreenState
        public ScreenState ScreenState
            {
            get { return screenState; }
            protected set { screenState = value; }
            }
        ScreenState screenState;
        public bool IsExiting
            {
            get { return isExiting; }
            protected set { isExiting = value; }
            }
        bool isExiting;
        public bool IsActive
            {
            // Also true while the screen is still transitioning on, so a screen can take input
            // before its fade-in ends.
            get { return !otherScreenHasFocus && (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active); }
            }
        bool otherScreenHasFocus;
        #endregion
        public SvScreenBase()
            {
            }
        public SvScreenBase(bool isPopup)
            {
            this.isPopup = isPopup;
            }

        public virtual void Initialize()
            {
            }
        /// <summary>
        /// A non-popup screen creates its own ContentManager rooted at "Content" over the manager's
        /// services, and a popup reuses the manager's content, which UnloadContent then leaves
        /// loaded.
        /// </summary>
        public virtual void LoadContent()
            {
            device = screenManager.device;
            if (!IsPopup)
                content = new ContentManager(screenManager.content.ServiceProvider, "Content");
            else
                content = screenManager.content;
            spriteBatch = screenManager.spriteBatch;
            rectScreen = screenManager.screenSize;
            // The lock serializes font loading across screens, and each font is loaded only if
            // this instance has no reference yet; menuFont comes from the manager's content and
            // controllerFont from this screen's content.
            lock(SvScreenManager.instance.lockGDILoadContent)
                {
                if(menuFont == null)
                    menuFont = screenManager.content.Load<SpriteFont>("Fonts/menuFont26");
                if (controllerFont == null)
                    controllerFont = content.Load<SpriteFont>("Fonts/xboxControllerFont");
                }
            btGamePaused = false;
            }
        public virtual void FocusAfterPop()
            {
            }
        /// <summary>
        /// Only a screen that owns its ContentManager unloads it, so a popup never unloads assets
        /// shared with the manager.
        /// </summary>
        public virtual void UnloadContent()
            {
            if (!IsPopup)
                content.Unload();
            content = null;
            }

        public virtual void Update(GameTime gameTime)
            {
            }
        /// <summary>
        /// Exiting and covered screens move toward 1 with the off time, and other screens move
        /// toward 0 with the on time. The state stays TransitionOn or TransitionOff until
        /// UpdateTransition reports the end.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
            this.otherScreenHasFocus = otherScreenHasFocus;
            if(isExiting)
                {
                screenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                    {
                    // The exit flag is cleared only after removal, so the screen is removed once,
                    // when the fade-out reaches 1.
                    screenManager.RemovePopUpScreen(this);
                    isExiting = false;
                    }
                }
            else if (coveredByOtherScreen)
                {
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                    screenState = ScreenState.TransitionOff;
                else
                    screenState = ScreenState.Hidden;
                }
            else
                {
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                    screenState = ScreenState.TransitionOn;
                else
                    screenState = ScreenState.Active;
                }
            }
        /// <summary>
        /// Returns true while the transition is still running and false once the position reaches
        /// or passes 0 or 1, clamping it into that range.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
            {
            float transitionDelta;
            // A zero duration gives a step of 1, so the transition ends in one update; otherwise,
            // for example, a 16 ms frame over a 500 ms transition moves it by 0.032.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            transitionPosition += transitionDelta * direction;

            if ( transitionPosition <= 0 || transitionPosition >= 1)
                {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
                }
            return true;
            }

        public virtual void UpdateGameInput(GameTime gameTime, SvGameInput gameInput)
            {
            }
        public virtual void UpdateGamerPresenceMode()
            {
            }
        public virtual void OnScreenCmd(int cmd)
            {
            }

        public virtual void Draw(GameTime gameTime)
            {
            }
        public virtual void DrawHelpText(string helpText, Color colorText)
            {
            // Puts the help line at x = 500 and 50 pixels above the bottom edge of the title-safe
            // area.
            Vector2 textPosition = new Vector2(500, screenManager.titleSafeArea.Y+ screenManager.titleSafeArea.Height -50);
            DrawControlText(textPosition, helpText, colorText);
            }
        public virtual void DrawGameHelpText(string helpText, Color colorText, float X, float Y)
            {
            // Y is measured upward from the bottom of the screen rectangle.
            Vector2 textPosition = new Vector2(X, rectScreen.Height-Y);
            DrawControlText(textPosition, helpText, colorText);
            }
        /// <summary>
        /// Draws the text one character at a time, moving X by each character's scaled width. A "¤"
        /// marker must be followed by two digits and one glyph character, which are drawn in white
        /// with the controller font.
        /// </summary>
        public virtual void DrawControlText(Vector2 textPosition, string controlText, Color colorText)
            {
            // LineSpacing/2 is integer division, so with odd spacing the origin sits half a pixel
            // above the true middle.
            Vector2 fontMenuOrigin   = new Vector2(0, menuFont.LineSpacing/2*screenManager.titleSafeAreaScale);
            Vector2 fontXBoxOrigin   = new Vector2(0, (controllerFont.LineSpacing/2-20)*screenManager.titleSafeAreaScale);
            for(int intPos = 0; intPos < controlText.Length; intPos++)
                {
                string pSegment = controlText.Substring(intPos, 1);
                if(pSegment == "¤")
                    {
                    intPos++;
                    // The two digits set the glyph size in tenths of half the title-safe scale;
                    // for "¤20" at scale 1 this is 0.5 * 20 / 10 = 1.0.
                    float ctscale = 0.5f* screenManager.titleSafeAreaScale * int.Parse(controlText.Substring(intPos, 2)) / 10.0f;
                    // Leaves intPos on the glyph character, so the loop's own increment steps past
                    // it.
                    intPos += 2;
                    pSegment = controlText.Substring(intPos, 1);
                    Vector2 tempTextPosition = textPosition;
                    // Raises each glyph slightly, by 3 divided by the title-safe scale.
                    tempTextPosition.Y -= 3 / screenManager.titleSafeAreaScale;
                    spriteBatch.DrawString(controllerFont, pSegment, tempTextPosition, Color.White, 0, fontXBoxOrigin, ctscale, SpriteEffects.None, 0);
                    textPosition.X += controllerFont.MeasureString(pSegment).X * ctscale;
                    }
                else
                    {
                    // Plain characters use 0.8 of the title-safe scale and the caller's color.
                    float ctscale = 0.8f * screenManager.titleSafeAreaScale;
                    spriteBatch.DrawString(menuFont, pSegment, textPosition, colorText, 0, fontMenuOrigin, ctscale, SpriteEffects.None, 0);
                    textPosition.X += menuFont.MeasureString(pSegment).X * ctscale;
                    }
                }
            }

        public virtual void ExitPopUpScreen()
            {
            // With a nonzero off time, the flag lets Update fade the screen out and then remove
            // it.
            if(TransitionOffTime == TimeSpan.Zero)   // if TransitionOffTime is zero, we exit the screen immediately
                {
                screenManager.RemovePopUpScreen(this);
                }
            else // Otherwise the screen should transition off and then exit
                {
                isExiting = true;
                }
            }
        }
    }
