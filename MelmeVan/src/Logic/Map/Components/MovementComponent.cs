/*
 * Moves a map pawn each update through a small state machine: walking, jump windup, airborne,
 * landing and a scripted "frog slap" glide. Every update reads the pawn's current and previous map
 * positions and derives a speed from them. The current state then moves a working copy of the
 * position, which is written back through ApplyRawPosition. Vertical speed is not stored between
 * frames: gravity and jumps displace the position, and the next frame reads the speed back from
 * that displacement. The collision system closes the loop through NotifyCollision, which zeroes
 * the air timer and turns an airborne pawn into a landing.
 */
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Tomahawk.Runtime;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Map.MapElements;

namespace MelmeVan.Logic.Map.Components
{
    public class MovementComponent : XComponent
    {
        #region Constants and properties

        [XmlElement("Gravity")]
        public float Gravity = 600;

        [XmlElement("JumpVelocity")]
        public float JumpVelocity = 200;

        [XmlElement("MovingSpeed")]
        public float MovingSpeed = 80;

        [XmlElement("WalkJumpSpeed")]
        public float WalkJumpSpeed = 6;

        [XmlElement("JumpAirThreeshold")]
        public float JumpAirThreeshold = 0.25f;

        [XmlElement("JumpTimeThresshold")]
        public float JumpTimeThresshold = 0.3f;

        [XmlElement("JumpStartDuration")]
        public float JumpStartDuration = 0.12f;

        [XmlElement("JumpEndDuration")]
        public float JumpEndDuration = 0.12f;

        /// <summary>
        /// Negative because Y grows upward here: jumps add to Y and gravity subtracts. doGravity
        /// clamps falling speed to this floor.
        /// </summary>
        [XmlElement("MaxFallSpeed")]
        public float MaxFallSpeed = -200;

        /// <summary>
        /// The movement flags are read only in Walking and InAir. If both are true, the two moves
        /// cancel out.
        /// </summary>
        [XmlIgnore]
        public bool bMovingLeft;

        [XmlIgnore]
        public bool bMovingRight;

        [XmlIgnore]
        public bool bJumping;

        /// <summary>
        /// Starts a jump from Walking without bJumping and regardless of the air timer.
        /// JumpTimeThresshold still applies.
        /// </summary>
        [XmlIgnore]
        public bool bDeathJump;

        public enum MovementStates
        {
            JumpStart,
            InAir,
            JumpEnd,
            Walking,
            FrogSlap
        }

        #endregion

        //Components
        [XmlIgnore]
        public DynamicCollisionBoxComponent CollisionComponent;

        //Parent pawn
        protected MapPawn mapPawn;

        //Current state
        private MovementStates currentState;

        private Vector2 _position;
        private Vector2 _prevPosition;

        [XmlIgnore]
        public Vector2 CurrentSpeed;
        /// <summary>
        /// Grows only while Walking and is reset when a jump leaves JumpStart, so it measures time
        /// on foot since the last takeoff.
        /// </summary>
        private float timeSinceLastJump;
        /// <summary>
        /// Added to on every unfrozen update and zeroed by NotifyCollision on walkable ground.
        /// Gravity runs only while it is positive.
        /// </summary>
        private float timeInAir;

        #region Jump values

        private float jumpStartTimeLeft;
        private float jumpEndTimeLeft;

        #endregion

        #region Frog slap values

        /// <summary>
        /// Final position to be attained by the frog
        /// </summary>
        private float frogSlapTargetX;
        private float frogSlapTargetY;

        /// <summary>
        /// Time left to stay in the frog state
        /// </summary>
        private float frogSlapTimeLeft;

        /// <summary>
        /// Time waiting before moving
        /// </summary>
        private float frogSlapWaitTimeLeft;

        private MovementStates frogPrevState;

        #endregion

        #region XComponent Members

        protected override void OnInitialize()
        {
            base.OnInitialize();

            base.UpdateRequired = true;

            // OnUpdate needs the parent to be a MapPawn, because mapPawn is dereferenced on every
            // update.
            this.mapPawn = parent as MapPawn;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Change the movement state and make the proper initialization for the new state
        /// </summary>
        /// <param name="newState"></param>
        private void changeMovementState(MovementStates newState)
        {
            // Animation is switched only for a PlayerPawn; other pawns change movement state
            // silently. FrogSlap falls to default and keeps whatever animation was playing.
            currentState = newState;

            //Set the animation state
            PlayerPawn pp = mapPawn as PlayerPawn;

            switch (newState)
            {
                case MovementStates.JumpStart:
                    jumpStartTimeLeft = JumpStartDuration;
                    // With the default values, 0.3 is above JumpAirThreeshold 0.25, so the pawn
                    // counts as airborne from takeoff on.
                    timeInAir = JumpTimeThresshold; //Error correction, we are in the air
                    if (pp != null)
                        pp.AnimationComponent.ChangeState(PlayerAnimationComponent.AnimationStates.JumpStart);

                    break;
                case MovementStates.JumpEnd:
                    jumpEndTimeLeft = JumpEndDuration;
                    if (pp != null)
                        pp.AnimationComponent.ChangeState(PlayerAnimationComponent.AnimationStates.JumpEnd);
                    break;
                case MovementStates.InAir:
                    if (pp != null)
                        pp.AnimationComponent.ChangeState(PlayerAnimationComponent.AnimationStates.Falling);
                    break;
                case MovementStates.Walking:
                    if (pp != null)
                        pp.AnimationComponent.ChangeState(PlayerAnimationComponent.AnimationStates.Walking);
                    break;
                default:
                    break;
            }
        }


        #endregion

        public float TimeInAir
        {
            get { return timeInAir; }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
   
            // Only a pawn driven by a PlayerController can be frozen.
            PlayerController playerController = mapPawn.Controller as PlayerController;
            // A frozen pawn skips everything, including the timeInAir increment. Its timers and
            // CurrentSpeed hold until it unfreezes.
            if (playerController != null && playerController.Frozen)
                return;

            // The working copy is refreshed from the pawn each frame, so position changes made
            // elsewhere are taken into account.
            _position.X = mapPawn.MapPosition.x;
            _position.Y = mapPawn.MapPosition.y;

            _prevPosition.X = mapPawn.PrevMapPosition.x;
            _prevPosition.Y = mapPawn.PrevMapPosition.y;

            // Example: a rise of 3.2 units over a previous frame of 0.016 s gives CurrentSpeed.Y
            // 200. The previous frame's time is used because the measured displacement happened
            // during that frame.
            CurrentSpeed.X = (_position.X - _prevPosition.X) / mapPawn.PrevElapsedTime;
            CurrentSpeed.Y = (_position.Y - _prevPosition.Y) / mapPawn.PrevElapsedTime;

            switch (currentState)
            {
                case MovementStates.InAir:
                    if (timeInAir > 0)
                    {
                        doGravity(elapsedTime);
                    }
                   
                    //Move horizontally in the air

                    if (bMovingLeft)
                        _position.X -= MovingSpeed * elapsedTime;
                    if (bMovingRight)
                        _position.X += MovingSpeed * elapsedTime;

                    applyMovement(elapsedTime);

                    break;
                case MovementStates.Walking:
                    if (this.timeInAir > 0)
                    {
                        doGravity(elapsedTime);
                    }

                    if (bMovingLeft)
                        _position.X -= MovingSpeed * elapsedTime;
                    if (bMovingRight)
                        _position.X += MovingSpeed * elapsedTime;

                    // While the pawn is on the ground (timer not positive) and moving, Y gets a
                    // small lift of WalkJumpSpeed per second. With the defaults that is about 0.1
                    // units per 0.016 s frame.
                    if (this.timeInAir <= 0.0f)
                    {
                        if (bMovingRight || bMovingLeft)
                        {
                            _position.Y += this.WalkJumpSpeed * elapsedTime;
                        }
                    }

                    timeSinceLastJump += elapsedTime;
                    // A jump may start while grounded or within JumpAirThreeshold seconds of
                    // leaving the ground, and only when more than JumpTimeThresshold has passed
                    // since the last takeoff. bDeathJump skips the air check. The position is
                    // still applied below in the same frame.
                    if ((bJumping && this.timeInAir < this.JumpAirThreeshold) || bDeathJump)
                    {
                        if (timeSinceLastJump > this.JumpTimeThresshold)
                        {
                            changeMovementState(MovementStates.JumpStart);
                        }
                    }

                    applyMovement(elapsedTime);

                    break;
                case MovementStates.JumpStart:
                    jumpStartTimeLeft -= elapsedTime;

                    // The pawn holds for JumpStartDuration, then makes a single upward step of
                    // JumpVelocity * elapsedTime. Example: 200 * 0.016 = 3.2 units. The next frame
                    // reads that step back as about 200 per second upward, and doGravity then
                    // decays it.
                    if (jumpStartTimeLeft < 0)
                    {
                        _position.Y += JumpVelocity * elapsedTime;
                        timeSinceLastJump = 0;
                        changeMovementState(MovementStates.InAir);
                    }

                    applyMovement(elapsedTime);
                    break;
                // Landing pause: no movement is applied until JumpEndDuration runs out, then the
                // pawn walks again.
                case MovementStates.JumpEnd:
                    jumpEndTimeLeft -= elapsedTime;

                    if (jumpEndTimeLeft < 0)
                    {
                        changeMovementState(MovementStates.Walking);
                    }
                    break;

                case MovementStates.FrogSlap:
                    // Input flags and gravity are ignored for the whole slap.
                    if (frogSlapWaitTimeLeft > 0)
                    {
                        frogSlapWaitTimeLeft -= elapsedTime;
                    }
                    else
                    {
                        //Linear displacement
                        float dX, dY;

                        // Each step covers the fraction elapsedTime / frogSlapTimeLeft of the
                        // remaining distance, so the pawn reaches the target as the timer ends.
                        // Example: 30 units left, 0.5 s to go and a 0.1 s frame give dX = 60 and a
                        // move of 6 units.
                        dX = (frogSlapTargetX - _position.X) / frogSlapTimeLeft;
                        dY = (frogSlapTargetY - _position.Y) / frogSlapTimeLeft;

                        _position.X += dX * elapsedTime;
                        _position.Y += dY * elapsedTime;

                        applyMovement(elapsedTime);

                        frogSlapTimeLeft -= elapsedTime;
                        // The state is restored through changeMovementState, so the previous
                        // state's animation and its timer (such as the JumpStart windup) start
                        // over.
                        if (frogSlapTimeLeft <= 0)
                        {
                            //Finished, restore previous state
                            changeMovementState(frogPrevState);
                        }
                    }
                    break;
            }

            // If NotifyCollision zeroed the timer before this line, it holds one frame's time
            // afterwards.
            this.timeInAir += elapsedTime;
        }

        private void doGravity(float elapsedTime)
        {
            // Example: CurrentSpeed.Y -190, Gravity 600 and elapsedTime 0.05 give -220. That is
            // clamped to MaxFallSpeed -200, so Y drops 10 units. Upward speeds are never clamped.
            float newSpeed = CurrentSpeed.Y - Gravity * elapsedTime;

            if (newSpeed < 0 && newSpeed < MaxFallSpeed)
                newSpeed = MaxFallSpeed;

            _position.Y += newSpeed * elapsedTime;
        }

        private void applyMovement(float elapsedTime)
        {
            // This is the only place the working position is written back to the pawn.
            mapPawn.ApplyRawPosition(ref _position);
        }

        /// <summary>
        /// Notification from the collision system
        /// </summary>
        /// <param name="separationSpeed">Speed that has been need for the separation</param>
        /// <param name="onWalkable">True when the separation is from a walkable object from below</param>
        public void NotifyCollision(ref Vector2 separationSpeed, bool onWalkable)
        {
            // Any walkable contact zeroes the air timer. Only an InAir pawn turns into JumpEnd, so
            // touching ground during JumpStart or Walking changes no state.
            if (onWalkable)
            {
                timeInAir = 0;
                if (currentState == MovementStates.InAir)
                    changeMovementState(MovementStates.JumpEnd);
            }
        }

        /// <summary>
        /// The pawn holds still for waitTime seconds, then glides to the target over time seconds.
        /// </summary>
        public void StartFrogSlap(float targetX, float targetY, float time, float waitTime)
        {
            frogSlapTargetX = targetX;
            frogSlapTargetY = targetY;

            frogSlapTimeLeft = time;
            frogSlapWaitTimeLeft = waitTime;
            // The state before the slap is restored when it finishes; a slap started during
            // another keeps the state from before the first.
            if (currentState != MovementStates.FrogSlap)
                frogPrevState = currentState;

            changeMovementState(MovementStates.FrogSlap);
        }
    }

}
