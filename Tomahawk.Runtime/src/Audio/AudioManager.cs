/*
 * Wraps an XNA AudioEngine created from a settings file. It exposes the engine's sound categories
 * and global variables through small indexer objects, and registers a handler so that each
 * AudioBank announced by AudioBankReader is initialized against this engine. With an empty
 * settings path, the engine, both collections and the handler stay unset, Categories and Variables
 * return null, and Update does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Tomahawk.Resources.Audio;

namespace Tomahawk.Runtime.Audio
{
	public class AudioManager
	{
		public class CategoryCollection
		{
			protected AudioManager audioManager = null;

			public CategoryCollection(AudioManager audioManager)
			{
				this.audioManager = audioManager;
			}

			/// <summary>
			/// Each access asks the engine again; nothing is cached here.
			/// </summary>
			public AudioCategory this[string index]
			{
				get { return this.audioManager.audioEngine.GetCategory(index); }
			}
		}

		public class VariableCollection
		{
			protected AudioManager audioManager = null;

			public VariableCollection(AudioManager audioManager)
			{
				this.audioManager = audioManager;
			}

			public float this[string index]
			{
				get { return this.audioManager.audioEngine.GetGlobalVariable(index); }
				set { this.audioManager.audioEngine.SetGlobalVariable(index, value); }
			}
		}

		private AudioEngine audioEngine = null;
		public AudioEngine AudioEngine
		{
			get { return this.audioEngine; }
		}

		private CategoryCollection categories = null;
		public CategoryCollection Categories
		{
			get { return this.categories; }
		}

		private VariableCollection variables = null;
		public VariableCollection Variables
		{
			get { return this.variables; }
		}

		private AudioListener audioListener = new AudioListener();
		public AudioListener AudioListener
		{
			get { return this.audioListener; }
			set { this.audioListener = value; }
		}

		public AudioManager(string settingsFile)
		{
			if (settingsFile != "")
			{
				this.audioEngine	= new AudioEngine(settingsFile);
				this.categories		= new CategoryCollection(this);
				this.variables		= new VariableCollection(this);
			}

			// The static handler is attached only when an engine exists, so no bank is initialized
			// through this manager without one.
			if (this.audioEngine != null)
				AudioBankReader.OnInitAudioBank += new AudioBankReader.InitAudioBankDelegate(this.OnInitAudioBank);
		}

		/// <summary>
		/// Returns the bank's own Initialize result to whoever raised the event.
		/// </summary>
		public bool OnInitAudioBank(AudioBank audioBank)
		{
			return audioBank.Initialize(this.audioEngine);
		}

		public void Update(float elapsedTime)
		{
			if (this.audioEngine != null)
			{
				this.audioEngine.Update();
			}
		}
	}
}
