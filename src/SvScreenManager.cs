/*
 * Keeps one current screen for the game, swaps it either at once or through an SvFadeAnimation,
 * and layers pop-up screens over it for both update and draw. Each change of screen goes through
 * AddScreen, which records a mode (plain replace, push the old screen onto stackScreens, or pop
 * back to a stacked screen). Transition applies that mode in two steps: once when the fade reaches
 * its flip point, and again when the fade is done. Update hands input to the top-most active
 * pop-up, and lets the current screen take input only when no pop-up has claimed it. The
 * constructor, Initialize and LoadContent must run in that order before Update and Draw, because
 * screens reach the manager through the static instance and load through its content manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DiggGame {
    public class SvScreenManager {

        /// <summary>
        /// Set by the constructor, so a later construction replaces it; screen code uses it to
        /// reach the shared lock and content.
        /// </summary>
        public static SvScreenManager instance;

        public Game gameInstance = null;

        public GraphicsDeviceManager graphicsManager = null;
        public GraphicsDevice device = null;
        public ContentManager content = null;
        public SpriteBatch spriteBatch = null;

        public SvScreenBase currentScreen; //screen currently displayed
        SvScreenBase newScreen; //new screen after transition
        SvScreenBase oldScreen; // old screen before the transition

        /// <summary>
        /// Transition reads this both at the flip and at completion, so it has to stay unchanged
        /// while a fade is running.
        /// </summary>
        int stackPopScreen; //normal new screen = 0, push screen = 1, pop screen = 2

        SvFadeAnimation screenAnimation; // fade animation between screens
        public Rectangle screenSize;     // size of display resolution

        public SvGameInput gameInput;

        Texture2D blankTexture; // Poor mens pixel for debug rectangles

        // List to keep track of previous stack of screens, add to this through PushScreen
        List<SvScreenBase> stackScreens = new List<SvScreenBase>();

        // List to keep track of popup screens, add to this through AddPopUpScreen
        List<SvScreenBase> popupScreens = new List<SvScreenBase>();
        /// <summary>
        /// Scratch copies of popupScreens, refilled every frame, so a pop-up can add or remove
        /// pop-ups during its own Update or Draw without breaking the loop.
        /// </summary>
        List<SvScreenBase> popupScreensToUpdate = new List<SvScreenBase>();
        List<SvScreenBase> popupScreensToDraw = new List<SvScreenBase>();

        /// <summary>
        /// Held around the content.Load calls here and in SvEmptyStartScreen.LoadContent.
        /// </summary>
        public object lockGDILoadContent = new object();

        // Title safe area, adjust screen layout to match real tv area
        public Rectangle titleSafeArea;
        /// <summary>
        /// Set only by CalculateTitleSafeAreaHeightFromWidth.
        /// </summary>
        public float titleSafeAreaScale;    // the new size / old size

        public SvGameOptions gameOptions;

        /// <summary>
        /// Publishes itself as instance before anything else, then sizes screenSize from the device
        /// viewport and roots the ContentManager at "Content".
        /// </summary>
        public SvScreenManager(Game gameInstance, GraphicsDeviceManager graphicsManager) {
            SvScreenManager.instance = this;
            this.gameInstance = gameInstance;
            this.graphicsManager = graphicsManager;
            this.device = graphicsManager.GraphicsDevice;
            this.screenSize = new Rectangle(0, 0, this.device.Viewport.Width, this.device.Viewport.Height);
                        
            this.content = new ContentManager(gameInstance.Services, "Content");

        }

        /// <summary>
        /// Starts the screen chain with SvEmptyStartScreen; a null screenAnimation means no
        /// transition is running.
        /// </summary>
        public void Initialize() {

            gameInput = new SvGameInput();
            this.currentScreen = new SvEmptyStartScreen();
            this.currentScreen.screenManager = SvScreenManager.instance;
            this.screenAnimation = null;
        }

        public void LoadContent() {

            // The device is read again from the manager so the sprite batch is built on its
            // current device.
            device = graphicsManager.GraphicsDevice;
            spriteBatch = new SpriteBatch(device);

            lock (instance.lockGDILoadContent) {
                blankTexture = content.Load<Texture2D>("Misc/PixelWhite");            
            }

            this.currentScreen.LoadContent();
            
        }

        public void UnLoadContent() {
        }

       
        public void Update(GameTime gameTime, SvGameInput gameInput) {

            // During a fade the current screen gets no Update and no input.
            bool doUpdateCurrentScreen = false; // dont update the current screen if we are transitioning.
            
            // AnimState above zero means a fade is running; Transition sets screenAnimation back
            // to null once the fade is done.
            if(this.screenAnimation != null && this.screenAnimation.AnimState > 0) {
                Transition(gameTime, gameInput);
            }
            else {
                currentScreen.Update(gameTime);
                doUpdateCurrentScreen = true;
            }

            // When the game window is inactive this starts true, so no screen gets input, although
            // pop-ups are still updated.
            bool coveredByOtherScreen = !gameInstance.IsActive;
            bool otherScreenHasFocus = false;            
            
            // Update all popup screens, top most first
            if(this.popupScreens.Count() > 0) {
                this.popupScreensToUpdate.Clear();
                foreach(SvScreenBase screen in this.popupScreens) 
                    this.popupScreensToUpdate.Add(screen);

                SvScreenBase popupScreen;
                while(this.popupScreensToUpdate.Count > 0) {
                    // Taken from the end, so the last pop-up added counts as top-most. For
                    // example, with [A, B] both Active and the window active, B takes input and
                    // sets covered, then A updates with covered true, and the current screen gets
                    // no input.
                    popupScreen = this.popupScreensToUpdate[this.popupScreensToUpdate.Count - 1];
                    this.popupScreensToUpdate.RemoveAt(this.popupScreensToUpdate.Count - 1);

                    popupScreen.Update(gameTime, coveredByOtherScreen, otherScreenHasFocus);
                    
                    if(!coveredByOtherScreen) {
                        if(popupScreen.ScreenState == ScreenState.TransitionOn || popupScreen.ScreenState == ScreenState.Active) {
                            popupScreen.UpdateGameInput(gameTime, gameInput);
                            popupScreen.UpdateGamerPresenceMode();
                            coveredByOtherScreen = true;
                        }
                    }
                }
            }
            // update the game input if the current screen is not covered        
            if(doUpdateCurrentScreen && !coveredByOtherScreen) {
                currentScreen.UpdateGameInput(gameTime, gameInput);
                currentScreen.UpdateGamerPresenceMode();
            }
        }

        public void Draw(GameTime gameTime) {
            
            // Draw order is current screen, then the fade overlay, then pop-ups in list order,
            // which puts the last one added on top.
            currentScreen.Draw(gameTime);
            
            if(this.screenAnimation != null && this.screenAnimation.AnimState > 0)
               this.screenAnimation.Draw(gameTime, spriteBatch);
                        
            // draw pop up screens on top
            if(this.popupScreens.Count() > 0) {
                this.popupScreensToDraw.Clear();
                foreach(SvScreenBase screen in this.popupScreens)
                    this.popupScreensToDraw.Add(screen);
                
                foreach(SvScreenBase screen in this.popupScreensToDraw)
                {
                    if(screen.ScreenState != ScreenState.Hidden) {
                        screen.Draw(gameTime);
                    }
                }
            }
        }

        /**
         * AddScreen
         * 
         * @screen - screen to display
         * @fade - screen transition animation
         * 
         */
        public void AddScreen(SvScreenBase screen, SvFadeAnimation fade) {
            // Mode 0: the replaced screen is unloaded.
            AddScreen(screen, fade, 0);
        }

        /// <summary>
        /// The stack must not be empty. The stacked screen is not loaded again but gets
        /// FocusAfterPop, and the screen it replaces is unloaded because the mode is 2, not 1.
        /// </summary>
        public void PopStackScreen(SvFadeAnimation fade) {
            int lastScreenIndex = this.stackScreens.Count - 1;

            this.AddScreen(stackScreens[lastScreenIndex], fade, 2);
            this.stackScreens.RemoveAt(lastScreenIndex);
        }

        /// <summary>
        /// With a fade, this only stores the target and starts the animation, and the swap happens
        /// later in Transition. Calling it again during a fade replaces both the animation and the
        /// target.
        /// </summary>
        public void AddScreen(SvScreenBase screen, SvFadeAnimation fade, int stackPopScreen) {
            
            screen.screenManager = this;
            this.stackPopScreen = stackPopScreen;

            if(fade != null) {
                this.screenAnimation = fade;
                this.newScreen = screen;
                this.screenAnimation.StartAnim();
            }
            else {
                // Without a fade the swap is immediate, so the same push, load and focus rules as
                // Transition apply here at once, and so is the unload of the old screen.
                if(stackPopScreen == 1)
                    this.stackScreens.Add(this.currentScreen);                
                else
                    this.currentScreen.UnloadContent();
                this.currentScreen = screen;                

                if(stackPopScreen != 2)
                    currentScreen.LoadContent();                
                else
                    currentScreen.FocusAfterPop();                
            }
        }

        /// <summary>
        /// The ScreenFlip flag is cleared after the swap, so the swap and the load run once.
        /// Because of the else-if, the Done branch runs at the earliest on a later Update. A pushed
        /// old screen stays loaded on the stack, and any other old screen is unloaded here.
        /// </summary>
        void Transition(GameTime gameTime, SvGameInput gameInput) {            
            
            screenAnimation.Update(gameTime, gameInput);

            if(screenAnimation.ScreenFlip)
            {
                this.oldScreen = this.currentScreen;
                this.currentScreen = this.newScreen;

                if(stackPopScreen != 2)
                    currentScreen.LoadContent();
                else
                    currentScreen.FocusAfterPop();


                screenAnimation.ScreenFlip = false;
                if (stackPopScreen == 1)
                    stackScreens.Add(oldScreen);
            }
            else if(screenAnimation.Done) {

                if (stackPopScreen != 1)
                    this.oldScreen.UnloadContent();

                this.oldScreen = null;
                screenAnimation = null;
            }
        }

        /**
         * CalculateTitleSafeAreaHeightFromWidth
         * 
         * When X & Width in TitleSafeArea is manually changed, run this method to adjust height and Y
         */
        public void CalculateTitleSafeAreaHeightFromWidth() {
            // Integer math, for example 1280x720 with X = 64 gives Width 1152, Height
            // 1152*720/1280 = 648, Y = (720-648)/2 = 36 and a scale of 0.9.
            this.titleSafeArea.Width = this.screenSize.Width - (this.titleSafeArea.X * 2);
            this.titleSafeArea.Height = this.titleSafeArea.Width * this.screenSize.Height / this.screenSize.Width;
            this.titleSafeArea.Y = (this.screenSize.Height - this.titleSafeArea.Height) / 2;

            this.titleSafeAreaScale = (float)this.titleSafeArea.Width / this.screenSize.Width;
        }

        /// <summary>
        /// Content is loaded only once a graphics manager and a device exist; otherwise the pop-up
        /// is added unloaded. Being appended to the list puts it on top.
        /// </summary>
        public void AddPopUpScreen(SvScreenBase screen) {
            screen.screenManager = this;
            if(graphicsManager != null && device != null) {
                screen.LoadContent();
            }            
            popupScreens.Add(screen);

        }

        /// <summary>
        /// UnloadContent runs even if the screen is not in the list; Remove drops only its first
        /// occurrence.
        /// </summary>
        public void RemovePopUpScreen(SvScreenBase screen) {
            if(graphicsManager != null && device != null) {
                screen.UnloadContent();
            }
            popupScreens.Remove(screen);
        }

        /// <summary>
        /// Draws a rectangle, dead slow.
        /// </summary>
        /// <param name="rectangle">Rectangle to draw</param>
        /// <param name="color">Color of the drawn rectangle</param>
        public void DrawRectangle(Rectangle rectangle, Color color) {
            
            // Opens its own Begin/End pair, so it must not be called while the same sprite batch
            // is already inside Begin.
            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture, rectangle, color);
            spriteBatch.End();
        }

        /**
         * FadeBackBufferToBlack
         * 
         * Draws a full screen, alpha fading, black rectangle used as fading effect in the game
         * @alpha - how much to fade, between 0 = fully transparent rectangle & 255 = opaque black screen
         * 
         */
        public void FadeBackBufferToBlack(int alpha) {
            // The whole viewport is covered with the pixel texture tinted black at the given
            // alpha; XNA's integer Color constructor takes components from 0 to 255.
            Viewport viewport = this.device.Viewport;

            spriteBatch.Begin();
            
            spriteBatch.Draw(blankTexture, 
                new Rectangle(0, 0, viewport.Width, viewport.Height), 
                new Color(0, 0, 0, alpha));
            
            spriteBatch.End();
        }

    }

    /// <summary>
    /// The first current screen, created in Initialize: on its first Update it starts a fade to
    /// SvSplashScreen, and until the swap it draws bkgTexture across rectScreen.
    /// </summary>
    class SvEmptyStartScreen : SvScreenBase {

        Texture2D bkgTexture = null;
        SvFadeAnimation fade;

        public override void LoadContent() {
            base.LoadContent();

            lock(SvScreenManager.instance.lockGDILoadContent)
                this.bkgTexture = this.screenManager.content.Load<Texture2D>("Misc/PixelBlack");
        }

        public override void UnloadContent() {
            base.UnloadContent();
        }

        /// <summary>
        /// The manager calls this only while no fade is running. The fade is built fresh from the
        /// screen width, starts fully opaque and is set to TransitionOff.
        /// </summary>
        public override void Update(GameTime gameTime) {
            fade = new SvFadeAnimation();
            fade.LoadContent(content, "Misc/PixelBlack", "", Vector2.Zero);
            fade.StartValue = 0.0f;
            fade.ActivateValue = 1.0f;
            fade.FadeSpeed = 1f;
            fade.Timer = new TimeSpan(0, 0, 0);
            fade.Scale = screenManager.screenSize.Width;
            fade.Alpha = 1.0f;
            fade.AnimState = (int)SvFadeAnimation.State.TransitionOff;
                        
            // Mode 0, so this screen is unloaded when the fade is done.
            screenManager.AddScreen(new SvSplashScreen(), fade);
        }

        public override void Draw(GameTime gameTime) {
            spriteBatch.Begin();
            spriteBatch.Draw(bkgTexture, rectScreen, Color.White);
            base.Draw(gameTime);
            spriteBatch.End();
        }

    }


    
}
