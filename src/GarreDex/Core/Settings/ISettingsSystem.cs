/*
 * Declares a key-value settings store for string, bool, int and float values, where each Read call
 * takes a fallback for its type.
 */
namespace GarreDex.Core.Settings
{
    public interface ISettingsSystem
    {
        void Save();

        /// <summary>
        /// The save flag defaults to true; passing false lets several writes be followed by one
        /// Save call.
        /// </summary>
        void WriteString(string key, string value, bool save = true);

        void WriteBool(string key, bool value, bool save = true);

        void WriteInt(string key, int value, bool save = true);

        void WriteFloat(string key, float value, bool save = true);

        string ReadString(string key, string defaultValue = "");

        bool ReadBool(string key, bool defaultValue = false);

        int ReadInt(string key, int defaultValue = 0);

        float ReadFloat(string key, float defaultValue = 0f);
    }
}
