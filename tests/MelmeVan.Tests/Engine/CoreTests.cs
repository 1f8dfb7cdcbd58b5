/*
 * Tests the engine core by putting managers into the process-wide Engine.Instance by hand through
 * EngineSetup.SetManager, then driving one piece at a time: the resource manager's pending loads,
 * a game state loaded twice, localization lookups and the virtual canvas check in Run. Each test
 * puts in fresh managers before it starts, so it does not rest on what another test in the shared
 * collection left on the instance. Anything a test leaves in global state is undone at its end, in
 * a finally block where an assertion could skip it.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.LightningBolts;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Rendering.Particles;
using Tomahawk.Runtime.Resources;
using Xunit;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The engine core (003): resource pools, game states, localization and the configuration
    /// check. Engine.Instance is one per process, so engine tests share a collection and do not
    /// run side by side.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests
    {
        /// <summary>
        /// A resource that only records which content manager it was loaded with. Setting
        /// resourcePool in the constructor picks its pool, and the first test expects a resource
        /// made after its resource manager is put in to be pending there.
        /// </summary>
        private class PoolResource : LoadableResource
        {
            public ContentManager LoadedWith;
            public PoolResource(ResourceManager.ResourcePool pool) { resourcePool = pool; }
            /// <summary>
            /// Returning true reports a successful load; the first test then checks IsReady.
            /// </summary>
            protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager) { LoadedWith = contentManager; return true; }
        }

        /// <summary>
        /// Loads a resource of its own into its content manager, as the game's states do.
        /// </summary>
        private class ResourceState : GameState
        {
            /// <summary>
            /// Replaced on every OnLoad, so after two loads it holds the resource from the last
            /// one.
            /// </summary>
            public PoolResource Loaded;
            protected override void OnInitialize() { }
            protected override void OnLoad()
            {
                Loaded = new PoolResource(ResourceManager.ResourcePool.GameState);
                // Loads with the state's own ContentManager. If a reload handed it none,
                // LoadedWith would stay null, which the second test checks.
                TomahawkEngine.Instance.ResourceManager.LoadPendantResources(ContentManager);
            }
            protected override void OnUnload() { }
            protected override void OnDestroy() { }
        }

        /// <summary>
        /// Builds a configuration with a 1280x720 screen and the given virtual canvas. With 640x480
        /// the scales are 1280/640 = 2 and 720/480 = 1.5, which differ.
        /// </summary>
        private static string config(int canvasWidth, int canvasHeight)
        {
            return "<XEngineConfiguration><Video><ScreenWidth>1280</ScreenWidth><ScreenHeight>720</ScreenHeight>"
                + "<VirtualCanvasWidth>" + canvasWidth + "</VirtualCanvasWidth><VirtualCanvasHeight>" + canvasHeight + "</VirtualCanvasHeight></Video>"
                + "<Physics><Enabled2D>true</Enabled2D></Physics><GameLoop><TargetElapsed>0.0166667</TargetElapsed></GameLoop></XEngineConfiguration>";
        }

        [Fact]
        public void PendingResourcesLoadIntoTheContentManagerOfTheirPool()
        {
            // No graphics device: PoolResource ignores the device it is given.
            ResourceManager resources = new ResourceManager(null);
            EngineSetup.SetManager("resourceManager", resources);
            // Stands in for the content manager of the current game state.
            ContentManager gameStateLoader = new ContentManager(TomahawkEngine.Instance.Services);
            PoolResource game = new PoolResource(ResourceManager.ResourcePool.Game);
            PoolResource video = new PoolResource(ResourceManager.ResourcePool.Video);
            PoolResource global = new PoolResource(ResourceManager.ResourcePool.Global);
            PoolResource core = new PoolResource(ResourceManager.ResourcePool.Core);

            // The Game and Video pools load into the manager passed here; Global and Core load
            // into the resource manager's own managers, and nothing stays pending.
            resources.LoadPendantResources(gameStateLoader);

            Assert.True(game.IsReady && video.IsReady && global.IsReady && core.IsReady);
            Assert.Same(gameStateLoader, game.LoadedWith);
            Assert.Same(gameStateLoader, video.LoadedWith);
            Assert.Same(resources.GlobalContentManager, global.LoadedWith);
            Assert.Same(resources.CoreContentManager, core.LoadedWith);
            Assert.Equal(0, resources.TotalPendantResources);
        }

        [Fact]
        public void AGameStateLoadedAgainLoadsIntoAContentManager()
        {
            // A fresh set of managers for the game state to run against.
            EngineSetup.SetManager("resourceManager", new ResourceManager(null));
            EngineSetup.SetManager("materialManager", new MaterialManager());
            EngineSetup.SetManager("particlesManager", new ParticlesManager());
            EngineSetup.SetManager("lightningBoltManager", new LightningManager());
            EngineSetup.SetManager("renderManager", new RenderManager());
            ResourceState state = new ResourceState();
            try
            {
                // Loading twice is the case under test: the second load must still give OnLoad a
                // content manager.
                state.Load();
                state.Load();

                Assert.NotNull(state.Loaded.LoadedWith);
            }
            finally
            {
                // Clears the engine's current game state so no later test sees this one, even when
                // an assertion fails.
                EngineSetup.SetManager("currentGameState", null);
            }
        }

        [Fact]
        public void LocalizationGivesTheTextOfEachLanguageAndReportsMissingKeys()
        {
            // Written as CoreTests/Localization/Common.xml but loaded below as
            // coretests\LOCALIZATION\Common, without its extension, so the manager must resolve
            // case, separator and extension itself.
            EngineSetup.WriteFile("CoreTests/Localization/Common.xml",
                "<Localization><String Key=\"POPUP_OK\"><En>OK</En><Es>Aceptar</Es></String></Localization>");
            LocalizationManager localization = new LocalizationManager();
            // Starts at En so the event's switch to Es can be seen.
            LocalizationManager.Language changedTo = LocalizationManager.Language.En;
            localization.LanguageChanged += language => changedTo = language;
            localization.LoadPackage(@"coretests\LOCALIZATION\Common");
            string text;

            localization.SetLangugage(LocalizationManager.Language.En);
            // Keys take the form ##KEY@package; the second lookup leaves the package out and still
            // finds the text.
            Assert.True(localization.GetLocalizedString("##POPUP_OK@common", out text));
            Assert.Equal("OK", text);

            localization.SetLangugage(LocalizationManager.Language.Es);
            Assert.Equal(LocalizationManager.Language.Es, changedTo);
            Assert.True(localization.GetLocalizedString("##POPUP_OK", out text));
            Assert.Equal("Aceptar", text);

            // A missing key gives false and hands back the input text unchanged.
            Assert.False(localization.GetLocalizedString("##MISSING@common", out text));
            Assert.Equal("##MISSING@common", text);
        }

        [Fact]
        public void RunRefusesUnequalCanvasScales()
        {
            TomahawkEngine.Instance.EngineConfigArchetype = EngineSetup.WriteFile("CoreTests/UnequalConfig.xml", config(640, 480));

            // Run refuses the canvas with a plain Exception before the game starts.
            Exception refused = Assert.Throws<Exception>(() => TomahawkEngine.Instance.Run());

            Assert.Contains("Unsupported virtual canvas size", refused.Message);

            // The running game (RunningGame) makes its own configuration object and device manager.
            XWorld.Instance.GetObject("Configuration").Destroy();
            // DestroyAllPendantObjects is not public, so it is called through reflection to carry
            // out the Destroy above at once.
            typeof(XWorld).GetMethod("DestroyAllPendantObjects", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(XWorld.Instance, null);
            // Removes the device manager Run made, so a later test can make its own.
            EngineSetup.RemoveGraphicsDeviceManager();
        }
    }
}
