/*
 * Enables or disables its target map element when triggered, using the serialized Enable flag, but
 * only when the target is a TriggerME; any other element, or none, is ignored. OnUpdate returns
 * true immediately without any per-frame work.
 */
using System.Xml.Serialization;

using MelmeVan.Logic.Map.MapElements;


namespace MelmeVan.Logic.Scripts.Commands
{
    public class EnableTriggerScriptCommand : ScriptCommand
    {
        [XmlElement("Enable")]
        public bool Enable;

        public override void OnTrigger()
        {
            base.OnTrigger();

            if (mapElement != null)
            {
                TriggerME m = mapElement as TriggerME;
                if (m != null)
                {
                    m.SetEnabled(Enable);
                }
            }
        }

        public override bool OnUpdate(float elapsedTime)
        {
            return true;
        }

    }
}
