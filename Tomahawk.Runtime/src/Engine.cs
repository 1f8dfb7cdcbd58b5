/*
 * Hosts the game loop and the engine's subsystems. Run reads the engine configuration, sets up the
 * graphics device manager and checks the virtual canvas scale, then hands control to the framework
 * loop. Initialize builds the subsystem managers, console and default camera, and LoadContent
 * loads the scene shaders. Each frame, Update and Draw then drive those managers in a fixed order.
 * A single instance made by the static constructor is reached through Instance, and its graphics
 * device doubles as the resource lock. Events let a game hook in around initialization, update,
 * rendering and game-state unload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Tomahawk.Runtime.Attributes;
using Tomahawk.Runtime.Audio;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Components;
using Tomahawk.Runtime.Console;
using Tomahawk.Runtime.Debug;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.LoadingScreens;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Networking;
using Tomahawk.Runtime.Physics;
using Tomahawk.Runtime.Physics.Interfaces;
using Tomahawk.Runtime.Physics2D;
using Tomahawk.Runtime.Player;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.LightningBolts;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Rendering.Particles;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Scene;
using Tomahawk.Runtime.Storage;
using Tomahawk.Runtime.Utils;

using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime
{
    /// <summary>
    /// This class implements the base structure of the engine. Usually a project derives from this class.
    /// The XNA-Object from which the engine inherits considers rendering and game logic.
    /// Therefore some basic XNA-functionality (initialization, logic update step and drawing step) has
    /// been extended in order to support the simulation of multibody systems.
    /// </summary>
    public class Engine : Game
    {
        #region Performance Sections

        private static Profile UpdateSection = Profile.Get("Engine.Update");
        private static Profile DrawSection = Profile.Get("Engine.Draw");

        #endregion

        #region Delegates and Events

        public delegate void EngineNotification();
        public delegate void GenericRenderDelegate();
        public delegate void UpdateNotification(float elapsedTime);
        public delegate void CustomRenderingDelegate( GameTime gameTime, GraphicsDevice gd );
        public delegate void GameStateDelegate(GameState gameState);

        /// <summary>
        /// Each notification is a private event behind an explicit add/remove pair, so outside code
        /// can only subscribe. The engine raises it itself after a null check, since an event with
        /// no subscribers is null.
        /// </summary>
        private event EngineNotification beforeInitialize;
        /// <summary>
        /// Notification sent just before the engine initializes.
        /// </summary>
        public event EngineNotification OnBeforeInitialize
        {
            add { beforeInitialize += value; }
            remove { beforeInitialize -= value; }
        }

        private event EngineNotification afterInitialize;
        /// <summary>
        /// Notification sent just after the engine initializes.
        /// </summary>
        public event EngineNotification OnAfterInitialize
        {
            add { afterInitialize += value; }
            remove { afterInitialize -= value; }
        }

        private event EngineNotification trialUnlock;
        /// <summary>
        /// Notification sent when the game is bought
        /// </summary>
        public event EngineNotification OnTrialUnlock
        {
            add { trialUnlock += value; }
            remove { trialUnlock -= value; }
        }

        private event UpdateNotification beforeUpdate;
        /// <summary>
        /// Notification sent just before the game updates.
        /// </summary>
        public event UpdateNotification OnBeforeUpdate
        {
            add { beforeUpdate += value; }
            remove { beforeUpdate -= value; }
        }

        private event UpdateNotification afterUpdate;
        /// <summary>
        /// Notification sent just after the game updates.
        /// </summary>
        public event UpdateNotification OnAfterUpdate
        {
            add { afterUpdate += value; }
            remove { afterUpdate -= value; }
        }

        /// <summary>
        /// While any handler is attached, Draw hands the whole frame to it and skips both built-in
        /// render paths.
        /// </summary>
        private event CustomRenderingDelegate customRendering;
        /// <summary>
        /// Event fired when the engine renders a new frame. You must set the scene
        /// effect and call the method "DrawScene" calling your effect Technique/Pass with the scene effect.
        /// </summary>
        public event CustomRenderingDelegate OnCustomRendering
        {
            add { customRendering += value; }
            remove { customRendering -= value; }
        }

        private event GameStateDelegate beforeGamestateUnload;
        /// <summary>
        /// Notification sent before actually unloading the GameState
        /// </summary>
        public event GameStateDelegate OnBeforeGamestateUnload
        {
            add { beforeGamestateUnload += value; }
            remove { beforeGamestateUnload -= value; }
        }

        #endregion

        #region Private variables
        /// <summary>
        /// Set by the static constructor; a derived game may replace it through the Instance
        /// setter, and every later Engine.Instance lookup sees the new value.
        /// </summary>
        protected static Engine instance = null;

        //Graphics
        private GraphicsDeviceManager graphicsDeviceManager;

        //Services
        private ResourceManager resourceManager;
        private InputManager inputManager;
        private SceneManager sceneManager;
        private CameraManager cameraManager;
        private CanvasManager canvasManager;
        private PhysicsManager physicsManager;
        private Physics2DManager physics2DManager;
        private AudioManager audioManager;
        private RenderManager renderManager;
        private MaterialManager materialManager;
        private ParticlesManager particlesManager;
        private LightningManager lightningBoltManager;
        private PlayerManager playerManager;
        private StorageManager storageManager;
        private NetworkManager networkManager;
        private LocalizationManager localizationManager;

        //Engine properties
        private XEngineConfiguration engineConfiguration;
        /// <summary>
        /// Both values are read only in Run, where they select the configuration object to create;
        /// they must be set before Run to take effect.
        /// </summary>
        private Type engineCofigType = typeof( XEngineConfiguration );
        private String engineConfigArchetype = "Tomahawk.Content\\Config\\EngineConfig.xml";
        /// <summary>
        /// Screen size divided by virtual canvas size, filled in Run; it stays (1, 1) until then.
        /// </summary>
        private Vector2 virtualCanvasScale = Vector2.One;
        private Color clearColor = Color.CornflowerBlue;
        private float clearDepth = 1.0f;
        private Color ambientColor = new Color(1, 1, 1, 1.0f);
        private Tomahawk.Runtime.Debug.Console debugConsole = null;

        //XGameStates
        private GameState currentGameState = null;
        /// <summary>
        /// Trial state seen at the end of the previous Update, compared with the live value to
        /// detect the switch from trial to full game.
        /// </summary>
        private bool isTrialModeLastValue;
        #endregion

        #region Instance properties
        /// <summary>
        /// The static instance of the GameEngine-Class
        /// </summary>
        public static Engine Instance
        {
            get

            {
                return Engine.instance;
            }
            set
            {
                Engine.instance = value;
            }
        }

        /// <summary>
        /// The graphics device object serves as the monitor for resource work such as
        /// SpriteEffect's clone. Locking on null throws in C#, so this lock can only be taken once
        /// the device exists.
        /// </summary>
        public static Object ResourceLock
        {
            get
            {
                return Engine.Instance.GraphicsDevice;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once before Engine is first used, so Instance is non-null from then on; the null
        /// assignment is overwritten at once.
        /// </summary>
        static Engine()
        {
            Engine.instance = null;
            Engine.instance = new Engine();
        }

        /// <summary>
        /// Protected, so engines are created only by derived classes and by the static constructor.
        /// </summary>
        protected Engine()
        {
        }
        #endregion

        public Type EngineConfigType
        {
            get
            {
                return this.engineCofigType;
            }
            set
            {
                this.engineCofigType = value;
            }
        }
        public String EngineConfigArchetype
        {
            get
            {
                return this.engineConfigArchetype;
            }
            set
            {
                this.engineConfigArchetype = value;
            }
        }
        /// <summary>
        /// Hides Game.Run rather than overriding it, so this setup runs only when Run is called
        /// through an Engine reference; a call through a Game reference goes straight to the
        /// framework loop.
        /// </summary>
        public new void Run()
        {
            // Every later step reads the configuration, so it is created first. The as cast yields
            // null for any other type, and the next line would then throw.
            engineConfiguration = XWorld.Instance.CreateObject( engineCofigType, "Configuration", engineConfigArchetype ) as XEngineConfiguration;
            
            SerialBoost.Instance.UsePackages = engineConfiguration.SerialBoostEnabled;

            // The reset and device-settings handlers are attached before InitGraphicsMode calls
            // ApplyChanges, so they are in place for the first device setup.
            graphicsDeviceManager = new GraphicsDeviceManager( this );
            graphicsDeviceManager.DeviceReset += OnDeviceReset;
            graphicsDeviceManager.PreparingDeviceSettings += OnPreparingDeviceSettings;

            graphicsDeviceManager.SynchronizeWithVerticalRetrace = engineConfiguration._Video.vsync;

            // The back buffer takes the configured screen size, in a window.
            InitGraphicsMode( graphicsDeviceManager, engineConfiguration._Video.screenWidth, engineConfiguration._Video.screenHeight, true );

            // Worked example: a 1280x720 screen over a 640x360 canvas gives (2, 2) and passes.
            // Over a 640x480 canvas it gives (2, 1.5), and the check below throws.
            virtualCanvasScale.X = (float)engineConfiguration._Video.screenWidth / (float)engineConfiguration._Video.virtualCanvasWidth;
            virtualCanvasScale.Y = (float)engineConfiguration._Video.screenHeight / (float)engineConfiguration._Video.virtualCanvasHeight;

            if ( virtualCanvasScale.X != virtualCanvasScale.Y )
            {
                //For now, the game only supports pixels that are perfect squares.
                throw new Exception( "Unsupported virtual canvas size. Must be multiple of the screen size" );
            }

            // Create a new instance of the GamerServicesComponent
            this.Components.Add( new GamerServicesComponent( this ) );
            // Trial simulation is only switched on here, never off. It is set before IsTrialMode
            // is read below to seed isTrialModeLastValue.
            if( engineConfiguration.SimulateTrialMode == true )
            {
                Guide.SimulateTrialMode = true;
            }

            isTrialModeLastValue = Guide.IsTrialMode;

            // base.Run enters the framework game loop, which calls Initialize, then Update and
            // Draw each frame until exit, then EndRun.
            base.Run();


        }

        private void OnPreparingDeviceSettings( object sender, PreparingDeviceSettingsEventArgs e )
        {
            PresentationParameters param = e.GraphicsDeviceInformation.PresentationParameters;
            // Writes the configured multisample count into the settings being prepared, so it
            // applies to the device being created or reset.
            param.MultiSampleCount = Engine.Instance.EngineConfiguration._Video.multisampling;
        }

        private void OnDeviceReset( object sender, EventArgs e )
        {
            // A reset can arrive before Initialize has created renderManager; the guard skips
            // reloading surfaces until then.
            if( this.RenderManager != null && this.GraphicsDevice != null )
            {
                RenderManager.ReloadSurfaces( this.GraphicsDevice );
            }
        }

        #region XNA Functions

        /// <summary>
        /// Initializes the engine (incl. Physics rendering and XNA-primitives)
        /// </summary>
        protected override void Initialize()
        {
            // Created first because LoadContent, reached through base.Initialize below, loads its
            // graphics content.
            debugConsole = new Tomahawk.Runtime.Debug.Console();

            // Passed by ref, so the component refers to the configuration's own console field
            // rather than to a copy.
            ConsoleComponent.Register( this, ref engineConfiguration._Console );

            ConsoleComponent.WriteLine( "###", Color.LightGreen );
            ConsoleComponent.WriteLine( "### Tomahawk Engine Console", Color.LightGreen );
            ConsoleComponent.WriteLine( "###", Color.LightGreen );
            ConsoleComponent.WriteLine( "", Color.LightGreen );
            // HandleConsoleInput issues this prompt again after every line it handles.
            ConsoleComponent.Prompt( ">> ", HandleConsoleInput );

            sceneManager = new SceneManager();
            // The physics managers exist only when enabled in the configuration. Update, EndRun
            // and the 2D call below test the same flags before touching them.
            if( engineConfiguration._Physics.enabled )
            {
                physicsManager = new PhysicsManager();
            }
            if( engineConfiguration._Physics.enabled2D )
            {
                physics2DManager = new Physics2DManager();
            }
            canvasManager = new CanvasManager(this.GraphicsDevice);
            inputManager = new InputManager();
            cameraManager = new CameraManager();
            audioManager = new AudioManager(engineConfiguration._Audio.settings);
            resourceManager = new ResourceManager(this.GraphicsDevice);
            playerManager = new PlayerManager();
            renderManager = new RenderManager();
            materialManager = new MaterialManager();
            particlesManager = new ParticlesManager();
            lightningBoltManager = new LightningManager();
            networkManager = new NetworkManager();
            localizationManager = new LocalizationManager();

            storageManager = new StorageManager( this );

            // The default camera is sized from the current viewport and made active before
            // beforeInitialize fires, so handlers find every manager and a camera already in
            // place.
            Engine.Instance.SceneManager.CreateCamera( this.graphicsDeviceManager.GraphicsDevice.Viewport, "default" );
            Engine.Instance.CameraManager.SetActiveCamera( "default" );

            if (beforeInitialize != null) beforeInitialize();

            // Loop timing is set after beforeInitialize, so the configured values replace any a
            // handler sets there.
            IsFixedTimeStep = engineConfiguration._GameLoop.FixedStep;

            // For example, a TargetElapsed of 1/60 gives a step of about 16.7 ms when FixedStep is
            // true.
            TargetElapsedTime = TimeSpan.FromSeconds(engineConfiguration._GameLoop.TargetElapsed);

            if( engineConfiguration._Physics.enabled2D )
            {
                physics2DManager.Initialize();
            }

            FramerateComponent.Register( this, ref engineConfiguration._Overlay.framerate );
            FreeCamComponent.Register( this, ref engineConfiguration._Overlay.freeCam );
            InfoComponent.Register( this, ref engineConfiguration._Overlay.info );

            // base.Initialize also runs LoadContent, so the scene shaders are loaded before
            // afterInitialize fires.
            base.Initialize();

            // Set only now that renderManager exists, because the setter also writes into
            // RenderManager.Environment.
            this.AmbientColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

            if (afterInitialize != null) afterInitialize();


            
        }

        /// <summary>
        /// Describes the properties of the graphics mode XNA should use.
        /// </summary>
        private bool InitGraphicsMode( GraphicsDeviceManager graphics, int iWidth, int iHeight, bool bFullScreen )
        {
            graphics.PreferredBackBufferWidth = iWidth;
            graphics.PreferredBackBufferHeight = iHeight;
            // Windowed on the desktop: a fullscreen window keeps its first size where no window
            // manager runs (Xvfb), and the frame would not fit it.
            graphics.IsFullScreen = false;
            graphics.PreferMultiSampling = false;

            graphics.ApplyChanges();

            return true;
        }

        /// <summary>
        /// Splits the line on spaces and tabs. The first word is the command name, and the full
        /// word array, name included, goes to the command. Whatever it returns is printed. Repeated
        /// separators leave empty words in the array.
        /// </summary>
        private void HandleConsoleInput( String text )
        {
            // The command table is built lazily, on the first line entered.
            if( false == ConsoleCommand.IsCommandTableBuilt )
            {
                ConsoleCommand.BuidCommandTable();
            }

            string[] args = text.Split( new char[] { ' ', '\t' } );

            if( args.Length > 0 )
            {
                string cmdOutput = ConsoleCommand.Execute( args[ 0 ], args );

                ConsoleComponent.WriteLine( cmdOutput, Color.LightYellow );
            }
            ConsoleComponent.Prompt( ">> ", HandleConsoleInput );
        }

        /// <summary>
        /// Allows the game to load content.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            debugConsole.LoadGraphicsContent( this.graphicsDeviceManager.GraphicsDevice, Content );

            // Draw chooses its render path by whether SceneShader is set, so these loads decide
            // how every later frame is drawn.
            RenderManager.SceneShader = MaterialManager.Load<SASSceneEffect>( engineConfiguration._Video.sceneShaderName, Content );
            RenderManager.ObjectShaderOverride = MaterialManager.Load<SASEffect>( engineConfiguration._Video.objectShaderOverrideName, Content);
        }

        public Color ClearColor
        {
            get
            {
                return this.clearColor;
            }
            set
            {
                this.clearColor = value;
            }
        }

        public float ClearDepth
        {
            get
            {
                return this.clearDepth;
            }
            set
            {
                this.clearDepth = value;
            }
        }
        /// <summary>
        /// Color for scene ambient light (where applicable)
        /// </summary>
        public Color AmbientColor
        {
            get
            {
                return this.ambientColor;
            }

            set
            {
                this.ambientColor = value;
                // Besides storing the value, the setter copies it as a 0 to 1 RGBA vector into the
                // environment's first light.
                RenderManager.Environment.light0.ambient = value.ToVector4();
            }
        }

        protected override bool BeginDraw()
        {
            // While a loading screen is working and unfinished, it draws alone. Returning false
            // makes the framework skip Draw and EndDraw for this frame.
            if( LoadingScreen.Working && false == LoadingScreen.LoadingFinished )
            {
                LoadingScreen.Draw();

                return false;
            }

            return base.BeginDraw();
        }


        public event GenericRenderDelegate OnBeforePreRender;
        public event GenericRenderDelegate OnAfterPostRender;

        /// <summary>
        /// Renders the game.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw( GameTime gameTime )
        {
            // Shader time values come from the framework clock and are not scaled by TimeSpeed.
            RenderManager.Environment.time = (float)gameTime.TotalGameTime.TotalSeconds;
            RenderManager.Environment.elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            GraphicsDevice gd = graphicsDeviceManager.GraphicsDevice;
            
            if( this.OnBeforePreRender != null ) OnBeforePreRender();
            // XWorld prepares its objects before whichever render path runs below.
            XWorld.Instance.PreRender();


            // A custom renderer wins, then the scene shader path, then the plain path. Only the
            // plain path clears the back buffer itself and renders the canvas.
            if( null != customRendering )
            {
                customRendering( gameTime, gd );
            }
            else if( RenderManager.SceneShader != null )
            {
                // Both built-in paths set SASEffect's render group to Color before the scene
                // manager's pre-render.
                SASEffect.currentRenderGroup = SASEffect.RenderGroup.Color;

                SceneManager.PreRender(gd);

                renderManager.PreRender( gd );
                RenderManager.SceneShader.Effect.DrawScene( gd );
                renderManager.PostRender( gd );

                this.SceneManager.PostRender( gd );
            }
            else
            {
                // Clear the backbuffer
                graphicsDeviceManager.GraphicsDevice.Clear( ClearOptions.Target | ClearOptions.DepthBuffer, ClearColor, ClearDepth, 0 );

                SASEffect.currentRenderGroup = SASEffect.RenderGroup.Color;
                SceneManager.PreRender(gd);
                SceneManager.Render(gd);
                SceneManager.PostRender(gd);

                canvasManager.Render();
            }

            // The debug console, and a loading screen that has finished but is still working, are
            // drawn after every render path, so they appear on top of the frame.
            if( Engine.Instance.engineConfiguration._Console.enabled ) debugConsole.Render( gd );

            if( LoadingScreen.Working && LoadingScreen.LoadingFinished )
            {
                LoadingScreen.Draw();
            }


            // base.Draw draws the game's registered drawable components after everything above.
            // OnAfterPostRender fires last.
            base.Draw(gameTime);

            if( this.OnAfterPostRender != null ) OnAfterPostRender();
        }

        /// <summary>
        /// Null until RenderShadows has run once.
        /// </summary>
        public Texture2D ShadowMapTexture
        {
            get
            {
                return this.txShadowMap;
            }
        }

        RenderTarget2D rtShadowMap;
        Texture2D txShadowMap;

        private void SetupShadowMap( GraphicsDevice device )
        {
            // The 512x512 shadow target is created here, on the first RenderShadows.
            rtShadowMap = new RenderTarget2D( device, 512, 512, false, SurfaceFormat.Color, DepthFormat.Depth24 );
        }

        /// <summary>
        /// Opaque blending and the default depth state are left set on the device for whatever
        /// draws next.
        /// </summary>
        public void RenderShadows( GraphicsDevice device )
        {
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;

            // The target is created once with the device of the first call and reused afterwards.
            if( rtShadowMap == null ) SetupShadowMap( device );

            // The target is only cleared to white and then unbound; it is read as the texture
            // after the unbind.
            device.SetRenderTarget( rtShadowMap );

            this.graphicsDeviceManager.GraphicsDevice.Clear( Color.White );

            device.SetRenderTarget( null );

            // A RenderTarget2D is a Texture2D, so the target itself is handed out as the shadow
            // texture without a copy.
            this.txShadowMap = rtShadowMap;
        }
        #endregion


        #region Access Methods


        /// <summary>
        /// Looked up on every access; GetService returns null when nothing is registered for
        /// IPhysicsService.
        /// </summary>
        public IPhysicsService PhysService
        {
            get
            {
                return (IPhysicsService)this.Services.GetService( typeof( IPhysicsService ) );
            }
        }

        /// <summary>
        /// The object of the graphcs device
        /// </summary>
        public GraphicsDeviceManager GraphicDeviceManager
        {
            get
            {
                return this.graphicsDeviceManager;
            }
        }

        /// <summary>
        /// Returns a reference to the current scene manager.
        /// </summary>
        public SceneManager SceneManager
        {
            get
            {
                return sceneManager;
            }
        }

        /// <summary>
        /// Returns a reference to the current input manager.
        /// </summary>
        public InputManager InputManager
        {
            get
            {
                return inputManager;
            }
        }

        public CameraManager CameraManager
        {
            get
            {
                return cameraManager;
            }
        }

        public CanvasManager CanvasManager
        {
            get
            {
                return canvasManager;
            }
        }

        public PhysicsManager PhysicsManager
        {
            get
            {
                return physicsManager;
            }
        }

        public Physics2DManager Physics2DManager
        {
            get
            {
                return physics2DManager;
            }
        }

        public AudioManager AudioManager
        {
            get
            {
                return audioManager;
            }
        }

        public Tomahawk.Runtime.Debug.Console DebugConsole
        {
            get
            {
                return debugConsole;
            }
        }

        /// <summary>
        /// The object of the ResourceManager
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                return resourceManager;
            }
        }

        public Vector2 VirtualCanvasScale
        {
            get
            {
                return virtualCanvasScale;
            }
        }

        public XEngineConfiguration EngineConfiguration
        {
            get
            {
                return engineConfiguration;
            }
        }

        public GameState CurrentGameState
        {
            get
            {
                return currentGameState;
            }
        }

        public RenderManager RenderManager
        {
            get
            {
                return this.renderManager;
            }
        }

        public MaterialManager MaterialManager
        {
            get
            {
                return this.materialManager;
            }
        }

        public ParticlesManager ParticlesManager
        {
            get
            {
                return this.particlesManager;
            }
        }

        public LightningManager LightningBoltManager
        {
            get
            {
                return lightningBoltManager;
            }
        }

        public PlayerManager PlayerManager
        {
            get
            {
                return playerManager;
            }
        }

        public StorageManager StorageManager
        {
            get
            {
                return storageManager;
            }
        }

        public NetworkManager NetworkManager
        {
            get
            {
                return networkManager;
            }
        }

        public LocalizationManager LocalizationManager
        {
            get
            {
                return localizationManager;
            }
        }

        /// <summary>
        /// Read live from Guide on each access, unlike isTrialModeLastValue, which holds last
        /// frame's value.
        /// </summary>
        public bool IsTrialMode
        {
            get
            {
                return Guide.IsTrialMode;
            }
        }

        public void DebugSimulateBuy()
        {
            this.engineConfiguration.SimulateTrialMode = false;
        }

        private float timeSpeed = 1.0f;

        /// <summary>
        /// Multiplies the frame time that Update hands to the subsystems: 0 freezes them and 2
        /// doubles their pace. The gameTime passed to base.Update and Draw stays unscaled.
        /// </summary>
        public float TimeSpeed
        {
            get
            {
                return timeSpeed;
            }
            set
            {
                timeSpeed = value;
            }
        }

        protected override void Update( GameTime gameTime )
        {
            // Example: a 1/60 s frame at TimeSpeed 0.5 gives an elapsedTime of about 0.0083 s for
            // every subsystem below.
            float elapsedTime = (float)( gameTime.ElapsedGameTime.TotalSeconds * timeSpeed );

            //First update the Loading Screen
            if( true == LoadingScreen.Working )
            {
                LoadingScreen.Update( elapsedTime );
                if( false == LoadingScreen.LoadingFinished ) return;
            }

            this.storageManager.Update();

            // WaitForResults and UpdateWorld run before any other subsystem, and Simulate runs
            // only after afterUpdate. Handlers and logic in this frame therefore run between those
            // two calls.
            if( engineConfiguration._Physics.enabled )
            {
                this.PhysicsManager.WaitForResults();
                this.PhysicsManager.UpdateWorld();
            }

            if( null != beforeUpdate ) beforeUpdate( elapsedTime );
            
            // Audio, network, console and input update after the beforeUpdate handlers, all with
            // the scaled time.
            this.audioManager.Update( elapsedTime );
            this.networkManager.Update( elapsedTime );
            this.debugConsole.Update( elapsedTime );
            this.inputManager.Update( elapsedTime );
            
            // Logic objects update after the input manager, so they see this frame's input.
            XWorld.Instance.Update( elapsedTime );

            this.sceneManager.Update();

            // Stores the scaled value, so LastElapsedTime reflects TimeSpeed.
            lastElapsedTime = elapsedTime;

            if( null != this.currentGameState )
            {
                // Pending resources load through the current game state's content manager; with no
                // game state, nothing is loaded here.
                this.resourceManager.LoadPendantResources( this.currentGameState.ContentManager );
            }

            if( null != afterUpdate ) afterUpdate( elapsedTime);

            if( engineConfiguration._Physics.enabled ) this.PhysicsManager.Simulate( elapsedTime );
            if( engineConfiguration._Physics.enabled2D ) physics2DManager.Update(elapsedTime);

            // Fires only on the change from trial to full, true last frame and false now. It never
            // fires when the game starts unlocked or stays in trial.
            if( isTrialModeLastValue && false == this.IsTrialMode ) if( null != trialUnlock ) trialUnlock();
            isTrialModeLastValue = this.IsTrialMode;

            base.Update( gameTime );
        }

        private float lastElapsedTime;

        public float LastElapsedTime
        {
            get
            {
                return lastElapsedTime;
            }
        }

        /// <summary>
        /// Only replaces the reference; NotifyBeforeUnload is a separate call.
        /// </summary>
        internal void setCurrentGameState( GameState gameState )
        {
            this.currentGameState = gameState;
        }

        public void Stop()
        {
            this.Exit();
        }

        #endregion

        #region Default Device state setter


        private void setDeviceStateDefault3D( GraphicsDevice device )
        {
            device.BlendState = new BlendState { ColorSourceBlend = Blend.One, AlphaSourceBlend = Blend.One, ColorDestinationBlend = Blend.DestinationAlpha, AlphaDestinationBlend = Blend.DestinationAlpha };
            device.SamplerStates[ 0 ] = SamplerState.LinearWrap;
        }

        #endregion


        protected override void EndRun()
        {
            // Mirrors Initialize: only the managers created under the enabled flags are disposed.
            if( engineConfiguration._Physics.enabled )
            {
                this.physicsManager.Dispose();
            }

            if( engineConfiguration._Physics.enabled2D )
            {
                this.physics2DManager.Dispose();
            }

            if( null != LoadingScreen.ActiveScreen ) LoadingScreen.ActiveScreen.Dispose();

            // The console is saved as console.log through the storage manager before the framework
            // finishes shutting down.
            if( null != ConsoleComponent.Instance ) Engine.Instance.StorageManager.Save<ConsoleComponent>( ConsoleComponent.Instance, "Console", "console.log" );

            base.EndRun();
        }

        public void ShowSimplePopUpMessage( String Title, String Msg, IEnumerable<String> options )
        {
            PlayerIndex index = PlayerIndex.One;

            // Falls back to player one's gamepad when no default player is set; option 0 is the
            // default button.
            if( this.playerManager.DefaultPlayer != null ) index = playerManager.DefaultPlayer.GamepadIndex;

            Guide.BeginShowMessageBox( index, Title, Msg, options, 0, MessageBoxIcon.Alert, popUpCallback, null );
        }

        private void popUpCallback( IAsyncResult ar )
        {
            // The chosen button returned by EndShowMessageBox is not kept; the call only completes
            // the asynchronous message box.
            Guide.EndShowMessageBox( ar );
        }

        internal void NotifyBeforeUnload( GameState prevGameState )
        {
            if( null != beforeGamestateUnload ) beforeGamestateUnload( prevGameState );
        }

        public void DestroyPendantLogicObjects()
        {
            XWorld.Instance.DestroyAllPendantObjects();
        }

        /// <summary>
        /// Background is 0, and each later stage is one higher, up to Hud at 4.
        /// </summary>
        public enum RenderingStages
        {
            Background = 0,
            BeforeScene,
            Scene,
            AfterScene,
            Hud,
        }

    }
}
