/*
 * Plays a video asset as a sprite by drawing the player's current frame each time it is rendered.
 * The constructor builds the VideoPlayer and applies the loop and mute settings. OnLoad then loads
 * the Video, sets the source rectangle and starts playback when autoplay is set. Render maps
 * DestinationRectangle through the virtual canvas into a screen rectangle and draws the frame
 * there with this sprite's rotation, origin, effect and depth. The Video property and the default
 * source rectangle only exist after OnLoad has run.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using static Tomahawk.Runtime.Resources.ResourceManager;

namespace Tomahawk.Runtime.Canvas.Sprite
{
    /// <summary>
    /// Sprite that draws the current frame of a video through VideoPlayer, mapped through the
    /// virtual canvas.
    /// </summary>
    public class UIVideoSprite
        : Sprite
    {
        #region Private members

        private string videoAsset = null;
        private bool mute = false;
        private Video video = null;
        private VideoPlayer videoPlayer = null;

        private bool autoplay = true;
        private bool loop = true;

        private Vector2 origin = new Vector2(0, 0);
        private float rotation = 0;

        #endregion

        #region Constructuctor

        /// <summary>
        /// Holds the screen-space rectangle that ApplyVirtualCanvas writes on every Render; it has
        /// no meaning between frames.
        /// </summary>
        private Rectangle _screenRectangle = new Rectangle();

        public UIVideoSprite(string videoAsset    
            , string effectChannel
            , ResourcePool pool
            , bool autoplay
            , bool mute
            , bool loop)
        {
            this.resourcePool = pool;
            this.videoAsset = videoAsset;
            this.EffectChannel = effectChannel;

            this.autoplay = autoplay;
            this.mute = mute;
            this.loop = loop;

            // The player is created here rather than in OnLoad, so Player can be read and
            // configured before the asset is loaded.
            this.videoPlayer = new VideoPlayer();
            this.videoPlayer.IsLooped = loop;
            this.videoPlayer.IsMuted = mute;
        }

        #endregion

        #region Sprite properties and access

        public float OriginalHeight
        {
            get
            {
                // Reads through the player, so it only works after playback has started; the Video
                // property is available once OnLoad has run.
                return this.videoPlayer.Video.Height;
            }
        }

        public float OriginalWidth
        {
            get
            {
                return this.videoPlayer.Video.Width;
            }
        }

        public Video Video{
        get
        {
            // Null until OnLoad has loaded the asset.
            return this.video;
        }
        }

        public VideoPlayer Player
        {
            get
            {
                return this.videoPlayer;
            }
        }

        public Vector2 Origin
        {
            get
            {
                return this.origin;
            }
            set
            {
                this.origin = value;
            }
        }
        public float Rotation
        {
            get
            {
                return this.rotation;
            }
            set
            {
                this.rotation = value;
            }
        }

        #endregion

        #region Rendering

        public override void Render(SpriteBatch spriteBatch)
        {
            // Nothing is drawn while the video is stopped, so a sprite loaded with autoplay false
            // stays invisible until Player.Play is called.
            if (!this.videoPlayer.IsDisposed && this.videoPlayer.State != MediaState.Stopped)
            {
                // Converts DestinationRectangle from virtual canvas coordinates into screen
                // pixels; both arguments are passed by ref and the result lands in
                // _screenRectangle.
                Engine.Instance.CanvasManager.ApplyVirtualCanvas(ref DestinationRectangle
                , ref _screenRectangle);

                // GetTexture returns the frame the player is currently on, so the picture advances
                // with playback, not with calls to Render.
                spriteBatch.Draw(this.videoPlayer.GetTexture()
                    
            , this._screenRectangle
            , this.SourceRectangle
            , this.Color
            , this.rotation
            , this.origin
            , this.Effect
            , this.Depth);
            }
        }

        #endregion

        #region Resouce Loading
        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            // ContentManager.Load throws ContentLoadException when the asset cannot be found, and
            // the exception is not caught here.
            video = contentManager.Load<Video>(videoAsset);
            // The default source rectangle is the whole video frame.
            SourceRectangle = new Rectangle(0, 0, Video.Width, Video.Height);

            if (autoplay)
                videoPlayer.Play(video);

            // Always reports success, because a load failure surfaces only as the exception above.
            return true;
        }
        #endregion
    }
}
