using System;
using System.Linq;
using static Tomahawk.Runtime.Engine;
using MelmeVan.Logic.Sprite;


namespace MelmeVan.Logic.Map
{
    /// <summary>
    /// Steps frames of one SpriteAnim from an AnimSpriteDefinition, using per-frame durations.
    /// Initialize must be called first, otherwise there is no current animation and the coordinates
    /// stay at zero.
    /// </summary>
    public class SpriteAnimator
    {
        // animacion
        private float lastFrameChanged = 0;
        private AnimSpriteDefinition animSpriteDefinition;
        private SpriteAnim currentSpriteAnim;
        private int currentFrameIndex;

        public event EngineNotification AnimationFinished;

        public SpriteAnimator(AnimSpriteDefinition animSprite)
        {
            lastFrameChanged = 0;
            animSpriteDefinition = animSprite;
            currentFrameIndex = 0;
        }

        public void Initialize()
        {
            currentSpriteAnim = animSpriteDefinition.GetSpriteAnim(animSpriteDefinition.DefaultAnim);
        }

        public void Update(float elapsedTime)
        {            
            // cambiar el frame
            lastFrameChanged += elapsedTime;
            // The timer resets to zero rather than carrying the overshoot, so a 0.1 s frame
            // reached at 0.13 s drops 0.03 s. At most one frame advances per update.
            if (currentSpriteAnim != null && lastFrameChanged >= currentSpriteAnim.GetFrameTime(currentFrameIndex))
            {
                nextFrame();
                lastFrameChanged = 0;
            }
        }

        public void GetSpriteCoords(out float left, out float top, out float right, out float bottom)
        {
            // compute new texture coords            
            if (currentSpriteAnim != null)
            {
                animSpriteDefinition.GetSpriteCoords(currentSpriteAnim.GetTextureCell(currentFrameIndex),
                                                        out left, out top, out right, out bottom);
            }
            else
            {
                left = 0;
                top = 0;
                right = 0;
                bottom = 0;
            }
        }


        /// <summary>
        /// Restarts from frame 0 with a fresh timer. An unknown ID leaves a null animation, which
        /// freezes updates and zeroes the coordinates.
        /// </summary>
        public void SetCurrentAnimation(string animID)
        {
            currentSpriteAnim = animSpriteDefinition.GetSpriteAnim(animID);
            lastFrameChanged = 0;
            currentFrameIndex = 0;
        }

        public string GetCurrentAnim()
        {
            if (currentSpriteAnim != null)
                return currentSpriteAnim.ID;
            return "";
        }

        private void nextSpriteAnim()
        {
            // A non-looping animation with no EndAnim just restarts from frame 0. A named EndAnim
            // that cannot be found throws.
            if (currentSpriteAnim.EndAnim != null)
            {
                // get the next spriteAnim
                currentSpriteAnim = animSpriteDefinition.GetSpriteAnim(currentSpriteAnim.EndAnim);
                if (currentSpriteAnim == null) throw new Exception("No next SpriteAnim found. Check the XML");
            }
        }

        private void nextFrame()
        {

            // end anim loop
            currentFrameIndex++;
            // AnimationFinished fires on every wrap, including for looping animations. The index
            // is reset before switching, so a new animation starts at frame 0. An animation the
            // handler sets is played as it is, not sent on to its end animation.
            if (currentFrameIndex >= currentSpriteAnim.FrameList.Count)
            {
                SpriteAnim finishedAnim = currentSpriteAnim;

                // trigger notification
                if (AnimationFinished != null)
                    AnimationFinished();

                // go to first frame
                currentFrameIndex = 0;

                if (currentSpriteAnim == finishedAnim && !currentSpriteAnim.Loop)
                    // goto defined anim end
                    nextSpriteAnim();
            }
        }
    }
}
