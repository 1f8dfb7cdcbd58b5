using System.IO;
using System.Linq;
using MelmeVan.Logic;
using MelmeVan.Logic.UI;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Xunit;

namespace MelmeVan.Tests.GameLogic
{
    /// <summary>
    /// The program as a player starts it: splash, welcome screen, save warning, main menu.
    /// </summary>
    [Collection("RunningGame")]
    public class StartTests
    {
        private readonly RunningGame game;

        public StartTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheProgramReachesTheMainMenuAndWritesItsOptionsAndSavegame()
        {
            MainMenuScene menu = game.MainMenu();

            // In trial, with no level played yet: no Continue, a Buy button; Map and Editor never show.
            string[] names = { "btMap", "btContinue", "btNewGame", "btBuy", "btOptions", "btCredits", "btEditor", "btExit" };
            string shown = game.Invoke(() => string.Join(" ", names.Select(name => (XUIButton)menu.GetControlByName(name))
                .Where(button => button.Visible).Select(button => button.UIName + (button.Focused ? "*" : ""))));
            Assert.Equal("btNewGame* btBuy btOptions btCredits btExit", shown);

            MelmeVanManager manager = game.Invoke(() => (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager"));
            string folder = Path.Combine(game.Storage, manager.SAVEGAME_FOLDER);
            game.WaitUntil(() => File.Exists(Path.Combine(folder, manager.OPTIONS_FILE)) && manager.SAVEGAME_FILE != null
                && File.Exists(Path.Combine(folder, manager.SAVEGAME_FILE)), "GameOptions.xml and the savegame in " + folder, 10);
        }
    }
}
