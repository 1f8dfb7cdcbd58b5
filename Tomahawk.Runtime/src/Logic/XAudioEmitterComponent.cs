#region Using directives
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;

using Tomahawk.Resources.Audio;
#endregion

namespace Tomahawk.Runtime.Logic
{
	/// <summary>
	/// Plays the cues of one audio bank. A 3D emitter places its cues at its owner actor, heard
	/// through the audio manager's listener.
	/// </summary>
	public class XAudioEmitterComponent : XComponent
	{
		/// <summary>
		/// Path of the bank without extension, e.g. "MelmeVan.Content\Audio\Common".
		/// </summary>
		public string audioBank = String.Empty;

		public bool audio3D;

		AudioBank bank;

		AudioEmitter audioEmitter = new AudioEmitter();

		List<Cue> playedCues = new List<Cue>();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			bank = AudioBankReader.Read(audioBank);
		}

		/// <summary>
		/// Plays a cue named "Cue@Bank" from this emitter's bank and returns it, or null when there
		/// is no audio engine.
		/// </summary>
		public Cue Play(string cueName)
		{
			if (bank == null) return null;

			Cue cue = bank.SoundBank.GetCue(cueName.Split('@')[0]);

			if (audio3D)
			{
				audioEmitter.Position = Owner.SceneComponent.SceneNode.Position;
				cue.Apply3D(Engine.Instance.AudioManager.AudioListener, audioEmitter);
			}

			cue.Play();
			playedCues.Add(cue);
			UpdateRequired = true;
			return cue;
		}

		/// <summary>
		/// XACT disposed a cue once it had stopped; MonoGame keeps it, so it is disposed here.
		/// </summary>
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			playedCues.RemoveAll(delegate(Cue cue)
			{
				if (cue.IsStopped) cue.Dispose();
				return cue.IsDisposed;
			});
		}
	}
}
