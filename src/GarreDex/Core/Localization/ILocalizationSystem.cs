using System.Collections.Generic;
using UnityEngine.UIElements;

namespace GarreDex.Core.Localization
{
    /// <summary>
    /// Public interface for the localization system.
    /// Plugins depend on this interface — never on the concrete LocalizationSystem.
    /// </summary>
    public interface ILocalizationSystem
    {
        /// <summary>
        /// Registers a plugin localization folder.
        /// Reads locale parameters and loads all language files for each discovered locale.
        /// </summary>
        void RegisterLocalizationFolder(string domain, string folderPath);

        /// <summary>
        /// Looks up a key in the current locale, checking core domain first, then App domain.
        /// Falls back to English ("en") if the key is missing in the current locale.
        /// Returns the raw key if not found in any domain.
        /// Optionally applies {param} placeholder substitution.
        /// </summary>
        string Localize(string key, Dictionary<string, string> parameters = null);

        /// <summary>
        /// Looks up a key in the specified domain and the current locale.
        /// Falls back to English in the same domain, then tries the other domain as fallback.
        /// Returns the raw key if not found anywhere.
        /// Optionally applies {param} placeholder substitution.
        /// </summary>
        string Localize(string domain, string key, Dictionary<string, string> parameters = null);

        /// <summary>
        /// Walks the VisualElement tree and auto-localizes all Button text
        /// and all Label/TextElement elements that contain properly-dotted
        /// localization keys not matching numeric noise.
        /// Uses same dual-domain lookup with per-key fallback.
        /// </summary>
        void LocalizeAll(VisualElement root, string domain, Dictionary<string, string> parameters = null);
    }
}
