using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Attributes;
using Tomahawk.Runtime.Console;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Resources;
using Xunit;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The engine core (003): archetype objects, resource pools, input, localization, the console
    /// and the configuration check. Engine.Instance is one per process, so engine tests share a
    /// collection and do not run side by side.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests
    {
        private class PoolResource : LoadableResource
        {
            public ContentManager LoadedWith;
            public PoolResource(ResourceManager.ResourcePool pool) { resourcePool = pool; }
            protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager) { LoadedWith = contentManager; return true; }
        }

        private static readonly GamePadState[] noPads = new GamePadState[4];

        private static string config(int canvasWidth, int canvasHeight)
        {
            return "<XEngineConfiguration><Video><ScreenWidth>1280</ScreenWidth><ScreenHeight>720</ScreenHeight>"
                + "<VirtualCanvasWidth>" + canvasWidth + "</VirtualCanvasWidth><VirtualCanvasHeight>" + canvasHeight + "</VirtualCanvasHeight></Video>"
                + "<Physics><Enabled2D>true</Enabled2D></Physics><GameLoop><TargetElapsed>0.0166667</TargetElapsed></GameLoop></XEngineConfiguration>";
        }

        [Fact]
        public void WorldCreatesAnObjectFromItsArchetypeAndFindsItByName()
        {
            string path = EngineSetup.WriteFile("CoreTests/WorldConfig.xml", config(640, 360));

            XObject created = XWorld.Instance.CreateObject(typeof(XEngineConfiguration), "CoreTestsObject", path);

            XEngineConfiguration found = XWorld.Instance.GetObject("CoreTestsObject") as XEngineConfiguration;
            Assert.Same(created, found);
            Assert.True(found.Initialized);
            Assert.Equal(640, found._Video.virtualCanvasWidth);
            Assert.True(found._Physics.enabled2D);
        }

        [Fact]
        public void PendingResourcesLoadIntoTheContentManagerOfTheirPool()
        {
            ResourceManager resources = new ResourceManager(null);
            EngineSetup.SetManager("resourceManager", resources);
            ContentManager gameStateLoader = new ContentManager(TomahawkEngine.Instance.Services);
            PoolResource game = new PoolResource(ResourceManager.ResourcePool.Game);
            PoolResource video = new PoolResource(ResourceManager.ResourcePool.Video);
            PoolResource global = new PoolResource(ResourceManager.ResourcePool.Global);
            PoolResource core = new PoolResource(ResourceManager.ResourcePool.Core);

            resources.LoadPendantResources(gameStateLoader);

            Assert.True(game.IsReady && video.IsReady && global.IsReady && core.IsReady);
            Assert.Same(gameStateLoader, game.LoadedWith);
            Assert.Same(gameStateLoader, video.LoadedWith);
            Assert.Same(resources.GlobalContentManager, global.LoadedWith);
            Assert.Same(resources.CoreContentManager, core.LoadedWith);
            Assert.Equal(0, resources.TotalPendantResources);
        }

        [Fact]
        public void InputManagerMapsKeysAndButtonsAndReportsPressesOnce()
        {
            InputManager input = new InputManager();
            input.ActivateKeypadProcessing(PlayerIndex.Two, true);
            GamePadState held = new GamePadState(new Vector2(-1, 0), Vector2.Zero, 0, 0, Buttons.A | Buttons.Start | Buttons.DPadLeft);
            GamePadState[] pads = new GamePadState[] { held, held, new GamePadState(), new GamePadState() };

            input.Update(new KeyboardState(new Keys[] { Keys.Enter }), pads);

            Assert.True(input.TestKeyboardPressed(Keys.Enter));
            Assert.True(input.TestButtonPressed(PlayerIndex.Two, InputManager.THGamePadButtons.A));
            Assert.True(input.TestDPadButtonPressed(PlayerIndex.Two, InputManager.THDPadKeys.Left));
            Assert.True(input.TestAnalogStickDigitalDirection(PlayerIndex.Two, InputManager.AnalogSticks.Left, InputManager.AnalogStickDigitalDirections.Left));
            Assert.False(input.TestButtonPressed(PlayerIndex.One, InputManager.THGamePadButtons.Start));

            input.Update(new KeyboardState(new Keys[] { Keys.Enter }), pads);

            Assert.False(input.TestKeyboardPressed(Keys.Enter));
            Assert.True(input.GetKeyboardIsDown(Keys.Enter));
            Assert.False(input.TestButtonPressed(PlayerIndex.Two, InputManager.THGamePadButtons.A));
            Assert.Equal(ButtonState.Pressed, input.GetGamePadButtonState(PlayerIndex.Two).A);
        }

        [Fact]
        public void LocalizationGivesTheTextOfEachLanguageAndReportsMissingKeys()
        {
            EngineSetup.WriteFile("CoreTests/Localization/Common.xml",
                "<Localization><String Key=\"POPUP_OK\"><En>OK</En><Es>Aceptar</Es></String></Localization>");
            LocalizationManager localization = new LocalizationManager();
            LocalizationManager.Language changedTo = LocalizationManager.Language.En;
            localization.LanguageChanged += language => changedTo = language;
            localization.LoadPackage(@"coretests\LOCALIZATION\Common");
            string text;

            localization.SetLangugage(LocalizationManager.Language.En);
            Assert.True(localization.GetLocalizedString("##POPUP_OK@common", out text));
            Assert.Equal("OK", text);

            localization.SetLangugage(LocalizationManager.Language.Es);
            Assert.Equal(LocalizationManager.Language.Es, changedTo);
            Assert.True(localization.GetLocalizedString("##POPUP_OK", out text));
            Assert.Equal("Aceptar", text);

            Assert.False(localization.GetLocalizedString("##MISSING@common", out text));
            Assert.Equal("##MISSING@common", text);
        }

        [Fact]
        public void ConsoleRunsATypedCommand()
        {
            InputManager input = new InputManager();
            EngineSetup.SetManager("inputManager", input);
            XEngineConfiguration.ConsoleParameters parameters = new XEngineConfiguration.ConsoleParameters();
            parameters.enabled = true;
            ConsoleComponent.Register(TomahawkEngine.Instance, ref parameters);
            ConsoleComponent console = ConsoleComponent.Instance;
            MethodInfo engineHandler = typeof(TomahawkEngine).GetMethod("HandleConsoleInput", BindingFlags.NonPublic | BindingFlags.Instance);
            ConsoleComponent.Prompt(">> ", (InputHandler)engineHandler.CreateDelegate(typeof(InputHandler), TomahawkEngine.Instance));

            foreach (Keys key in new Keys[] { Keys.OemTilde, Keys.H, Keys.E, Keys.L, Keys.P, Keys.Enter })
            {
                input.Update(new KeyboardState(new Keys[] { key }), noPads);
                console.Update(new GameTime());
                input.Update(new KeyboardState(), noPads);
                console.Update(new GameTime());
            }

            string logPath = Path.Combine(AppContext.BaseDirectory, "CoreTests", "console.log");
            Directory.CreateDirectory(Path.GetDirectoryName(logPath));
            using (FileStream stream = File.Create(logPath))
            {
                console.WriteToFile(stream);
            }
            string log = File.ReadAllText(logPath);
            Assert.Contains(">> help", log);
            Assert.Contains("Available commands", log);

            // The running game (RunningGame) has the console its own configuration asks for.
            TomahawkEngine.Instance.Components.Remove(console);
            typeof(ConsoleComponent).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void RunRefusesUnequalCanvasScales()
        {
            TomahawkEngine.Instance.EngineConfigArchetype = EngineSetup.WriteFile("CoreTests/UnequalConfig.xml", config(640, 480));

            Exception refused = Assert.Throws<Exception>(() => TomahawkEngine.Instance.Run());

            Assert.Contains("Unsupported virtual canvas size", refused.Message);

            // The running game (RunningGame) makes its own configuration object and device manager.
            XWorld.Instance.GetObject("Configuration").Destroy();
            typeof(XWorld).GetMethod("DestroyAllPendantObjects", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(XWorld.Instance, null);
            EngineSetup.RemoveGraphicsDeviceManager();
        }
    }
}
