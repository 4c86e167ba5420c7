/*
 * Persists typed settings to a JSON file by layering a file format over a ParameterSystem. Load
 * clears the store, reads the file and writes each entry back with its recorded type. Save lists
 * the store with its types and rewrites the whole file. Each Write method saves at once unless
 * save is false, while the Read methods use only the in-memory store. Load must run before any
 * save, since Load is where the file path is set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using GarreDex.Core.Parameter;
using UnityEngine;

namespace GarreDex.Core.Settings
{
    public class SettingsSystem : ISettingsSystem
    {
        /// <summary>
        /// A wrapper object lets Unity's JsonUtility serialize the list, since it works on objects
        /// rather than bare lists.
        /// </summary>
        [Serializable]
        private class SettingsContainer
        {
            public List<Setting> settings;
        }

        [Serializable]
        private class Setting
        {
            public string key;
            public string value;
            /// <summary>
            /// Recorded beside the text so Load can call the matching Write method.
            /// </summary>
            public SettingType settingType;
        }

        /// <summary>
        /// Stored as a number in JSON. A missing field reads as Unknown (0), and Unknown or any
        /// unlisted number takes the guessing path in Load.
        /// </summary>
        private enum SettingType : byte
        {
            Unknown = 0,
            String = 1,
            Bool = 2,
            Int = 3,
            Float = 4
        }

        private string m_Filepath;
        private ParameterSystem m_ParameterSystem = new ParameterSystem();

        public void Save()
        {
            List<Setting> saveSettings = new List<Setting>();

            foreach ((KeyValuePair<string, string> parameter, Type type) in m_ParameterSystem.ParameterListWithTypes())
            {
                SettingType settingType = GetSettingTypeFromType(type);

                // This happens only if the store holds a type other than the four supported ones;
                // that entry is left out of the file.
                if (settingType == SettingType.Unknown)
                {
                    Debug.LogError($"Couldn't save setting with Key = {parameter.Key} and Value = {parameter.Value} because SettingType is Unknown");
                    continue;
                }

                saveSettings.Add(new Setting
                {
                    key = parameter.Key,
                    value = parameter.Value,
                    settingType = settingType
                });
            }

            // The true argument pretty-prints the JSON, and the whole file is rewritten from the
            // store on every save.
            string json = JsonUtility.ToJson(new SettingsContainer { settings = saveSettings }, true);
            File.WriteAllText(m_Filepath, json);
        }

        public void Load(string filepath)
        {
            // Clearing first means keys absent from the new file do not survive a reload. A
            // missing file leaves the store empty but still adopts the path for later saves.
            m_ParameterSystem.Clear();

            m_Filepath = filepath;
            if (File.Exists(m_Filepath) == false) return;

            string json = File.ReadAllText(m_Filepath);
            SettingsContainer container = JsonUtility.FromJson<SettingsContainer>(json);

            bool saveAgain = false;
            foreach (Setting setting in container.settings)
            {
                if (setting.settingType == SettingType.String)
                {
                    m_ParameterSystem.WriteString(setting.key, setting.value);
                    continue;
                }

                if (setting.settingType == SettingType.Bool)
                {
                    // bool, int and float Parse throw on malformed text, which ends the load with
                    // the entries read so far kept in the store.
                    m_ParameterSystem.WriteBool(setting.key, bool.Parse(setting.value));
                    continue;
                }

                if (setting.settingType == SettingType.Int)
                {
                    m_ParameterSystem.WriteInt(setting.key, int.Parse(setting.value));
                    continue;
                }

                if (setting.settingType == SettingType.Float)
                {
                    m_ParameterSystem.WriteFloat(setting.key, float.Parse(setting.value));
                    continue;
                }

                // Entries of unknown type are guessed and, once all are read, the file is saved
                // again with the type found, so the next load takes the typed path.
                Debug.LogWarning($"Unknown settingType detected while loading setting with key = {setting.key} and value = {setting.value}. Trying to parse and save with resulting settingType.");
                m_ParameterSystem.TryParseAndWrite(setting.key, setting.value);
                saveAgain = true;
            }

            // Saving after the loop means the rewritten file holds every entry, not just those
            // read up to the guessed one.
            if (saveAgain)
                Save();
        }

        /// <summary>
        /// With save true, every write rewrites the whole file; for a batch, pass false and call
        /// Save once at the end.
        /// </summary>
        public void WriteString(string key, string value, bool save = true)
        {
            m_ParameterSystem.WriteString(key, value);

            if (save)
            {
                Save();
            }
        }

        public void WriteBool(string key, bool value, bool save = true)
        {
            m_ParameterSystem.WriteBool(key, value);

            if (save)
            {
                Save();
            }
        }

        public void WriteInt(string key, int value, bool save = true)
        {
            m_ParameterSystem.WriteInt(key, value);

            if (save)
            {
                Save();
            }
        }

        public void WriteFloat(string key, float value, bool save = true)
        {
            m_ParameterSystem.WriteFloat(key, value);

            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Reads come from memory only; the file is read just in Load.
        /// </summary>
        public string ReadString(string key, string defaultValue = "")
        {
            return m_ParameterSystem.ReadString(key, defaultValue);
        }

        public bool ReadBool(string key, bool defaultValue = false)
        {
            return m_ParameterSystem.ReadBool(key, defaultValue);
        }

        public int ReadInt(string key, int defaultValue = 0)
        {
            return m_ParameterSystem.ReadInt(key, defaultValue);
        }

        public float ReadFloat(string key, float defaultValue = 0.0f)
        {
            return m_ParameterSystem.ReadFloat(key, defaultValue);
        }

        /// <summary>
        /// The inverse of the type branches in Load; any other type maps to Unknown.
        /// </summary>
        private SettingType GetSettingTypeFromType(Type type)
        {
            if (type == typeof(string))
            {
                return SettingType.String;
            }

            if (type == typeof(bool))
            {
                return SettingType.Bool;
            }

            if (type == typeof(int))
            {
                return SettingType.Int;
            }

            if (type == typeof(float))
            {
                return SettingType.Float;
            }

            return SettingType.Unknown;
        }
    }
}
