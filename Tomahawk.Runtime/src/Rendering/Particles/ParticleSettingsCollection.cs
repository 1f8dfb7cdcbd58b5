/*
 * Holds a set of particle settings and moves it to and from an XML file with XmlSerializer. Only
 * the list field is written and read, under the element name Collection. The lookup dictionary is
 * marked XmlIgnore, and neither Serialize nor Deserialize touches it. Deserialize is static and
 * returns a new instance, while Serialize writes the current one.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;
using System.Xml.Serialization;

using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// Collection of several particle settings
    /// </summary>
    public sealed class ParticleSettingsCollection
    {
        [XmlElement("Collection")]
        public SerializableList<ParticleSettings> collection = new SerializableList<ParticleSettings>();

        // The particle settings
        private Dictionary<string, ParticleSettings> particleSettings = new Dictionary<string,ParticleSettings>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Construct
        /// </summary>
        public ParticleSettingsCollection()
        {
        }
        
        /// <summary>
        /// The loaded particle settings
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, ParticleSettings> ParticleSettings
        {
            // Keys compare ignoring case, so "Smoke" and "smoke" name the same entry.
            get { return particleSettings; }
        }
        
        /// <summary>
        /// Serialize for later use
        /// </summary>
        /// <param name="file"></param>
        public void Serialize(string file)
        {
            // FileMode.Create truncates an existing file, so the written collection replaces its
            // earlier contents.
            using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParticleSettingsCollection));
                serializer.Serialize(stream, this);
            }
        }
        
        /// <summary>
        /// Load the Xml's
        /// </summary>
        /// <param name="file"></param>
        public static ParticleSettingsCollection Deserialize( string file )
        {
            using ( FileStream stream = new FileStream( SerialBoost.ResolvePath( file ), FileMode.Open, FileAccess.Read) )
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With no resolver set, external resources referenced from the document are not
                // fetched.
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ParticleSettingsCollection));
                    // Malformed XML, or a root that does not match this class, makes XmlSerializer
                    // throw InvalidOperationException.
                    return (ParticleSettingsCollection) serializer.Deserialize( reader );
                }
            }
        }
    }
}
