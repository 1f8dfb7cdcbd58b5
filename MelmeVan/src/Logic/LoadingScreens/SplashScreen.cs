/*
 * Splash loading screen that shows the "splash1", "splash2" and "splash3" images one after another
 * for Time seconds each. Each image fades in over the first half second and out over the last. The
 * sequence ends at LogoEnd, and the screen counts as done only once loading has also finished.
 */
using System.Xml.Serialization;
using Tomahawk.Runtime.LoadingScreens;
using Microsoft.Xna.Framework;

namespace MelmeVan.Logic.LoadingScreens
{
    public class SplashScreen : LoadingScreen
    {
        [XmlElement("Time")]
        public float Time = 2.0f; // In seconds

        private UIImage logo1;
        private UIImage logo2;
        private UIImage logo3;

        private enum LogoId
        {
            Logo1,
            Logo2,
            Logo3,
            LogoEnd,
        }

        private LogoId currentLogo;
        private float alpha;

        private float timeLeft;

        protected override void OnShow()
        {
            logo1 = FindControlByName<UIImage>("splash1");
            logo2 = FindControlByName<UIImage>("splash2");
            logo3 = FindControlByName<UIImage>("splash3");
            // Each logo's countdown starts from the full Time.
            timeLeft = Time;
            currentLogo = LogoId.Logo1;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            this.timeLeft -= elapsedTime;
            // Example with Time = 2: at timeLeft 1.8 the second branch gives (2 - 1.8) / 0.5 =
            // 0.4; at timeLeft 0.25 the first gives 0.5. When Time is under 1 the two ranges
            // overlap, and the fade-out test is checked first.
            if (timeLeft < 0.5f)
            {
                alpha = MathHelper.Clamp(timeLeft / 0.5f, 0.0f, 1.0f);
            }
            else if (timeLeft > (Time - 0.5f))
            {
                alpha = MathHelper.Clamp((Time - timeLeft) / 0.5f, 0.0f, 1.0f);
            }
            else
            {
                alpha = 1.0f;
            }

            switch (currentLogo)
            {
                case LogoId.Logo1:
                    logo1.Visible = true;
                    logo2.Visible = false;
                    logo3.Visible = false;
                    // alpha is clamped to 0..1, so the byte alpha stays in 0..255.
                    logo1.Color.A = (byte)(255 * alpha);
                    if (timeLeft <= 0)
                    {
                        this.currentLogo = LogoId.Logo2;
                        this.timeLeft = Time;
                    }
                    break;

                case LogoId.Logo2:
                    logo1.Visible = false;
                    logo2.Visible = true;
                    logo3.Visible = false;
                    logo2.Color.A = (byte)(255 * alpha);
                    if (timeLeft <= 0)
                    {
                        this.currentLogo = LogoId.Logo3;
                        this.timeLeft = Time;
                    }
                    break;

                case LogoId.Logo3:
                    logo1.Visible = false;
                    logo2.Visible = false;
                    logo3.Visible = true;
                    logo3.Color.A = (byte)(255 * alpha);
                    // timeLeft is not reset here, so it stays at or below zero, as IsDone
                    // requires.
                    if (timeLeft <= 0)
                    {
                        this.currentLogo = LogoId.LogoEnd;
                    }
                    break;
            }
        }

        protected override bool IsReady()
        {
            return true;
        }

        protected override bool IsDone()
        {
            // Once LogoEnd is reached, OnUpdate matches no case and stops changing visibility and
            // colour. timeLeft keeps falling, so this stays true while LoadingDone is true.
            return this.LoadingDone && this.timeLeft <= 0.0f && this.currentLogo == SplashScreen.LogoId.LogoEnd;
        }
    }
}
