using Microsoft.Xna.Framework.Audio;

namespace Tomahawk.Resources.Audio
{
	/// <summary>
	/// An XACT wave bank and the sound bank that plays its waves, read from "path.xwb" and
	/// "path.xsb". Its cues can be played only once an audio engine has initialised it.
	/// </summary>
	public class AudioBank
	{
		private string bankPath = null;

		private WaveBank waveBank = null;

		private SoundBank soundBank = null;
		public SoundBank SoundBank
		{
			get { return this.soundBank; }
		}

		public AudioBank(string bankPath)
		{
			this.bankPath = bankPath;
		}

		/// <summary>
		/// Loads both banks into the engine; the wave bank first, since the sound bank plays from it.
		/// </summary>
		public bool Initialize(AudioEngine audioEngine)
		{
			this.waveBank	= new WaveBank(audioEngine, this.bankPath + ".xwb");
			this.soundBank	= new SoundBank(audioEngine, this.bankPath + ".xsb");
			return true;
		}
	}
}
