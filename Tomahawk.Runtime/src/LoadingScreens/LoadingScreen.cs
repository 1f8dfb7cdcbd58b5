using System;
using System.Threading;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Tomahawk.Runtime.Input;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.LoadingScreens
{
	/// <summary>
	/// A screen shown while work runs on a worker thread. Show makes it the active screen; the
	/// engine then only updates and draws it (Working). Once IsReady, the work starts; when it
	/// ends, the done action runs on the game thread and LoadingFinished turns true, so the game
	/// runs again under the screen, which keeps drawing on top until IsDone.
	/// </summary>
	public abstract class LoadingScreen : IDisposable
	{
		#region Static state

		private static LoadingScreen activeScreen;
		private static volatile bool working;
		private static volatile bool loadingFinished;

		public static bool Working
		{
			get { return working; }
		}

		public static bool LoadingFinished
		{
			get { return loadingFinished; }
		}

		public static LoadingScreen ActiveScreen
		{
			get { return activeScreen; }
		}

		/// <summary>
		/// Reads a loading screen from its XML archetype.
		/// </summary>
		public static T Deserialize<T>(string xmlPath) where T : LoadingScreen
		{
			return (T)SerialBoost.Instance.Deserialize(typeof(T), xmlPath);
		}

		/// <summary>
		/// Called by the engine every frame while Working.
		/// </summary>
		public static void Update(float elapsedTime)
		{
			LoadingScreen screen = activeScreen;
			InputManager input = Engine.Instance.InputManager;

			// The engine updates the input itself once the game runs again.
			if (!loadingFinished) input.Update(elapsedTime);
			screen.OnProcessInput(input);
			screen.OnUpdate(elapsedTime);
			screen.Timeline.Update(elapsedTime);

			if (!screen.workStarted && screen.IsReady())
			{
				screen.workStarted = true;
				Thread thread = new Thread(screen.doWork);
				thread.IsBackground = true;
				thread.Start();
			}
			if (screen.loadingDone && !loadingFinished)
			{
				if (screen.done != null) screen.done();
				loadingFinished = true;
			}
			if (loadingFinished && screen.IsDone())
			{
				working = false;
			}
		}

		/// <summary>
		/// Called by the engine while Working: before LoadingFinished it draws the whole frame and
		/// presents it, after that it draws over the game's frame.
		/// </summary>
		public static void Draw()
		{
			LoadingScreen screen = activeScreen;
			GraphicsDevice graphicsDevice = Engine.Instance.GraphicsDevice;
			bool wholeFrame = !loadingFinished;

			if (wholeFrame) graphicsDevice.Clear(Color.Black);
			bool resort = false;
			Rectangle canvasRectangle = Rectangle.Empty;
			Vector2 scale = Vector2.One;
			foreach (UIControl control in screen.ChildControls)
			{
				resort |= control.PreRender(ref canvasRectangle, ref scale, 0.0f);
			}
			screen.canvas.Render(screen.BackgroundColor, resort);
			if (wholeFrame) graphicsDevice.Present();
		}

		#endregion

		#region Serialized fields

		/// <summary>
		/// Full-screen colour drawn under the controls; its alpha can be lowered to show the game.
		/// </summary>
		[XmlElement("BackgroundColor")]
		public Color BackgroundColor = Color.Black;

		[XmlElement("ChildControls")]
		public SerializableList<UIControl> ChildControls = new SerializableList<UIControl>();

		[XmlElement("Timeline")]
		public Tomahawk.Runtime.Timeline.Timeline Timeline = new Tomahawk.Runtime.Timeline.Timeline();

		#endregion

		private UICanvas canvas;
		private Action work;
		private Action done;
		private bool workStarted;
		private volatile bool loadingDone;

		/// <summary>
		/// True once the work has ended.
		/// </summary>
		protected bool LoadingDone
		{
			get { return loadingDone; }
		}

		/// <summary>
		/// Loads the controls (through the core content manager) and connects the timeline.
		/// </summary>
		public void Initialize()
		{
			canvas = new UICanvas(Engine.Instance.GraphicsDevice);
			foreach (UIControl control in ChildControls)
			{
				control.Load(Engine.Instance.ResourceManager.CoreContentManager, Engine.Instance.LocalizationManager);
				control.AddToCanvas(canvas);
			}
			Timeline.Initialize();
			Timeline.Connect(new Tomahawk.Runtime.Timeline.Timeline.FindTargetObject(FindControlByName<UIControl>));
		}

		public void Show(Action work)
		{
			Show(work, null);
		}

		/// <summary>
		/// Shows the screen; work runs on a worker thread, done on the game thread after it.
		/// </summary>
		public void Show(Action work, Action done)
		{
			this.work = work;
			this.done = done;
			workStarted = false;
			loadingDone = false;
			activeScreen = this;
			loadingFinished = false;
			working = true;
			OnShow();
		}

		private void doWork()
		{
			if (work != null) work();
			loadingDone = true;
		}

		/// <summary>
		/// First control with that name (any case) in the screen's tree, or null.
		/// </summary>
		protected T FindControlByName<T>(string name) where T : UIControl
		{
			foreach (UIControl control in ChildControls)
			{
				T found = control.FindControlByName<T>(name);
				if (found != null) return found;
			}
			return null;
		}

		public void Dispose()
		{
			if (canvas != null) canvas.Dispose();
		}

		#region Overridables

		protected virtual void OnShow()
		{
		}

		protected virtual void OnUpdate(float elapsedTime)
		{
		}

		protected virtual void OnProcessInput(InputManager input)
		{
		}

		protected virtual void OnMessageReceived(string message)
		{
		}

		/// <summary>
		/// True when the screen covers the game, so the work can start.
		/// </summary>
		protected abstract bool IsReady();

		/// <summary>
		/// True when the screen has finished after the work, so it can go away.
		/// </summary>
		protected abstract bool IsDone();

		#endregion
	}
}
