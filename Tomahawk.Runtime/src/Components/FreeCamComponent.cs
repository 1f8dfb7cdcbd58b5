using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Scene;

namespace Tomahawk.Runtime.Components
{
	/// <summary>
	/// A debug camera flown with the numeric keypad: 4/6 move left and right, 8/2 up and down, 9/3
	/// forward and back along the view. It starts where the active camera is, again in each new
	/// game state (a new map places the camera anew), and, since components update after the game
	/// logic, it places the active camera every frame.
	/// </summary>
	public class FreeCamComponent : GameComponent
	{
		/// <summary>
		/// World units per second.
		/// </summary>
		private const float Speed = 100.0f;

		private bool started;
		private GameState gameState;
		private Vector3 position;
		private Vector3 viewVector;
		private Vector3 up;

		/// <summary>
		/// Does nothing when disabled.
		/// </summary>
		public static void Register(Game game, ref FreeCamParameters parameters)
		{
			if (parameters.enabled)
			{
				game.Components.Add(new FreeCamComponent(game));
			}
		}

		protected FreeCamComponent(Game game)
			: base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			Camera camera = Engine.Instance.CameraManager.ActiveCamera;
			if (!started || gameState != Engine.Instance.CurrentGameState)
			{
				position = camera.EyePosition;
				viewVector = camera.ViewVector;
				up = camera.YAxis;
				gameState = Engine.Instance.CurrentGameState;
				started = true;
			}

			float step = Speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
			Vector3 right = Vector3.Normalize(Vector3.Cross(viewVector, up));
			position += right * step * (axis(Keys.NumPad6, Keys.NumPad4));
			position += up * step * (axis(Keys.NumPad8, Keys.NumPad2));
			position += viewVector * step * (axis(Keys.NumPad9, Keys.NumPad3));

			camera.LookAt(position, position + viewVector, up);
		}

		/// <summary>
		/// 1 while the first key is down, -1 while the second is, else 0, as the engine's input
		/// manager read the keyboard this frame.
		/// </summary>
		private static float axis(Keys positive, Keys negative)
		{
			InputManager input = Engine.Instance.InputManager;
			return (input.GetKeyboardIsDown(positive) ? 1.0f : 0.0f) - (input.GetKeyboardIsDown(negative) ? 1.0f : 0.0f);
		}
	}
}
