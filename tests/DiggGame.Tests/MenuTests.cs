/*
 * Drives the main menu of the shared game with real keys. The tests cover the startup screens and
 * title music, wrap-around focus, submenus and the pages they open, and the sign-in request of
 * Unlock Full Game. They also cover the saved screen area and volumes, the reset of out-of-range
 * options, and erasing the saved game. Options are read back through the file store, so each check
 * sees what was written to disk. ExitTests starts a separate game process, since quitting would
 * end the shared game.
 */
using DiggGame;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static DiggGame.Tests.GameFixture;

namespace DiggGame.Tests
{
    [Collection("game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// lockedMenu names the page open over the menu and reads Empty when none is open.
        /// </summary>
        string Locked() => game.Call(() => Field<object>(game.Screens.currentScreen, "lockedMenu").ToString());

        [Fact]
        public void StartShowsSplashTitleAndMenuWithTitleMusic()
        {
            // The wait is up to a minute because this test may run while the splash and title
            // still play. Take(4) checks only the first four screens seen.
            game.WaitFor(() => game.Current<SvMenuScreen>() != null || game.Current<GamePlayScreen>() != null, "the main menu", 60);
            Assert.Equal(new[] { "SvEmptyStartScreen", "SvSplashScreen", "SvTitleScreen", "SvMenuScreen" }, game.ScreensSeen.Take(4));
            Assert.Equal("title_bkg", game.TitleMusic);
        }

        [Fact]
        public void MenuWrapsSelectsGoesBackAndOpensExit()
        {
            game.ToMainMenu();
            List<string> entries = game.MenuEntries();
            // Moves focus to the first entry. One more Up must then wrap to the last entry, and
            // Down wrap back to 0.
            while (game.Call(() => Field<int>(game.Screens.currentScreen, "selectedMenuIndex")) != 0)
                game.Key("Up");
            game.Key("Up");
            Assert.Equal(entries.Count - 1, game.Call(() => Field<int>(game.Screens.currentScreen, "selectedMenuIndex")));
            game.Key("Down");
            Assert.Equal(0, game.Call(() => Field<int>(game.Screens.currentScreen, "selectedMenuIndex")));

            game.Select("Options");
            Assert.Equal("Screen Area", game.MenuEntries()[0]);
            game.Key("b");
            Assert.Equal(entries, game.MenuEntries());

            // Escape at the top must open the Exit page, and b must close it without quitting.
            game.Key("Escape");
            Assert.Equal("Exit", Locked());
            game.Key("b");
            Assert.Equal("Empty", Locked());
        }

        [Fact]
        public void CreditsAndInstructionsOpenAndGoBack()
        {
            foreach (string page in new[] { "Credits", "Instructions" })
            {
                game.ToMainMenu();
                game.Select(page);
                Assert.Equal(page, Locked());
                game.Key("b");
                Assert.Equal("Empty", Locked());
            }
        }

        [Fact]
        public void UnlockFullGameAsksForSignInAndStaysInTrial()
        {
            game.ToMainMenu();
            int asked = Guide.SignInRequests;
            game.Select("Unlock Full Game");
            // The Guide counts ShowSignIn calls. One more request, trial mode unchanged and the
            // entry still first show that nothing was unlocked.
            Assert.Equal(asked + 1, Guide.SignInRequests);
            Assert.True(Guide.IsTrialMode);
            Assert.Equal("Unlock Full Game", game.MenuEntries()[0]);
        }

        SvGameOptions ReadOptions()
        {
            // The load starts on the game thread and the test thread waits for the worker. The
            // result is then parsed on the game thread again.
            SvFileStoreWork work = game.Call(() => SvGameFileStore.StartLoadGameOptionsFromFile());
            Assert.True(SpinWait.SpinUntil(() => work.workDone, 10000));
            return game.Call(() => SvGameFileStore.LoadGameOptionsFromStreamWork(work));
        }

        [Fact]
        public void ScreenAreaMovesWithinItsBoundsAndIsSavedWithA()
        {
            game.ToMainMenu();
            game.Select("Options");
            game.Select("Screen Area");
            Assert.Equal("ScreenSafeArea", Locked());
            // Holding Down for 200 frames must push X to its upper bound of 128, and holding Up to
            // 0. A 20-frame hold must land strictly between them.
            game.KeyHeld("Down", 200);
            Assert.Equal(128, game.Call(() => game.Screens.titleSafeArea.X));
            game.KeyHeld("Up", 200);
            Assert.Equal(0, game.Call(() => game.Screens.titleSafeArea.X));
            game.KeyHeld("Down", 20);
            int x = game.Call(() => game.Screens.titleSafeArea.X);
            Assert.InRange(x, 1, 127);
            // Space confirms the area, and the options on disk must hold the same X.
            game.Key("space");
            Assert.Equal(x, ReadOptions().titleSafeAreaX);

            game.Select("Screen Area");
            game.KeyHeld("Up", 200);
            game.Key("space");
            Assert.Equal(0, ReadOptions().titleSafeAreaX);
        }

        [Fact]
        public void AudioVolumesStepWithinZeroToOneAndAreSavedOnLeaving()
        {
            game.ToMainMenu();
            game.Select("Options");
            game.Select("Audio");
            // After Up, six Right presses must cap the background volume at 1. One Left must give
            // 0.95.
            game.Key("Up");
            for (int i = 0; i < 6; i++)
                game.Key("Right");
            Assert.Equal(1f, game.Call(() => game.Screens.gameOptions.volumeSoundBackground));
            game.Key("Left");
            Assert.Equal(0.95f, game.Call(() => game.Screens.gameOptions.volumeSoundBackground), 4);
            game.Key("Down");
            // Twenty-one Left presses must bring the effect volume down to its floor of 0.
            for (int i = 0; i < 21; i++)
                game.Key("Left");
            Assert.Equal(0f, game.Call(() => game.Screens.gameOptions.volumeSoundEffect));
            // Leaving the audio page with b is when the volumes must be written.
            game.Key("b");
            SvGameOptions saved = ReadOptions();
            Assert.Equal(0.95f, saved.volumeSoundBackground, 4);
            Assert.Equal(0f, saved.volumeSoundEffect);
        }

        [Fact]
        public void OutOfRangeOptionsAreResetWhenRead()
        {
            game.ToMainMenu();
            // The values 5000, 1.5 and -0.5 are all out of range. The read must hold 1 for both
            // volumes and the negated current area X.
            SvGameOptions bad = new SvGameOptions(5000) { volumeSoundBackground = 1.5f, volumeSoundEffect = -0.5f };
            game.Call(() => SvGameFileStore.SaveGameOptionsToFile(bad, null));
            SvGameOptions read = ReadOptions();
            Assert.Equal(-game.Call(() => game.Screens.titleSafeArea.X), read.titleSafeAreaX);
            Assert.Equal(1f, read.volumeSoundBackground);
            Assert.Equal(1f, read.volumeSoundEffect);
            // The live options are written back so later tests read valid values.
            game.Call(() => SvGameFileStore.SaveGameOptionsToFile(game.Screens.gameOptions, null));
        }

        [Fact]
        public void ResetSavedGameErasesItAndTheMenuOffersStart()
        {
            game.ToMainMenu();
            // A save must exist first, so a game is started once if the menu still offers Start.
            if (!game.MenuEntries().Contains("Continue"))
            {
                game.Select("Start");
                game.WaitFor(() => game.Current<GamePlayScreen>() != null, "the game screen");
                game.ToMainMenu();
            }
            Assert.Contains("Continue", game.MenuEntries());
            game.Select("Options");
            game.Select("Reset Saved Game");
            Assert.Equal("EraseGame", Locked());
            // Space confirms the erase. Afterwards the entry is gone, b shows Start, and the save
            // file must have zero length.
            game.Key("space");
            game.WaitFor(() => GamePlayScreen.fileStoreWork.workDone, "the erase");
            Assert.DoesNotContain("Reset Saved Game", game.MenuEntries());
            game.Key("b");
            Assert.Contains("Start", game.MenuEntries());
            Assert.Equal(0, new FileInfo(Path.Combine(game.DataFolder, "GeologyBusiness", "GameState")).Length);
        }
    }
}

namespace DiggGame.Tests
{
    public class ExitTests
    {
        [Fact]
        public void EscAtTheTopOpensExitAndSpaceQuits()
        {
            string data = Directory.CreateTempSubdirectory("digg").FullName;
            // A fresh process with its own data folder runs here, so quitting it leaves the shared
            // game running.
            var start = new System.Diagnostics.ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "DiggGame"));
            start.Environment["XDG_DATA_HOME"] = data;
            using var process = System.Diagnostics.Process.Start(start);
            string window = GameFixture.Xdotool("search --sync --pid " + process.Id).Split('\n')[0];
            // Space skips the splash and the title; on the menu Esc opens the Exit page and Space quits.
            for (int i = 0; i < 60 && !process.HasExited; i++)
            {
                foreach (string key in new[] { "Escape", "space" })
                {
                    GameFixture.Xdotool("windowfocus --sync " + window);
                    GameFixture.Xdotool("keydown " + key);
                    Thread.Sleep(100);
                    GameFixture.Xdotool("keyup " + key);
                    Thread.Sleep(400);
                }
            }
            // After up to 60 passes of Escape and Space, the process must exit within ten seconds.
            Assert.True(process.WaitForExit(10000));
        }
    }
}
