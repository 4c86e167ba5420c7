/*
 * Turns CSV text into a lookup from each row's key to that row's cells, one per recognized
 * language column, and picks the cell for the device's system language when asked. The first row
 * decides the mode: if it names a "key" column and at least one language, every later row becomes
 * an entry. Otherwise the whole input is stored as one text under "key". AssignValue must run
 * before GetText, and each call discards the previous data.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System;
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace GarreDex.Core.Components
{
	public class TextData
	{
        private class Language
        {
            public string Key;
            public int Index;
        }

        /// <summary>
        /// The only serialized field; the text library is rebuilt only through AssignValue.
        /// </summary>
        [JsonProperty("m_AssetGuid")] private string m_AssetGuid;

        [JsonIgnore] public Dictionary<string, List<string>> TextLibrary => m_TextLibrary;
        /// <summary>
        /// Equals the number of recognized columns and is counted on the first data row only. It
        /// stays 0 for non-table input and for a header with no rows.
        /// </summary>
        [JsonIgnore] public int EntriesCount { get; private set; }

        [JsonIgnore] public string AssetGuid => m_AssetGuid;

        [JsonIgnore] private Dictionary<string, List<string>> m_TextLibrary = new Dictionary<string, List<string>>();
        [JsonIgnore] private List<Language> m_Languages = new List<Language>();
        [JsonIgnore] private bool m_EntriesCounted;


        public string GetText(string key)
        {
            // Zero entries means AssignValue stored the raw input under "key", so that text is
            // returned whatever key is asked for.
            if (EntriesCount == 0)
            {
                return m_TextLibrary["key"][0];
            }

            // The row list's order follows m_Languages.
            int i = GetLanguageIndex();
            string text = m_TextLibrary[key][i];
            int english = m_Languages.FindIndex(x => x.Key == "english");
            if (string.IsNullOrEmpty(text) && english >= 0)
            {
                // An empty cell falls back to the english column, and then to the key column.
                text = m_TextLibrary[key][english];
            }
            if (string.IsNullOrEmpty(text))
            {
                text = m_TextLibrary[key][m_Languages.FindIndex(x => x.Key == "key")];
            }
            if(string.IsNullOrEmpty(text))
            {
                text = "NO TEXT FOUND";
            }
            return text;
        }

        /// <summary>
        /// The first row goes to GetHeaders. If it is a table, each later row goes to GetEntries
        /// using the "key" column's CSV index. If it is not, the raw input is stored and reading
        /// stops.
        /// </summary>
        public void AssignValue(string value)
        {
            m_Languages.Clear();
            m_TextLibrary.Clear();
            m_EntriesCounted = false;
            EntriesCount = 0;
            
            // With MissingFieldFound set to null, short rows do not throw, so missing cells come
            // back empty or null.
            var config = new CsvConfiguration(CultureInfo.InvariantCulture){MissingFieldFound = null};
            bool checkHeader = true;
            bool sentHeader= false;
            using (var reader = new StringReader(value))
            using (var csv = new CsvReader(reader,config, false))
            {
                while (csv.Read())
                {
                    if (checkHeader)
                    {
                        if (sentHeader)
                        {
                            GetEntries(csv, m_Languages.Find(x => x.Key == "key").Index);
                        }
                        else
                        {
                            GetHeaders(csv, out checkHeader);
                            sentHeader = true;
                        }
                    }
                    if(!checkHeader)
                    {
                        m_TextLibrary.Add("key", new List<string>());
                        m_TextLibrary["key"].Add(value);
                        break;
                    }
                }
                csv.Dispose();
                reader.Dispose();
                reader.Close();
            }
        }
        

        /// <summary>
        /// Reads only as many leading columns as there are candidate names and matches each against
        /// "key" or a SystemLanguage name, ignoring case. Matched columns are added in column
        /// order, which fixes the cell order in every entry.
        /// </summary>
        private void GetHeaders(CsvReader csv, out bool isChart)
        {
            bool english= false;

            List<string> headers = new List<string> { "key" };
            headers.AddRange(Enum.GetNames(typeof (SystemLanguage)).ToList());//enums names are always equal to System Language names that coincidentally are default cultural language names
            for (int i = 0; i < headers.Count; i++)
            {
                string value = csv.GetField(i)?.ToLower();

                if (string.IsNullOrEmpty(value))
                    continue;
                
                foreach (var header in headers)
                {
                    if (value == header.ToLower())
                    {
                        int index = i;
                        m_Languages.Add(new Language()
                        {
                            Index = index,
                            Key = value,
                        });
                        break;
                    }
                }
            }

            // The local english is set when a "key" column was matched.
            foreach (var language in m_Languages)
            {
                if (language.Key == "key")
                {
                    english = true;
                    break;
                }
            }
            
            // Example: headers Key,Text match only "key", so Count is 1 and the input is treated
            // as plain text.
            if(m_Languages.Count <= 1 || !english)
            {
                m_TextLibrary.Clear();
                isChart = false;
                return;
            }

            isChart = true;
            return;
        }


        /// <summary>
        /// A repeated key makes Dictionary.Add throw, and an empty or missing cell is stored as "".
        /// </summary>
        private void GetEntries(CsvReader csv, int keyIndex)
        {
            string key = csv.GetField(keyIndex);
            m_TextLibrary.Add(key, new List<string>());

            for(int i = 0; i < m_Languages.Count; i++)
            {
                string t = csv.GetField(m_Languages[i].Index);
                if (string.IsNullOrEmpty(t))
                {
                    t = "";
                }
                m_TextLibrary[key].Add(t);
                if (!m_EntriesCounted)
                {
                    EntriesCount++;
                }
            }
            m_EntriesCounted = true;
        }
        

        /// <summary>
        /// Returns a position in m_Languages, not a CSV column. When no column matches the system
        /// language, it returns 0, the first recognized column.
        /// </summary>
        private int GetLanguageIndex()
        {
            SystemLanguage systemLanguage = Application.systemLanguage;
            for (int i = 0; i < m_Languages.Count; i++)
            {
                if (m_Languages[i].Key == systemLanguage.ToString().ToLower())
                {
                    return i;
                }
            }
            return 0;
        }
        
        
        public void SetAsset(Guid guid)
        {
            m_AssetGuid = guid.ToString();
        }
	}
}
