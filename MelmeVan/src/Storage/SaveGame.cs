/*
 * XML savegame data: a version attribute and the name of the last played level. A new instance has
 * version 0 and no level.
 */
using System.Xml.Serialization;

namespace MelmeVan.Storage
{
    public class SaveGame
    {
        /// <summary>
        /// Static, so it is not serialized; it is kept apart from the per-file Version.
        /// </summary>
        public static int SaveGameVersion = 2;   // Change it after savegame changes

        [XmlAttribute("version")]
        public int Version;

        public SaveGame()
        {
            this.Version = 0;

            this.LastPlayedLevel = null;
        }

        [XmlElement("LastLevel")]
        public string LastPlayedLevel;
    }
}
