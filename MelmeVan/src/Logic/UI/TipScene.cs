/*
 * Modal tip popup: activating it pauses the world and 2D physics, and while it is active a fresh
 * press of gamepad A or Enter hides it and resumes both. The shown text is chosen through TipName,
 * which wraps the name into a key for the label.
 */
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework.Graphics;



namespace MelmeVan.Logic.UI
{
	public class TipScene : XUIScene
	{

		XUIImage tipBackGround;
		XUILabel text;

		MelmeVanManager gameManager;

		bool prevAPress;


		/// <summary>
		/// Write-only; the label is looked up in OnInitialize, so this setter needs initialization
		/// first.
		/// </summary>
		public string TipName
		{
			set
			{
				text.TextComponent.SetText("##" + value + "@tips");
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// The scene pauses the world itself, so it keeps updating while paused.
			PausableObject = false;
			gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");

			text = (XUILabel)GetControlByName("text");
			tipBackGround = (XUIImage)GetControlByName("tipBackGround");


		}

		protected override void OnActivate()
		{
			base.OnActivate();
			initializeKeypadInput();
			XWorld.Instance.PauseGame(true);
			Engine.Instance.Physics2DManager.Simulator.Enabled = false;
			// Starting as pressed means the press held when the tip opens cannot close it; the
			// button must be released and pressed again.
			prevAPress = true;
		}

		void Hide()
		{
			Deactivate();
			Visible = false;
			XWorld.Instance.PauseGame(false);
			Engine.Instance.Physics2DManager.Simulator.Enabled = true;
		}

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			// Input is ignored while the pause scene is active or has just been closed.
			if (gameManager.PauseSceneActive || gameManager.PauseRecentlyDeactivated)
			{
				return;
			}


			if (Active)
			{
				var player = Engine.Instance.PlayerManager.DefaultPlayer;

				if (player == null)
					return;

				bool AButtonPressed = Engine.Instance.InputManager.GetGamePadButtonState(player.GamepadIndex).A == ButtonState.Pressed || Engine.Instance.InputManager.GetKeyboardIsDown(Keys.Enter);

				// Hides only on the update where the button goes from released to pressed.
				if (!prevAPress)
				{
					if (AButtonPressed)
					{
						Hide();
					}
				}

				prevAPress = AButtonPressed;
			}
		}

	}
}
