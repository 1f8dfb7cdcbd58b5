/*
 * A script command that waits Time units: OnTrigger loads the countdown, and each update subtracts
 * elapsed time and finishes once it reaches zero or below; a Time of zero or less finishes on the
 * first update.
 */
using MelmeVan.Logic.Scripts;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class SleepScriptCommand : ScriptCommand
    {
        [XmlElement("Time")]
        public float Time;

        private float timeLeft;

        public override void OnTrigger()
        {
            base.OnTrigger();
            timeLeft = Time;
        }

        public override bool OnUpdate(float elapsedTime)
        {
            timeLeft -= elapsedTime;
            if (timeLeft <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
