namespace GarreDex.Core.Parameter
{
    /// <summary>
    /// A store of named values read and written by key, with default values used when a key has no
    /// value.
    /// </summary>
    public interface IParameterSystem
    {
        /// <summary>
        /// Returns an event handle for parameters with the expected type.
        /// If the parameter is not read-only, invoking <see cref="IParameter{T}.OnValueChanged"/> updates its value.
        /// </summary>
        IParameter<T> GetEventHandle<T>(string key);

        /// <summary>
        /// Write a string to a user file, keyed by `key`.
        /// </summary>
        void WriteString(string key, string value);
        /// <summary>
        /// Like WriteString, these store a value under the key. Use the matching Read method with
        /// the same key to read it back.
        /// </summary>
        void WriteBool(string key, bool value);
        void WriteInt(string key, int value);
        void WriteFloat(string key, float value);

        /// <summary>
        /// Read a string from a user file. If the file does not exist, returns `defaultValue`.
        /// </summary>
        string ReadString(string key, string defaultValue = "");
        /// <summary>
        /// Like ReadString, these return defaultValue when no stored value exists, so the defaults
        /// false, 0 and 0f stand for "never written".
        /// </summary>
        bool ReadBool(string key, bool defaultValue = false);
        int ReadInt(string key, int defaultValue = 0);
        float ReadFloat(string key, float defaultValue = 0f);
    }
}
