/*
 * Defines a UI logic object named by the "uiname" XML attribute that runs the base initialization
 * but cannot be paused.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Tomahawk.Runtime.Logic.UI
{
    public class XUIObject : XObject
    {
        public class UIBaseException : Debug.Exceptions.XEngineException
        {
            public UIBaseException(Debug.Exceptions.ExceptionSeverity severity, string msg, System.Exception inner) : base(severity, msg, inner) { }
        };

        [XmlAttribute("uiname")]
        public string UIName;

        override protected void OnInitialize()
        {
            base.OnInitialize();
            // Setting Paused on this object later only logs a warning and leaves it unpaused.
            PausableObject = false;
        }
    };
}
