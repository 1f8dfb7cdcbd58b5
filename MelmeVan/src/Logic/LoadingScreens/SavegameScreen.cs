using System;
using System.Threading;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Threading;

namespace MelmeVan.Logic.LoadingScreens
{
    // Saving screen Rendering logic. Not a loadingScreen
    // Makes rendering things in a parallel thread using parallel systems
    public class SavegameScreen
    {
        /// <summary>
        /// Holds a copy of the last rendered frame, which is drawn greyed out behind the save icon.
        /// </summary>
        private Texture2D backBufferTexture;

        private ContentManager contentManager;

        private SpriteBatch spriteBatch;

        private Texture2D saveGameGenericTx;

        private Texture2D saveGameTx;

        private ManagedThread thread;

        private ThreadTask threadTask;

        private Rectangle screenRect;

        private Rectangle loadingBarRect;

        private Rectangle saveSourceRect;

        private Rectangle bgRect;

        private float objSaveGame_Cnt;

        private volatile bool objSaveGame_Continue;

        /// <summary>
        /// Set by the render thread when it has prepared a frame; OpenGL draws only on the game thread.
        /// </summary>
        private volatile bool framePending;

        private long objSaveGame_Ticks;

        [XmlIgnore]
        public bool Busy { get; private set; }

        public void Initialize(ContentManager contentManager)
        {
            this.contentManager = contentManager;
            this.saveGameGenericTx = this.contentManager.Load<Texture2D>("MelmeVan.Content\\UI\\save_icon");

            screenRect = new Rectangle(0, 0, Engine.Instance.EngineConfiguration._Video.virtualCanvasWidth, Engine.Instance.EngineConfiguration._Video.virtualCanvasHeight);
            loadingBarRect = new Rectangle();
            saveSourceRect = new Rectangle();

            GraphicsDevice gd = Engine.Instance.GraphicDeviceManager.GraphicsDevice;
            // Matches the back buffer's size and format so the frame can be copied into it.
            backBufferTexture = new Texture2D(gd, gd.PresentationParameters.BackBufferWidth, gd.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color);
            bgRect.Y = 0;
            bgRect.X = 0;
            bgRect.Width = Engine.Instance.EngineConfiguration._Video.virtualCanvasWidth;
            bgRect.Height = Engine.Instance.EngineConfiguration._Video.virtualCanvasHeight;
        }

        public void StartRenderingStorage(bool bSharing)
        {
            // A second start while rendering is already running is ignored.
            if (!this.objSaveGame_Continue)
            {
                this.saveGameTx = this.saveGameGenericTx;

                GraphicsDevice gdevice = Engine.Instance.GraphicDeviceManager.GraphicsDevice;
                // The frame is captured on the calling thread before the save screen is drawn
                // over it.
                Color[] pixels = new Color[backBufferTexture.Width * backBufferTexture.Height];
                gdevice.GetBackBufferData(pixels);
                backBufferTexture.SetData(pixels);

                this.objSaveGame_Cnt = 0.0f;
                this.framePending = false;
                this.objSaveGame_Continue = true;
                this.objSaveGame_Ticks = DateTime.Now.Ticks;

                this.thread = new ManagedThread(5);
                this.threadTask = new ThreadTask(this.OnRenderStorage);
                this.thread.AddTask(this.threadTask);

                Thread.Sleep(0);

                // The first frame the render thread prepares is drawn here, on the game thread, and
                // stays on screen while the caller saves.
                while (!this.framePending)
                {
                    Thread.Sleep(0);
                }
                this.drawFrame();
            }
        }

        private void drawFrame()
        {
            GraphicsDevice gdevice = Engine.Instance.GraphicDeviceManager.GraphicsDevice;
            // Drawing and Present share the device with loads running on other threads, so they
            // run under the engine's resource lock.
            lock (Engine.ResourceLock)
            {
                this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                this.spriteBatch.Draw(this.backBufferTexture, this.bgRect, Color.Gray);
                this.spriteBatch.Draw(this.saveGameTx, this.loadingBarRect, this.saveSourceRect, Color.White);
                this.spriteBatch.End();
                gdevice.Present();
                this.framePending = false;
            }
        }

        /// <summary>
        /// Blocks the caller, polling every 50 ms, until the render loop has ended.
        /// </summary>
        public void StopRenderingStorage()
        {
            this.objSaveGame_Continue = false;
            while (this.Busy)
            {
                Thread.Sleep(50);
            }
        }

        private void OnRenderStorage(object input)
        {
            // Waits until the previous run has disposed its SpriteBatch, so two loops never share
            // one.
            while (this.spriteBatch != null)
            {
            }

            this.spriteBatch = new SpriteBatch(Engine.Instance.GraphicDeviceManager.GraphicsDevice);
            // Busy becomes true only here, so a Stop called before this point can return without
            // waiting.
            this.Busy = true;

            int count = 0;
            float cnt = 0.0f;
            while (this.objSaveGame_Continue)
            {
                long lastTicks = this.objSaveGame_Ticks;
                this.objSaveGame_Ticks = DateTime.Now.Ticks;

                double elapsedTime = new TimeSpan(this.objSaveGame_Ticks - lastTicks).TotalSeconds;
                cnt += (float)elapsedTime;
                this.objSaveGame_Cnt += (float)(0.5 * elapsedTime);
                if (this.objSaveGame_Cnt > 1.0f)
                {
                    this.objSaveGame_Cnt = 0.0f;
                }

                this.loadingBarRect.X = (int)(Engine.Instance.EngineConfiguration._Video.virtualCanvasWidth * 0.8);
                this.loadingBarRect.Width = 128;
                this.loadingBarRect.Y = (int)(Engine.Instance.EngineConfiguration._Video.virtualCanvasHeight * 0.65);
                this.loadingBarRect.Height = 128;

                count++;
                // count cycles from 0 to 31, and count/8 picks one of four frames in a horizontal
                // strip, each shown for 8 loop passes. For example, count 20 gives frame 2.
                if (count == 32)
                    count = 0;
                this.saveSourceRect.X = (count/8) * (this.saveGameTx.Width/4);
                this.saveSourceRect.Y = 0;
                this.saveSourceRect.Height = saveGameTx.Height;
                this.saveSourceRect.Width = (saveGameTx.Width/4);

                // The frame is handed to the game thread (drawFrame); a pass takes a frame's time,
                // as Present did.
                this.framePending = true;
                Thread.Sleep(16);
            }

            this.spriteBatch.Dispose();
            this.spriteBatch = null;

            // Killed while Busy still holds the caller, so the field still names this run's thread.
            this.thread.KillImmediately();

            this.Busy = false;
        }

        public void Destroy()
        {
            this.backBufferTexture.Dispose();
            this.contentManager.Unload();
            this.contentManager.Dispose();
        }
    }
}
