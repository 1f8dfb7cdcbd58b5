/*
 * Drives the running game through its menu jobs: options, savegame upgrade, a failing save, the
 * Continue button, the credits, the trial buy screen, a purchase, and a new game left through the
 * pause menu. xUnit builds the class anew for each test, so the constructor brings every test to
 * the main menu, and most tests end back there for the next test in the shared game. Game objects
 * are read and changed inside game.Invoke, on the game thread after an update. Keys go through
 * press, which focuses a control first. Private fields are reached by reflection to force states
 * quickly.
 */
using System.IO;
using System.Reflection;
using MelmeVan.Logic;
using MelmeVan.Logic.Credits;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Storage;
using Xunit;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests.GameLogic
{
    /// <summary>
    /// The menu jobs in the running game, each from the main menu and back to it.
    /// </summary>
    [Collection("RunningGame")]
    public class MenuTests
    {
        /// <summary>
        /// One game per test run, shared by every test in the RunningGame collection.
        /// </summary>
        private readonly RunningGame game;
        private readonly MelmeVanManager manager;

        public MenuTests(RunningGame game)
        {
            this.game = game;
            // MainMenu passes the splash, welcome and save warning only on its first call in the
            // process; later calls only wait for the main menu.
            game.MainMenu();
            // Looked up once per test by its world object name, on the game thread.
            manager = game.Invoke(() => (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager"));
        }

        private T control<T>(string scene, string name) where T : XUIControl
        {
            // Both casts and the lookup run on the game thread; a scene that is not found or is of
            // another type fails there, and Invoke rethrows the exception on the test thread.
            return game.Invoke(() => (T)((XUIScene)XWorld.Instance.GetObject(scene)).GetControlByName(name));
        }

        /// <summary>
        /// Focuses a control of a shown scene, lets the scene's input pause after showing pass, and
        /// presses the key.
        /// </summary>
        private void press(string scene, string name, string key)
        {
            XUIPlaceableControl focused = control<XUIPlaceableControl>(scene, name);
            // Focus must run on the game thread; the lambda returns true only because Invoke needs
            // a result.
            game.Invoke(() => { focused.Focus(); return true; });
            game.Frames(20);
            // Press adds two updates before the key goes down and two after it comes up.
            game.Press(key);
        }

        private string savegamePath
        {
            // SAVEGAME_FILE is read on each use, and Path.Combine throws if it is still null.
            get { return Path.Combine(game.Storage, manager.SAVEGAME_FOLDER, manager.SAVEGAME_FILE); }
        }

        /// <summary>
        /// Writes the savegame and lets the game read it again, as it does at start, then shows the
        /// main menu again.
        /// </summary>
        private void restartWith(string savegameXml)
        {
            // The private field that holds the loaded savegame; clearing it makes the game read
            // the file again.
            FieldInfo current = typeof(MelmeVanManager).GetField("currentSaveGame", BindingFlags.NonPublic | BindingFlags.Instance);
            game.Invoke(() =>
            {
                // The file is written before the field is cleared, both in one game-thread step,
                // so the read that follows finds the new text.
                File.WriteAllText(savegamePath, savegameXml);
                current.SetValue(manager, null);
                return true;
            });
            // Updates the game until the manager holds a savegame again.
            game.WaitUntil(() => current.GetValue(manager) != null, "the savegame read again");
            // Sets the main menu state again so the menu is shown anew after the read, then
            // MainMenu waits for it.
            game.Invoke(() => { manager.ChangeGameState(MelmeVanManager.ExampleGameStates.MainMenu); return true; });
            game.MainMenu();
        }

        [Fact]
        public void OptionsChangeLiveAndCancellingRestoresAndSavesTheEarlierValues()
        {
            press("MainMenuScene", "btOptions", "Return");
            game.WaitUntil(() => RunningGame.Shown("OptionsMenu"), "the options");
            // Brightness is read from the scene shader's effect parameter, the value the options
            // slider changes.
            float brightness = game.Invoke(() => TomahawkEngine.Instance.RenderManager.SceneShader.Effect.Effect.Parameters["Brightness"].GetValueSingle());
            string language = game.Invoke(() => TomahawkEngine.Instance.LocalizationManager.CurrentLanguage.ToString());

            press("OptionsMenu", "sliderBrigthness", "Right");
            // Right from "En" and Left from any other language, so that the shown value moves to a
            // different language.
            press("OptionsMenu", "vlLanguage", language == "En" ? "Right" : "Left");
            // One step right adds 0.1, e.g. 1.0 becomes 1.1, compared to three decimal places.
            Assert.Equal(brightness + 0.1f, game.Invoke(() => TomahawkEngine.Instance.RenderManager.SceneShader.Effect.Effect.Parameters["Brightness"].GetValueSingle()), 3);
            Assert.NotEqual(language, game.Invoke(() => TomahawkEngine.Instance.LocalizationManager.CurrentLanguage.ToString()));

            string options = Path.Combine(game.Storage, manager.SAVEGAME_FOLDER, manager.OPTIONS_FILE);
            // Removed so that the check at the end only passes on a file written by the cancel.
            File.Delete(options);
            // Escape cancels the options menu.
            game.Press("Escape");
            game.MainMenu();
            Assert.Equal(brightness, game.Invoke(() => TomahawkEngine.Instance.RenderManager.SceneShader.Effect.Effect.Parameters["Brightness"].GetValueSingle()), 3);
            Assert.Equal(language, game.Invoke(() => TomahawkEngine.Instance.LocalizationManager.CurrentLanguage.ToString()));
            Assert.Contains("<Language>" + language + "</Language>", File.ReadAllText(options));
        }

        [Fact]
        public void AnOlderSavegameIsReplaced()
        {
            restartWith(@"<SaveGame version=""1""><LastLevel>MelmeVan.Content\Archetypes\Maps\IntroMap.map</LastLevel></SaveGame>");

            // A version 1 savegame is dropped, so no last level remains.
            Assert.Null(game.Invoke(() => manager.GetLastPlayedLevel()));
            // The file on disk is rewritten as version 2.
            Assert.Contains(@"version=""2""", File.ReadAllText(savegamePath));
        }

        private class BrokenLog : ISerializable
        {
            /// <summary>
            /// One byte is written before the failure, so a save that wrote straight into the file
            /// would leave it changed.
            /// </summary>
            public void WriteToFile(FileStream stream) { stream.WriteByte(1); throw new IOException("the log could not be written"); }
            public void ReadFromFile(FileStream stream) { }
        }

        /// <summary>
        /// A save whose object fails while writing leaves the earlier file of that name as it was.
        /// </summary>
        [Fact]
        public void AFailedSaveKeepsTheEarlierFile()
        {
            string log = Path.Combine(game.Storage, "Console", "console.log");
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            File.WriteAllText(log, "earlier log");

            // Invoke rethrows any exception, so this also requires Save to keep the IOException
            // inside.
            game.Invoke(() => { TomahawkEngine.Instance.StorageManager.Save(new BrokenLog(), "Console", "console.log"); return true; });
            Assert.Equal("earlier log", File.ReadAllText(log));
        }

        [Fact]
        public void ContinueShowsOnlyWithALastLevel()
        {
            // With a LastLevel entry Continue shows; the second savegame has none.
            restartWith(@"<SaveGame version=""2""><LastLevel>MelmeVan.Content\Archetypes\Maps\IntroMap.map</LastLevel></SaveGame>");
            Assert.True(control<XUIButton>("MainMenuScene", "btContinue").Visible);

            restartWith(@"<SaveGame version=""2"" />");
            Assert.False(control<XUIButton>("MainMenuScene", "btContinue").Visible);
        }

        [Fact]
        public void TheEndOfTheCreditsReturnsToTheMainMenuOnce()
        {
            press("MainMenuScene", "btCredits", "Return");
            game.WaitUntil(() => RunningGame.Shown("CreditsScene"), "the credits");
            CreditsScene credits = game.Invoke(() => (CreditsScene)XWorld.Instance.GetObject("CreditsScene"));
            int unloads = 0;
            // Counts each game state unload seen while subscribed.
            TomahawkEngine.GameStateDelegate count = state => unloads++;

            // The roll lasts 102 s; it is brought to its last frames.
            game.Invoke(() =>
            {
                // Subscribing and changing the field happen in one game-thread step, so no unload
                // is missed between them.
                TomahawkEngine.Instance.OnBeforeGamestateUnload += count;
                typeof(CreditsScene).GetField("maxYPos", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(credits, 1f);
                return true;
            });
            game.MainMenu();
            // Thirty more updates, so a second return to the main menu would still be counted.
            game.Frames(30);
            game.Invoke(() => { TomahawkEngine.Instance.OnBeforeGamestateUnload -= count; return true; });
            Assert.Equal(1, unloads);
        }

        [Fact]
        public void TheBuyScreensExitQuitsTheTrialGame()
        {
            // The game starts in trial mode, which makes Exit open the buy screen.
            Assert.True(game.Invoke(() => TomahawkEngine.Instance.IsTrialMode));
            press("MainMenuScene", "btExit", "Return");
            game.WaitUntil(() => manager.BuySceneActive, "the buy screen");

            // MonoGame ends its loop at the end of the update in which Game.Exit was called; the
            // request is taken back here so that the other tests keep their game.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            bool exitRequested = false;
            // Runs after each update; |= keeps an exit request seen in any update, and clearing
            // the flag stops the loop from ending.
            TomahawkEngine.UpdateNotification keep = elapsedTime =>
            {
                exitRequested |= (bool)shouldExit.GetValue(TomahawkEngine.Instance);
                shouldExit.SetValue(TomahawkEngine.Instance, false);
            };
            game.Invoke(() => { TomahawkEngine.Instance.OnAfterUpdate += keep; return true; });
            // Lets the buy screen's input pause pass before the key.
            game.Frames(20);
            game.Press("a");
            // Unsubscribed before the assert, so later updates may end the game normally.
            game.Invoke(() => { TomahawkEngine.Instance.OnAfterUpdate -= keep; return true; });
            Assert.True(exitRequested);

            // Escape leaves the buy screen and returns to the main menu.
            game.Press("Escape");
            game.MainMenu();
        }

        [Fact]
        public void BuyingTheFullGameClosesTheBuyScreenAndTheMenuDropsBuy()
        {
            press("MainMenuScene", "btBuy", "Return");
            game.WaitUntil(() => manager.BuySceneActive, "the buy screen");
            try
            {
                // The engine sees the change from trial to bought and raises OnTrialUnlock once.
                game.Invoke(() => { Guide.Purchased = true; return true; });
                // Waits for the main menu shown after the purchase.
                game.MainMenu();
                Assert.False(manager.BuySceneActive);
                // The Buy button is hidden once the game is bought.
                Assert.False(control<XUIButton>("MainMenuScene", "btBuy").Visible);
            }
            finally
            {
                // Trial is restored even on failure, so the exit test's trial check holds in any
                // order.
                game.Invoke(() => { Guide.Purchased = false; return true; });
            }
        }

        [Fact]
        public void NewGameRecordsTheLevelAndThePauseMenusExitSavesAndShowsTheMainMenu()
        {
            const string intro = @"MelmeVan.Content\Archetypes\Maps\IntroMap.map";
            press("MainMenuScene", "btNewGame", "Return");
            // The map is ready when the first local controller has a pawn.
            game.WaitUntil(() => XWorld.Instance.GetLocalControllers().Length > 0 && XWorld.Instance.GetLocalControllers()[0].ControlledPawn != null, "the map and its player");
            Assert.Equal(intro, game.Invoke(() => manager.GetLastPlayedLevel()));
            // Removed so that the check after the pause menu only passes on a file written by its
            // exit.
            File.Delete(savegamePath);

            game.Frames(20);
            game.Press("Escape");
            // Both the pause menu and the world's paused flag are required.
            game.WaitUntil(() => RunningGame.Shown("PauseMenu") && XWorld.Instance.IsGamePaused, "the pause menu");
            press("PauseMenu", "btMenu", "Return");
            game.MainMenu();
            Assert.Contains(intro, File.ReadAllText(savegamePath));
            // Leaving through the pause menu unpauses the world.
            Assert.False(game.Invoke(() => XWorld.Instance.IsGamePaused));
            // Continue shows because a last level is now recorded.
            Assert.True(control<XUIButton>("MainMenuScene", "btContinue").Visible);
        }
    }
}
