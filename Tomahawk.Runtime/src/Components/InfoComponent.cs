using System;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Scene;

namespace Tomahawk.Runtime.Components
{
	/// <summary>
	/// Shows where the active camera is and looks, the current game state and the resources loaded
	/// in the last pass.
	/// </summary>
	public class InfoComponent : OverlayComponent
	{
		/// <summary>
		/// Does nothing when disabled.
		/// </summary>
		public static void Register(Game game, ref InfoParameters parameters)
		{
			if (parameters.enabled)
			{
				game.Components.Add(new InfoComponent(new Vector2(parameters.X, parameters.Y), game));
			}
		}

		protected InfoComponent(Vector2 basePos, Game game)
			: base(basePos, game)
		{
		}

		protected override void OnUpdate(GameTime gameTime)
		{
		}

		protected override void OnDraw2D(GameTime gameTime)
		{
			Color color = Color.White;
			Camera camera = Engine.Instance.CameraManager.ActiveCamera;
			GameState gameState = Engine.Instance.CurrentGameState;

			DrawString(0.0f, 0.0f, String.Format("Camera: {0} View: {1}", camera.EyePosition, camera.ViewVector), ref color);
			DrawString(0.0f, 10.0f, String.Format("Game state: {0}", gameState != null ? gameState.GetType().Name : "none"), ref color);
			DrawString(0.0f, 20.0f, String.Format("Resources loaded: {0}", Engine.Instance.ResourceManager.LoadedResources), ref color);
		}

		protected override void OnDraw3D(GameTime gameTime)
		{
		}
	}
}
