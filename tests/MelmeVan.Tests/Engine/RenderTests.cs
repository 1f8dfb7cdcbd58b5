/*
 * Tests rendering against a real graphics device: graphicsDeviceManager reuses or makes the
 * engine's device manager and creates its device, since Game.Run never runs here. Managers go into
 * Engine.Instance by hand, activeCamera installs a single active camera and updateWorld drives one
 * world frame through reflection. Every test that makes a device removes the device services and
 * disposes the manager in a finally block. A test that makes a scene manager also resets
 * SceneNode's static root flag, so the next test can make a root node again.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Components;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Rendering.Particles;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Scene;
using Xunit;
using TomahawkEngine = Tomahawk.Runtime.Engine;

namespace MelmeVan.Tests.Engine
{
    /// <summary>
    /// The engine's rendering (003): particle emitters, billboards, the shadow map and the overlay
    /// grid. Needs a display (xvfb) for the graphics device and the placeholder effects
    /// (tools/ContentGen) in the output folder.
    /// </summary>
    [Collection("Engine")]
    public class RenderTests
    {
        /// <summary>
        /// Hands out a 1x1 white texture for any texture name, so no texture asset is needed.
        /// </summary>
        private class WhiteTextureContent : ContentManager
        {
            /// <summary>
            /// Built on the engine's services, so loads other than textures fall back to normal
            /// content loading from the output folder.
            /// </summary>
            public WhiteTextureContent() : base(TomahawkEngine.Instance.Services) { }

            public override T Load<T>(string assetName)
            {
                // Only Texture2D is intercepted; effects and other assets still load from disk.
                if (typeof(T) != typeof(Texture2D))
                    return base.Load<T>(assetName);
                // A new texture on every call, which needs the engine's device to exist already.
                Texture2D white = new Texture2D(TomahawkEngine.Instance.GraphicsDevice, 1, 1);
                white.SetData(new Color[] { Color.White });
                return (T)(object)white;
            }
        }

        /// <summary>
        /// An overlay with nothing of its own to draw, for DrawGrid.
        /// </summary>
        private class GridOverlay : OverlayComponent
        {
            public GridOverlay() : base(Vector2.Zero, TomahawkEngine.Instance) { }
            protected override void OnUpdate(GameTime gameTime) { }
            protected override void OnDraw2D(GameTime gameTime) { }
            protected override void OnDraw3D(GameTime gameTime) { }
        }

        /// <summary>
        /// Puts in a camera manager with one camera, the active one, and gives that camera.
        /// </summary>
        private static Camera activeCamera()
        {
            // Replaces any camera manager an earlier test left on the engine.
            CameraManager cameras = new CameraManager();
            Camera camera = new Camera();
            cameras.AddCamera(camera, "default");
            cameras.SetActiveCamera("default");
            EngineSetup.SetManager("cameraManager", cameras);
            return camera;
        }

        /// <summary>
        /// The engine's device manager with its device (Engine.Run makes one in the game).
        /// </summary>
        private static GraphicsDeviceManager graphicsDeviceManager()
        {
            // Reuses a device manager already registered with the engine's services and makes one
            // only when there is none; RemoveGraphicsDeviceManager takes those services away
            // again.
            GraphicsDeviceManager graphics = (GraphicsDeviceManager)TomahawkEngine.Instance.Services.GetService(typeof(IGraphicsDeviceManager))
                ?? new GraphicsDeviceManager(TomahawkEngine.Instance);
            // The device is created explicitly through IGraphicsDeviceManager, because nothing
            // runs the game loop that would create it.
            if (graphics.GraphicsDevice == null)
                ((IGraphicsDeviceManager)graphics).CreateDevice();
            return graphics;
        }

        /// <summary>
        /// One frame of the world's update (XObject.Update is internal).
        /// </summary>
        private static void updateWorld(float elapsedTime)
        {
            // Advances XWorld by elapsedTime seconds, as one frame of the game would.
            typeof(XObject).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(XWorld.Instance, new object[] { elapsedTime });
        }

        [Fact]
        public void AnEmitterArchetypeMakesParticlesThatAgeAndDie()
        {
            GraphicsDeviceManager graphics = graphicsDeviceManager();
            try
            {
                // Makes a scene manager only when none exists, since only one root node may be
                // made until the static flag is reset.
                if (TomahawkEngine.Instance.SceneManager == null)
                    EngineSetup.SetManager("sceneManager", new SceneManager());
                // This time the resource manager gets the device, which the particle systems'
                // resources are loaded with.
                ResourceManager resources = new ResourceManager(TomahawkEngine.Instance.GraphicsDevice);
                EngineSetup.SetManager("resourceManager", resources);
                EngineSetup.SetManager("particlesManager", new ParticlesManager());

                EngineSetup.WriteFile("RenderTests/Particles.xml",
                    "<ParticleSettingsCollection><Collection><ParticleSettings><name>Spark</name><TextureName>white</TextureName>"
                    + "<Count>100</Count><Duration>0.5</Duration><Emitter /></ParticleSettings></Collection></ParticleSettingsCollection>");
                // The emitter loads its settings by name@file in a different case from the file
                // written above, in the GameState pool, at 20 particles a second from a point
                // moving up.
                string archetype = EngineSetup.WriteFile("RenderTests/Emitter.xml",
                    "<XParticleEmitterComponent xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Emitters>"
                    + "<ParticleEmitter pool=\"GameState\"><Settings>Spark@renderTESTS\\particles.xml</Settings>"
                    + "<ParticlesPerSecond>20</ParticlesPerSecond><Source xsi:type=\"ParticleSourcePoint\"><Velocity><Y>1</Y></Velocity></Source>"
                    + "<Enabled>true</Enabled></ParticleEmitter></Emitters></XParticleEmitterComponent>");

                // Creating the object leaves its particle system pending until the resources are
                // loaded below.
                XParticleEmitterComponent emitter = (XParticleEmitterComponent)XWorld.Instance.CreateObject(typeof(XParticleEmitterComponent), "RenderTestsEmitter", archetype);
                WhiteTextureContent content = new WhiteTextureContent();
                // Loads with WhiteTextureContent, so the texture name white resolves to a 1x1
                // white texture.
                resources.LoadPendantResources(content);
                ParticleSystem particles = emitter.emitters[0].ParticleSystem;

                // Each particle system made from the settings has an emitter of its own.
                ParticleSettings first = TomahawkEngine.Instance.ParticlesManager.Load("Spark@renderTESTS\\particles.xml", content).Settings;
                // Loading the same settings twice must give two distinct Emitter objects.
                ParticleSettings second = TomahawkEngine.Instance.ParticlesManager.Load("Spark@renderTESTS\\particles.xml", content).Settings;
                Assert.NotNull(first.Emitter);
                Assert.NotSame(first.Emitter, second.Emitter);

                // 2 s at 20 a second start 40 particles, and each lives 0.5 s.
                for (int frame = 0; frame < 40; frame++)
                    updateWorld(0.05f);
                // At 20 a second with a 0.5 s life about 20 x 0.5 = 10 particles are alive at
                // once; the range allows for per-frame rounding.
                Assert.InRange(particles.ActiveParticles, 5, 12);

                // Disabled, the emitter starts no new particles; 11 frames of 0.05 s make 0.55 s,
                // longer than the 0.5 s life, so none remain.
                emitter.Enabled = false;
                for (int frame = 0; frame < 11; frame++)
                    updateWorld(0.05f);
                Assert.Equal(0, particles.ActiveParticles);
            }
            finally
            {
                // Removes the services before disposing the manager, so no service entry outlives
                // its device.
                EngineSetup.RemoveGraphicsDeviceManager();
                graphics.Dispose();
                // Its scene manager makes the one root node allowed; the game's makes its own.
                typeof(SceneNode).GetField("rootSceneNodeCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
        }

        [Fact]
        public void ABillboardsChildrenFollowItWhenOnlyTheCameraMoves()
        {
            if (TomahawkEngine.Instance.SceneManager == null)
                EngineSetup.SetManager("sceneManager", new SceneManager());
            Camera camera = activeCamera();
            // A child of the root node, detached again at the end so it does not stay in the
            // scene.
            SceneNode billboard = TomahawkEngine.Instance.SceneManager.RootNode.CreateChildSceneNode();
            try
            {
                billboard.IsBillBoard = true;
                billboard.Position = new Vector3(0, 0, -10);
                SceneNode child = billboard.CreateChildSceneNode();
                child.Position = Vector3.Right;
                // The first update gives every node its matrices before the camera moves.
                TomahawkEngine.Instance.SceneManager.Update();

                // Only the camera moves; the billboard must turn toward it on the next update.
                camera.LookAt(new Vector3(10, 0, 0), billboard.Position, Vector3.Up);
                TomahawkEngine.Instance.SceneManager.Update();

                // The child's world matrix must equal its local matrix times the billboard's new
                // world matrix, so it turns with the billboard.
                Assert.Equal(child.LocalMatrix * billboard.WorldMatrix, child.WorldMatrix);
            }
            finally
            {
                billboard.SetParent(null);
                typeof(SceneNode).GetField("rootSceneNodeCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
        }

        [Fact]
        public void RenderShadowsGivesAShadowMapClearedToWhite()
        {
            GraphicsDeviceManager graphics = graphicsDeviceManager();
            try
            {
                // The engine's own device manager field, which Engine.Initialize would set.
                EngineSetup.SetManager("graphicsDeviceManager", graphics);

                TomahawkEngine.Instance.RenderShadows(graphics.GraphicsDevice);

                // The test expects a 512x512 shadow map in which every texel is white.
                Color[] texels = new Color[512 * 512];
                TomahawkEngine.Instance.ShadowMapTexture.GetData(texels);
                Assert.True(texels.All(texel => texel == Color.White));
            }
            finally
            {
                // The shadow map render target is cleared from the engine so a later test makes a
                // new one.
                EngineSetup.SetManager("rtShadowMap", null);
                EngineSetup.SetManager("graphicsDeviceManager", null);
                EngineSetup.RemoveGraphicsDeviceManager();
                graphics.Dispose();
            }
        }

        [Fact]
        public void DrawGridDrawsTheGridWhereTheWorldMatrixPutsIt()
        {
            GraphicsDeviceManager graphics = graphicsDeviceManager();
            try
            {
                Camera camera = activeCamera();
                // The camera sits 10 units above the origin looking down, with Forward as its up
                // vector.
                camera.LookAt(new Vector3(0, 10, 0), Vector3.Zero, Vector3.Forward);
                GridOverlay overlay = new GridOverlay();
                overlay.Initialize();
                // A 64x64 target cleared to black, so only what DrawGrid draws has colour.
                RenderTarget2D target = new RenderTarget2D(graphics.GraphicsDevice, 64, 64);
                graphics.GraphicsDevice.SetRenderTarget(target);
                graphics.GraphicsDevice.Clear(Color.Black);

                // One division: the grid's edges and its red and blue axes through the centre.
                Matrix world = Matrix.CreateTranslation(2, 0, 0);
                overlay.DrawGrid(world, 1, 1);
                // Projects the grid's centre to pixel coordinates with the same camera, to compare
                // with the drawn pixels.
                Vector3 centre = graphics.GraphicsDevice.Viewport.Project(world.Translation, camera.ProjectionMatrix, camera.ViewMatrix, Matrix.Identity);
                graphics.GraphicsDevice.SetRenderTarget(null);

                Color[] pixels = new Color[64 * 64];
                target.GetData(pixels);
                // i % 64 is the pixel's column, so this is the mean column of the red pixels; it
                // must lie within 2 pixels of the projected centre's x, showing the world matrix
                // moved the grid. With no red pixels at all, Average throws.
                double redColumn = Enumerable.Range(0, pixels.Length).Where(i => pixels[i] == Color.Red).Average(i => i % 64);
                Assert.InRange(redColumn, centre.X - 2, centre.X + 2);
            }
            finally
            {
                // The device services are removed before the manager is disposed.
                EngineSetup.RemoveGraphicsDeviceManager();
                graphics.Dispose();
            }
        }
    }
}
