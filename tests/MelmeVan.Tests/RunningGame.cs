using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using MelmeVan.Logic.UI;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.LoadingScreens;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Xunit;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests
{
    /// <summary>
    /// Tests of the running game: they run one after another, after every other test (the engine
    /// and its world are one per process, and a game runs once per process).
    /// </summary>
    [CollectionDefinition("RunningGame", DisableParallelization = true)]
    public class RunningGameCollection : ICollectionFixture<RunningGame>
    {
    }

    /// <summary>
    /// The program, started once per test run by its own Program.Main on a thread of its own, with
    /// its storage in a temporary folder. Code given to Invoke runs on the game thread after an
    /// update (Engine.OnAfterUpdate); keys go to the game window through xdotool.
    /// </summary>
    public class RunningGame : IDisposable
    {
        public readonly string Storage = Path.Combine(Path.GetTempPath(), "MelmeVanTests-" + Environment.ProcessId);

        private readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        private readonly Thread thread;
        private Exception failure;
        private bool pastWelcome;

        public RunningGame()
        {
            Environment.SetEnvironmentVariable("MELMEVAN_STORAGE", Storage);
            TomahawkEngine.Instance.OnAfterUpdate += elapsedTime =>
            {
                Action action;
                while (work.TryDequeue(out action))
                    action();
            };
            thread = new Thread(run) { IsBackground = true, Name = "RunningGame" };
            thread.Start();
            WaitUntil(() => XWorld.Instance.GetObject("MelmeVanManager") != null, "the game's first update");
        }

        private void run()
        {
            try
            {
                // MonoGame takes the thread that first used it (an earlier test's) for its GL
                // thread; here the game's own thread is.
                typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                    .GetField("_mainThreadId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Environment.CurrentManagedThreadId);
                Assembly.Load("ExampleGame").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            catch (Exception e)
            {
                failure = e is TargetInvocationException ? e.InnerException : e;
            }
        }

        /// <summary>
        /// Brings the game to its main menu as a player does on the first call (the splash, a key at
        /// the welcome screen, Enter at the save warning), then waits until the main menu shows.
        /// </summary>
        public MainMenuScene MainMenu()
        {
            if (!pastWelcome)
            {
                WaitUntil(() => !LoadingScreen.Working && Shown("WellcomeScene"), "the welcome screen after the splash");
                Press("space");
                WaitUntil(() => TomahawkEngine.Instance.PlayerManager.DefaultPlayer != null && Shown("SaveWarnScene"), "the guest's sign-in and the save warning");
                Press("Return");
                pastWelcome = true;
            }
            WaitUntil(() => Shown("MainMenuScene"), "the main menu");
            return Invoke(() => (MainMenuScene)XWorld.Instance.GetObject("MainMenuScene"));
        }

        /// <summary>
        /// Whether the world's UI scene of that name is visible and active (on the game thread).
        /// </summary>
        public static bool Shown(string sceneName)
        {
            XUIScene scene = XWorld.Instance.GetObject(sceneName) as XUIScene;
            return scene != null && scene.Visible && scene.Active;
        }

        /// <summary>
        /// Runs the function on the game thread after the next update and gives its result.
        /// </summary>
        public T Invoke<T>(Func<T> function, int seconds = 60)
        {
            T result = default(T);
            ExceptionDispatchInfo thrown = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Enqueue(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { thrown = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                Stopwatch clock = Stopwatch.StartNew();
                while (!done.Wait(100))
                {
                    if (!thread.IsAlive)
                        throw new Exception("The game has stopped", failure);
                    if (clock.Elapsed.TotalSeconds > seconds)
                        throw new TimeoutException("The game did not update for " + seconds + " s");
                }
            }
            thrown?.Throw();
            return result;
        }

        /// <summary>
        /// Steps the game until the condition (read on the game thread after each update) holds.
        /// </summary>
        public void WaitUntil(Func<bool> condition, string what, int seconds = 60)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!Invoke(condition, seconds))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited " + seconds + " s for " + what);
            }
        }

        /// <summary>
        /// Lets the game run the given number of updates.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Invoke(() => true);
        }

        /// <summary>
        /// Presses a key (an X key name: Return, space, Up, Escape, ...) in the game window after
        /// two updates (a scene shown in one update reads keys from the next), down for 0.2 s and two
        /// more updates, so that a slow frame cannot take both the press and the release; then up,
        /// and two updates, so the game has seen it.
        /// </summary>
        public void Press(string key)
        {
            Frames(2);
            string window = xdotool("search --pid " + Environment.ProcessId).Split('\n')[0];
            xdotool("windowfocus " + window);
            xdotool("keydown " + key);
            Thread.Sleep(200);
            Frames(2);
            xdotool("keyup " + key);
            Frames(2);
        }

        private static string xdotool(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("xdotool " + arguments + " failed with " + process.ExitCode);
                return output;
            }
        }

        public void Dispose()
        {
            TomahawkEngine.Instance.Exit();
            if (thread.Join(10000) && Directory.Exists(Storage))
                Directory.Delete(Storage, true);
        }
    }
}
