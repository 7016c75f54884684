/*
 * Runs the main play screen of a digging idle game. Update reads mouse, keyboard and gamepad,
 * handles purchases, tab switching and stone-list clicks, and advances the dig bar, tool
 * animation, conveyor belt, particles and belt loot; Draw renders all of it offscreen and scales
 * the result into the title-safe area. A dig starts in DigProceed, from a click in the cave or
 * from the worker timer, and sets new bar targets; Update fills the bar each frame, and each
 * overflow past 410 asks LoadLoot for a stone whose value reaches the balance through AddMoney.
 * Shared fonts and textures are static and must be loaded by LoadSharedContent before LoadContent
 * runs. Progress is written by SaveGameState on Escape or Back and once a minute, and read back by
 * LoadGameState once a read started by StartLoadingGameState completes; both walk the fields in
 * the same order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Linq;
using System.Threading;

namespace DiggGame
{
    /// <summary>
    /// Per-game progress lives in instance fields, while textures, fonts and the pending file job
    /// are static, so every instance of the screen draws with the same assets and shares one save
    /// job.
    /// </summary>
    public class GamePlayScreen : SvScreenBase
    {
        /// <summary>
        /// Picks the view that Update and DrawGameScreen handle; the code uses "outside", "cave"
        /// and "stonelist", chosen by clicks on the top tab strip and restored from the save.
        /// </summary>
        private string gameState = "outside";
        /// <summary>
        /// Stone name shown under the money popup; AddMoney sets it together with pengarSten.
        /// </summary>
        private string pengarStenNamn = "";
        /// <summary>
        /// Folder name inside Sprite/Animations/Laser that Laser loads beam frames from, copied
        /// from the current tool's tool_LaserColor.
        /// </summary>
        private string LaserColor = "";
        private static SpriteFont Font1;
        private static SpriteFont Font2;
        private static SpriteFont Font3;
        private static SpriteFont Font4;
        private static SpriteFont Font5;
        private static SpriteFont Font6;
        /// <summary>
        /// Current length of the dig bar in pixels; by the end of each Update it lies between 0 and
        /// 410, and each overflow past 410 becomes one loot roll.
        /// </summary>
        private int Dig_Loading;
        /// <summary>
        /// Length the bar may grow to in the current dig: DigProceed sets it to the current bar
        /// length plus hitdamagestop, and an overflow subtracts 410 so the excess carries into the
        /// next fill.
        /// </summary>
        private int loadingstop;
        /// <summary>
        /// Cell size in pixels of the stone grid, used both by the click test in Update and by the
        /// layout in DrawGameScreen, so the two stay aligned.
        /// </summary>
        private int columnspace = 89;
        private int rowspace = 89;
        /// <summary>
        /// Fill strength that ramps up each frame; the bar grows by a tenth of it using integer
        /// division, so values below 10 add nothing.
        /// </summary>
        private int hitdamage;
        /// <summary>
        /// Random roll of the current dig, drawn in DigProceed between half of damage_value_max and
        /// damage_value_max.
        /// </summary>
        private int hitdamagestop;
        /// <summary>
        /// Current tool tier; the Tools entry whose tool_Level equals it sets damage, animation and
        /// sprite, and an upgrade looks for level + 1 while level is below 11.
        /// </summary>
        private int level;
        /// <summary>
        /// Beam frame counter for Laser, kept between 1 and 3.
        /// </summary>
        private int animationFrame = 1;
        /// <summary>
        /// Alpha of the money popup text; AddMoney resets it to 100 and DrawGameScreen lowers it as
        /// the popup fades.
        /// </summary>
        private int StoneColor = 100;
        /// <summary>
        /// Milliseconds since the last dig; once worker is true, reaching workerTime triggers
        /// DigProceed, which sets it back to zero.
        /// </summary>
        private int workerInstance;
        private int workers;
        /// <summary>
        /// Upgrade tiers of the cave, office and list backgrounds; each selects the background
        /// entry with the same level, and purchases look for the entry one tier higher.
        /// </summary>
        private int Cavelevel;
        private int Officelevel;
        private int Listlevel;
        /// <summary>
        /// Balance that purchases subtract from and AddMoney adds to, kept as a long and shown
        /// through ConvertToMoneyString.
        /// </summary>
        private long pengar;
        /// <summary>
        /// Amount shown in the "+ $" popup; it is not added to the balance here, AddMoney does that
        /// separately.
        /// </summary>
        private long pengarSten;
        /// <summary>
        /// Interval in milliseconds between automatic digs; each hired worker multiplies it by
        /// 0.95, so 1000 becomes 950 and then 902.5.
        /// </summary>
        private double workerTime = 1000d;
        /// <summary>
        /// Cost of the next worker; each purchase raises it by 100 times the new worker count, so
        /// 100 becomes 200, then 400, then 700.
        /// </summary>
        private double workerPrice = 100d;
        /// <summary>
        /// Upper bound of the hit roll; Update copies the current tool's tool_Damage into it every
        /// frame, and DigProceed derives damage_value_min as half of it.
        /// </summary>
        public double damage_value_max = 30;
        public double damage_value_min = 0;
        /// <summary>
        /// Rotation in radians used for the tool sprite; Dig, Drill and Laser end their animation
        /// once it climbs back to zero or above.
        /// </summary>
        private float tool_rotation;
        /// <summary>
        /// Per-frame step of the tool animation; Dig adds 0.04 while swinging forward, Drill and
        /// Laser add 4 pixels per frame while pushing forward.
        /// </summary>
        private float movement = 0.01f;
        /// <summary>
        /// Remaining popup time in milliseconds; AddMoney sets 4500 and DrawGameScreen counts it
        /// down by the frame time.
        /// </summary>
        private float pengarTid;
        /// <summary>
        /// False on the forward stroke of the tool animation and true on the return stroke.
        /// </summary>
        private bool direction;
        /// <summary>
        /// True while a tool animation runs; the cave branch of Update steps the animation only
        /// while it is set.
        /// </summary>
        private bool dig;
        /// <summary>
        /// True during the forward stroke of the laser, which makes DrawGameScreen draw the beam
        /// behind the tool.
        /// </summary>
        private bool laserCheck;
        /// <summary>
        /// Set by the first worker purchase; it enables the timer that calls DigProceed(true) every
        /// workerTime milliseconds.
        /// </summary>
        private bool worker;
        /// <summary>
        /// Set when an animation ends; a worker-triggered dig restarts the animation only while
        /// this is true, and it starts false, so worker digs only swing the tool after a manual dig
        /// has completed once.
        /// </summary>
        private bool digfinished;
        private Random random = new Random();
        /// <summary>
        /// Shared assets are static and are assigned in LoadSharedContentWork, so they stay null
        /// until that has run.
        /// </summary>
        private static Texture2D MouseIMG;
        private static Texture2D Loadingbar;
        private static Texture2D Loadingbar_shine;
        private static Texture2D checker;
        private static Texture2D band_fram;
        private static Texture2D band_bak;
        private static Texture2D wheels;
        private static Texture2D money;
        private static Texture2D tabs_List;
        private static Texture2D tabs_Office;
        private static Texture2D tabs_Mine;
        private static Texture2D laserBeam;
        private static Texture2D loadingColor;
        /// <summary>
        /// Cursor in the 1200 by 650 game space, moved by the left stick and by the mouse, and
        /// drawn at this spot each frame.
        /// </summary>
        private Vector2 curMousePos;
        /// <summary>
        /// Scroll offsets of the two belt layers; Update moves them in opposite directions and they
        /// are used as sprite origins when drawing.
        /// </summary>
        private Vector2 rullbandPos;
        private Vector2 rullband2Pos;
        /// <summary>
        /// Position of the tool sprite in the cave view; Drill and Laser move its X during a
        /// stroke.
        /// </summary>
        private Vector2 tool_position;
        /// <summary>
        /// Anchor of the button hint, set 70 pixels right of the cursor while hovering a button;
        /// DrawGameScreen shows the hint only when the cursor still sits 70 pixels left of it.
        /// </summary>
        private Vector2 buttontutloc;
        /// <summary>
        /// Where the A-button hint is drawn over the hovered tab; -1000, -1100 puts it off screen.
        /// </summary>
        private Vector2 tabPosition;
        /// <summary>
        /// One colour per texel of the loadingColor texture width; the dig bar indexes it by its
        /// current length to pick its fill colour.
        /// </summary>
        private Color[] loadingColors;
        private static Texture2D Button;
        private static Texture2D ButtonMax;
        private static Texture2D WorkerIcon;
        private static Texture2D BtnA;
        private static Texture2D BtnB;
        private static Texture2D BtnX;
        private static Texture2D BtnLMB;
        private static Texture2D BtnRMB;
        private static Texture2D saBG;
        private static Texture2D dollars;
        private static Texture2D stoneFragment;
        private static Texture2D hole_Left_Top;
        private static Texture2D hole_Right_Bottom;
        private static Texture2D scanner_Top;
        private static Texture2D hole_Right_Top;
        private static Texture2D scanner_Bottom;
        private static Texture2D hole_Left_Bottom;
        private static Texture2D axeMax;
        private static Texture2D RareTagType_UltraRare;
        private static Texture2D RareTagType_Gold;
        private static Texture2D RareTagType_Red;
        private static Texture2D RareTagType_Purple;
        private static Texture2D RareTagType_Blue;
        private static Texture2D RareTagType_Grey;
        private static Texture2D textureSelect;
        private static Texture2D textureLevel;
        private static Texture2D savingTexture;
        /// <summary>
        /// Current and previous mouse, keyboard and gamepad states; comparing the two gives a press
        /// only on the frame a button goes down.
        /// </summary>
        private MouseState ms;
        private MouseState Lastms;
        private KeyboardState curState;
        private KeyboardState lastState;
        private GamePadState curPadState;
        private GamePadState lastPadState;
        /// <summary>
        /// Offscreen target the whole view is drawn into before Draw scales it into titleSafeArea.
        /// </summary>
        private RenderTarget2D renderTarget;
        /// <summary>
        /// 1x1 texture created on first use by DrawRectangle and refilled each call.
        /// </summary>
        private Texture2D rect;
        /// <summary>
        /// Short-lived sprites; LoadParticle drops the oldest once the list grows past 10, AddMoney
        /// once it grows past 100.
        /// </summary>
        private List<Particle> particles = new List<Particle>();
        /// <summary>
        /// Loot riding the conveyor belt; each frame its Update may return an amount that is added
        /// to the balance with a popup.
        /// </summary>
        private List<Loot> loots = new List<Loot>();
        private bool saveGameStateActive;
        /// <summary>
        /// Pending file job shared by saving and loading; Update waits on it while it is a read and
        /// the work is not done.
        /// </summary>
        public static SvFileStoreWork fileStoreWork;
        /// <summary>
        /// Milliseconds since the last autosave; Update saves and resets it once it passes 60000.
        /// </summary>
        private int timeToAutoSave;
        /// <summary>
        /// Remaining time of the saving indicator, set to SAVE_ANIM_TIME when a write finishes and
        /// counted down in DrawGameScreen.
        /// </summary>
        private int savingAnimation;
        private const int SAVE_ANIM_TIME = 3000;

        /// <summary>
        /// Set false at the start of LoadSharedContent and true only after all shared content has
        /// loaded, so an exception partway leaves it false.
        /// </summary>
        public static bool contentLoadingDone = false;


        //--------------------------------------------------------------------
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        public override void LoadContent()
        {
            // The base screen setup runs before anything here uses device, content or
            // screenManager.
            base.LoadContent();

            // loadingColor is a static texture set by LoadSharedContentWork, so shared content
            // must be loaded before this screen's LoadContent runs.
            loadingColors = new Color[loadingColor.Width];
            loadingColor.GetData<Color>(loadingColors);
  
            /////////////////Backgrounds/////////////////
            CaveBackground.CreateCaveBGList();
            OfficeBackground.CreateOfficeBGList();
            ListBackground.CreateListBGList();
            //////////////////////////////////////////////////////////////

            tool_position.X = 300.0f;
            // Rest position of the tool; Drill and Laser put X back to 300 when a stroke ends,
            // matching this start.
            tool_position.Y = 500.0f;

            // Background music starts at the volume from the shared game options.
            SvSoundPlayList.PlaySoundBackground("music", SvScreenManager.instance.gameOptions.volumeSoundBackground);
            
            // The render target uses the back buffer size, so DrawGameScreen works at full
            // resolution and Draw only scales the finished image into titleSafeArea.
            PresentationParameters pp = device.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            // Create a new render target for the game. The work is done
            // offscreen and then drawn to the screen.
            renderTarget = new RenderTarget2D(
                device, width, height, false,
                device.DisplayMode.Format,
                DepthFormat.Depth24,
                4,
                RenderTargetUsage.DiscardContents
                );

            // The autosave clock restarts whenever the screen loads, so the first autosave comes a
            // minute after entering.
            timeToAutoSave = 0;

            // The cursor starts centred on the screen until mouse or stick moves it.
            curMousePos.X = screenManager.screenSize.Width / 2;
            curMousePos.Y = screenManager.screenSize.Height / 2;
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }


        /// <summary>
        /// Adds one particle at the given spot with a third argument of 50; when the list passes 10
        /// entries only the oldest one is removed, so a list grown by AddMoney shrinks one entry
        /// per call.
        /// </summary>
        public void LoadParticle(Vector2 SparkLocation, Texture2D ImageTexture)
        {
            // Particle order matters: the first entry is the oldest and is the one removed.
            particles.Add(new Particle(ImageTexture, SparkLocation, 50));
            if (particles.Count() > 10)
                particles.RemoveAt(0);
        }


        /// <summary>
        /// Creates one loot roll at the belt start for the current tool level and returns the value
        /// earned right away, with the stone name passed back through stenNamn.
        /// </summary>
        public long LoadLoot(ref string stenNamn)
        {
            // The Loot constructor receives the current level, so loot depends on the owned tool
            // tier.
            Loot loot = new Loot(new Vector2(1380, 160), SvScreenManager.instance.content, level);

            // When the Loot reports stone_Filter it never goes on the belt: its price is paid at
            // once and Update passes it to AddMoney with showPengar false, so no popup appears.
            if (loot.stone_Filter)
            {
                stenNamn = loot.stone_Type;
                return loot.stone_Price;
            }
            else
            {
                // Other loot rides the belt and pays later through its own Update; the front entry
                // is dropped once it is no longer visible, at most one per call.
                loots.Add(loot);
                if (!loots[0].isVisible)
                    loots.RemoveAt(0);
                return 0;
            }
        }

        /// <summary>
        /// Starts a dig or restarts its timing. A manual dig (false) always restarts the tool
        /// animation; a worker dig (true) restarts it only after the previous animation has
        /// finished. Both paths reset the worker timer and roll a new hit, so the bar keeps filling
        /// in every view even when no animation runs.
        /// </summary>
        public void DigProceed(bool AnimationWorker)
        {
            if (AnimationWorker)
            {
                if (digfinished)
                {
                    dig = true;
                    movement = 0;
                    tool_rotation = 0;
                    digfinished = false;
                    direction = false;
                }
            }
            else
            {
                dig = true;
                movement = 0;
                tool_rotation = 0;
                direction = false;
            }

            // Any dig, manual or automatic, resets the worker countdown, so clicking in the cave
            // delays the next automatic dig.
            workerInstance = 0;
            laserCheck = false;
            // Worked example: with damage_value_max 30 the minimum is 15, and Random.Next excludes
            // its upper bound, so hitdamagestop is 15 to 29; with the bar at 100 and a roll of 20,
            // loadingstop becomes 120.
            damage_value_min = damage_value_max * 0.5; 
            hitdamagestop = random.Next((int)damage_value_min, (int)damage_value_max);
            loadingstop = hitdamagestop + Dig_Loading;

            // The hit sound plays only in the cave view, picked by the variation of the tool at
            // the current level: axe hit for 1 and 2, laser sound for 3.
            foreach (var tool in Tools.tool_List)
            {
                if (tool.tool_Level == level && gameState == "cave")
                {
                    if (tool.tool_Variation == 1)
                        SvSoundPlayList.PlaySoundEffektPlayList("Axe_Hit_Sound", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                    if (tool.tool_Variation == 2)
                        SvSoundPlayList.PlaySoundEffektPlayList("Axe_Hit_Sound", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                    if (tool.tool_Variation == 3)
                        SvSoundPlayList.PlaySoundEffektPlayList("laserSound", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                }
            }
        }

        //--------------------------------------------------------------------
        public override void Update(GameTime gameTime)
        {
            // While a load is running the whole Update, including base.Update, is skipped; once it
            // completes LoadGameState applies it and sets the job type to NONE so this runs once.
            if (fileStoreWork != null && fileStoreWork.typeOfWork == STORAGE_WORK.READ)
            {
                if (!fileStoreWork.workDone)
                    return;
                LoadGameState(fileStoreWork);
            }

            // Autosave fires once more than 60000 ms of frame time has built up, without forcing a
            // new storage device selection.
            timeToAutoSave += gameTime.ElapsedGameTime.Milliseconds;
            if (timeToAutoSave > 60 * 1000)
            {
                SaveGameState(false);
                timeToAutoSave = 0;
            }

            // Previous states are copied before reading new ones so each press check below sees
            // exactly one frame of history.
            lastPadState = curPadState;
            curPadState = GamePad.GetState(SvPlayerStatus.GetCurrentPlayerIndex());

            lastState = curState;
            curState = Keyboard.GetState();
            Lastms = ms;
            ms = Mouse.GetState();

            // At full stick deflection the cursor moves 10 pixels per frame; Y is subtracted
            // because stick up is positive while screen Y grows downward.
            curMousePos.X += curPadState.ThumbSticks.Left.X * 10;
            curMousePos.Y -= curPadState.ThumbSticks.Left.Y * 10;

            // The game is drawn into titleSafeArea scaled by titleSafeAreaScale, so a moved mouse
            // maps back through both.
            if (ms.X != Lastms.X || ms.Y != Lastms.Y)
            {
                // Example: mouse X 700, safe area X 60 and scale 0.5 give (700 - 60) / 0.5 = 1280,
                // which the clamp below cuts to 1200; the mouse overrides the stick only on frames
                // it moves.
                curMousePos.X = (ms.X - screenManager.titleSafeArea.X) / screenManager.titleSafeAreaScale;
                curMousePos.Y = (ms.Y - screenManager.titleSafeArea.Y) / screenManager.titleSafeAreaScale;
            }

            // The cursor stays inside the 1200 by 650 game space that all hit areas below use.
            if (curMousePos.X < 0)
                curMousePos.X = 0;
            if (curMousePos.X > 1200)
                curMousePos.X = 1200;
            if (curMousePos.Y < 0)
                curMousePos.Y = 0;
            if (curMousePos.Y > 650)
                curMousePos.Y = 650;

            // Escape or Back saves with forceNewDeviceSelect set and then leaves this screen
            // through a black fade.
            if ((curState.IsKeyDown(Keys.Escape) && lastState.IsKeyUp(Keys.Escape)) || (curPadState.Buttons.Back == ButtonState.Pressed && lastPadState.Buttons.Back != ButtonState.Pressed))
            {
                SaveGameState(true);
                // The fade runs from 0 to 1 at speed 5 with no delay, scaled to the screen width,
                // and is handed to PopStackScreen.
                SvFadeAnimation svScreenOut = new SvFadeAnimation();
                svScreenOut.LoadContent(content, "Misc/PixelBlack", "", Vector2.Zero);
                svScreenOut.StartValue = 0.0f;
                svScreenOut.ActivateValue = 1.0f;
                svScreenOut.FadeSpeed = 5;
                svScreenOut.Timer = new TimeSpan(0, 0, 0);
                svScreenOut.Scale = rectScreen.Width;
                screenManager.PopStackScreen(svScreenOut);
            }

            // The timer runs in every view, so workers keep digging while the player browses the
            // office or list.
            if (worker)
            {
                workerInstance += gameTime.ElapsedGameTime.Milliseconds;
                if (workerInstance >= workerTime)
                    DigProceed(true);
            }
            // First pass over the office view handles the worker and background buttons; the tool
            // upgrade button is handled in the second switch below.
            switch (gameState)
                {
                    case "outside":
                        // Worker button area, 670 to 1000 by 290 to 360; the hint is hidden once
                        // 50 workers are hired.
                        if (curMousePos.X > 670 && curMousePos.X < 1000 && curMousePos.Y > 290 && curMousePos.Y < 360)
                        {
                            if (workers != 50)
                            {
                                buttontutloc = (curMousePos);
                                buttontutloc.X += 70;
                            }
                            // A click or A press counts only on the frame it goes from released to
                            // pressed, so holding the button buys once.
                            if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                            {
                                SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                                // A worker is bought only when affordable and fewer than 50 are
                                // hired; the click sound plays even when the purchase fails.
                                if (workerPrice <= pengar && workers <= 49)
                                {
                                    SvSoundPlayList.PlaySoundEffektPlayList("cash", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                                    // Example for the first hire: 100 is paid, workerTime drops to
                                    // 950, workers becomes 1 and the next price is 100 + 10 * 1 *
                                    // 10 = 200.
                                    pengar -= (int)workerPrice;
                                    worker = true;
                                    workerTime *= 0.95;
                                    workers++;
                                    workerPrice += 10 * workers * 10;
                                }
                            }
                        }
	                //Cave Background
                        if (curMousePos.X > 670 && curMousePos.X < 1000 && curMousePos.Y > 385 && curMousePos.Y < 455)
                        {
                            // The hint is hidden at cave tier 3, where DrawGameScreen puts the Max
                            // overlay on this button.
                            if (Cavelevel != 3)
                            {
                                buttontutloc = (curMousePos);
                                buttontutloc.X += 70;
                            }
                            if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                            {
				                SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                                // Buys the first entry one tier up that the balance covers; if the
                                // list has no such entry nothing happens, so the tier cap comes
                                // from the list contents.
                                foreach (var caveBackground in CaveBackground.caveBG_List)
                                {
                                    if (caveBackground.caveBG_Level == Cavelevel + 1)
                                    {
                                        if (pengar >= caveBackground.caveBG_Price)
                                        {
                                            SvSoundPlayList.PlaySoundEffektPlayList("cash", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                                            pengar -= caveBackground.caveBG_Price;
                                            Cavelevel += 1;

                                            break;
                                        }
                                    }
                                }
                            }
                        }   
	                //Office Background
                        if (curMousePos.X > 670 && curMousePos.X < 1000 && curMousePos.Y > 480 && curMousePos.Y < 550)
                        {
                            if (Officelevel != 3)
                            {
                                buttontutloc = (curMousePos);
                                buttontutloc.X += 70;
                            }
                            if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                            {
				                SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                                // Same rule as the cave upgrade, for the office background.
                                foreach (var officeBackground in OfficeBackground.officeBG_List)
                                {
                                    if (officeBackground.officeBG_Level == Officelevel + 1)
                                    {
                                        if (pengar >= officeBackground.officeBG_Price)
                                        {
                                            SvSoundPlayList.PlaySoundEffektPlayList("cash", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                                            pengar -= officeBackground.officeBG_Price;
                                            Officelevel += 1;

                                            break;
                                        }
                                    }
                                }
                            }
                        }   
	                //List Background
                        if (curMousePos.X > 670 && curMousePos.X < 1000 && curMousePos.Y > 575 && curMousePos.Y < 645)
                        {
                            if (Listlevel != 3)
                            {
                                buttontutloc = (curMousePos);
                                buttontutloc.X += 70;
                            }
                            if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                            {
				                SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                                // Same rule again for the list background.
                                foreach (var listBackground in ListBackground.ListBG_List)
                                {
                                    if (listBackground.ListBG_Level == Listlevel + 1)
                                    {
                                        if (pengar >= listBackground.ListBG_Price)
                                        {
                                            SvSoundPlayList.PlaySoundEffektPlayList("cash", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                                            pengar -= listBackground.ListBG_Price;
                                            Listlevel += 1;

                                            break;
                                        }   
                                    }
                                }
                            }
                        }
                        break;
                }

                //Digging Animation
                if (Dig_Loading > loadingstop) Dig_Loading = loadingstop;

                // Example: hitdamagestop 20, hitdamage 0, bar 0 and loadingstop 20. hitdamage
                // climbs by 2 each frame, the bar starts growing once hitdamage reaches 10, and at
                // 20 it adds 2 per frame; any step past loadingstop is cut back at the top of the
                // next Update.
                Dig_Loading += hitdamage / 10;

                // hitdamage only ramps up here; nothing in this method lowers it except the
                // overflow below.
                if (hitdamage < hitdamagestop) hitdamage += hitdamagestop / 10;

                // Past 410 the bar is full: the excess target carries over, one loot is rolled and
                // paid if filtered, and the bar restarts at zero.
                if (Dig_Loading > 410)
                {
                    loadingstop -= 410;
                    hitdamagestop -= hitdamage;
                    String stenNamn = "";
                    AddMoney(LoadLoot(ref stenNamn), stenNamn, false);
                    Dig_Loading = 0;
                }
                // The bar is never left negative.
                if (Dig_Loading < 0) Dig_Loading = 0;

                // The top 100 pixels hold the tab strip: 930 to 1050 is the cave, 1050 to 1150 the
                // office view ("outside") and above 1150 the stone list.
                if (curMousePos.Y < 100)
                {
                    if (curMousePos.X > 1050 && curMousePos.X < 1150)
                    {
                        tabPosition.X = 1080;
                        tabPosition.Y = 80;
                    }
                    else if (curMousePos.X > 930 && curMousePos.X < 1050)
                    {
                        tabPosition.X = 970;
                        tabPosition.Y = 80;
                    }
                    else if (curMousePos.X > 1150)
                    {
                        tabPosition.X = 1190;
                        tabPosition.Y = 80;
                    }
                    else
                    {
                        // Outside any tab the hint is moved off screen.
                        tabPosition.X = -1000;
                        tabPosition.Y = -1100;
                    }

                    // A click or A press inside the strip switches view; the click sound plays
                    // even on a gap between tabs.
                    if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                    {
                        SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);

                        if (curMousePos.X > 1050 && curMousePos.X < 1150)
                        {
                            gameState = "outside";
                        }

                        if (curMousePos.X > 930 && curMousePos.X < 1050)
                        {
                            gameState = "cave";
                        }
                        if (curMousePos.X > 1150)
                        {
                            gameState = "stonelist";
                        }
                    }
                }
                else
                {
                    tabPosition.X = -1000;
                    tabPosition.Y = -1100;
                }
                // Damage follows the tool at the current level every frame, so DigProceed always
                // rolls against the owned tool.
                foreach (var tools in Tools.tool_List)
                {
                    if (tools.tool_Level == level)
                        damage_value_max = tools.tool_Damage;
                }
                // Second pass handles per-view input: the tool upgrade, digging and the stone
                // grid.
                switch (gameState)
                {
                    case "outside":
                        //Upgrade Button
                        if (curMousePos.X > 150 && curMousePos.X < 550 && curMousePos.Y > 250 && curMousePos.Y < 640)
                        {
                            // The upgrade hint shows until level 11.
                            if (level != 11)
                            {
                                buttontutloc = (curMousePos);
                                buttontutloc.X += 70;
                            }
                            if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                            {
				                SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                                // Buys the first affordable tool one tier up; paying bursts ten
                                // dollar particles at the cursor.
                                if (level < 11)
                                    foreach (var tool in Tools.tool_List)
                                    {
                                        if (tool.tool_Level == level + 1)
                                        {
                                            if (pengar >= tool.tool_Price)
                                            {
                                                SvSoundPlayList.PlaySoundEffektPlayList("cash", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                                                pengar -= tool.tool_Price;
                                                level += 1;

                                                for (int i = 0; i < 10; i++)
                                                    LoadParticle(curMousePos, dollars);
                                                break;
                                            }
                                        }
                                    }
                            }
                        }   
                        break;
                    case "cave":
	                    //Digging Button
                        if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.X == ButtonState.Pressed && lastPadState.Buttons.X == ButtonState.Released))
                            DigProceed(false);

                        // The animation of the owned tool advances one frame per Update: variation
                        // 1 swings, 2 drills and 3 fires the laser.
                        if (dig)
                        {
                            foreach (var tool in Tools.tool_List)
                            {
                                if (tool.tool_Level == level)
                                {
                                    if (tool.tool_Variation == 1)
                                    {
                                        Dig();
                                    }
                                    if (tool.tool_Variation == 2)
                                    {
                                        Drill();
                                    }
                                    if (tool.tool_Variation == 3)
                                    {
                                        Laser();
                                    }
                                    break;
                                }
                            }
                        }

                        break;
                    case "stonelist":

                        // Example: cursor at 300, 200 gives row floor(190 / 89) = 2 and column
                        // floor(195 / 89) = 2, so stoneIndex is 2 * 9 + 2 = 20.
                        int row = (int)Math.Floor((curMousePos.Y - 10) / rowspace);
                        int column = (int)Math.Floor((curMousePos.X - 105) / columnspace);

                        // The grid is 9 columns by 8 rows, and the index must also exist in
                        // Stone.stone_List, since the last row may be partly empty.
                        if (column >= 0 && column < 9 && row >= 0 && row < 8)
                        {
                            int stoneIndex = (row * 9) + column;

                            if (stoneIndex >= 0 && stoneIndex < Stone.stone_List.Count)
                            {

                                buttontutloc = (curMousePos);
                                buttontutloc.X += 70;

                                // Right click or B toggles stone_Select, the stone's mark in the
                                // grid.
                                if ((ms.RightButton == ButtonState.Pressed && Lastms.RightButton == ButtonState.Released) || (curPadState.Buttons.B == ButtonState.Pressed && lastPadState.Buttons.B == ButtonState.Released))
                                {
				                    SvSoundPlayList.PlaySoundEffektPlayList("click", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                                    if (Stone.stone_List[stoneIndex].stone_Select == true)
                                    { Stone.stone_List[stoneIndex].stone_Select = false; }
                                    else
                                    { Stone.stone_List[stoneIndex].stone_Select = true; }
                                }

                                // Left click or A opens the info panel for this stone;
                                // Stone.ClearInfo is called before it is marked.
                                if ((ms.LeftButton == ButtonState.Pressed && Lastms.LeftButton == ButtonState.Released) || (curPadState.Buttons.A == ButtonState.Pressed && lastPadState.Buttons.A == ButtonState.Released))
                                {
                                    if (Stone.stone_List[stoneIndex].stone_Info != true)
                                    {
                                        Stone.ClearInfo();
                                        Stone.stone_List[stoneIndex].stone_Info = true;
                                    }

                                }
                            }
                            else
                            {
                                // Over an empty cell or outside the grid the hint moves off
                                // screen.
                                buttontutloc.X = -1000;
                                buttontutloc.Y = -1000;
                            }
                        }
                        else
                        {
                            buttontutloc.X = -1000;
                            buttontutloc.Y = -1000;
                        }
                        break;
                }

                //Conveyor Belt
                rullband2Pos.X -= 4.2f;
                // The two belt layers scroll 4.2 pixels per frame in opposite directions and jump
                // back to zero after one texture width, so the tiled pair loops without a gap.
                rullbandPos.X += 4.2f;

                if (rullband2Pos.X < -(band_fram.Width)) rullband2Pos.X = 0;
                if (rullbandPos.X > (band_fram.Width)) rullbandPos.X = 0;

                // Particles animate in every view, even where they are not drawn.
                foreach (var particle in particles)
                    particle.Update(device);

                // Belt loot pays through its own Update, which gets the current damage and worker
                // count; the amount it returns goes to AddMoney with a popup.
                foreach (var loot in loots)
                {
                    string stenNamn = "";
                    AddMoney(loot.Update(device, SvScreenManager.instance.content, damage_value_max, ref stenNamn, workers), stenNamn, true);
                }

            base.Update(gameTime);
        }

        //--------------------------------------------------------------------
        private void Dig()
        {
            // Axe swing. Forward: movement grows by 0.04 per frame and is subtracted from
            // rotation, so rotation goes -0.04, -0.12, -0.24 up to -1.80 on the ninth frame, where
            // the check below flips direction and sets -1.1.
            if (!direction)
            {
                movement += 0.04f;
                tool_rotation -= movement;

                if (gameState == "cave")
                    LoadParticle(new Vector2(200, 540), stoneFragment);
            }

            // Return stroke: the step shrinks by 0.01 per frame, so from 0.36 rotation goes -0.75,
            // -0.41, -0.08, 0.24 and the swing ends.
            if (direction)
            {
                movement -= 0.01f;
                tool_rotation += movement;
            }

            if (tool_rotation <= -1.5f)
            {
                direction = true;
                tool_rotation = -1.1f;
            }

            // Ending resets all animation state and sets digfinished, which lets the next worker
            // dig start a new swing.
            if (tool_rotation >= 0.0f)
            {
                direction = false;
                movement = 0;
                tool_rotation = 0;
                dig = false;
                digfinished = true;
            }
        }
        //--------------------------------------------------------------------
        private void Drill()
        {
            // Drill stroke. Forward: the step grows by 4 pixels per frame, so X goes 300, 296,
            // 288, 276, 260, 240; below 250 the stroke turns and X is set to 275.
            if (!direction)
            {
                movement += 4f;
                tool_position.X -= movement;
                tool_rotation -= 0.02f;

                if (gameState == "cave")
                    LoadParticle(new Vector2(180, 440), stoneFragment);
            }

            // Back: the step shrinks by 4 per frame while rotation climbs 0.02 per frame, undoing
            // the tilt gathered going forward.
            if (direction)
            {
                movement -= 4f;
                tool_position.X += movement;
                tool_rotation += 0.02f;
            }

            if (tool_position.X < 250)
            {
                direction = true;
                tool_position.X = 275;
            }

            // The end is detected by rotation reaching zero, not by X, so X is snapped back to 300
            // here.
            if (tool_rotation >= 0.0f)
            {
                direction = false;
                movement = 0;
                tool_rotation = 0;
                tool_position.X = 300.0f;
                dig = false;
                digfinished = true;
            }
        }
        //--------------------------------------------------------------------
        private void Laser()
        {
            // The beam colour comes from the level-matched tool of variation 3 and names the
            // folder of the frames.
            foreach (var tools in Tools.tool_List)
            {
                if (tools.tool_Level == level)
                    if (tools.tool_Variation == 3)
                        LaserColor = tools.tool_LaserColor;
            }
            // The counter advances before loading and wraps to 1 after frame 3 is loaded; the
            // content manager caches assets, so repeated loads return the same texture.
            animationFrame++;
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                laserBeam = SvScreenManager.instance.content.Load<Texture2D>("Sprite/Animations/Laser/" + LaserColor + "/" + animationFrame);
            }
            if (animationFrame == 3)
            {
                animationFrame = 1;
            }


            // Movement and end rules match Drill; laserCheck is set only on the forward stroke and
            // cleared at the end.
            if (!direction)
            {
                laserCheck = true;
                movement += 4f;
                tool_position.X -= movement;
                tool_rotation -= 0.02f;

                if (gameState == "cave")
                    LoadParticle(new Vector2(100, 440), stoneFragment);
            }

            if (direction)
            {
                movement -= 4f;
                tool_position.X += movement;
                tool_rotation += 0.02f;
            }

            if (tool_position.X < 250)
            {
                direction = true;
                tool_position.X = 275;
            }

            if (tool_rotation >= 0.0f)
            {
                laserCheck = false;
                direction = false;
                movement = 0;
                tool_rotation = 0;
                tool_position.X = 300.0f;
                dig = false;
                digfinished = true;
            }
        }

        //--------------------------------------------------------------------
        private void DrawRectangle(Rectangle coords, Color color)
        {
            // One 1x1 texture is made on the first call and refilled with the colour on each call.
            if (rect == null)
                rect = new Texture2D(device, 1, 1);
            rect.SetData(new[] { color });
            spriteBatch.Draw(rect, coords, color);
        }

        //--------------------------------------------------------------------
        public override void Draw(GameTime gameTime)
        {
            // Set the render target
            device.SetRenderTarget(renderTarget);

            // Each frame the offscreen target is cleared before the game view is drawn into it.
            device.Clear(Color.CornflowerBlue);

            DrawGameScreen(gameTime);

            // Switching back to the back buffer before drawing the target; it cannot be sampled
            // while still bound.
            device.SetRenderTarget(null);
            device.Clear(Color.Black);

            // Draw the rendered image to the screen
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            spriteBatch.DrawString(Font1, "Loading", new Vector2(500, 300), Color.White);
            // The menu background fills the whole screen and the game image is scaled into
            // titleSafeArea on top of it.
            spriteBatch.Draw(saBG, rectScreen, Color.White);
            spriteBatch.Draw(renderTarget, screenManager.titleSafeArea, Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        //--------------------------------------------------------------------
        private void DrawGameScreen(GameTime gameTime)
        {
            // One SpriteBatch pass draws the whole view in call order, so later draws cover
            // earlier ones.
            spriteBatch.Begin();

            String countStr;

            // Text colour shared by the outside and stonelist blocks; each block sets its own
            // value before use.
            Color color = new Color(255, 255, 255, 255);

            switch (gameState)
            {
                case "outside":

                    // Background of the current office tier; content is loaded by path each frame
                    // and the content manager returns the cached texture.
                    foreach (var officeBackground in OfficeBackground.officeBG_List)
                    {
                        if (officeBackground.officeBG_Level == Officelevel)
                        {
                            Texture2D BG = SvScreenManager.instance.content.Load<Texture2D>("Sprite/" + officeBackground.officeBG_Content);
                            spriteBatch.Draw(BG, screenManager.screenSize, Color.White);
                        }
                    }

                    // Preview of the next tool with its price and name; at the top tier there is
                    // no level + 1 entry and nothing is drawn.
                    foreach (var tool in Tools.tool_List)
                    {
                        if (tool.tool_Level == level + 1)
                        {
                            // Office tier 1 uses white text, every other tier black.
                            if (Officelevel == 1)
                            color = new Color(255, 255, 255, 150);
                            else
                            color = new Color(0, 0, 0, 150);
                            spriteBatch.DrawString(Font4, tool.tool_Price + " $", new Vector2(400, 623), color);
                            spriteBatch.Draw(tool.toolSprite, new Vector2(350, 480), null, new Color(200, 200, 200, 200), 0f, new Vector2(250, 362), 0.4f, SpriteEffects.None, 0f);

                            // The name is centred on X 350 by subtracting half its measured width.
                            Vector2 textSize = Font1.MeasureString(tool.tool_Type);

                            spriteBatch.DrawString(Font1, tool.tool_Type, new Vector2((350 - textSize.X / 2), 540), color);
                        }
                    }
                    // Button frames are drawn first and the upgrade icon and text of each are
                    // drawn over them.
                    spriteBatch.Draw(Button, new Vector2(670, 385), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    // The cave button shows the next tier's image at 6% scale with its name and
                    // price.
                    foreach (var caveBackground in CaveBackground.caveBG_List)
                    {
                        if (caveBackground.caveBG_Level == Cavelevel + 1)
                        {
                            Texture2D levelImg = SvScreenManager.instance.content.Load<Texture2D>("Sprite/" + caveBackground.caveBG_Content);
                            spriteBatch.Draw(levelImg, new Vector2(704, 405), null, Color.White, 0f, new Vector2(0, 0), 0.06f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(Font5, "Upgrade Mine To " + caveBackground.caveBG_Type, new Vector2(777, 393), new Color(0, 0, 0, 100));
                            spriteBatch.DrawString(Font5, "Price: " + ConvertToMoneyString(caveBackground.caveBG_Price.ToString()) + " $", new Vector2(780, 418), new Color(0, 0, 0, 100));
                        }
                    }

                    spriteBatch.Draw(Button, new Vector2(670, 480), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    foreach (var officeBackground in OfficeBackground.officeBG_List)
                    {
                        if (officeBackground.officeBG_Level == Officelevel + 1)
                        {

                            Texture2D levelImg = SvScreenManager.instance.content.Load<Texture2D>("Sprite/" + officeBackground.officeBG_Content);
                            spriteBatch.Draw(levelImg, new Vector2(704, 500), null, Color.White, 0f, new Vector2(0, 0), 0.06f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(Font5, "Upgrade Office To " + officeBackground.officeBG_Type, new Vector2(777, 488), new Color(0, 0, 0, 100));
                            spriteBatch.DrawString(Font5, "Price: " + ConvertToMoneyString(officeBackground.officeBG_Price.ToString()) + " $", new Vector2(780, 513), new Color(0, 0, 0, 100));
                        }
                    }

                    spriteBatch.Draw(Button, new Vector2(670, 290), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    spriteBatch.Draw(Button, new Vector2(670, 575), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    foreach (var listBackground in ListBackground.ListBG_List)
                    {
                        if (listBackground.ListBG_Level == Listlevel + 1)
                        {

                            Texture2D nextList = SvScreenManager.instance.content.Load<Texture2D>("Sprite/" + listBackground.ListBG_Content);
                            spriteBatch.Draw(nextList, new Vector2(704, 595), null, Color.White, 0f, new Vector2(0, 0), 0.06f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(Font5, "Upgrade Inventory To " + listBackground.ListBG_Type, new Vector2(777, 583), new Color(0, 0, 0, 100));
                            spriteBatch.DrawString(Font5, "Price: " + ConvertToMoneyString(listBackground.ListBG_Price.ToString()) + " $", new Vector2(780, 608), new Color(0, 0, 0, 100));
                        }
                    }

                    spriteBatch.Draw(Button, new Vector2(670, 290), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);
                    spriteBatch.Draw(Button, new Vector2(670, 290), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    // The worker icon sits on the button drawn at 670, 290.
                    spriteBatch.Draw(WorkerIcon, new Vector2(680, 290), null, Color.White, 0f, new Vector2(0, 0), 0.3f, SpriteEffects.None, 0f);

                    // Example: workerTime 950 and damage 30 give 1 / 0.95 / (410 / 30), about
                    // 0.077 stones per second; with no workers the speed shows 0.
                    double miningSpeed = 1 / (workerTime / 1000) / (410 / damage_value_max);

                    if (workers == 0)
                        miningSpeed = 0;

                    // workerPrice is stored truncated to a whole number so its ToString has no
                    // decimal part for ConvertToMoneyString.
                    workerPrice = (int)workerPrice;

                    spriteBatch.DrawString(Font3, "Worker", new Vector2(777, 295), new Color(0, 0, 0, 100));
                    spriteBatch.DrawString(Font5, "Currently " + string.Format("{0:G2}", miningSpeed) + " Stones/sec", new Vector2(780, 338), new Color(0, 0, 0, 100));
                    spriteBatch.DrawString(Font3, "x" + workers, new Vector2(720, 330), new Color(200, 0, 0, 170));

                    // The price line shows while fewer than 50 workers are hired; otherwise the
                    // Max overlay covers the button.
                    if (workers <= 49)
                        spriteBatch.DrawString(Font5, "Price: " + ConvertToMoneyString(workerPrice.ToString()) + " $", new Vector2(780, 323), new Color(0, 0, 0, 100));
                    else
                        spriteBatch.Draw(ButtonMax, new Vector2(670, 290), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    // Each background button gets the Max overlay at tier 3.
                    if (Cavelevel == 3)
                        spriteBatch.Draw(ButtonMax, new Vector2(670, 385), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);
                    if (Officelevel == 3)
                        spriteBatch.Draw(ButtonMax, new Vector2(670, 480), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);
                    if (Listlevel == 3)
                        spriteBatch.Draw(ButtonMax, new Vector2(670, 575), null, Color.White, 0f, new Vector2(0, 0), 1.2f, SpriteEffects.None, 0f);

                    // At level 11 the tool preview area shows the max image.
                    if (level == 11)
                        newImage(axeMax, new Vector2(110, 225), 0.83f);

                    break;

                case "cave":

                    // Cave background of the current tier.
                    foreach (var caveBackground in CaveBackground.caveBG_List)
                    {
                        if (caveBackground.caveBG_Level == Cavelevel)
                        {
                            Texture2D BG = SvScreenManager.instance.content.Load<Texture2D>("Sprite/" + caveBackground.caveBG_Content);
                            spriteBatch.Draw(BG, screenManager.screenSize, Color.White);
                        }
                    }

                    // The beam uses origin 475, 362 and the tool 250, 362 with the same position
                    // and rotation, so the beam turns with the tool.
                    foreach (var tool in Tools.tool_List)
                    {
                        if (tool.tool_Level == level)
                        {
                            if (laserCheck)
                            {
                                spriteBatch.Draw(laserBeam, tool_position, null, Color.White, tool_rotation, new Vector2(475, 362), 0.6f, SpriteEffects.None, 0f);
                            }
                            spriteBatch.Draw(tool.toolSprite, tool_position, null, Color.White, tool_rotation, new Vector2(250, 362), 0.6f, SpriteEffects.None, 0f);
                        }
                    }

                    // Bar frame, fill and shine are drawn in that order so the shine covers the
                    // fill.
                    spriteBatch.Draw(Loadingbar, new Vector2(82, 577), null, Color.White, 0f, new Vector2(0, 0), 0.51f, SpriteEffects.None, 0f);
                    // The fill width is the bar length, and its colour is read from loadingColors
                    // at that length, so the loadingColor texture must be at least 411 texels
                    // wide.
                    DrawRectangle(new Rectangle(100, 600, Dig_Loading, 30), loadingColors[Dig_Loading]);
                    spriteBatch.Draw(Loadingbar_shine, new Vector2(79, 577), null, Color.White, 0f, new Vector2(0, 0), 0.51f, SpriteEffects.None, 0f);

                    break;
                case "stonelist":

                    foreach (var listBackground in ListBackground.ListBG_List)
                    {
                        if (listBackground.ListBG_Level == Listlevel)
                        {
                            Texture2D BG = SvScreenManager.instance.content.Load<Texture2D>("Sprite/" + listBackground.ListBG_Content);
                            spriteBatch.Draw(BG, screenManager.screenSize, Color.White);
                        }
                    }

                    // The stone list shows the balance at the bottom right instead of the top
                    // left.
                    spriteBatch.Draw(money, new Vector2(930, 600), null, Color.White, 0f, new Vector2(0, 0), 0.625f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(Font3, ConvertToMoneyString(pengar.ToString()) + " $", new Vector2(1050, 635), new Color(20, 10, 10, 150));

                    // Row and column follow the list order; fireEffect adds up over locked stones
                    // in this frame.
                    int row = 0;
                    int column = 0;
                    int infoYTexts = 50;
                    float fireEffect = 0.0f;

                    foreach (var sten in Stone.stone_List)
                    {
                        // Cells are 89 pixels; the sprite sits 25 pixels right and 20 pixels below
                        // the cell corner used by the click test in Update.
                        Vector2 stonePos = new Vector2(130 + (column * columnspace), 30 + (row * rowspace));

                        // Black tint draws a stone not yet found as a silhouette; found stones
                        // switch to white and show their real colours.
                        Color textColor = new Color(0, 0, 0);

                        Texture2D rareTagType;

                        // Rarity tag by stone_Chance: for example 750 is at least 500 but below
                        // 1000, so it gets the purple tag; both lowest bands use grey.
                        if (sten.stone_Chance >= 100000)
                            rareTagType = RareTagType_UltraRare;
                        else if (sten.stone_Chance >= 10000)
                            rareTagType = RareTagType_Gold;
                        else if (sten.stone_Chance >= 1000)
                            rareTagType = RareTagType_Red;
                        else if (sten.stone_Chance >= 500)
                            rareTagType = RareTagType_Purple;
                        else if (sten.stone_Chance >= 170)
                            rareTagType = RareTagType_Blue;
                        else if (sten.stone_Chance >= 50)
                            rareTagType = RareTagType_Grey;
                        else
                            rareTagType = RareTagType_Grey;

                        // Locked stones above the current level get a black cover whose rotation
                        // grows by 0.5 per locked stone, so covers on one screen are turned
                        // differently.
                        if (sten.stone_Level > level)
                        {
                            fireEffect += 0.5f;

                            spriteBatch.Draw(textureLevel, new Vector2(stonePos.X + 25, stonePos.Y + 25), null, Color.Black, fireEffect, new Vector2(125, 125), 0.2f, SpriteEffects.None, 0f);
                        }

                        // List tier 1 uses white text, every other tier black.
                        if (Listlevel == 1)
                            color = new Color(255, 255, 255, 150);
                        else
                            color = new Color(0, 0, 0, 150);

                        // Found stones show their name and count centred 25 pixels right of the
                        // cell corner.
                        if (sten.stone_Found)
                        {
                            textColor = new Color(255, 255, 255);

                            Vector2 textSize = Font2.MeasureString(sten.stone_Type);

                            spriteBatch.DrawString(Font2, sten.stone_Type, new Vector2(stonePos.X - textSize.X / 2 + 25, stonePos.Y + infoYTexts), color);

                            countStr = sten.stone_Count + "";
                            textSize = Font2.MeasureString(countStr);

                            spriteBatch.DrawString(Font2, countStr, new Vector2(stonePos.X - textSize.X / 2 + 25, stonePos.Y + infoYTexts + 20), color);

                        }

                        // The animation frame is picked from the millisecond part of the total
                        // game time.
                        spriteBatch.Draw(sten.stone_Animation.GetTexture(gameTime.TotalGameTime.Milliseconds), stonePos, null, textColor, 0f, new Vector2(0, 0), 0.2f, SpriteEffects.None, 0f);

                        // The rarity tag is shown in the grid only for stones not yet found.
                        if (!sten.stone_Found)
                        {
                            spriteBatch.Draw(rareTagType, new Vector2(stonePos.X + 10 + 35, stonePos.Y), null, Color.White, 0f, new Vector2(0, 0), 0.1f, SpriteEffects.None, 0f);
                        }

                        if (sten.stone_Select)
                        {
                            spriteBatch.Draw(textureSelect, new Vector2(stonePos.X - 23, stonePos.Y - 10), null, Color.White, 0f, new Vector2(0, 0), 0.8f, SpriteEffects.None, 0f);

                        }

                        // After nine cells the layout wraps to the next row, matching the 9-column
                        // hit test.
                        column++;
                        if (column > 8)
                        {
                            column = 0;
                            row++;
                        }

                        // The info panel is drawn for the stone with stone_Info set, at a fixed
                        // place, using the fireEffect reached so far in the loop.
                        if (sten.stone_Info)
                        {
                            if (sten.stone_Level > level)
                            {
                                spriteBatch.Draw(textureLevel, new Vector2(1095, 275), null, Color.Black, fireEffect, new Vector2(125, 125), 0.8f, SpriteEffects.None, 0f);
                            }

                            spriteBatch.Draw(sten.stone_Animation.GetTexture(gameTime.TotalGameTime.Milliseconds), new Vector2(970, 150), null, textColor, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(rareTagType, new Vector2(1145, 150), null, Color.White, 0f, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0f);

                            if (sten.stone_Found)
                            {
                                {
                                    Vector2 textSize = Font1.MeasureString(sten.stone_Type);

                                    spriteBatch.DrawString(Font1, sten.stone_Type, new Vector2(970 - textSize.X / 2 + 125, 300 + (infoYTexts + 20)), color);
                                }
                                {
                                    // A zero or negative chance is shown as a dash.
                                    if (sten.stone_Chance > 0)
                                    { countStr = "Dropchance: 1/" + sten.stone_Chance; }
                                    else
                                    { countStr = "Dropchance: -"; }

                                    Vector2 textSize = Font4.MeasureString(countStr);

                                    spriteBatch.DrawString(Font4, countStr, new Vector2(970 - textSize.X / 2 + 125, 350 + (infoYTexts + 20)), color);

                                    textSize = Font6.MeasureString(sten.stone_InfoText);

                                    spriteBatch.DrawString(Font6, sten.stone_InfoText, new Vector2(970 - textSize.X / 2 + 125, 385 + (infoYTexts + 20)), color);

                                    //Count

                                    countStr = "Count: " + (sten.stone_Count);

                                    textSize = Font4.MeasureString(countStr);

                                    spriteBatch.DrawString(Font4, countStr, new Vector2(970 - textSize.X / 2 + 125, 410 + (infoYTexts + 20)), color);

                                    // Casting the count to long makes the multiplication 64-bit,
                                    // so large counts times price do not wrap.
                                    countStr = "Earnings: " + ConvertToMoneyString(((long)sten.stone_Count * sten.stone_Price).ToString()) + " $";

                                    textSize = Font4.MeasureString(countStr);

                                    spriteBatch.DrawString(Font4, countStr, new Vector2(970 - textSize.X / 2 + 125, 440 + (infoYTexts + 20)), color);


                                    countStr = ConvertToMoneyString(sten.stone_Price.ToString()) + " $ per each";

                                    textSize = Font4.MeasureString(countStr);

                                    spriteBatch.DrawString(Font4, countStr, new Vector2(970 - textSize.X / 2 + 125, 470 + (infoYTexts + 20)), color);
                                }
                            }
                            else
                            {
                                {
                                    // Stones not yet found show "Classified" in place of every
                                    // field except the drop chance.
                                    Vector2 textSize = Font1.MeasureString("Classified");
                                    spriteBatch.DrawString(Font1, "Classified", new Vector2(970 - textSize.X / 2 + 125, 300 + (infoYTexts + 20)), Color.Black);
                                }
                                {
                                    if (sten.stone_Chance > 0)
                                    { countStr = "Dropchance: 1/" + sten.stone_Chance; }
                                    else
                                    { countStr = "Dropchance: -"; }

                                    Vector2 textSize = Font4.MeasureString(countStr);

                                    spriteBatch.DrawString(Font4, countStr, new Vector2(970 - textSize.X / 2 + 125, 350 + (infoYTexts + 20)), Color.Black);

                                    textSize = Font6.MeasureString("Classified");

                                    spriteBatch.DrawString(Font6, "Classified", new Vector2(970 - textSize.X / 2 + 125, 385 + (infoYTexts + 20)), Color.Black);

                                    //Count

                                    textSize = Font4.MeasureString("Classified");

                                    spriteBatch.DrawString(Font4, "Classified", new Vector2(970 - textSize.X / 2 + 125, 410 + (infoYTexts + 20)), Color.Black);

                                    textSize = Font4.MeasureString("Classified");

                                    spriteBatch.DrawString(Font4, "Classified", new Vector2(970 - textSize.X / 2 + 125, 440 + (infoYTexts + 20)), Color.Black);

                                    textSize = Font4.MeasureString("Classified");

                                    spriteBatch.DrawString(Font4, "Classified", new Vector2(970 - textSize.X / 2 + 125, 470 + (infoYTexts + 20)), Color.Black);
                                }
                            }
                        }
                    }
                    break;
            }

            // Belt, scanner, loot, particles, balance and popup appear in the office and cave
            // views.
            if (gameState != "stonelist")
            {
                // Back halves of the holes and the lower scanner go first so loot on the belt
                // appears inside them.
                newImage(hole_Right_Top, new Vector2(1080, 60), 0.4f); //Conv Belt
                newImage(scanner_Bottom, new Vector2(350, 5), 0.4f);
                newImage(hole_Left_Bottom, new Vector2(0, 60), 0.4f); //Conv Belt


                // Each belt layer is drawn twice one texture width apart, with the scroll offset
                // as origin, so one copy fills the gap the other leaves.
                spriteBatch.Draw(band_bak, new Vector2(0, 80), null, Color.White, 0.0f, rullband2Pos, 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(band_bak, new Vector2(0, 80), null, Color.White, 0.0f, new Vector2(rullband2Pos.X + band_bak.Width, rullband2Pos.Y), 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(wheels, new Vector2(0, 80), null, Color.White, 0.0f, new Vector2(0, 0), 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(band_fram, new Vector2(0, 80), null, Color.White, 0.0f, rullbandPos, 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(band_fram, new Vector2(0, 80), null, Color.White, 0.0f, new Vector2(rullbandPos.X - band_fram.Width, rullbandPos.Y), 1, SpriteEffects.None, 1f);
               
               // Loot is drawn between the back and front holes and scanner parts.
               foreach (var loot in loots)
                    loot.Draw(spriteBatch, gameTime.TotalGameTime.Milliseconds);

                // Front halves of the holes and the scanner top cover the loot at the belt ends.
                newImage(hole_Left_Top, new Vector2(0, 60), 0.4f); //Conv Belt
                newImage(hole_Right_Bottom, new Vector2(1080, 60), 0.4f); //Conv Belt
                newImage(scanner_Top, new Vector2(350, 5), 0.4f); //Green Laser Top

                spriteBatch.Draw(money, new Vector2(10, 5), null, Color.White, 0f, new Vector2(0, 0), 0.625f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(Font3, ConvertToMoneyString(pengar.ToString()) + " $", new Vector2(130, 40), new Color(20, 10, 10, 150));

                foreach (var particle in particles)
                    particle.Draw(spriteBatch);

                // The popup shows the last paid amount and stone name centred on X 600 until its
                // timer runs out.
                if (pengarTid > 0)
                {
                    countStr = "+" + ConvertToMoneyString(pengarSten.ToString()) + " $";
                    Vector2 textSize = Font3.MeasureString(countStr);
                    spriteBatch.DrawString(Font3, countStr, new Vector2(600 - (textSize.X / 2), 20), new Color(0, 0, 0, StoneColor));
                    textSize = Font3.MeasureString(pengarStenNamn);
                    spriteBatch.DrawString(Font3, pengarStenNamn, new Vector2(600 - (textSize.X / 2), 50), new Color(0, 0, 0, StoneColor));
                    // The countdown runs in Draw, so it follows drawn frames.
                    pengarTid -= gameTime.ElapsedGameTime.Milliseconds;

                    if (pengarTid < 0)
                    {
                        pengarTid = 0;
                        StoneColor = 100;
                    }
                    // Below 2055 ms left, the alpha drops by 4 every drawn frame; when the timer
                    // runs out it resets to 100.
                    if (pengarTid < 2055)
                    {
                        StoneColor -= 4;
                    }
                }
            }

            // The hint shows only while the cursor sits where Update last anchored it.
            if (curMousePos.X == (buttontutloc.X - 70))
            {
                switch (gameState)
                {
                    case "outside":
                        newImage(BtnA, buttontutloc, 0.8f);
                        // Shifting buttontutloc here also means the equality check fails next
                        // frame unless Update anchors the hint again.
                        buttontutloc.X -= 80;
                        buttontutloc.Y += 70;
                        spriteBatch.DrawString(Font4, "Press To Upgrade", buttontutloc, new Color(200, 0, 0, 100));
                        break;
                    case "stonelist":
                        newImage(BtnA, buttontutloc, 0.8f);
                        newImage(BtnB, new Vector2(buttontutloc.X + 50, buttontutloc.Y), 0.8f);
                        break;

                }
            }

            // The tab strip image of the current view is drawn flush with the right edge.
            switch (gameState)
            {
                case "outside":
                    spriteBatch.Draw(tabs_Office, new Rectangle(screenManager.screenSize.Width - tabs_Office.Width, 0, tabs_Office.Width, tabs_Office.Height), Color.White);

                    break;
                case "cave":
                    spriteBatch.Draw(tabs_Mine, new Rectangle(screenManager.screenSize.Width - tabs_Mine.Width, 0, tabs_Mine.Width, tabs_Mine.Height), Color.White);

                    // The cave view shows the X button and the dig prompt.
                    newImage(BtnX, new Vector2(780, 635), 1.2f);
                    spriteBatch.DrawString(Font3, "Tap        to dig", new Vector2(710, 650), Color.Gray);
                    break;

                case "stonelist":
                    newImage(BtnA, new Vector2(235, 637), 0.8f);
                    newImage(BtnB, new Vector2(605, 637), 0.8f);
                    // In the list view the anchor is shifted on every frame, so a hint there also
                    // needs a fresh anchor from Update each frame.
                    buttontutloc.X -= 80;
                    buttontutloc.Y += 70;
                    spriteBatch.DrawString(Font3, "Press       for info", new Vector2(130, 642), color);
                    spriteBatch.DrawString(Font3, "Press       to hide on belt", new Vector2(500, 642), color);
                    spriteBatch.Draw(tabs_List, new Rectangle(screenManager.screenSize.Width - tabs_List.Width, 0, tabs_List.Width, tabs_List.Height), Color.White);
                    break;
            }

            // The saving badge fades in and out over SAVE_ANIM_TIME: at 3000 ms left alpha is 0,
            // at 1500 it is 1, at 750 it is 0.5.
            if (savingAnimation > 0)
            {
                float alpha = MathHelper.Clamp(1 - Math.Abs(SAVE_ANIM_TIME / 2 - savingAnimation) / (SAVE_ANIM_TIME / 2f), 0.0f, 1.0f);
                spriteBatch.Draw(savingTexture, new Rectangle(25, screenManager.screenSize.Height - 25 - savingTexture.Height, savingTexture.Width, savingTexture.Height),
                    savingTexture.Bounds, Color.White * alpha);
                savingAnimation -= gameTime.ElapsedGameTime.Milliseconds;
            }

            //tab
            newImage(BtnA, tabPosition, 0.8f);

            //mouse
            spriteBatch.Draw(MouseIMG, curMousePos, null, Color.White, 0f, new Vector2(0, 0), 0.3f, SpriteEffects.None, 1f);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        //--------------------------------------------------------------------
        private void AddMoney(long pengarStenTemp, string pengarStenNamnTemp, bool showPengar)
        {
            // Zero or negative amounts change nothing, which covers both the non-filtered result
            // of LoadLoot and loot that pays nothing this frame.
            if (pengarStenTemp > 0)
            {
                pengar += pengarStenTemp;

                // Only belt loot gets the sound, the dollar burst and the popup; filtered loot is
                // credited silently.
                if (showPengar)
                {
                    SvSoundPlayList.PlaySoundEffektPlayList("cash", SvScreenManager.instance.gameOptions.volumeSoundEffect, 0);
                    // bubbla
                    lock (SvScreenManager.instance.lockGDILoadContent)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            // Five dollar particles start at the balance counter; past 100 entries
                            // the oldest is removed, under the same lock used for content loads.
                            particles.Add(new Particle(dollars, new Vector2(120, 30), 240));
                            if (particles.Count() > 100)
                                particles.RemoveAt(0);
                        }
                    }

                    pengarSten = pengarStenTemp;
                    pengarStenNamn = pengarStenNamnTemp;
                    // The popup lasts 4500 ms at full alpha before fading.
                    pengarTid = 4500;
                    StoneColor = 100;
                }
            }
        }
        //--------------------------------------------------------------------
        public void newImage(Texture2D Image, Vector2 ImgPosition, float scale)
        {
            // Draws at the given spot with top-left origin, no rotation and no tint.
            spriteBatch.Draw(Image, ImgPosition, null, Color.White, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0f);
        }

        //--------------------------------------------------------------------
        public void SaveGameState(bool forceNewDeviceSelect)
        {
            // Serialises progress into a memory stream and hands it to the file store;
            // LoadGameState reads the same fields in the same order and types, so both must change
            // together.
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
                binaryWriter.Write(gameState);
                binaryWriter.Write(pengarStenNamn);
                binaryWriter.Write(LaserColor);
                binaryWriter.Write(Dig_Loading);
                binaryWriter.Write(loadingstop);
                binaryWriter.Write(hitdamage);
                binaryWriter.Write(hitdamagestop);
                binaryWriter.Write(level);
                binaryWriter.Write(pengar);
                binaryWriter.Write(pengarSten);
                // columnspace and rowspace are written to keep the layout; LoadGameState reads and
                // discards them.
                binaryWriter.Write(columnspace);
                binaryWriter.Write(rowspace);
                binaryWriter.Write(animationFrame);
                binaryWriter.Write(StoneColor);
                binaryWriter.Write(workerInstance);
                binaryWriter.Write(workerTime);
                binaryWriter.Write(workerPrice);
                binaryWriter.Write(workers);
                binaryWriter.Write(Cavelevel);
                binaryWriter.Write(Officelevel);
                binaryWriter.Write(Listlevel);
                binaryWriter.Write(damage_value_max);
                binaryWriter.Write(damage_value_min);
                binaryWriter.Write(tool_rotation);
                binaryWriter.Write(movement);
                binaryWriter.Write(pengarTid);
                binaryWriter.Write(direction);
                binaryWriter.Write(dig);
                binaryWriter.Write(laserCheck);
                binaryWriter.Write(worker);
                binaryWriter.Write(digfinished);


                // Three values per stone in list order, so loading needs the same stone list in
                // the same order.
                foreach (var sten in Stone.stone_List)
                {
                    binaryWriter.Write(sten.stone_Select);
                    binaryWriter.Write(sten.stone_Count);
                    binaryWriter.Write(sten.stone_Found);
                }

                // Replacing fileStoreWork with a write job means Update no longer waits on it;
                // FileSaving_Event starts the saving badge.
                fileStoreWork = new SvFileStoreWork(STORAGE_WORK.WRITE, "GameState", memoryStream, FileSaving_Event);
                // saveGameStateActive is set only when the file store accepts the work.
                if (SvGameFileStore.StartStreamWorkToFile(fileStoreWork, forceNewDeviceSelect))
                    saveGameStateActive = true;
            }
            catch (Exception e)
            {
            }
        }

        //--------------------------------------------------------------------
        public void LoadGameState(SvFileStoreWork fileStoreWork)
        {
            // set some default values
            gameState = "outside";
            // Resets everything first, so an empty stream gives a new game and a read that fails
            // partway keeps the values read so far with defaults for the rest.
            pengarStenNamn = "";
            LaserColor = "";
            Dig_Loading = 0;
            loadingstop = 0;
            hitdamage = 0;
            hitdamagestop = 0;
            level = 0;
            pengar = 0;
            pengarSten = 0;
            animationFrame = 1;
            StoneColor = 100;
            workerInstance = 0;
            workerTime = 1000;
            workerPrice = 100;
            workers = 0;
            Cavelevel = 0;
            Officelevel = 0;
            Listlevel = 0;
            damage_value_max = 30;
            damage_value_min = 0;
            tool_rotation = 0;
            movement = 0.01f;
            pengarTid = 0;
            direction = false;
            dig = false;
            laserCheck = false;
            worker = false;
            digfinished = false;

            // Stone progress is cleared as well, since it lives on the shared stone list.
            foreach (var sten in Stone.stone_List)
            {
                sten.stone_Select = false;
                sten.stone_Count = 0;
                sten.stone_Found = false;
            }

            try
            {
                // An empty stream, such as when there is no save, skips reading and leaves the
                // defaults.
                if (fileStoreWork.memoryStream.Length > 0)
                {
                    BinaryReader binaryReader = new BinaryReader(fileStoreWork.memoryStream);
                    gameState = binaryReader.ReadString();
                    pengarStenNamn = binaryReader.ReadString();
                    LaserColor = binaryReader.ReadString();
                    Dig_Loading = binaryReader.ReadInt32();
                    loadingstop = binaryReader.ReadInt32();
                    hitdamage = binaryReader.ReadInt32();
                    hitdamagestop = binaryReader.ReadInt32();
                    level = binaryReader.ReadInt32();
                    pengar = binaryReader.ReadInt64();
                    pengarSten = binaryReader.ReadInt64();
                    // The saved grid spacing is read only to stay in step with the stream.
                    binaryReader.ReadInt32(); // columnspace
                    binaryReader.ReadInt32(); // rowspace
                    animationFrame = binaryReader.ReadInt32();
                    StoneColor = binaryReader.ReadInt32();
                    workerInstance = binaryReader.ReadInt32();
                    workerTime = binaryReader.ReadDouble();
                    workerPrice = binaryReader.ReadDouble();
                    workers = binaryReader.ReadInt32();
                    Cavelevel = binaryReader.ReadInt32();
                    Officelevel = binaryReader.ReadInt32();
                    Listlevel = binaryReader.ReadInt32();
                    damage_value_max = binaryReader.ReadDouble();
                    damage_value_min = binaryReader.ReadDouble();
                    tool_rotation = binaryReader.ReadSingle();
                    movement = binaryReader.ReadSingle();
                    pengarTid = binaryReader.ReadSingle();
                    direction = binaryReader.ReadBoolean();
                    dig = binaryReader.ReadBoolean();
                    laserCheck = binaryReader.ReadBoolean();
                    worker = binaryReader.ReadBoolean();
                    digfinished = binaryReader.ReadBoolean();

                    // Stone fields are read back in the list order they were written in.
                    foreach (var sten in Stone.stone_List)
                    {
                        sten.stone_Select = binaryReader.ReadBoolean();
                        sten.stone_Count = binaryReader.ReadInt32();
                        sten.stone_Found = binaryReader.ReadBoolean();
                    }
                }
            }
            catch (Exception e)
            {
            }
            // Marks the job as handled so Update stops calling this method.
            fileStoreWork.typeOfWork = STORAGE_WORK.NONE;
        }

        //--------------------------------------------------------------------
        public static void StartLoadingGameState()
        {
            try
            {
                // Starts an asynchronous read into an empty stream with no callback; Update waits
                // until workDone and then passes the job to LoadGameState.
                fileStoreWork = new SvFileStoreWork(STORAGE_WORK.READ, "GameState", new MemoryStream(), null);
                SvGameFileStore.StartStreamWorkToFile(fileStoreWork, false);
            }
            catch (Exception e)
            {
            }
        }
        //--------------------------------------------------------------------
        private void FileSaving_Event()
        {
            // Called when a write finishes and starts the 3000 ms saving badge.
            savingAnimation = SAVE_ANIM_TIME;
        }

        /// <summary>
        /// Convert a string into a money string with commas in the right places.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string ConvertToMoneyString(string value)
        {
            // Groups digits in threes from the right: "1234567" becomes ",567", then ",234,567",
            // then "1,234,567"; strings of three or fewer characters come back unchanged.
            string number = "";
            while (value.Length > 3)
            {
                number = "," + value.Substring(value.Length - 3) + number;
                value = value.Substring(0, value.Length - 3);
            }
            number = (value + number);
            return number;
        }


        /// <summary>
        /// Loads fonts, textures, stones and tools; contentLoadingDone turns true once everything
        /// is loaded.
        /// </summary>
        public static void LoadSharedContent()
        {
            // contentLoadingDone is cleared first so callers see false until the work below
            // finishes.
            GamePlayScreen.contentLoadingDone = false;

            // MonoGame DesktopGL makes textures on the main thread only: a loader thread would
            // wait for it while holding lockGDILoadContent, which the main thread waits for.
            LoadSharedContentWork();
        }

        //------------------------------------------------------------------
        private static void LoadSharedContentWork()
        {
            Thread.CurrentThread.SetProcessorAffinity(4);

            // All shared assets go through the screen manager's content manager, which caches them
            // for later loads by the same path.
            ContentManager workerContent = SvScreenManager.instance.content;
            // SpriteFonts
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                // Fonts and textures are loaded under lockGDILoadContent, the same lock Laser and
                // AddMoney take.
                Font1 = workerContent.Load<SpriteFont>("SpriteFont1");
                Font2 = workerContent.Load<SpriteFont>("SpriteFont2");
                Font3 = workerContent.Load<SpriteFont>("SpriteFont3");
                Font4 = workerContent.Load<SpriteFont>("SpriteFont4");
                Font5 = workerContent.Load<SpriteFont>("SpriteFont5");
                Font6 = workerContent.Load<SpriteFont>("SpriteFont6");
            }
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                // Textures
                MouseIMG = workerContent.Load<Texture2D>("Sprite/Mouse");
                // The dig bar frame and shine textures used by the cave view.
                Loadingbar = workerContent.Load<Texture2D>("Sprite/Loading_bar");
                Loadingbar_shine = workerContent.Load<Texture2D>("Sprite/Loading_bar_shine");
                checker = workerContent.Load<Texture2D>("Sprite/checker");
                wheels = workerContent.Load<Texture2D>("Sprite/hjul");
                band_bak = workerContent.Load<Texture2D>("Sprite/rullband_bak");
                band_fram = workerContent.Load<Texture2D>("Sprite/rullband_fram");
                money = workerContent.Load<Texture2D>("Sprite/CashCount");
                tabs_List = workerContent.Load<Texture2D>("Sprite/tabs_List");
                tabs_Office = workerContent.Load<Texture2D>("Sprite/tabs_Office");
                tabs_Mine = workerContent.Load<Texture2D>("Sprite/tabs_Mine");
                // Red frame 1 stands in until Laser loads frames of the current tool's colour.
                laserBeam = workerContent.Load<Texture2D>("Sprite/Animations/Laser/Red/1");  // startup
                // Must be loaded before LoadContent, which copies its colours into loadingColors.
                loadingColor = workerContent.Load<Texture2D>("Sprite/Other/loadingColor");
                Button = workerContent.Load<Texture2D>("Sprite/Other/Buttons/Button");
                ButtonMax = workerContent.Load<Texture2D>("Sprite/Other/Buttons/ButtonMax");
                WorkerIcon = workerContent.Load<Texture2D>("Sprite/Other/Worker");
                BtnA = workerContent.Load<Texture2D>("Sprite/Buttons/A");
                BtnB = workerContent.Load<Texture2D>("Sprite/Buttons/B");
                BtnX = workerContent.Load<Texture2D>("Sprite/Buttons/X");
                BtnLMB = workerContent.Load<Texture2D>("Sprite/Buttons/LMB");
                BtnRMB = workerContent.Load<Texture2D>("Sprite/Buttons/RMB");
                saBG = workerContent.Load<Texture2D>("Misc/MenuBackground");
                dollars = workerContent.Load<Texture2D>("Sprite/Other/dollar");
                stoneFragment = workerContent.Load<Texture2D>("Sprite/Stones/stone");
                hole_Left_Top = workerContent.Load<Texture2D>("Sprite/Other/Hole_Left_Top");
                hole_Right_Bottom = workerContent.Load<Texture2D>("Sprite/Other/Hole_Right_Bottom");
                scanner_Top = workerContent.Load<Texture2D>("Sprite/Other/scanner_Top");
                hole_Right_Top = workerContent.Load<Texture2D>("Sprite/Other/Hole_Right_Top");
                scanner_Bottom = workerContent.Load<Texture2D>("Sprite/Other/scanner_Bottom");
                hole_Left_Bottom = workerContent.Load<Texture2D>("Sprite/Other/Hole_Left_Bottom");
                axeMax = workerContent.Load<Texture2D>("Sprite/Other/Buttons/AxeMax");
                RareTagType_UltraRare = workerContent.Load<Texture2D>("Sprite/Other/RareTag/RareTag_UltraRare");
                RareTagType_Gold = workerContent.Load<Texture2D>("Sprite/Other/RareTag/RareTag_Gold");
                RareTagType_Red = workerContent.Load<Texture2D>("Sprite/Other/RareTag/RareTag_Red");
                RareTagType_Purple = workerContent.Load<Texture2D>("Sprite/Other/RareTag/RareTag_Purple");
                RareTagType_Blue = workerContent.Load<Texture2D>("Sprite/Other/RareTag/RareTag_Blue");
                RareTagType_Grey = workerContent.Load<Texture2D>("Sprite/Other/RareTag/RareTag_Grey");
                textureSelect = workerContent.Load<Texture2D>("Sprite/Other/filteraway");
                textureLevel = workerContent.Load<Texture2D>("Sprite/Other/listCover");
                savingTexture = workerContent.Load<Texture2D>("Misc/Saving");
            }

            // Stone list, tool list and loot content are built after the textures; Update,
            // DrawGameScreen and the save code all iterate these lists.
            Stone.CreateStoneList(workerContent);
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                // The tool list is built inside the lock and the stone list and loot content
                // outside it.
                Tools.CreateToolList(workerContent);
            }
            Loot.LoadLootContent(workerContent);

            // Set last, so it turns true only after every step above has returned.
            GamePlayScreen.contentLoadingDone = true;
        }
        //------------------------------------------------------------------
    }
}
