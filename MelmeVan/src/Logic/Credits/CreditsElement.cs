/*
 * Defines the kinds of entry in a credits list. Each entry has text taken from its XML element's
 * text content and a fixed height that the credits scene adds up to stack entries vertically.
 */
using System;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Credits
{
    public abstract class CreditsElement
    {
        [XmlIgnore()]
        public abstract int Height { get; }

        [XmlText()]
        public String Value;
    }

    public class CategoryElement : CreditsElement
    {
        public override int Height
        {
            get { return 50; }
        }
    }

    public class LineElement : CreditsElement
    {
        public override int Height
        {
            get { return 30; }
        }
    }

    public class SeparatorElement : CreditsElement
    {
        public override int Height
        {
            // A separator gets no control in CreditsScene, so its height only adds blank space
            // between entries.
            get { return 80; }
        }
    }

    public class ImageElement : CreditsElement
    {
        public override int Height
        {
            get { return 200; }
        }
    }
}
