/*
 * Turns script asset files into types that the host can use at runtime. AddScriptAsset compiles an
 * asset's files to assembly bytes, loads them into one shared dotnow AppDomain and records that
 * assembly's types under the asset id. The lookup methods search that table by base type or by
 * type. Refreshing an asset removes its entry and compiles it again, and ResetRuntimeScripting
 * empties the table and swaps in a new AppDomain. The proxy helpers cast their argument straight
 * to ICLRProxy or CLRInstance, so they rely on it being one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Scripts.Interfaces.References;
using GarreDex.Core.Plugins;
using dotnow;
using dotnow.Interop;

namespace Systems.Core.Scripts.RuntimeScripting
{
    /// <summary>
    /// Compiles script assets with DLLGenerator, loads them through dotnow and offers their types
    /// (nodes, components, views) by asset id.
    /// </summary>
    public class RuntimeScriptingManager : MonoBehaviour, IRuntimeScriptingManager
    {
        private dotnow.AppDomain m_AppDomain = new dotnow.AppDomain();
        // Types of each loaded script asset, keyed by asset id.
        private Dictionary<string, Type[]> m_ScriptAssetTypes = new Dictionary<string, Type[]>();

        public void AddScriptAsset(string assetId, Dictionary<string, MemoryStream> fileMemoryStreams, IReferenceProvider referenceProvider, bool isHopper = false)
        {
            // Failed compilations are logged by DLLGenerator and leave the asset without types.
            byte[] assemblyBytes = DLLGenerator.GenerateDLLBytes(assetId, fileMemoryStreams, referenceProvider);
            // On a refresh, the old entry has already been removed, so a failed compile leaves the
            // asset with no types rather than its previous ones.
            if (assemblyBytes == null)
            {
                return;
            }
            Assembly assembly = m_AppDomain.LoadAssembly(assemblyBytes);
            // Assigning by index replaces any types already stored for this id, where
            // Dictionary.Add would throw on a duplicate key.
            m_ScriptAssetTypes[assetId] = assembly.GetTypes();
        }

        public void RemoveScriptAsset(string assetId)
        {
            // Only the table entry goes; nothing here removes the assembly from m_AppDomain.
            m_ScriptAssetTypes.Remove(assetId);
        }

        public void RefreshScriptAsset(string assetId, Dictionary<string, MemoryStream> fileMemoryStreams, IReferenceProvider referenceProvider)
        {
            RemoveScriptAsset(assetId);
            AddScriptAsset(assetId, fileMemoryStreams, referenceProvider);
        }

        public void RefreshScriptAsset(string assetId, string scriptAssetFolder, IReferenceProvider referenceProvider)
        {
            RefreshScriptAsset(assetId, GarreDex.Core.AssetManagment.LoadLocalAssetProcess.GetFilesAsMemoryStreams(scriptAssetFolder), referenceProvider);
        }

        /// <summary>
        /// The key of each pair is the asset id the type comes from.
        /// </summary>
        public List<KeyValuePair<string, Type>> GetAvailableRuntimeTypes(Type baseType)
        {
            // Flattens every asset's types into (asset id, type) pairs and keeps the types
            // assignable to baseType. For example, an asset with two matching node types gives two
            // pairs with the same key.
            return m_ScriptAssetTypes
                .SelectMany(asset => asset.Value.Where(t => baseType.IsAssignableFrom(t)).Select(t => new KeyValuePair<string, Type>(asset.Key, t)))
                .ToList();
        }

        /// <summary>
        /// Keyed by the type's assembly-qualified name, the name DataComponentBaseConverter writes.
        /// </summary>
        public Dictionary<string, Type> GetAvailableRuntimeTypesDictionary(Type baseType)
        {
            // ToDictionary throws ArgumentException if two matching types share an
            // assembly-qualified name.
            return GetAvailableRuntimeTypes(baseType).ToDictionary(pair => pair.Value.AssemblyQualifiedName, pair => pair.Value);
        }

        public string GetAssetIdFromType(Type type)
        {
            // If no asset holds the type, FirstOrDefault gives a default pair whose Key is null.
            // If several assets hold it, the first in the dictionary's enumeration order wins.
            return m_ScriptAssetTypes.FirstOrDefault(asset => asset.Value.Contains(type)).Key;
        }

        public bool IsRuntimeProxyInstance(object instance)
        {
            return instance is ICLRProxy;
        }

        public Type GetRuntimeProxyInstanceType(object instance)
        {
            // An argument that is not an ICLRProxy makes this cast throw InvalidCastException.
            return ((ICLRProxy)instance).Instance.Type;
        }

        public object GetRuntimeProxyInstance(object instance)
        {
            return ((ICLRProxy)instance).Instance;
        }

        public object AddRuntimeComponent(object targetObject, Type type)
        {
            // targetObject must be a GameObject; any other object makes the cast throw.
            return ((GameObject)targetObject).AddComponent(type);
        }

        public object GetRuntimeComponent(object targetObject, Type type)
        {
            return ((GameObject)targetObject).GetComponent(type);
        }

        public void ResetRuntimeScripting()
        {
            m_ScriptAssetTypes.Clear();
            // The table is emptied first, so no asset id still maps to types from the discarded
            // domain.
            m_AppDomain = new dotnow.AppDomain();
        }

        public object CreateRuntimeInstance(Type type, object[] args)
        {
            return m_AppDomain.CreateInstance(type, args);
        }

        public object UnwrapRuntimeInstance(object runtimeInstance, Type type)
        {
            // The cast throws unless runtimeInstance is a dotnow CLRInstance.
            return ((CLRInstance)runtimeInstance).Unwrap();
        }
    }
}
