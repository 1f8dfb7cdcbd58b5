/*
 * Stores player settings serialized under a GameOptions root: volumes, brightness and contrast
 * levels, vibration, online services, language, and a table mapping each gamertag to its save file
 * name. The constructor fills in defaults and takes the language from the engine's localization
 * manager, so Engine.Instance must already exist. GetSaveGameFile looks up a gamertag; when
 * nothing matches, it adds an entry named from the current tick count and sets requireSave so the
 * caller knows the table changed.
 */
using System;
using Tomahawk.Runtime.Localization;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Tomahawk.Runtime.Player;
using Tomahawk.Runtime;

namespace MelmeVan.Storage
{
    [XmlRoot("GameOptions")]
    public class GameOptions
    {
        #region Properties

        [XmlElement("MusicVolume")]
        public int MusicVolume;

        [XmlElement("FXVolume")]
        public int FXVolume;

        [XmlElement("Brightness")]
        public int Brightness;

        [XmlElement("Contrast")]
        public int Contrast;

        [XmlElement("VibrationEnabled")]
        public Boolean VibrationEnabled = true;

        [XmlElement("OnlineServicesEnabled")]
        public Boolean OnlineServicesEnabled;

        [XmlElement("Language")]
        public LocalizationManager.Language Language;

        [XmlElement("GameSaves")]
        public SerializableList<SaveGameIndex> GameSaves;

        public class SaveGameIndex
        {
            [XmlAttribute("gamertag")]
            public String PlayerGamertag;

            [XmlAttribute("filename")]
            public String SaveGameFile;
        }

        #endregion Properties

        public GameOptions()
        {
            MusicVolume = 6;
            FXVolume = 8;
            Brightness = 5;
            Contrast = 5;
            OnlineServicesEnabled = true;
            VibrationEnabled = true;
            GameSaves = new SerializableList<SaveGameIndex>();

            Language = Engine.Instance.LocalizationManager.GetSystemLanguage();
        }

        #region Methods

        public String GetSaveGameFile(String gamertag, out Boolean requireSave)
        {
            SaveGameIndex index = null;
            requireSave = false;
            // The first match wins. The comparison is ordinal and case-sensitive, so gamertags
            // that differ only in case get separate files.
            foreach (SaveGameIndex i in GameSaves)
            {
                if (i.PlayerGamertag == gamertag)
                {
                    index = i;
                    break;
                }
            }
            if (index == null)
            {
                index = new SaveGameIndex();
                index.PlayerGamertag = gamertag;
                // The file name is the current local time's tick count followed by .xml.
                index.SaveGameFile = DateTime.Now.Ticks + ".xml";
                GameSaves.Add(index);
                requireSave = true;
            }

            return index.SaveGameFile;
        }

        #endregion Methods
    }
}
