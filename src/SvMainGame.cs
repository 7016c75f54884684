using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;


namespace DiggGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class SvMainGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphicsManager;
        SvScreenManager screenManager;
        SvGameInput gameInput;

        public SvMainGame()
        {
            graphicsManager = new GraphicsDeviceManager(this);

            // Game layout assumes a 1280x720 back buffer.
            graphicsManager.PreferredBackBufferWidth = 1280;
            graphicsManager.PreferredBackBufferHeight = 720;
            graphicsManager.ApplyChanges();
            graphicsManager.PreferMultiSampling = true;
            
            Content.RootDirectory = "Content";
            
                        // Gamer.SignedInGamers and Guide, used by SvPlayerStatus, need this
                        // component registered.
                        Components.Add(new GamerServicesComponent(this));
            
            screenManager = new SvScreenManager(this, graphicsManager);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            screenManager.Initialize();
            // Starts as the full screen; the inset below is applied only when the display reports
            // a smaller safe area.
            screenManager.titleSafeArea = new Rectangle(0, 0, screenManager.screenSize.Width, screenManager.screenSize.Height);

            // Insets 10% on each side, e.g. width 1280 gives (1280 - 1024) / 2 = 128.
            if (graphicsManager.GraphicsDevice.Adapter.CurrentDisplayMode.TitleSafeArea.Width < screenManager.screenSize.Width)
                screenManager.titleSafeArea.X = (screenManager.titleSafeArea.Width - (int)(screenManager.titleSafeArea.Width * 0.8f)) / 2;
            else
                screenManager.titleSafeArea.X = 0;

            // Height follows from the width and X set just above, so this must come after them.
            screenManager.CalculateTitleSafeAreaHeightFromWidth();

            // Must run before anything reads SvRandom.random, which is null until then.
            SvRandom.InitRandomSeed();

            gameInput = new SvGameInput();

            GamePlayScreen.LoadSharedContent();
            
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            //Call Load
            screenManager.LoadContent();

            // Sounds load from screenManager.content, so screenManager.LoadContent has to run
            // first.
            SvSoundPlayList.LoadContent(screenManager.content);

            // Selects an active pad and caches the signed-in gamer before the file store opens.
            SvPlayerStatus.GetSignedInStatus();

            SvGameFileStore.OpenFileStore ("GeologyBusiness");
			// Options are read only after the store opens on the line above; UnloadContent closes
			// it.
			SvGameFileStore.fileStoreWorkOptions = SvGameFileStore.StartLoadGameOptionsFromFile();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {            
            //Unload all sounds 
            SvSoundPlayList.ClearAllSounds();
			SvGameFileStore.CloseFileStore();
        }
        
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            //Read Input
            gameInput.ReadInputStatus();

            //Update
            screenManager.Update(gameTime, gameInput);
            // Input is read first so screens, sound and vibration all act on this frame's state.
            SvSoundPlayList.Update(gameTime);

            SvGameInput.UpdateVibration(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            screenManager.Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
