namespace Tomahawk.Resources.Audio
{
	/// <summary>
	/// Reads audio banks and hands each one to whoever owns the audio engine (the AudioManager
	/// registers itself only when it has an engine).
	/// </summary>
	public static class AudioBankReader
	{
		public delegate bool InitAudioBankDelegate(AudioBank audioBank);

		public static event InitAudioBankDelegate OnInitAudioBank;

		/// <summary>
		/// Returns the bank at the given path (without extension), or null when no audio engine
		/// initialised it.
		/// </summary>
		public static AudioBank Read(string bankPath)
		{
			AudioBank audioBank = new AudioBank(bankPath);
			if (OnInitAudioBank != null && OnInitAudioBank(audioBank))
			{
				return audioBank;
			}
			return null;
		}
	}
}
