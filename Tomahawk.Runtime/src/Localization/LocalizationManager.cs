using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Localization
{
    /// <summary>
    /// Holds the text of the loaded packages in every language and hands out the text of the
    /// current language. A package is an XML file (the path given plus ".xml") whose root holds one
    /// String element per key, with one child element per language:
    /// &lt;String Key="POPUP_OK"&gt;&lt;En&gt;OK&lt;/En&gt;&lt;Es&gt;Aceptar&lt;/Es&gt;&lt;/String&gt;.
    /// Keys are asked for as "##KEY@package" (the package is the file name, in any case) or
    /// "##KEY", which looks in every package.
    /// </summary>
    public class LocalizationManager
    {
        #region Types

        public enum Language
        {
            En,
            Es,
        }

        #endregion

        #region Fields

        private const string KeyPrefix = "##";

        /// <summary>
        /// Package name -> key -> text per language (indexed by Language).
        /// </summary>
        private Dictionary<string, Dictionary<string, string[]>> packages = new Dictionary<string, Dictionary<string, string[]>>(StringComparer.OrdinalIgnoreCase);

        private Language currentLanguage;

        #endregion

        #region Events and properties

        /// <summary>
        /// Raised when SetLangugage changes the current language.
        /// </summary>
        public event LanguageChangedDelegate LanguageChanged;

        public Language CurrentLanguage
        {
            get { return this.currentLanguage; }
        }

        #endregion

        #region Constructors

        public LocalizationManager()
        {
            this.currentLanguage = this.GetSystemLanguage();
        }

        #endregion

        #region Public methods

        public void SetLangugage(Language language)
        {
            if (this.currentLanguage != language)
            {
                this.currentLanguage = language;
                if (this.LanguageChanged != null)
                {
                    this.LanguageChanged(language);
                }
            }
        }

        /// <summary>
        /// The language of the system's user interface, or En when it is none of the languages.
        /// </summary>
        public Language GetSystemLanguage()
        {
            Language language;
            if (!Enum.TryParse<Language>(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, true, out language))
            {
                language = Language.En;
            }
            return language;
        }

        /// <summary>
        /// Reads the package file (path + ".xml"); a package loaded again replaces the old one.
        /// </summary>
        public void LoadPackage(string path)
        {
            XmlElement root = (XmlElement)SerialBoost.Instance.Deserialize(typeof(XmlElement), path + ".xml");
            Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

            foreach (XmlElement entry in root.GetElementsByTagName("String"))
            {
                string[] languages = new string[Enum.GetValues(typeof(Language)).Length];
                foreach (XmlNode node in entry.ChildNodes)
                {
                    Language language;
                    if (node is XmlElement && Enum.TryParse<Language>(node.Name, true, out language))
                    {
                        languages[(int)language] = node.InnerText;
                    }
                }
                texts[entry.GetAttribute("Key")] = languages;
            }

            string name = path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            this.packages[name] = texts;
        }

        /// <summary>
        /// Gives the text of "##KEY@package" (or "##KEY") in the current language. When the key or
        /// its text is missing, value is the key as given and the result is false.
        /// </summary>
        public bool GetLocalizedString(string key, out string value)
        {
            value = key;

            string name = key.StartsWith(KeyPrefix) ? key.Substring(KeyPrefix.Length) : key;
            string package = null;
            int at = name.LastIndexOf('@');
            if (at >= 0)
            {
                package = name.Substring(at + 1);
                name = name.Substring(0, at);
            }

            foreach (KeyValuePair<string, Dictionary<string, string[]>> pair in this.packages)
            {
                string[] languages;
                if ((package == null || string.Equals(pair.Key, package, StringComparison.OrdinalIgnoreCase))
                    && pair.Value.TryGetValue(name, out languages) && languages[(int)this.currentLanguage] != null)
                {
                    value = languages[(int)this.currentLanguage];
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
