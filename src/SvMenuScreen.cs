/*
 * Main menu screen. It loads the menu art and the stored options, shows a vertical list of buttons
 * driven by the controller, and opens full-screen pages (credits, instructions, screen area,
 * audio, erase save, exit confirmation) whose input is handled per page. OnSelectedMenu is the
 * central switch: it rebuilds the parallel entry lists, pushes pages onto MenuCallStackType and
 * sets lockedMenu, while MenuPopFromStack and MenuGetFromStack lead back out. Update polls sign-in
 * status and, once the game content has loaded, adds GamePlayScreen behind a fade. Draw paints the
 * list or the active page, the help line and a fading "saving" notice that the file-store callback
 * restarts.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DiggGame
{
    /// <summary>
    /// Menu state is split in two: selectedMenu is the last entry acted on, while lockedMenu names
    /// the page that owns input and drawing (Empty means the button list is active).
    /// </summary>
    public class SvMenuScreen : SvScreenBase
    {
        /// <summary>
        /// Tint for unselected entries; the alpha of 150 makes them semi-transparent, whereas
        /// selected entries get an opaque pulsing colour from GetMenuColor.
        /// </summary>
        Color colorMenu = new Color(20, 10, 10, 150);
        Color colorInfoText = new Color(50, 10, 10);
        Color colorHelpText = new Color(50, 10, 10);

        Texture2D bkgTexture;
        Texture2D headerTexture;
        Texture2D buttonTexture;
        Texture2D safeareaTexture;
        Texture2D creditsTexture;
        Texture2D volumeBarTexture;
        Texture2D volumePinTexture;
        Texture2D savingTexture;

        /// <summary>
        /// Duration of the saving notice; savingAnimation counts down from this value and the
        /// notice fades in and out around its midpoint.
        /// </summary>
        const int SAVE_ANIM_TIME = 1200; //given in milliseconds

        public override void LoadContent()
        {
            // Game-state loading is started here so that Update can later wait on
            // GamePlayScreen.contentLoadingDone once the player chooses Start or Continue.
            base.LoadContent();

            GamePlayScreen.StartLoadingGameState();

            // These loads hold the screen manager's shared lock, so they never run at the same
            // time as other code that takes the same lock object.
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                bkgTexture = screenManager.content.Load<Texture2D>("Background/MenuBackground");
                headerTexture = screenManager.content.Load<Texture2D>("Misc/GeologyBuisness");
                buttonTexture = screenManager.content.Load<Texture2D>("Sprite/Other/Buttons/Button");
                safeareaTexture = screenManager.content.Load<Texture2D>("Misc/PixelWhite");
                creditsTexture = screenManager.content.Load<Texture2D>("Misc/credits");
                volumeBarTexture = screenManager.content.Load<Texture2D>("Misc/Line");
                volumePinTexture = screenManager.content.Load<Texture2D>("Misc/Pin");
                savingTexture = screenManager.content.Load<Texture2D>("Misc/Saving");
            }

            SvSoundPlayList.PlaySoundBackground("menu_bkg");
            // Setting updateState forces the LoginState setter below past its early return, so
            // trialMode is read and the current menu is rebuilt even when the login state is
            // unchanged.
            updateState = true;
            LoginState = SvPlayerStatus.PlayerLoginState.SignedOut;

            selectedMenuIndex = 0;

            // Starting phase of the pulse timer used by GetMenuColor for the highlighted entry.
            timePulseSelectedMenu = 507;
            // Builds the top-level entry list (Start or Continue, Options, and so on) and clears
            // the menu call stack.
            OnSelectedMenu(MenuType.Empty);

            SvGameInput.StopVibration();

            // Get game options
            // Setup first time
            SvScreenManager.instance.gameOptions = new SvGameOptions(SvScreenManager.instance.titleSafeArea.X * -1);

            // Options read earlier by the file store replace the defaults only when that work has
            // finished; otherwise the defaults stay in use for this session.
            if (SvGameFileStore.fileStoreWorkOptions != null && SvGameFileStore.fileStoreWorkOptions.workDone)
            {
                // Load game options from work
                SvScreenManager.instance.gameOptions = SvGameFileStore.LoadGameOptionsFromStreamWork(SvGameFileStore.fileStoreWorkOptions);

                // Setup background volume
                SvSoundPlayList.soundBackground.SetVolume(SvScreenManager.instance.gameOptions.volumeSoundBackground);
            }

            // A negative value means no screen area was saved, so the screen-area page is opened
            // straight away. It is not pushed on the call stack, so confirming or leaving it
            // returns to the top-level menu.
            if (SvScreenManager.instance.gameOptions.titleSafeAreaX<0)
            {
                screenManager.titleSafeArea.X = SvScreenManager.instance.gameOptions.titleSafeAreaX*-1;

                selectedMenu = MenuType.ScreenSafeArea;
                lockedMenu = selectedMenu;
                menuHelpText = "Back to menu ¤10" + ct_B;
                showScreenSafeAreaFirstTime = true;
            }
            else
            {
                screenManager.titleSafeArea.X = SvScreenManager.instance.gameOptions.titleSafeAreaX;
            }

            // Height follows the chosen X, so this runs after every change to titleSafeArea.X.
            screenManager.CalculateTitleSafeAreaHeightFromWidth();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        #region MenuItems
        /// <summary>
        /// Each value is either a page (locked or a list), an action (StartGameLocal,
        /// UnlockFullGame, Exit) or Back, which pops the call stack.
        /// </summary>
        private enum MenuType { 
                                    Empty, 
                                    StartGameLocal, Options, Credits, Instructions, UnlockFullGame, Exit,
                                    ScreenSafeArea, Audio, EraseGame,
                                    Back,
                                }

        /// <summary>
        /// Trial state cached by the LoginState setter; a change in Guide.IsTrialMode is treated
        /// like a login change so the "Unlock Full Game" entry is added or removed.
        /// </summary>
        bool trialMode;
        bool updateState;
        /// <summary>
        /// True only while the screen-area page was opened automatically from LoadContent; it shows
        /// an extra line and makes A return to the top menu instead of popping.
        /// </summary>
        bool showScreenSafeAreaFirstTime;

        /// <summary>
        /// selectedMenuIndex is the highlighted row; input only writes nextMenuIndex, and DrawMenu
        /// copies it across, so a move shows up on the next draw.
        /// </summary>
        int selectedMenuIndex = 0;
        int nextMenuIndex = 0;
        /// <summary>
        /// MenuEntriesText and MenuEntriesType are parallel lists filled together by MenuAdd; index
        /// i of one describes the same row as index i of the other.
        /// </summary>
        IList<string> MenuEntriesText = new List<string>();
        IList<MenuType> MenuEntriesType = new List<MenuType>();
        MenuType selectedMenu = MenuType.Empty;
        MenuType lockedMenu = MenuType.Empty;
        float animSelected = 0;

        SvPlayerStatus.PlayerLoginState loginState = SvPlayerStatus.PlayerLoginState.SignedOut;

        /// <summary>
        /// Stack of pages entered from the top level, last element on top; an empty stack means the
        /// top-level list is shown.
        /// </summary>
        IList<MenuType> MenuCallStackType = new List<MenuType>();
        string menuHelpText = "";

        SvPlayerStatus.PlayerLoginState LoginState
        {
            get { return loginState; }
            set 
            { 
                // Nothing is rebuilt while the login state, the trial flag and the forced-update
                // flag are all unchanged, which keeps the per-frame assignment from Update cheap.
                if ((loginState == value) && 
                    (trialMode == Guide.IsTrialMode) &&
                    (!updateState))
                {
                   return;
                }

                SvPlayerStatus.PlayerLoginState oldLoginState = loginState;
                loginState = value;
                trialMode = Guide.IsTrialMode;
                updateState = false;

                // Login menu type is not empty, then a player asked for a login and canceled
                // then return to login menu
                switch (oldLoginState)
                {
                    case SvPlayerStatus.PlayerLoginState.SignedInLIVESilver:
                    case SvPlayerStatus.PlayerLoginState.SignedInLIVEGold:
                    if ((loginState == SvPlayerStatus.PlayerLoginState.SignedInLIVESilver) ||
                        (loginState == SvPlayerStatus.PlayerLoginState.SignedInLIVEGold))
                    {
                       OnSelectedMenu(selectedMenu);
                    }
                    else
                        OnSelectedMenu(MenuType.Empty);
                    break;

                    default:
                        OnSelectedMenu(selectedMenu);
                        break;
                }

                return;
            }
        }

        /// <summary>
        /// Row on the audio page: 0 is background volume, 1 is effect volume; UpdateGameInput
        /// clamps it to that range.
        /// </summary>
        int selectedSoundIndex;

        #endregion

        // 1200 - 0
        int savingAnimation = 0;

        /// <summary>
        /// Returning to this screen after another one is popped always starts again from the
        /// top-level list.
        /// </summary>
        public override void FocusAfterPop()
        {
            OnSelectedMenu(MenuType.Empty);
        }

        double timePulseSelectedMenu = 0;
        /// <summary>
        /// Set by choosing StartGameLocal; while true, input is ignored, the start entry reads
        /// "Loading..." and Update waits for the game content.
        /// </summary>
        bool loadingGame = false;
        public override void Update(GameTime gameTime)
        {
            // Runs every frame; the LoginState setter returns early unless login or trial state
            // changed.
            LoginState = SvPlayerStatus.GetSignedInStatus();

            if (loadingGame)
            {
                //Check if content loading has finished
                if (GamePlayScreen.contentLoadingDone)
                {
                    // Launch a new gamescreen
                    GamePlayScreen.StartLoadingGameState();

                    SvSoundPlayList.soundBackground.StopSound();

                    // A black one-pixel texture scaled to the screen width, faded from 0 to 1,
                    // covers the switch to the gameplay screen.
                    SvFadeAnimation lFadeAnimation = new SvFadeAnimation();
                    lFadeAnimation.LoadContent(content, "Misc/PixelBlack", "", Vector2.Zero);
                    lFadeAnimation.StartValue = 0f;
                    lFadeAnimation.ActivateValue = 1f;
                    lFadeAnimation.FadeSpeed = 5f;
                    lFadeAnimation.Timer = new TimeSpan(0, 0, 0);
                    lFadeAnimation.Scale = rectScreen.Width;
                    screenManager.AddScreen(new GamePlayScreen(), lFadeAnimation, 1);

                    // Cleared so the game screen is added only once.
                    loadingGame = false;
                }
            }
        }

        public override void UpdateGameInput(GameTime gameTime, SvGameInput gameInput)
        {
            if (loadingGame)
            {
                return;
            }

            // Input is routed by the page that owns it; the Empty case is the button list, the
            // others are the locked pages.
            switch (lockedMenu)
            {
                case MenuType.Empty:
                    if (gameInput.MenuUp && (animSelected == 0))
                    {
                        // Moving up from the first row wraps to the last, e.g. with 5 rows index 0
                        // goes to 4.
                        nextMenuIndex = selectedMenuIndex - 1;
                        if (nextMenuIndex < 0)
                            nextMenuIndex = MenuEntriesText.Count - 1;

                        SvSoundPlayList.PlaySoundEffektPlayList("menu_focus", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                    }
                    else if (gameInput.MenuDown && (animSelected == 0))
                    {
                        // Moving down from the last row wraps to row 0.
                        nextMenuIndex = selectedMenuIndex + 1;
                        if (nextMenuIndex >= MenuEntriesText.Count)
                            nextMenuIndex = 0;

                        SvSoundPlayList.PlaySoundEffektPlayList("menu_focus", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                    }
                    else if (gameInput.MenuSelect && (animSelected == 0))
                    {
                        SvSoundPlayList.PlaySoundEffektPlayList("menu_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                        // Uses selectedMenuIndex, the row last drawn as highlighted, not a pending
                        // nextMenuIndex.
                        OnSelectEntry(selectedMenuIndex);
                    }
                    else if (gameInput.MenuExit && MenuCallStackType.Count() > 0)
                    {
                        // Goto previous menu level
                        OnSelectedMenu(MenuType.Back);
                    }
                    else if (gameInput.GameExit && MenuCallStackType.Count() == 0)
                    {
                        // Exit game at top level
                        OnSelectedMenu(MenuType.Exit);
                    }
                    break;

                case MenuType.ScreenSafeArea:
                    // X is kept at 0 or more when moving up; moving down increases X only while
                    // the area is wider than 80% of the screen, e.g. on a 1280-wide screen it
                    // stops once the width reaches 1024 or less.
                    if (gameInput.btMoveUp() && screenManager.titleSafeArea.X > 0)
                    {
                        screenManager.titleSafeArea.X--;
                        screenManager.CalculateTitleSafeAreaHeightFromWidth();
                    }
                    else if (gameInput.btMoveDown() && screenManager.titleSafeArea.Width > screenManager.screenSize.Width * 0.8f)
                    {
                        screenManager.titleSafeArea.X++;
                        screenManager.CalculateTitleSafeAreaHeightFromWidth();
                    }
                    else if (gameInput.btPressedButtonA())
                    {
                        // A confirms: the X is stored in the options and written to file, and
                        // FileSaving_Event starts the saving notice when the save reports back.
                        SvScreenManager.instance.gameOptions.titleSafeAreaX = screenManager.titleSafeArea.X;
                        SvGameFileStore.SaveGameOptionsToFile(SvScreenManager.instance.gameOptions, FileSaving_Event);
                        SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);

                        // The automatic first-run page has nothing on the call stack to pop, so it
                        // goes to the top menu directly.
                        if (showScreenSafeAreaFirstTime)
                        {
                            showScreenSafeAreaFirstTime = false;
                            OnSelectedMenu(MenuType.Empty);
                        }
                        else
                        {
                            OnSelectedMenu(MenuType.Back);
                        }
                    }
                    break;

                case MenuType.Audio:
                    if (gameInput.MenuUp)
                    {
                        // The row index is clamped to 0 and 1 rather than wrapping.
                        selectedSoundIndex--;
                        if (selectedSoundIndex < 0)
                        {
                            selectedSoundIndex = 0;
                        }

                        SvSoundPlayList.PlaySoundEffektPlayList("menu_focus", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                    }
                    else if (gameInput.MenuDown)
                    {
                        selectedSoundIndex++;
                        if (selectedSoundIndex > 1)
                        {
                            selectedSoundIndex = 1;
                        }

                        SvSoundPlayList.PlaySoundEffektPlayList("menu_focus", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                    }
                    else if (gameInput.MenuLeft)
                    {
                        switch (selectedSoundIndex)
                        {
                            case 0:
                                // Background volume moves in steps of 0.05 and is clamped to 0..1;
                                // it is applied to the playing background sound at once but
                                // written to file only when the page is left.
                                if (SvScreenManager.instance.gameOptions.volumeSoundBackground > 0)
                                {
                                    SvScreenManager.instance.gameOptions.volumeSoundBackground-=0.05f;
                                    if (SvScreenManager.instance.gameOptions.volumeSoundBackground < 0)
                                    {
                                        SvScreenManager.instance.gameOptions.volumeSoundBackground = 0;
                                    }

                                    // Test value before save
                                    SvSoundPlayList.soundBackground.SetVolume(SvScreenManager.instance.gameOptions.volumeSoundBackground);

                                    SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                                }
                                break;

                            case 1:
                                // Effect volume changes in the same 0.05 steps; the click played
                                // next uses the new level, so the player hears the result.
                                if (SvScreenManager.instance.gameOptions.volumeSoundEffect > 0)
                                {
                                    SvScreenManager.instance.gameOptions.volumeSoundEffect-=0.05f;
                                    if (SvScreenManager.instance.gameOptions.volumeSoundEffect < 0)
                                    {
                                        SvScreenManager.instance.gameOptions.volumeSoundEffect = 0;
                                    }

                                    SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                                }
                                break;
                        }
                    }
                    else if (gameInput.MenuRight)
                    {
                        switch (selectedSoundIndex)
                        {
                            case 0:
                                if (SvScreenManager.instance.gameOptions.volumeSoundBackground < 1)
                                {
                                    SvScreenManager.instance.gameOptions.volumeSoundBackground+=0.05f;
                                    if (SvScreenManager.instance.gameOptions.volumeSoundBackground > 1)
                                    {
                                        SvScreenManager.instance.gameOptions.volumeSoundBackground = 1;
                                    }

                                    // Test value before save
                                    SvSoundPlayList.soundBackground.SetVolume(SvScreenManager.instance.gameOptions.volumeSoundBackground);

                                    SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                                }
                                break;

                            case 1:
                                if (SvScreenManager.instance.gameOptions.volumeSoundEffect < 1)
                                {
                                    SvScreenManager.instance.gameOptions.volumeSoundEffect+=0.05f;
                                    if (SvScreenManager.instance.gameOptions.volumeSoundEffect > 1)
                                    {
                                        SvScreenManager.instance.gameOptions.volumeSoundEffect = 1;
                                    }

                                    SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                                }
                                break;
                        }
                    }
                    break;

                case MenuType.EraseGame:
                    if (gameInput.btPressedButtonA())
                    {
                        // The erase work replaces GamePlayScreen.fileStoreWork, which is the
                        // object that the Continue and Reset Saved Game checks in OnSelectedMenu
                        // inspect.
                        GamePlayScreen.fileStoreWork = new SvFileStoreWork(STORAGE_WORK.ERASE, "GameState", new MemoryStream(), FileSaving_Event);
                        SvGameFileStore.StartStreamWorkToFile(GamePlayScreen.fileStoreWork, false);
                        OnSelectedMenu(MenuType.Back);
                    }
                    break;

                case MenuType.Exit:
                    if (gameInput.btPressedButtonA())
                    {
                        OnExit();
                    }
                    break;
            }

            // Exit menu page?
            if ((selectedMenu != MenuType.Empty) && gameInput.MenuExit)
            {
                switch (lockedMenu)
                {
                    case MenuType.ScreenSafeArea:
                    case MenuType.Audio:
                        // Clearing the flag here means the extra first-run text no longer shows if
                        // the page is opened again later.
                        showScreenSafeAreaFirstTime = false;
                        SvScreenManager.instance.gameOptions.titleSafeAreaX = screenManager.titleSafeArea.X;
                        SvGameFileStore.SaveGameOptionsToFile(SvScreenManager.instance.gameOptions, FileSaving_Event);
                        SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);

                        break;

                    default:
                        SvSoundPlayList.PlaySoundEffektPlayList("button_select", SvScreenManager.instance.gameOptions.volumeSoundEffect);
                        break;
                }

                // Goto previous menu level
                OnSelectedMenu(MenuType.Back);
            }
        }

        /// <summary>
        /// Reports the menu as the lobby presence mode for signed-in gamers.
        /// </summary>
        public override void UpdateGamerPresenceMode()
        {
            // Tell Xbox Live Gamers what state we are in.
            SvPlayerStatus.SetSignedInGamersPresenceMode(GamerPresenceMode.WaitingInLobby);
        }

        void OnSelectEntry(int entryIndex)
        {
            // Out-of-range indices are ignored, so selecting in an empty list does nothing.
            if (entryIndex >= 0 && entryIndex < MenuEntriesType.Count())
            {
                OnSelectedMenu(MenuEntriesType[entryIndex]);
            }
        }

        /// <summary>
        /// Central state switch: page entries push themselves on the call stack and set lockedMenu,
        /// list entries rebuild the entry lists, and Back delegates to MenuPopFromStack.
        /// </summary>
        void OnSelectedMenu(MenuType selectedMenu)
        {
            this.selectedMenu = selectedMenu;
            
            // Unlock player input menu
            SvPlayerStatus.LockPlayerController(selectedMenu != MenuType.Empty);

            switch (selectedMenu)
            {
                case MenuType.Empty:
                    // Start empty menu
                    MenuCallStackType.Clear();
                    // Top-level list, e.g. in trial mode with a finished non-empty save: Unlock
                    // Full Game, Continue, Options, Credits, Instructions, Exit.
                    MenuClear();

                    if (trialMode)
                    {
                        MenuAdd("Unlock Full Game", MenuType.UnlockFullGame);
                    }

                    if (GamePlayScreen.fileStoreWork != null &&
                        GamePlayScreen.fileStoreWork.workDone &&
                        GamePlayScreen.fileStoreWork.memoryStream.Length > 0)
                    {
                        MenuAdd("Continue", MenuType.StartGameLocal);
                    }
                    else
                    {
                        MenuAdd("Start", MenuType.StartGameLocal);
                    }

                    MenuAdd("Options", MenuType.Options);
                    MenuAdd("Credits", MenuType.Credits);
                    MenuAdd("Instructions", MenuType.Instructions);
                    MenuAdd("Exit", MenuType.Exit);

                    MenuFreeLock();
                    break;

                case MenuType.Options:
                    // Options is a list, not a locked page, so it is pushed without locking and
                    // input keeps going to the Empty case of UpdateGameInput.
                    MenuPushToStack(false);
                    MenuClear();

                    MenuAdd("Screen Area", MenuType.ScreenSafeArea);
                    MenuAdd("Audio", MenuType.Audio);

                    // Reset is offered only when a completed save with data exists, using the same
                    // test that turns Start into Continue.
                    if (GamePlayScreen.fileStoreWork != null &&
                        GamePlayScreen.fileStoreWork.workDone &&
                        GamePlayScreen.fileStoreWork.memoryStream.Length > 0)
                    {
                        MenuAdd("Reset Saved Game", MenuType.EraseGame);
                    }

                    MenuAdd("Back", MenuType.Back);
                    break;

                case MenuType.Credits:
                    // Credits, instructions, screen area, audio and erase are locked pages: pushed
                    // on the stack with lockedMenu set, so only the page's own input case and draw
                    // method are active.
                    MenuPushToStack(true);
                    menuHelpText = "Back to menu ¤10" + ct_B;

                    break;

                case MenuType.Instructions:
                    MenuPushToStack(true);
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    break;

                case MenuType.UnlockFullGame:
                    // The offer opens at once, then the list on top of the stack is rebuilt with
                    // focus kept on the Unlock Full Game row.
                    OnShowOffer();
                    MenuGetFromStack(MenuType.UnlockFullGame);
                    break;

                case MenuType.ScreenSafeArea:
                    // Goto screen safe area
                    MenuPushToStack(true);
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    break;

                case MenuType.Audio:
                    MenuPushToStack(true);
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    break;

                case MenuType.EraseGame:
                    MenuPushToStack(true);
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    break;

                case MenuType.StartGameLocal:
                    // Only sets the flag; Update adds the game screen once its content is ready.
                    loadingGame = true;
                    break;

                case MenuType.Back:
                    // Get screen from stack
                    MenuPopFromStack();
                    break;

                case MenuType.Exit:
                    // The exit confirmation is locked but not pushed, so Back from it finds an
                    // empty stack and returns to the top menu.
                    lockedMenu = selectedMenu;
                    menuHelpText = "Back to menu ¤10" + ct_B;
                    break;
            }
        }

        void OnExit()
        {
            // Exit game
            screenManager.gameInstance.Exit();
        }

        /// <summary>
        /// Signed-out or local-only players are sent to sign-in first; for LIVE players the
        /// marketplace opens for the current player unless the Guide is already showing. Exceptions
        /// from these calls are caught and discarded.
        /// </summary>
        void OnShowOffer()
        {
            try
            {
                switch (loginState)
                {
                    case SvPlayerStatus.PlayerLoginState.SignedOut:
                    case SvPlayerStatus.PlayerLoginState.SignedInLocal:
                        OnSignIn();
                        break;

                    default:
                        if (!Guide.IsVisible)
                        {
                            Guide.ShowMarketplace(SvPlayerStatus.GetCurrentPlayerIndex());
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        void OnSignIn()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    // Opens the sign-in Guide with one pane and without requiring an online
                    // profile.
                    Guide.ShowSignIn(1, false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            // Draw bkg
            spriteBatch.Draw(bkgTexture, rectScreen, Color.White);

            // The button list is drawn only when no page is locked; locked pages draw over the
            // background without it.
            if (lockedMenu == MenuType.Empty)
            {
                // Draw menu
                DrawMenu(gameTime);
            }

            switch (lockedMenu)
            {
                case MenuType.Credits:
                    DrawCreditsText();
                    break;

                case MenuType.Instructions:
                    DrawInstructionText();
                    break;

                case MenuType.ScreenSafeArea:
                    DrawTitleSafeArea();
                    break;

                case MenuType.Audio:
                    DrawAudioSettings(gameTime);
                    break;

                case MenuType.EraseGame:
                    DrawEraseGame();
                    break;

                case MenuType.Exit:
                    DrawExit();
                    break;
            }

            // Draw help text
            DrawHelpText(menuHelpText, colorHelpText);

            // Draw saving notification
            if (savingAnimation > 0)
            {
                // Triangular fade: with 1200 ms, alpha = 1 - |600 - t| / 600, so t = 1200 gives 0,
                // t = 600 gives 1 and t = 300 gives 0.5.
                float alpha = MathHelper.Clamp(1f - Math.Abs(SAVE_ANIM_TIME / 2f - savingAnimation) / (SAVE_ANIM_TIME / 2f), 0, 1);
                spriteBatch.Draw(savingTexture, new Rectangle(screenManager.titleSafeArea.X + 50, screenManager.titleSafeArea.Bottom - 50 - savingTexture.Height, savingTexture.Width, savingTexture.Height), savingTexture.Bounds, Color.White * alpha);
                // The countdown runs in Draw, so the notice only progresses while this screen is
                // being drawn.
                savingAnimation -= gameTime.ElapsedGameTime.Milliseconds;
            }

            base.Draw(gameTime);

            spriteBatch.End();
        }

        public void DrawMenu(GameTime gameTime)
        {
            // Commits the row chosen by input since the last frame, so navigation takes effect at
            // draw time.
            selectedMenuIndex = nextMenuIndex;
            for (int i = 0; i < MenuEntriesText.Count; ++i)
            {
                DrawMenuIndex(gameTime, i, i);
            }
        }

        public void DrawMenuIndex(GameTime gameTime, int showIndex, float menuLine)
        {
            float scaleButton = 0.5f;

            // Starts with a box twice the texture size (height 2.2 times) centred on screen, then
            // halves it and moves X by half the new width; the result is a button one texture
            // wide, about 1.1 textures high, still centred.
            Rectangle rectButton = new Rectangle((int)((rectScreen.Width - (buttonTexture.Width*2)) / 2.0), rectScreen.Height / 2, (int)(buttonTexture.Width * 2f), (int)(buttonTexture.Height * 2.2f));
            rectButton.X += (int)(rectButton.Width * scaleButton / 2.0f);
            rectButton.Width = (int)(rectButton.Width * scaleButton);
            rectButton.Height = (int)(rectButton.Height * scaleButton);
            // Rows start at the safe-area top but never above 70 pixels and are 100 pixels apart,
            // e.g. a top of 36 puts row 2 at 270.
            rectButton.Y = (int)((screenManager.titleSafeArea.Y < 70 ? 70 : screenManager.titleSafeArea.Y) + (menuLine * 100));
            

            spriteBatch.Draw(buttonTexture, rectButton, Color.White);

            // GetMenuColor may grow scaleButton by up to 0.1 for the highlighted row; the button
            // rectangle is already fixed, so only the text pulses in size.
            Color tint = GetMenuColor(showIndex == selectedMenuIndex, lockedMenu == MenuType.Empty, gameTime, ref scaleButton);
            Vector2 origin = new Vector2(0, 0);
             origin.Y = rectButton.Y + 7 + (rectButton.Height - menuFont.LineSpacing) / 2;

            // Indices outside the list are wrapped by the remainder and made non-negative before
            // indexing.
            if (showIndex < 0 || showIndex >= MenuEntriesText.Count())
            {
                showIndex = showIndex % MenuEntriesText.Count();
                showIndex = Math.Abs(showIndex);
            }

            string MenuString = MenuEntriesText[showIndex];

            if ((loadingGame) &&
                (MenuEntriesType[showIndex]==MenuType.StartGameLocal))
                MenuString = "Loading...";

            Vector2 textOrigin = new Vector2(0, menuFont.LineSpacing / 2);
            Vector2 size = menuFont.MeasureString(MenuString);
            // Centres the text in the button using its scaled width; the text origin set above
            // shifts it up by half a line.
            origin.X = rectButton.X + (rectButton.Width / 2.0f - size.X / 2.0f * scaleButton);

            spriteBatch.DrawString(menuFont, MenuString, origin, tint, 0, textOrigin, scaleButton, SpriteEffects.None, 0);
        }

        private void DrawCreditsText()
        {
            spriteBatch.Draw(creditsTexture, rectScreen, Color.White);
        }

        private void DrawInstructionText()
        {
            // Each line gets its own X indent from the safe-area left edge, and vertical gaps
            // scale with titleSafeAreaScale so the block fits smaller safe areas.
            Vector2 InfoTextPosition = new Vector2(200, 50 + screenManager.titleSafeArea.Y);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 80;
            InfoTextPosition.Y += 50 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "Use your button-smashing 'clickit' skills to dig in the mine for stones and minerals", colorInfoText);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 100;
            InfoTextPosition.Y += 40 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "Level up, add workers, collect money to become billionaire and try to complete", colorInfoText);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 300;
            InfoTextPosition.Y += 40 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "the inventory by finding rare, undiscovered gems!", colorInfoText);

            InfoTextPosition.X = screenManager.titleSafeArea.X + 400;
            InfoTextPosition.Y += 100 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "Control the pointer with left ¤05" + ct_LeftThumbstick, colorInfoText);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 150;
            InfoTextPosition.Y += 60 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "Switch between the Mine, Office and Inventory with the pointer and ¤10" + ct_A, colorInfoText);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 440;
            InfoTextPosition.Y += 60 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "Dig in the mine with ¤10" + ct_X, colorInfoText);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 250;
            InfoTextPosition.Y += 60 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "End the game and take holiday for a while with ¤10" + ct_BACK, colorInfoText);
            InfoTextPosition.X = screenManager.titleSafeArea.X + 220;
            InfoTextPosition.Y += 60 * screenManager.titleSafeAreaScale;
            DrawControlText(InfoTextPosition, "The game will autosave every minute and when ending", colorInfoText);
        }

        private void DrawTitleSafeArea()
        {
            Vector2 ScreenAreaTextPosition = new Vector2(500, 100 + screenManager.titleSafeArea.Y);

            // Show this text if setup for the first time
            if (showScreenSafeAreaFirstTime)
            {
                ScreenAreaTextPosition.X = screenManager.titleSafeArea.X + 200;
                ScreenAreaTextPosition.Y += 50 * screenManager.titleSafeAreaScale;
                DrawControlText(ScreenAreaTextPosition, "Found no setting for visible screen area", colorInfoText);
            }

            ScreenAreaTextPosition.X = screenManager.titleSafeArea.X + 200;
            ScreenAreaTextPosition.Y += 50 * screenManager.titleSafeAreaScale;
            DrawControlText(ScreenAreaTextPosition, "Select visible sceen area for your monitor with left ¤05" + ct_LeftThumbstick, colorInfoText);
            ScreenAreaTextPosition.X = screenManager.titleSafeArea.X + 400;
            ScreenAreaTextPosition.Y += 35 * screenManager.titleSafeAreaScale;
            DrawControlText(ScreenAreaTextPosition, "Save setting with ¤10" + ct_A, colorInfoText);

            Rectangle titleSafeArea = screenManager.titleSafeArea;
            // A white pixel stretched over the current safe area at 30% opacity shows the player
            // the chosen area live.
            spriteBatch.Draw(safeareaTexture, new Rectangle(titleSafeArea.Left, titleSafeArea.Top, titleSafeArea.Width, titleSafeArea.Height), Color.White * 0.3f);
        }

        private void DrawAudioSettings(GameTime gameTime)
        {
            // Sound level
            Vector2 SoundTextPosition = new Vector2(200, 100 + screenManager.titleSafeArea.Y);
            // Scratch value only; GetMenuColor writes a pulse scale into it by reference, which
            // this page ignores, so it is reset before each use.
            float animSelect = 1;
            SoundTextPosition.X = screenManager.titleSafeArea.X + 300;
            SoundTextPosition.Y += 60 * screenManager.titleSafeAreaScale;
            DrawControlText(SoundTextPosition, "Select and change sound level with ¤05" + ct_DirectionalPad, colorInfoText);

            SoundTextPosition.X = screenManager.titleSafeArea.X + 320;
            SoundTextPosition.Y += 50 * screenManager.titleSafeAreaScale;
            DrawControlText(SoundTextPosition, "Background sound", GetMenuColor(selectedSoundIndex == 0, true, gameTime, ref animSelect));
            SoundTextPosition.X += 300;
            // The pin slides across the bar by volume, e.g. bar 200, pin 20 and volume 0.5 give an
            // offset of 90 pixels.
            int pinpos = (int)((volumeBarTexture.Width - volumePinTexture.Width) * SvScreenManager.instance.gameOptions.volumeSoundBackground);
            spriteBatch.Draw(volumeBarTexture, new Rectangle((int)SoundTextPosition.X, (int)SoundTextPosition.Y - 5, volumeBarTexture.Width, volumeBarTexture.Height), volumeBarTexture.Bounds, Color.White);
            spriteBatch.Draw(volumePinTexture, new Rectangle((int)SoundTextPosition.X + pinpos, (int)SoundTextPosition.Y - 5, volumePinTexture.Width, volumePinTexture.Height), volumePinTexture.Bounds, Color.White);

            SoundTextPosition.X = screenManager.titleSafeArea.X + 320;
            SoundTextPosition.Y += 50 * screenManager.titleSafeAreaScale;
            animSelect = 1;
            DrawControlText(SoundTextPosition, "Effect sound", GetMenuColor(selectedSoundIndex == 1, true, gameTime, ref animSelect));
            SoundTextPosition.X += 300;
            pinpos = (int)((volumeBarTexture.Width - volumePinTexture.Width) * SvScreenManager.instance.gameOptions.volumeSoundEffect);
            spriteBatch.Draw(volumeBarTexture, new Rectangle((int)SoundTextPosition.X, (int)SoundTextPosition.Y - 5, volumeBarTexture.Width, volumeBarTexture.Height), volumeBarTexture.Bounds, Color.White);
            spriteBatch.Draw(volumePinTexture, new Rectangle((int)SoundTextPosition.X + pinpos, (int)SoundTextPosition.Y - 5, volumePinTexture.Width, volumePinTexture.Height), volumePinTexture.Bounds, Color.White);
        }

        /// <summary>
        /// Unselected entries get colorMenu. A selected entry advances the shared pulse timer only
        /// when the lockedMenu argument is true, adds (cos + 1) * 0.05 (0 to 0.1) to scale, and
        /// uses DarkGoldenrod with its green channel multiplied by |sin|, fully opaque.
        /// </summary>
        private Color GetMenuColor(bool selectedMenu, bool lockedMenu, GameTime gameTime, ref float scale)
        {
            Color tint = colorMenu;

            // How bright is the tint?
            const float pulsePeriod = 0.006f;
            float gamma = 1;

            if (selectedMenu)
            {
                if (lockedMenu)
                {
                    // Frame time is added to a single timer, so only one highlighted entry should
                    // call this per frame or the pulse speeds up.
                    timePulseSelectedMenu += gameTime.ElapsedGameTime.Milliseconds;
                }

                scale += (float)(Math.Cos(timePulseSelectedMenu * pulsePeriod) + 1) * 0.05f;
                gamma = (float)Math.Abs(Math.Sin(timePulseSelectedMenu * pulsePeriod));

                tint = Color.DarkGoldenrod;
                tint = new Color(tint.R, (byte)(tint.G * gamma), tint.B, (byte)255);
            }

            return tint;
        }

        private void DrawEraseGame()
        {
            Vector2 HelpTextPosition = new Vector2(500, 100 + screenManager.titleSafeArea.Y);
            HelpTextPosition.Y += 50 * screenManager.titleSafeAreaScale;
            DrawControlText(HelpTextPosition, "You are about to reset saved game", colorInfoText);
            HelpTextPosition.Y += 60 * screenManager.titleSafeAreaScale;
            DrawControlText(HelpTextPosition, "To Reset Game Press ¤10" + ct_A, colorInfoText);
        }

        private void DrawExit()
        {
            Vector2 HelpTextPosition = new Vector2(500, 100 + screenManager.titleSafeArea.Y);
            HelpTextPosition.Y += 100 * screenManager.titleSafeAreaScale;
            DrawControlText(HelpTextPosition, "Confirm Game Exit ¤10" + ct_A, colorInfoText);
        }

        /// <summary>
        /// Both lists are cleared together to keep them in step, and the highlight returns to row
        /// 0.
        /// </summary>
        void MenuClear()
        {
            this.MenuEntriesText.Clear();
            this.MenuEntriesType.Clear();

            selectedMenuIndex = 0;
            nextMenuIndex = 0;
        }

        void MenuAdd(string MenuText, MenuType MenuType)
        {
            this.MenuEntriesText.Add(MenuText);
            this.MenuEntriesType.Add(MenuType);
        }

        /// <summary>
        /// Hands input back to the button list and sets its help line.
        /// </summary>
        void MenuFreeLock()
        {
            lockedMenu = MenuType.Empty;
            menuHelpText = "Select menu ¤10" + ct_A + " Scroll with ¤05" + ct_DirectionalPad;
        }

        void MenuPushToStack(bool lockMenu)
        {
            // The current selection is pushed, so the top of the stack is always the page or list
            // being shown.
            this.MenuCallStackType.Add(selectedMenu);

            selectedMenuIndex = 0;
            nextMenuIndex = 0;

            if (lockMenu)
                lockedMenu = selectedMenu;
            else
                MenuFreeLock();
        }

        /// <summary>
        /// Removes the current page and reopens the one below it. Re-entering Options pushes it a
        /// second time, so that extra element is removed, e.g. Back from Audio turns [Options,
        /// Audio] into [Options] with the Audio row highlighted.
        /// </summary>
        void MenuPopFromStack()
        {
            MenuType NewMenu = MenuType.Empty;
            MenuType CurrentMenu = MenuType.Empty;

            // Popping from an empty stack (as from the exit confirmation or the first-run
            // screen-area page) falls through to the top-level list.
            if (MenuCallStackType.Count() > 0)
            {
                // Get currentMenu
                CurrentMenu = MenuCallStackType[MenuCallStackType.Count() - 1];

                // Pop from menu call stack
                MenuCallStackType.RemoveAt(MenuCallStackType.Count() - 1);

                //Peek from stack
                if (MenuCallStackType.Count() > 0)
                {
                    NewMenu = MenuCallStackType[MenuCallStackType.Count() - 1];
                }
                else
                {
                    // No menu then unlock player controller
                    SvPlayerStatus.LockPlayerController(false);
                }
            }
            else
            {
                MenuCallStackType.Clear();
            }
            MenuFreeLock();

            // Check if new menu need to recall onselectedMenu
            switch (NewMenu)
            {
                // Only the top-level list and Options have entry lists to rebuild; other values on
                // the stack are not re-entered here.
                case MenuType.Empty:
                    OnSelectedMenu(NewMenu);
                    break;

                case MenuType.Options:
                    OnSelectedMenu(NewMenu);
                    // Pop empty menu from stack to avoid doubling entry
                    MenuCallStackType.RemoveAt(MenuCallStackType.Count() - 1);
                    break;
            }

            // Highlights the row that leads back to the page just left; if no row matches, the
            // highlight stays on row 0.
            for (int i=0; i<MenuEntriesType.Count(); i++)
            {
                if (MenuEntriesType[i] == CurrentMenu)
                {
                    selectedMenuIndex = i;
                    nextMenuIndex = i;
                    break;
                }
            }
            // Set last because the OnSelectedMenu calls above also write selectedMenu.
            selectedMenu = NewMenu;
        }

        /// <summary>
        /// Rebuilds the list on top of the stack without popping it and highlights the row of
        /// focusMenu, so an action entry leaves the player where they were.
        /// </summary>
        void MenuGetFromStack(MenuType focusMenu)
        {
            MenuType NewMenu = MenuType.Empty;

            if (MenuCallStackType.Count() > 0)
            {
                //Peek from stack
                if (MenuCallStackType.Count() > 0)
                {
                    NewMenu = MenuCallStackType[MenuCallStackType.Count() - 1];
                }
            }
            MenuFreeLock();

            OnSelectedMenu(NewMenu);

            for (int i = 0; i < MenuEntriesType.Count(); i++)
            {
                if (MenuEntriesType[i] == focusMenu)
                {
                    selectedMenuIndex = i;
                    nextMenuIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Callback handed to option saves and the game erase; each call restarts the full 1200 ms
        /// saving notice.
        /// </summary>
        void FileSaving_Event()
        {
            savingAnimation = SAVE_ANIM_TIME;
        }

    }
}
