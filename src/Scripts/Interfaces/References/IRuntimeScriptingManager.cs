/*
 * Contract for loading script assets at runtime and working with the types they define. Script
 * assets are added, refreshed from in-memory file streams or from a folder, and removed by asset
 * id. Loaded types can be listed by base type and traced back to their asset id. Objects may be
 * runtime proxies, which the manager can detect, resolve to their type or instance, and unwrap. It
 * can also add or get runtime components, create instances, and reset all runtime scripting.
 */
using System.Collections.Generic;
using System.IO;
using GarreDex.Core.Plugins;

namespace Scripts.Interfaces.References
{
    public interface IRuntimeScriptingManager
    {
        void AddScriptAsset(string assetId, Dictionary<string, MemoryStream> fileMemoryStreams, IReferenceProvider referenceProvider, bool isHopper=false);
        void RemoveScriptAsset(string assetId);
        void RefreshScriptAsset(string assetId, Dictionary<string, MemoryStream> fileMemoryStreams, IReferenceProvider referenceProvider);
        void RefreshScriptAsset(string assetId, string scriptAssetFolder, IReferenceProvider referenceProvider);
        List<KeyValuePair<string, System.Type>> GetAvailableRuntimeTypes(System.Type baseType);
        Dictionary<string, System.Type> GetAvailableRuntimeTypesDictionary(System.Type baseType);
        string GetAssetIdFromType(System.Type type);
        bool IsRuntimeProxyInstance(object instance);
        System.Type GetRuntimeProxyInstanceType(object instance);
        object GetRuntimeProxyInstance(object instance);
        object AddRuntimeComponent(object targetObject, System.Type type);
        object GetRuntimeComponent(object targetObject, System.Type type);
        void ResetRuntimeScripting();
        object CreateRuntimeInstance(System.Type type, object[] args);
        object UnwrapRuntimeInstance(object runtimeInstance, System.Type type);
    }
}
