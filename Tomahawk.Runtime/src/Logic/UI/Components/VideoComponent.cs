using System;
using Tomahawk.Runtime.Canvas.Sprite;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Resources;
using System.Xml.Serialization;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.Logic.UI.Components;

namespace Tomahawk.Runtime.Logic.UI.Components
{
	/// <summary>
	/// A class, so the language-change handler is bound to this component: the sprite it makes on
	/// a language change is the one Destroy removes, and Destroy unsubscribes it.
	/// </summary>
	public class VideoComponent
	{
        /// <summary>
        /// Video asset name
        /// </summary>
        [XmlAttribute("video")]
		public string videoAsset;

		/// <summary>
		/// Gets the original height
		/// </summary>
		public float OriginalHeight { get { return sprite.OriginalHeight; } }

		/// <summary>
		/// Gets the original width
		/// </summary>
		public float OriginalWidth { get { return sprite.OriginalWidth; } }

		/// <summary>
		/// Throws when no sprite exists, for example when videoAsset is empty; Play, Stop, Pause,
		/// Resume and SetMute also assume a sprite.
		/// </summary>
		public VideoPlayer Player { get { return sprite.Player; } }

		public Rectangle SourceRectangle
		{
			get
			{
				return ( null != sprite ) ? sprite.SourceRectangle :
											Rectangle.Empty;
			}
			set
			{
				if( null != sprite )
					sprite.SourceRectangle = value;
			}
		}

        [XmlAttribute("pool")]
        public ResourceManager.ResourcePool ResourcePool;

        [XmlAttribute("effectChannel")]
        public string effectChannel;

        private UIVideoSprite sprite;
        private CanvasManager.CanvasLayers canvasLayer;
        private string localizedVideoAsset;
		private bool localized;

		/// <summary>
		/// Initialize the video
		/// </summary>
		public void Initialize(CanvasManager.CanvasLayers canvasLayer, bool autoplay, bool mute, bool loop)
        {
            this.canvasLayer = canvasLayer;

            if (effectChannel == null)
                effectChannel = "Default";

			// With no asset name no sprite is created and no language handler is registered.
			if (videoAsset != null && videoAsset != "")
			{
				// A name starting with "##" is a localization key and is looked up again each time
				// the language changes.
				localized = videoAsset.StartsWith("##");

                // Get the localized assed name if the material is localized
				if (localized)
				{
					Engine.Instance.LocalizationManager.GetLocalizedString(videoAsset, out localizedVideoAsset);

                    // Register to language change
                    Engine.Instance.LocalizationManager.LanguageChanged += new LanguageChangedDelegate(LocalizationManager_LanguageChanged);
                }
				else
				{
					this.localizedVideoAsset = videoAsset;
				}
				createSprite(canvasLayer, autoplay, mute, loop);
			}
		}

		/// <summary>
		/// Create sprite
		/// </summary>
		private void createSprite(CanvasManager.CanvasLayers canvasLayer, bool autoplay, bool mute, bool loop)
		{
            sprite = new UIVideoSprite(localizedVideoAsset, effectChannel, ResourcePool, autoplay, mute, loop);
			Engine.Instance.CanvasManager.GetUISpriteRenderer(canvasLayer).AddPrimitive(sprite);
		}


		/// <summary>
		/// Run-time language change
		/// </summary>
		void LocalizationManager_LanguageChanged(LocalizationManager.Language newLanguage)
		{
			// Reload the material
			Engine.Instance.LocalizationManager.GetLocalizedString(videoAsset, out localizedVideoAsset);

			// Check if the sprite is created
			if (null != sprite)
			{
				// Save all
				UIVideoSprite oldSprite = sprite;
				// Playback state is captured before the old sprite is removed so the new video
				// starts with the same play, mute and loop settings; playback position is not
				// kept.
				bool play = oldSprite.Player.State == MediaState.Playing;
				bool mute = oldSprite.Player.IsMuted;
				bool loop = oldSprite.Player.IsLooped;
				// Destroy the old sprite
				destroySprite();
				// Create the new sprite
				createSprite(canvasLayer, play, mute, loop);

				// Set parameters
				sprite.Depth = oldSprite.Depth;
				// Layout and color come from the old sprite, which stays reachable through the
				// local variable after destroySprite clears the field.
				sprite.DestinationRectangle = oldSprite.DestinationRectangle;
				sprite.Color = oldSprite.Color;
				sprite.SourceRectangle = oldSprite.SourceRectangle;
				oldSprite = null;
			}
		}

		/// <summary>
		/// Set the visibilty of the video
		/// </summary>
		public void SetVisibility(bool value) { if (null != sprite) sprite.Visible = value; }

		/// <summary>
		/// Set position
		/// </summary>
		public void SetPosition(ref Rectangle rect)
		{
			if (null != sprite)
			{
				sprite.DestinationRectangle.X = rect.X;
				sprite.DestinationRectangle.Y = rect.Y;
				sprite.DestinationRectangle.Width = rect.Width;
				sprite.DestinationRectangle.Height = rect.Height;
			}
		}

		/// <summary>
		/// Set rotation
		/// </summary>
		public void SetRotation(float rotation, ref Vector2 origin)
		{
			if (null != sprite)
			{
				sprite.Rotation = rotation;
				sprite.Origin = origin;
			}
		}

		/// <summary>
		/// Set depth
		/// </summary>
		public void SetDepth(float depth) { if (null != sprite) sprite.Depth = depth; }

		/// <summary>
		/// Return true if the video is created otherwise false
		/// </summary>
		public bool IsValid() { return (null != sprite); }

		/// <summary>
		/// Destroy the video
		/// </summary>
		public void Destroy()
		{
			// Unsubscribes only if Initialize subscribed, which it does only for localized assets.
			if (localized)
                Engine.Instance.LocalizationManager.LanguageChanged -= LocalizationManager_LanguageChanged;
			destroySprite();
		}

		/// <summary>
		/// Destroy the video
		/// </summary>
		private void destroySprite()
		{
			if (null != sprite)
				Engine.Instance.CanvasManager.GetUISpriteRenderer(canvasLayer).RemovePrimitive(sprite);
			sprite = null;
		}

		/// <summary>
		/// Return true if the sprite is ready
		/// </summary>
		public bool IsReady()
		{
			bool result = true;
			if (null != sprite)
				result = sprite.IsReady;
			return result;
		}

		/// <summary>
		/// Gets or sets the alpha of the video
		/// </summary>
		public byte Alpha
		{
			get
			{
				return (null != sprite) ? sprite.Color.A : (byte)0;
			}
			set
			{
				if (null != sprite)
					sprite.Color.A = value;
			}
		}

		/// <summary>
		/// Set the color of the sprite
		/// </summary>
		public void SetColor(ref XStyleManager.FontColor color)
		{
			if (null != sprite)
			{
				sprite.Color.A = color.A;
				sprite.Color.B = color.B;
				sprite.Color.G = color.G;
				sprite.Color.R = color.R;
			}
		}

        /// <summary>
        /// Start playback
        /// </summary>
        public void Play()
        {
            sprite.Player.Play(sprite.Video);
        }

        /// <summary>
        /// Stop playback
        /// </summary>
        public void Stop()
        {
            sprite.Player.Stop();
        }

        /// <summary>
        /// Pause playback
        /// </summary>
        public void Pause()
        {
            sprite.Player.Pause();
        }

        /// <summary>
        /// Resume playback
        /// </summary>
        public void Resume()
        {
            sprite.Player.Resume();
        }

        /// <summary>
        /// Enable/disable mute
        /// </summary>
        public void SetMute(bool mute)
        {
            sprite.Player.IsMuted = mute;
        }
    }
}
