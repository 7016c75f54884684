/*
 * Drives a live game for the tests. The constructor points XDG_DATA_HOME at a temporary folder and
 * starts the game on its own thread. A Driver component added to that game records each change of
 * screen and runs the queued work once per update. Call puts a delegate on that queue and blocks
 * until the game thread has run it, rethrowing its exception. Frames, WaitFor and the key, click
 * and menu helpers are all built on Call, so every step waits at least one frame. Field and
 * SetField reach private and static members by reflection.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using DiggGame;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiggGame.Tests
{
    /// <summary>
    /// Runs one real SvMainGame on its own thread under the X display (Xvfb in CI) with its saves
    /// in a temporary folder; tests run code on the game thread between frames and send real
    /// input to its window with xdotool.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public SvMainGame Game;
        public readonly string DataFolder = Directory.CreateTempSubdirectory("digg").FullName;
        public readonly List<string> ScreensSeen = new List<string>();
        public string TitleMusic;
        /// <summary>
        /// Call fills this queue from the test thread, and only Driver.Update drains it, on the
        /// game thread.
        /// </summary>
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        string window;

        public GameFixture()
        {
            // This is set before the game starts because the storage device uses
            // LocalApplicationData, which .NET on Linux takes from XDG_DATA_HOME. Options and
            // saves therefore land under DataFolder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            thread = new Thread(() =>
            {
                // The game is created on this thread, so the game loop and every queued action run
                // here and not on the test thread. Game stays null until this line runs.
                Game = new SvMainGame();
                Game.Components.Add(new Driver(Game, this));
                Game.Run();
            });
            thread.Start();
        }

        public SvScreenManager Screens => SvScreenManager.instance;

        class Driver : GameComponent
        {
            readonly GameFixture fixture;

            public Driver(Game game, GameFixture fixture) : base(game) { this.fixture = fixture; }

            public override void Update(GameTime gameTime)
            {
                string screen = SvScreenManager.instance.currentScreen.GetType().Name;
                // A name is added only when it differs from the last one. For example, frames on
                // A, A, B, A record A, B, A.
                if (fixture.ScreensSeen.Count == 0 || fixture.ScreensSeen[^1] != screen)
                {
                    fixture.ScreensSeen.Add(screen);
                    if (screen == "SvTitleScreen")
                        fixture.TitleMusic = Field<Microsoft.Xna.Framework.Audio.SoundEffect>(SvSoundPlayList.soundBackground, "soundEffect").Name;
                }
                // Only what was queued before this frame, so each Call waits for a frame of its own.
                for (int queued = fixture.work.Count; queued > 0 && fixture.work.TryTake(out Action action); queued--)
                    action();
            }
        }

        /// <summary>Runs f on the game thread after the next frame's update.</summary>
        public T Call<T>(Func<T> f)
        {
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            // The action sets done even when f throws, so the waiter is released and can rethrow
            // the error.
            work.Add(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
            // If no frame runs within 30 seconds, the loop is stuck or has exited, and the call
            // fails instead of hanging.
            if (!done.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("the game thread did not run a frame");
            if (error != null)
                throw new Exception("on the game thread", error);
            return result;
        }

        public void Call(Action a) => Call(() => { a(); return 0; });

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Call(() => 0);
        }

        public void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            // Each check of the condition costs one frame and runs on the game thread. The timeout
            // is tested between those frames.
            while (!Call(condition))
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("waited for " + what);
        }

        public T Current<T>() where T : SvScreenBase => Screens.currentScreen as T;

        public void Key(string key) => KeyHeld(key, 3);

        /// <summary>
        /// The key is held over several updates so the game sees it down, and the two frames after
        /// release let it see the key up.
        /// </summary>
        public void KeyHeld(string key, int frames)
        {
            Focus();
            Xdotool("keydown " + key);
            Frames(frames);
            Xdotool("keyup " + key);
            Frames(2);
        }

        /// <summary>Clicks at a point of the 1280x720 game layout (1 left, 3 right).</summary>
        public void Click(int x, int y, int button = 1)
        {
            Focus();
            Rectangle area = Screens.titleSafeArea;
            float scale = Screens.titleSafeAreaScale;
            // Maps layout coordinates to window pixels through the title safe area. For example,
            // with area X 64 and scale 0.9, x 100 becomes 64 + 90 = 154; y maps the same way from
            // area Y.
            Xdotool($"mousemove --window {window} {(int)(area.X + x * scale)} {(int)(area.Y + y * scale)}");
            Frames(3);
            Xdotool("mousedown " + button);
            Frames(3);
            Xdotool("mouseup " + button);
            Frames(2);
        }

        void Focus()
        {
            // The window is found once by this process's id and then cached. The --sync option
            // waits until the window exists.
            window ??= Xdotool("search --sync --pid " + Environment.ProcessId).Split('\n')[0];
            Xdotool("windowfocus --sync " + window);
            Frames(2);
        }

        public static string Xdotool(string arguments)
        {
            using Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Trim();
        }

        /// <summary>Back to the main menu's top level, with no fade running.</summary>
        public void ToMainMenu()
        {
            // Depending on the test before, either screen can be current at the start. A null
            // screenAnimation means no fade is running.
            WaitFor(() => (Current<SvMenuScreen>() != null || Current<GamePlayScreen>() != null) && Field<object>(Screens, "screenAnimation") == null, "the menu or the game", 60);
            if (Call(() => Current<GamePlayScreen>() != null))
                Key("Escape");
            WaitFor(() => Current<SvMenuScreen>() != null && Field<object>(Screens, "screenAnimation") == null, "the menu");
            // Each b goes back one level. Five tries bound the loop, and the assert fails if the
            // menu is still nested.
            for (int i = 0; i < 5 && !Call(AtTop); i++)
                Key("b");
            Assert.True(Call(AtTop));
        }

        /// <summary>
        /// The menu is at the top when lockedMenu reads Empty and MenuCallStackType holds no
        /// entries.
        /// </summary>
        bool AtTop() => Field<object>(Screens.currentScreen, "lockedMenu").ToString() == "Empty" && Field<System.Collections.IList>(Screens.currentScreen, "MenuCallStackType").Count == 0;

        /// <summary>The main menu's entries as shown.</summary>
        public List<string> MenuEntries() => Call(() => Field<IList<string>>(Screens.currentScreen, "MenuEntriesText").ToList());

        /// <summary>Moves the menu focus to the entry and selects it with Enter.</summary>
        public void Select(string entry)
        {
            int index = MenuEntries().IndexOf(entry);
            Assert.True(index >= 0, entry + " is not in the menu");
            // Presses Down once per step until selectedMenuIndex reaches the entry's index.
            while (Call(() => Field<int>(Screens.currentScreen, "selectedMenuIndex")) != index)
                Key("Down");
            Key("Return");
        }

        public static T Field<T>(object target, string name)
        {
            // When the target is a Type, the field is read as static with a null instance.
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)field.GetValue(target is Type ? null : target);
        }

        public static void SetField(object target, string name, object value)
        {
            Type type = target as Type ?? target.GetType();
            type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target is Type ? null : target, value);
        }

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                // Exit is queued like any other work so that it runs on the game thread. The join
                // gives up after 20 seconds.
                work.Add(() => Game.Exit());
                thread.Join(TimeSpan.FromSeconds(20));
            }
        }
    }

    /// <summary>
    /// Every class in the game collection shares one GameFixture, and so one game for the whole
    /// run. With parallelization off, their steps never interleave.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
