/*
 * Picks walk, run or stand sprite animations for an animal map element from how far it moved since
 * the previous frame and from the speed of its waypoint component. Each update compares the
 * element's position with the one stored last frame, turns the movement into an orientation
 * applied to the element, and calls checkSpeed when the speed or the horizontal step changes.
 * checkSpeed compares the speed with WalkingSpeed and RunningSpeed, uses the sign of the step to
 * pick a left or right variant, and switches the sprite animation only on a state change. Without
 * a waypoint component the element falls back to its sprite definition's default animation.
 */
using System;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Sprite;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Map.Components
{
    public class AutoSpriteAnimator : Tomahawk.Runtime.Logic.XComponent
    {
        enum AnimationState
        {
            StandL,
            StandR,
            WalkL,
            WalkR,
            RunningL,
            RunningR,
            None
        }

        [XmlIgnore]
        public float WalkingSpeed;
        [XmlIgnore]
        public float RunningSpeed;

        /// <summary>
        /// Seeded in OnPreBeginPlay and replaced at the end of each moving update, so each
        /// difference covers one frame.
        /// </summary>
        private MapElement.PositionStruct lastPosition;
        private float velocity;
        /// <summary>
        /// Horizontal step of the last frame. Its sign chooses the L or R animation, and zero
        /// counts as right.
        /// </summary>
        private float direction;
        private float rotation;
        private float distance = 1.0f;
        private float height = 1.0f;

        private AnimalME animalME;
        /// <summary>
        /// None forces the next checkSpeed to set an animation, since no movement state equals it.
        /// </summary>
        private AnimationState currentState = AnimationState.None;

        public AutoSpriteAnimator()
            :base()
        {

        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            animalME = parent as AnimalME;

            UpdateRequired = true;
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            lastPosition = (parent as MapElement).MapPosition;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            WayPointComponent wpComponent = (parent as MapElement).WayPointComponent;

            if (wpComponent != null)
            {
                // This local hides the field of the same name until the comparison below copies it
                // over.
                float velocity = wpComponent.Speed;

                float difX = (parent as MapElement).MapPosition.x - lastPosition.x;

                float newDirection = difX;
                float difY = (parent as MapElement).MapPosition.y - lastPosition.y;
                float difInclination = difX / difY;
                float targetInclination = distance / height;

                // Atan gives -pi/2 to pi/2, so orientation follows the slope but not left or
                // right (the L and R animations face the way); an element that did not move
                // keeps its orientation.
                float newRotation = (difX == 0 && difY == 0) ? animalME.MapOrientation : (float)Math.Atan((double)difY / (double)difX);

                animalME.MapOrientation = newRotation;
                animalME.ApplyMapPositioning();

                // Any change in the horizontal step, not only in its sign, reruns checkSpeed; the
                // animation itself changes only when the resulting state differs.
                if (velocity != this.velocity || newDirection != direction)
                {
                    this.velocity = velocity;
                    direction = newDirection;
                    checkSpeed();
                }

                lastPosition = (parent as MapElement).MapPosition;

                animalME.SpriteAnimator.Update(elapsedTime);
            }
            else
            {
                // Clearing the stored speed means that, when a waypoint component appears again, a
                // non-zero speed differs from it and reruns checkSpeed.
                velocity = 0.0f;
                if (animalME.SpriteAnimator != null)
                {
                    if (animalME.SpriteAnimator.GetCurrentAnim() != animalME.SpriteDefinition.DefaultAnim)
                    {
                        animalME.SpriteAnimator.SetCurrentAnimation(animalME.SpriteDefinition.DefaultAnim);
                        currentState = AnimationState.None;
                    }
                    animalME.SpriteAnimator.Update(elapsedTime);
                }
            }
        }
#region Support functions
        private void checkSpeed()
        {
            bool hasChanged = false;

            AnimationState lastState = currentState;

            // Stand below WalkingSpeed, walk from WalkingSpeed up to RunningSpeed, and run at or
            // above it. With WalkingSpeed 1 and RunningSpeed 3, a speed of -2 and a step of -0.5
            // give WalkL. If both limits are 0, every speed falls through to running.
            if (Math.Abs(velocity) < WalkingSpeed)
            {
                if (direction < 0)
                {
                    currentState = AnimationState.StandL;
                }
                else
                {
                    currentState = AnimationState.StandR;
                }

                hasChanged = true;

            }
            else if (Math.Abs(velocity) >= WalkingSpeed && Math.Abs(velocity) < RunningSpeed)
            {
                hasChanged = true;
                if (direction < 0)
                {
                    currentState = AnimationState.WalkL;
                }
                else
                {
                    currentState = AnimationState.WalkR;
                }
            }
            else
            {
                hasChanged = true;

                if (direction < 0)
                    currentState = AnimationState.RunningL;
                else
                    currentState = AnimationState.RunningR;
            }


            if (hasChanged && currentState != lastState)
            {
                SpriteDefinition sd = animalME.SpriteDefinition;

                // The enum name doubles as the animation name passed to the sprite animator.
                string nextAnim = StateToString(currentState);

                animalME.SpriteAnimator.SetCurrentAnimation(nextAnim);
            }
        }

        private string StateToString(AnimationState state)
        {
            switch (state)
            {
                case AnimationState.RunningL:
                    return "RunningL";
                case AnimationState.RunningR:
                    return "RunningR";
                case AnimationState.StandL:
                    return "StandL";
                case AnimationState.StandR:
                    return "StandR";
                case AnimationState.WalkL:
                    return "WalkL";
                case AnimationState.WalkR:
                    return "WalkR";
                case AnimationState.None:
                    return "None";
            }

            return "";
        }
#endregion
    }
}
