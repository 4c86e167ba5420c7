// Stand-in for the Unity engine (UnityEngine.Application): not Unity's code, only the members this project calls.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        /// <summary>
        /// Every path lies under the system temp folder, and each getter creates its folder, unlike
        /// Unity's per-platform locations.
        /// </summary>
        static readonly string s_Root = Path.Combine(Path.GetTempPath(), "StandInEngine");
        static string Dir(string name) { var d = Path.Combine(s_Root, name); Directory.CreateDirectory(d); return d; }
        public static string persistentDataPath => Dir("PersistentData");
        public static string dataPath => Dir("Data");
        public static string temporaryCachePath => Dir("TemporaryCache");
        // Shipped with the program, beside it.
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        // The language of the current UI culture.
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "iv" ? "English" : new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }
}
