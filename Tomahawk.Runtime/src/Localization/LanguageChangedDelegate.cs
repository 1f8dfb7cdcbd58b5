using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Localization
{
    /// <summary>
    /// Function delegate that is called when a language is changed
    /// </summary>
    public delegate void LanguageChangedDelegate(LocalizationManager.Language newLanguage);
}
