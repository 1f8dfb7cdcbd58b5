#region Using directives
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Tomahawk.Runtime.Logic
{
	/// <summary>
	/// Cheap container wrapper around the XNA AudioListener class, which simulates
	/// the sound properties of an ear or microphone. SFX are relative to the position,
	/// speed and orientation of an XAudioListener
	/// </summary>
	public sealed class XAudioListenerComponent : XComponent
	{
		AudioListener audioListener = new AudioListener();

		public AudioListener AudioListener
		{
			get { return audioListener; }
		}

		/// <summary>
		/// Is this listener the one the audio manager currently uses?
		/// </summary>
		public bool Enabled
		{
			get
			{
				// True only when the audio manager holds this exact listener instance.
				return (Engine.Instance.AudioManager.AudioListener == this.audioListener);
			}
			set
			{
				// Setting false never disables the listener. Only true takes effect, by handing
				// this listener to the audio manager.
				if (!Enabled)
				{
					if (value)
					{
						Engine.Instance.AudioManager.AudioListener = audioListener;
					}
				}
			}
		}

		public XAudioListenerComponent()
		{
			UpdateRequired = true;
		}

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			// Velocity comes from the displacement since the last update. For example, moving 2
			// units in 0.5 s gives 4 units/s, and zero elapsed time gives zero. The old position
			// must be read before it is overwritten below.
			Vector3 displacement = Owner.SceneComponent.SceneNode.Position - audioListener.Position;

			audioListener.Velocity = elapsedTime > 0 ?
				displacement / elapsedTime : Vector3.Zero;

			audioListener.Position = Owner.SceneComponent.SceneNode.Position;
			audioListener.Forward = Owner.SceneComponent.SceneNode.WorldMatrix.Forward;
			audioListener.Up =  Owner.SceneComponent.SceneNode.WorldMatrix.Up;
		}
	}
}
