/*
 * Base for XML-defined script commands. Initialize resolves an optional MapElementID through the
 * object registered as "Map" and then calls the OnInitialize hook. OnTrigger does nothing by
 * default, and OnUpdate returns false.
 */
using System.Xml.Serialization;

using Tomahawk.Runtime.Logic;

using MelmeVan.Logic.Map;

namespace MelmeVan.Logic.Scripts
{
    public class ScriptCommand
    {
        [XmlElement("MapElementID")]
        public string MapElementID;

        protected MapElement mapElement;

        public void Initialize()
        {
            // A null or empty ID leaves mapElement null.
            if (this.MapElementID != null && this.MapElementID != "")
            {
                Map.Map map = (Map.Map)XWorld.Instance.GetObject("Map");
                this.mapElement = map.GetMapElement(this.MapElementID);
            }
            OnInitialize();
        }

        protected virtual void OnInitialize() { }

        public virtual void OnTrigger()
        {
        }

        public virtual bool OnUpdate(float elapsedTime)
        {
            return false;
        }
    }
}
