using MelmeVan.Logic.Scripts;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    /// <summary>
    /// Waits Time seconds from its trigger; zero or negative Time finishes on the first update.
    /// </summary>
    public class SleepScriptCommand : ScriptCommand
    {
        [XmlElement("Time")]
        public float Time;

        private float totalTime;

        public override void OnTrigger()
        {
            base.OnTrigger();
            // Restarted on each trigger, so repeats of the script wait the full time again.
            totalTime = Time;
        }

        public override bool OnUpdate(float elapsedTime)
        {
            totalTime -= elapsedTime;
            if (totalTime <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
