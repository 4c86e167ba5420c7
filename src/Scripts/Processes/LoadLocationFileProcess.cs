using Newtonsoft.Json;
using Scripts.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.Plugins;
using System.Linq;
using GarreDex.Core.Components;

namespace Scripts.Processes
{
    /// <summary>
    /// Deserializes the location file into export entities, first upgrading older component type
    /// names.
    /// </summary>
    public class LoadLocationFileProcess : Process
    {
        private readonly string m_LocationFilePath;
        IReferenceProvider m_ReferenceProvider;
        public List<ExportEntity> ExportEntities { get; private set; }

        public LoadLocationFileProcess(string locationFilePath, IReferenceProvider referenceProvider) : base("Load Location File")
        {
            m_LocationFilePath = locationFilePath;
            m_ReferenceProvider = referenceProvider;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (File.Exists(m_LocationFilePath))
            {
                var jsonString = File.ReadAllText(m_LocationFilePath);

                // The patch runs on the raw text before deserialization, so old type names resolve
                // to current types.
                if (PatchOldToNewDataComponents(ref jsonString))
                {
                    yield return PopupWarnObsoleteFile(jsonString);
                }

                // We use the ...WithDataComponents for this call. This does not serialize any custom c# scripting assets. 
                // Those are dealt with separately.
                ExportEntities = JsonConvert.DeserializeObject<List<ExportEntity>>(jsonString, JsonSerializationHelper.CreateJsonSerializerSettingsWithDataComponents(m_ReferenceProvider));
            }
            else
            {
                Debug.LogWarning($"Location file not found at {m_LocationFilePath}. Creating empty ExportEntities list.");
                ExportEntities = new List<ExportEntity>();
            }

            ChangeProgress(1f);
            yield return null;
        }

        /// <summary>
        /// Its presence in the JSON marks a file that already uses the new names, and patching is
        /// skipped.
        /// </summary>
        private const string DEFAULT_KEY_REPLACE = "GarreDex.Core.Components.ObjectIdentifierData+Data";

        /// <summary>
        /// Needed until all old .rwf formats are phased out.
        /// This essentially will search for any DataComponentBase generic type and will append +Data
        /// if it is missing.
        /// This appending was used to work around some weird JSON.Net issues with rendering the type name as
        /// context object type._type
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public bool PatchOldToNewDataComponents(ref string jsonString)
        {
            // Note if this is not here, we need to add it
            // we only want to write once
            string testKeyAdded = DEFAULT_KEY_REPLACE;
            if (jsonString.Contains(testKeyAdded))
            {
                return false;
            }

            List<Type> types = GetDataComponentBaseImplementations();

            // Search for any "GarreDex.Core.Components.ComponentType+Data" and add to the fullname +Data if it does not
            // exist. This will be the case for old files that did not use +Data along with the Type of the context object ensureing serialization
            // names are unique
            for (int i = 0; i < types.Count; ++i)
            {
                var curFullName = types[i].FullName;
                // A type is skipped if any occurrence already has "+Data", so a partly patched
                // file is left as is for that type.
                if (jsonString.Contains(curFullName) && !jsonString.Contains(curFullName + "+Data"))
                {
                    // The lookahead stops matches on longer names sharing the prefix and on names
                    // already followed by "+" or a generic backtick. For example,
                    // "...Components.Foo\"" becomes "...Components.Foo+Data\"", but
                    // "...Components.FooBar" is unchanged.
                    jsonString = Regex.Replace(jsonString, Regex.Escape(curFullName) + @"(?![\w+`])", curFullName + "+Data");
                }
            }

            // This must run after the loop, because the loop produces "SnapFieldData+Data", which
            // is then renamed.
            jsonString = jsonString.Replace("SnapFieldData+Data", "SnapFieldData+SnapData");
            return true;
        }

        /// <summary>
        /// Gets all types that implement GarreDex.Core.Components.DataComponentBase across all assemblies.
        /// </summary>
        /// <returns>List of Types that implement DataComponentBase</returns>
        private List<Type> GetDataComponentBaseImplementations()
        {
            Type dataComponentBaseType = typeof(DataComponentBase);
            List<Type> implementingTypes = new List<Type>();

            // Get all assemblies in the current domain
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly assembly in assemblies)
            {
                Type[] types;

                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // Handle assemblies that can't be loaded
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types)
                {
                    // Check if type is null (in case of ReflectionTypeLoadException)
                    if (type == null)
                        continue;

                    // Check if it's a class, not abstract, and derives from the base type
                    if (type.IsClass && !type.IsAbstract &&
                        dataComponentBaseType.IsAssignableFrom(type) &&
                        type != dataComponentBaseType)
                    {
                        implementingTypes.Add(type);
                    }
                }
            }

            return implementingTypes;
        }

        private IEnumerator PopupWarnObsoleteFile(string json)
        {
            yield break;
        }
    }
}
