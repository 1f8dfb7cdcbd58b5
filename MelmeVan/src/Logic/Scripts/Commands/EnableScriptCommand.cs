/*
 * A script command that, when triggered, switches its map element on or off from the Enable value
 * and reports true on every update.
 */
using System.Xml.Serialization;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class EnableScriptCommand : ScriptCommand
    {
        [XmlElement("Enable")]
        public bool Enable;

        public override void OnTrigger()
        {
            base.OnTrigger();

            if(mapElement != null)
            {
                mapElement.Active = Enable;

                mapElement.SetActive(Enable);
            }
        }

        public override bool OnUpdate(float elapsedTime)
        {
            return true;
        }
    }
}
