/*
 * Drives the player sprite's animation and movement sounds from the pawn's movement state. Each
 * update advances the sprite animator, then detectStateChanges reads the movement component (time
 * in air, speed, moving flags) to pick a new state and facing. ChangeState and ChangeDirection map
 * each state and facing pair to a named clip ending in L or R. OnInitialize must run before any
 * update, because it builds the animator from AnimSprite and resolves the audio manager and the
 * parent pawn. Renderers read the current frame through GetSpriteCoords.
 */
using System;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Tomahawk.Runtime.Rendering;
using System.Xml.Serialization;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Pawns;
using Tomahawk.Serialization.SerialBoost;
using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.Map.Components
{
	public class PlayerAnimationComponent : XComponent
	{

		PlayerPawn playerPawn;
		SpriteAnimator spriteAnimator;
		AudioManager audioManager;
		/// <summary>
		/// Seconds since the last footstep while walking; at zero a step sound plays on the next
		/// walking update, and it wraps back to zero once it passes playTime.
		/// </summary>
		float soundTimer = 0;


		[XmlIgnore]
		public AnimSpriteDefinition AnimSprite { get; set; }

		#region States

		public enum AnimationDirections
		{
			Left,
			Right
		}

		public enum AnimationStates
		{
			Stand,
			Falling,
			JumpStart,
			JumpEnd,
			Walking,
			PlayingFlute,
			Talk,
			PickingFlute
		}

		/// <summary>
		/// Seconds the pawn must be airborne before Stand or Walking turns into Falling, so a brief
		/// loss of ground such as 0.1 s keeps the ground animation.
		/// </summary>
		public float AirToFallTime = 0.2f;

		/// <summary>
		/// Holds the cue from the most recent PlaySound call; each new sound overwrites it.
		/// </summary>
		Cue cue;

		/// <summary>
		/// Footstep interval: soundTimer counts up from zero and, once it exceeds 0.45, resets so
		/// the next walking update plays another step, giving about one step per 0.45 s plus a
		/// frame.
		/// </summary>
		float playTime = 0.45f;

		/// <summary>
		/// Falling is left only once TimeInAir drops below AirToFallTime while vertical speed is
		/// negative.
		/// </summary>
		AnimationStates currentState = AnimationStates.Falling;
		AnimationDirections currentDirection = AnimationDirections.Right;

		#endregion

		#region Initialization

		protected override void OnInitialize()
		{
			base.OnInitialize();

			this.UpdateRequired = true;

			// The as cast yields null if the named object is not an AudioManager.
			audioManager = (XWorld.Instance.GetObject("AudioManager") as AudioManager);

			// playerPawn is null if the parent is not a PlayerPawn, and detectStateChanges reads
			// it without a check.
			playerPawn = parent as PlayerPawn;
			// AnimSprite has to be assigned before initialization, since the animator is built
			// from it here.
			spriteAnimator = new SpriteAnimator(AnimSprite);

			spriteAnimator.Initialize();


		}

		#endregion

		#region Update

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			// The animator advances before state detection, so a clip chosen in this update starts
			// advancing on the next one.
			spriteAnimator.Update(elapsedTime);

			detectStateChanges(elapsedTime);
			playSound(elapsedTime);
		}

		void playSound(float elapsedTime)
		{
		}

		#endregion

		#region GettersSetters

		/// <summary>
		/// Fills X, Y, Z and W with the animator's current frame coordinates; passing by ref lets
		/// the caller reuse one Vector4.
		/// </summary>
		public void GetSpriteCoords(ref Vector4 spriteCoords)
		{
			spriteAnimator.GetSpriteCoords(out spriteCoords.X, out spriteCoords.Y, out spriteCoords.Z, out spriteCoords.W);
		}


		/// <summary>
		/// Records the new facing but swaps the clip only in Falling, Stand and Walking; in the
		/// other states the current clip stays and the new facing is used by the next ChangeState.
		/// </summary>
		void ChangeDirection(AnimationDirections newDirection)
		{
			currentDirection = newDirection;

			switch (newDirection)
			{
				case AnimationDirections.Left:
					if (currentState == AnimationStates.Falling)
					{
						spriteAnimator.SetCurrentAnimation("JumpLoopL");
					}
					if (currentState == AnimationStates.Stand)
					{
						spriteAnimator.SetCurrentAnimation("StandL");
					}
					if (currentState == AnimationStates.Walking)
					{
						spriteAnimator.SetCurrentAnimation("WalkL");
					}

					break;
				case AnimationDirections.Right:
					if (currentState == AnimationStates.Falling)
					{
						spriteAnimator.SetCurrentAnimation("JumpLoopR");
					}
					if (currentState == AnimationStates.Stand)
					{
						spriteAnimator.SetCurrentAnimation("StandR");
					}
					if (currentState == AnimationStates.Walking)
					{
						spriteAnimator.SetCurrentAnimation("WalkR");
					}

					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Records the state and picks the clip for the current facing; JumpStart and JumpEnd also
		/// play the jump or landing sound, and PlayingFlute, Talk and PickingFlute have only
		/// right-facing clips, so they force the facing to Right.
		/// </summary>
		public void ChangeState(AnimationStates newState)
		{
			currentState = newState;

			switch (newState)
			{
				case AnimationStates.Stand:
					if (currentDirection == AnimationDirections.Left)
					{
						spriteAnimator.SetCurrentAnimation("StandL");
					}
					if (currentDirection == AnimationDirections.Right)
					{
						spriteAnimator.SetCurrentAnimation("StandR");
					}
					break;
				case AnimationStates.Falling:
					if (currentDirection == AnimationDirections.Left)
					{
						spriteAnimator.SetCurrentAnimation("JumpLoopL");
					}
					if (currentDirection == AnimationDirections.Right)
					{
						spriteAnimator.SetCurrentAnimation("JumpLoopR");
					}
					break;
				case AnimationStates.Walking:
					if (currentDirection == AnimationDirections.Left)
					{
						spriteAnimator.SetCurrentAnimation("WalkL");
					}
					if (currentDirection == AnimationDirections.Right)
					{
						spriteAnimator.SetCurrentAnimation("WalkR");
					}
					break;
				case AnimationStates.JumpStart:
					if (currentDirection == AnimationDirections.Left)
					{
						spriteAnimator.SetCurrentAnimation("JumpStartL");
					}
					if (currentDirection == AnimationDirections.Right)
					{
						spriteAnimator.SetCurrentAnimation("JumpStartR");
					}

					cue = audioManager.PlaySound(SoundDefinition.Jump);

					break;
				case AnimationStates.JumpEnd:
					if (currentDirection == AnimationDirections.Left)
					{
						spriteAnimator.SetCurrentAnimation("JumpEndL");
					}
					if (currentDirection == AnimationDirections.Right)
					{
						spriteAnimator.SetCurrentAnimation("JumpEndR");
					}
					cue = audioManager.PlaySound(SoundDefinition.Land);
					break;
				case AnimationStates.PlayingFlute:
					spriteAnimator.SetCurrentAnimation("FluteR");
					currentDirection = AnimationDirections.Right;
					break;
				case AnimationStates.Talk:
					spriteAnimator.SetCurrentAnimation("TalkR");
					currentDirection = AnimationDirections.Right;
					break;
				case AnimationStates.PickingFlute:
					spriteAnimator.SetCurrentAnimation("PickR");
					currentDirection = AnimationDirections.Right;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A frozen controller forces Stand; otherwise only Walking, Stand and Falling change state
		/// here, so the jump, flute and talk states last until ChangeState is called elsewhere.
		/// Facing is updated afterwards in both cases.
		/// </summary>
		void detectStateChanges(float elapsedTime)
		{
			if (((parent as PlayerPawn).Controller as PlayerController).Frozen)
			{
				if (currentState != AnimationStates.Stand)
				{
					ChangeState(AnimationStates.Stand);
				}
			}
			else
			{
				switch (currentState)
				{
					case AnimationStates.Walking:

						// Being airborne too long takes priority over stopping; a horizontal speed
						// under 0.01 in either direction counts as stopped.
						if (playerPawn.MovementComponent.TimeInAir > AirToFallTime)
						{
							ChangeState(AnimationStates.Falling);
						}
						else if (Math.Abs(playerPawn.MovementComponent.CurrentSpeed.X) < 0.01f)
						{
							ChangeState(AnimationStates.Stand);
						}
						// The footstep timer runs after the transition checks, so it still ticks
						// on the update that switched away from Walking.
						if (soundTimer == 0)
						{
							cue = audioManager.PlaySound(SoundDefinition.Stept);
						}
						soundTimer += elapsedTime;
						if (soundTimer > playTime)
						{
							soundTimer = 0;
						}
						break;
					case AnimationStates.Stand:
						// The same 0.01 threshold as in Walking, so a speed of exactly 0.01 keeps
						// either state unchanged.
						if (Math.Abs(playerPawn.MovementComponent.CurrentSpeed.X) > 0.01f)
						{
							ChangeState(AnimationStates.Walking);
						}
						else if (playerPawn.MovementComponent.TimeInAir > AirToFallTime)
						{
							ChangeState(AnimationStates.Falling);
						}
						break;
					case AnimationStates.Falling:

						// Landing needs both a short air time and a negative vertical speed; it
						// goes to Walking, and the next update drops to Stand if horizontal speed
						// is under 0.01.
						if (playerPawn.MovementComponent.TimeInAir < AirToFallTime && playerPawn.MovementComponent.CurrentSpeed.Y < 0)
						{
							ChangeState(AnimationStates.Walking);
							cue = audioManager.PlaySound(SoundDefinition.Land);
						}
						break;
					default:
						break;

				}
			}

			// Facing flips only when the flag for the opposite side is set; with neither flag set
			// the facing stays as it is.
			switch (currentDirection)
			{
				case AnimationDirections.Left:
					if (playerPawn.MovementComponent.bMovingRight)
					{
						ChangeDirection(AnimationDirections.Right);
					}
					break;
				case AnimationDirections.Right:
					if (playerPawn.MovementComponent.bMovingLeft)
					{
						ChangeDirection(AnimationDirections.Left);
					}
					break;
				default:
					break;
			}
		}

		#endregion
	}
}
