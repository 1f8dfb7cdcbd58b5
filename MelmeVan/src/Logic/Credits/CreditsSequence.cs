/*
 * Holds the ordered credit entries, loaded from archetype data, that the credits scene lays out
 * from top to bottom.
 */
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Resources.Generic;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace MelmeVan.Logic.Credits
{
    public class CreditsSequence : XObject
    {
        [XmlElement("Elements")]
        public SerializableList<CreditsElement> Elements;
    }
}
