/*
 * Plays real sessions on the game screen through the shared fixture. Each test reaches the main
 * menu, starts or continues a game, then drives it with clicks and keys. It reads and sets the
 * screen's private fields on the game thread. The tests cover the start waiting for content,
 * saving on Escape and restoring on Continue, and digging in the mine. They also cover purchases
 * in the office, the stone list, autosave with a field-for-field read back and with damaged files,
 * and closing the file store with writes still queued. State carries over between tests, so each
 * one sets the fields it relies on before it acts.
 */
using System.Collections;
using DiggGame;
using Microsoft.Xna.Framework;
using Xunit;
using static DiggGame.Tests.GameFixture;

namespace DiggGame.Tests
{
    [Collection("game")]
    public class GameScreenTests
    {
        readonly GameFixture game;

        public GameScreenTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Returns once the game screen is current, no fade runs and the store is not still reading
        /// the save.
        /// </summary>
        GamePlayScreen Play()
        {
            game.ToMainMenu();
            SelectStart();
            return InGame();
        }

        /// <summary>Selects the menu's Start entry, which reads Continue once a game is saved.</summary>
        void SelectStart() => game.Select(game.MenuEntries().Contains("Continue") ? "Continue" : "Start");

        GamePlayScreen InGame()
        {
            // Fields are touched only once the store's current work is no longer a READ, so a
            // pending load cannot overwrite what a test sets afterwards.
            game.WaitFor(() => game.Current<GamePlayScreen>() != null && Field<object>(game.Screens, "screenAnimation") == null
                && GamePlayScreen.fileStoreWork.typeOfWork != STORAGE_WORK.READ, "the game screen");
            return game.Current<GamePlayScreen>();
        }

        /// <summary>
        /// Both helpers go through Call, so each read or write runs on the game thread and costs a
        /// frame.
        /// </summary>
        T Get<T>(GamePlayScreen screen, string field) => game.Call(() => Field<T>(screen, field));

        void Set(GamePlayScreen screen, string field, object value) => game.Call(() => SetField(screen, field, value));

        /// <summary>
        /// This is the file the store writes: the GeologyBusiness container folder under the
        /// fixture's data folder, then GameState.
        /// </summary>
        string SavePath => Path.Combine(game.DataFolder, "GeologyBusiness", "GameState");

        [Fact]
        public void StartWaitsForContentThenEscSavesAndContinueRestores()
        {
            game.ToMainMenu();
            // While contentLoadingDone is false, the menu must still be current ten frames after
            // Start. Setting it to true lets the game screen open.
            game.Call(() => GamePlayScreen.contentLoadingDone = false);
            SelectStart();
            game.Frames(10);
            Assert.NotNull(game.Current<SvMenuScreen>());
            game.Call(() => GamePlayScreen.contentLoadingDone = true);

            GamePlayScreen screen = InGame();
            // The value read back after Continue must be this one, which shows that Escape saved
            // it.
            Set(screen, "pengar", 4321L);
            game.Key("Escape");
            game.ToMainMenu();
            Assert.Contains("Continue", game.MenuEntries());

            screen = Play();
            Assert.Equal(4321L, Get<long>(screen, "pengar"));
        }

        [Fact]
        public void MineDigsAStoneThatPaysAndTheToolSwingsBackToItsPlace()
        {
            GamePlayScreen screen = Play();
            // A click at (990, 50) must switch gameState to cave.
            game.Click(990, 50);
            Assert.Equal("cave", Get<string>(screen, "gameState"));
            // pengar is zeroed so any later gain comes from a dug stone. There are up to 80
            // clicks, until a loot appears.
            Set(screen, "pengar", 0L);
            for (int i = 0; i < 80 && Get<IList>(screen, "loots").Count == 0; i++)
                game.Click(800, 300);
            Assert.True(Get<IList>(screen, "loots").Count > 0);
            // The pay comes after the loot appears, so the test waits for pengar instead of
            // reading it at once.
            game.WaitFor(() => Field<long>(screen, "pengar") > 0, "the stone's pay");

            // The tool is bought in the office; a click on it in the mine only digs.
            game.Call(() => { Field<IList>(screen, "loots").Clear(); SetField(screen, "worker", false); SetField(screen, "level", 4); SetField(screen, "pengar", 100000L); });
            game.Click(350, 450);
            Assert.Equal(4, Get<int>(screen, "level"));

            // At level 5 a click starts a dig. Once dig is false again, the tool must be back at X
            // 300.
            Set(screen, "level", 5);
            game.Click(800, 300);
            game.WaitFor(() => !Field<bool>(screen, "dig"), "the drill's swing");
            Assert.Equal(300f, Get<Vector2>(screen, "tool_position").X);

            // Drawing the mine's loading bar makes no new texture each frame.
            Func<int> resources = () => Field<List<WeakReference>>(game.Screens.device, "_resources").Count;
            // The device's resource list may grow by at most one over ten frames. That allows one
            // new resource but not one per frame.
            int before = game.Call(resources);
            game.Frames(10);
            Assert.InRange(game.Call(resources), 0, before + 1);
        }

        [Fact]
        public void OfficeUpgradesTheToolHiresWorkersThatDigAndUpgradesBackgroundsOneLevelAtATime()
        {
            GamePlayScreen screen = Play();
            // A click at (1100, 50) opens the office, whose gameState is outside.
            game.Click(1100, 50);
            Assert.Equal("outside", Get<string>(screen, "gameState"));
            game.Call(() =>
            {
                // Every counter the purchases touch starts at zero, so each paid click must show
                // exactly one level.
                foreach (string field in new[] { "workers", "Dig_Loading", "loadingstop", "hitdamage", "hitdamagestop", "Cavelevel", "Officelevel", "Listlevel" })
                    SetField(screen, field, 0);
                SetField(screen, "worker", false);
                // These values make the expected numbers exact: a hire takes workerTime from 1000
                // to 950, which is 0.95 times as much.
                SetField(screen, "workerTime", 1000d);
                SetField(screen, "workerPrice", 100d);
                SetField(screen, "level", 0);
            });
            // The tool at level 0 costs 10 and a worker costs 100 here. Each purchase must leave
            // pengar at exactly 0.
            BuysOnlyWhenPaid(screen, 350, 450, "level", 10);
            BuysOnlyWhenPaid(screen, 800, 320, "workers", 100);
            Assert.Equal(950d, Get<double>(screen, "workerTime"));
            // A hired worker must raise Dig_Loading without any click.
            game.WaitFor(() => Field<int>(screen, "Dig_Loading") > 0, "a worker's dig");

            Set(screen, "pengar", 200L);
            game.Click(800, 320);
            // The second hire is checked through workerTime alone: 950 * 0.95 = 902.5, compared to
            // six decimals.
            Assert.Equal(902.5d, Get<double>(screen, "workerTime"), 6);
            // At 50 workers, even a billion in pengar must buy no more.
            game.Call(() => { SetField(screen, "workers", 50); SetField(screen, "pengar", 1000000000L); });
            game.Click(800, 320);
            Assert.Equal(50, Get<int>(screen, "workers"));

            // Each upgrade is bought once from a large balance, which must drop by exactly 50000.
            // A second click holding just 50000 must leave the level at 1.
            foreach (var (y, level, price) in new[] { (420, "Cavelevel", 50000L), (515, "Officelevel", 50000L), (610, "Listlevel", 50000L) })
            {
                Set(screen, "pengar", 10000000000L);
                game.Click(800, y);
                Assert.Equal(1, Get<int>(screen, level));
                Assert.Equal(10000000000L - price, Get<long>(screen, "pengar"));
                Set(screen, "pengar", price);
                game.Click(800, y);
                Assert.Equal(1, Get<int>(screen, level));
            }
        }

        /// <summary>A click one short of the price buys nothing; at the price it buys one level.</summary>
        void BuysOnlyWhenPaid(GamePlayScreen screen, int x, int y, string field, long price)
        {
            // This checks the boundary: price - 1 buys nothing, then the exact price buys one
            // level and leaves 0.
            Set(screen, "pengar", price - 1);
            game.Click(x, y);
            Assert.Equal(0, Get<int>(screen, field));
            Set(screen, "pengar", price);
            game.Click(x, y);
            Assert.Equal(1, Get<int>(screen, field));
            Assert.Equal(0L, Get<long>(screen, "pengar"));
        }

        [Fact]
        public void InventoryShowsOneStonesInfoAndHiddenStonesPayAtOnce()
        {
            GamePlayScreen screen = Play();
            // A click at (1200, 50) opens the stone list. Left clicks at x 150 and 240 show the
            // first and second stones' info, and only one shows at a time.
            game.Click(1200, 50);
            Assert.Equal("stonelist", Get<string>(screen, "gameState"));
            game.Click(150, 50);
            Assert.True(Stone.stone_List[0].stone_Info);
            game.Click(240, 50);
            Assert.True(Stone.stone_List[1].stone_Info);
            Assert.False(Stone.stone_List[0].stone_Info);
            // Button 3 is the right button; the click must leave the second stone selected.
            game.Click(240, 50, 3);
            Assert.True(Stone.stone_List[1].stone_Select);

            game.Call(() =>
            {
                int riding = Field<IList>(screen, "loots").Count;
                Stone.stone_List.ForEach(s => s.stone_Select = true);
                string name = "";
                long paid = screen.LoadLoot(ref name);
                Stone.stone_List.ForEach(s => s.stone_Select = false);
                Assert.True(paid > 0);
                Assert.Equal(Stone.stone_List.Single(s => s.stone_Type == name).stone_Price, paid);
                Assert.Equal(riding, Field<IList>(screen, "loots").Count);
            });
        }

        [Fact]
        public void AutosaveAfterAMinuteAndTheSaveReadsBackFieldForField()
        {
            GamePlayScreen screen = Play();
            // The tool's damage follows the level from the next frame on.
            Set(screen, "level", 3);
            game.Call(() =>
            {
                SetField(screen, "pengar", 987654L);
                SetField(screen, "workers", 7);
                SetField(screen, "workerTime", 777.5);
                SetField(screen, "Officelevel", 2);
                SetField(screen, "gameState", "stonelist");
                Stone.stone_List[5].stone_Count = 11;
                // Nothing that is saved moves while the save waits for its frame.
                foreach (string field in new[] { "Dig_Loading", "loadingstop", "hitdamage", "hitdamagestop" })
                    SetField(screen, field, 0);
                foreach (string field in new[] { "worker", "dig" })
                    SetField(screen, field, false);
                SetField(screen, "pengarTid", 0f);
                Field<IList>(screen, "loots").Clear();
                // 60 * 1000 is one minute in milliseconds, which must make the autosave due.
                SetField(screen, "timeToAutoSave", 60 * 1000);
            });
            // The save is finished when the store's current work is a WRITE with workDone set.
            game.WaitFor(() => GamePlayScreen.fileStoreWork.typeOfWork == STORAGE_WORK.WRITE && GamePlayScreen.fileStoreWork.workDone, "the autosave");

            // A fresh screen is filled from the file. Each listed field is compared with the live
            // screen's through object Equals, so the boxed types must match too.
            GamePlayScreen copy = new GamePlayScreen();
            game.Call(() => Read(copy));
            string[] fields = { "gameState", "pengarStenNamn", "LaserColor", "Dig_Loading", "loadingstop", "hitdamage", "hitdamagestop", "level", "pengar", "pengarSten",
                "animationFrame", "StoneColor", "workerInstance", "workerTime", "workerPrice", "workers", "Cavelevel", "Officelevel", "Listlevel", "damage_value_max",
                "damage_value_min", "tool_rotation", "movement", "pengarTid", "direction", "dig", "laserCheck", "worker", "digfinished" };
            foreach (string field in fields)
                Assert.True(Equals(Get<object>(screen, field), Field<object>(copy, field)), field);
            Assert.Equal(987654L, Field<long>(copy, "pengar"));
            Assert.Equal(11, Stone.stone_List[5].stone_Count);

            // A truncated file and one whose checksum fails both read as a fresh game.
            byte[] file = File.ReadAllBytes(SavePath);
            // The first copy keeps 7 bytes plus the int stored in the file's first four bytes. The
            // second adds one to the byte at index 20. Both must read as pengar 0 and gameState
            // outside.
            foreach (byte[] broken in new[] { file[..(7 + BitConverter.ToInt32(file, 0))], file.Select((b, i) => i == 20 ? (byte)(b + 1) : b).ToArray() })
            {
                game.Call(() => File.WriteAllBytes(SavePath, broken));
                game.Call(() => Read(copy));
                Assert.Equal(0L, Field<long>(copy, "pengar"));
                Assert.Equal("outside", Field<string>(copy, "gameState"));
            }
            // The original bytes are put back so later tests that use Continue find the save.
            game.Call(() => File.WriteAllBytes(SavePath, file));
        }

        [Fact]
        public void ClosingTheStoreStillWritesEveryQueuedSave()
        {
            game.ToMainMenu();
            object lockState = Field<object>(typeof(SvGameFileStore), "lockState");
            SvFileStoreWork[] works = new[] { "QueuedA", "QueuedB", "QueuedC" }
                .Select(name => new SvFileStoreWork(STORAGE_WORK.WRITE, name, new MemoryStream(new byte[] { 1, 2, 3 }), null)).ToArray();
            try
            {
                game.Call(() =>
                {
                    // Held so that all three are queued before the worker serves one.
                    lock (lockState)
                    {
                        foreach (SvFileStoreWork work in works)
                            SvGameFileStore.StartStreamWorkToFile(work, false);
                        SvGameFileStore.CloseFileStore();
                    }
                });
                // Closing must let the worker finish all three writes and end its thread within
                // ten seconds.
                Assert.True(Field<Thread>(typeof(SvGameFileStore), "threadWorker").Join(10000));
                Assert.All(works, work => Assert.True(work.workDone, work.fileName));
            }
            finally
            {
                // The worker field is cleared and the store reopened, so the tests after this one
                // have a store to save to.
                game.Call(() => { SetField(typeof(SvGameFileStore), "threadWorker", null); SvGameFileStore.OpenFileStore("GeologyBusiness"); });
            }
        }

        /// <summary>Reads the saved game from the store into a screen, as Continue does.</summary>
        void Read(GamePlayScreen screen)
        {
            // Read runs inside Call, so the spin waits on the game thread while the store's worker
            // fills the memory stream. LoadGameState then parses what was read.
            var work = new SvFileStoreWork(STORAGE_WORK.READ, "GameState", new MemoryStream(), null);
            SvGameFileStore.StartStreamWorkToFile(work, false);
            SpinWait.SpinUntil(() => work.workDone, 10000);
            screen.LoadGameState(work);
        }
    }
}
