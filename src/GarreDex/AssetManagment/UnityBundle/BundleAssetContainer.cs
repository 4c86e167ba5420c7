/*
 * Loads a zip archive that holds a JSON manifest and an asset bundle, then serves objects from the
 * bundle by guid. Initialize walks every zip entry: a .json entry becomes the manifest of guid,
 * name and type rows, and a .bundle or .unity3d entry is loaded into an AssetBundle. GetAsset
 * finds a guid in the manifest and loads the asset stored under that row's name. Cleanup unloads
 * the bundle and drops the manifest. Initialize must finish before any lookup.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.AssetManagment;

namespace GarreDex.AssetManagment.UnityBundle
{
    public class BundleAssetContainer : IContainerAsset
    {
        /// <summary>
        /// One manifest row: guid is the key GetAsset searches on, and Name is the asset name
        /// passed to the bundle load.
        /// </summary>
        [Serializable]
        public class BundleAssetEntry
        {
            public string guid;
            public string Name;
            public AssetTypes AssetType;
        }

        [Serializable]
        public class BundleAsset
        {
            public BundleAssetEntry[] Entries;
        }

        private AssetBundle m_AssetBundle = null;
        private BundleAsset m_BundleAsset;

        public void Cleanup()
        {
            if (m_AssetBundle != null)
            {
                // Unload(false) frees the bundle but keeps objects already loaded from it, so
                // assets returned by GetAsset stay usable.
                m_AssetBundle.Unload(false);
                m_AssetBundle = null;
            }
            m_BundleAsset = null;
        }

        public string[] GetAllObjectGuids()
        {
            // Needs the manifest set by Initialize; the guids keep the order of the manifest's
            // Entries array.
            var guidList = new string[m_BundleAsset.Entries.Length];
            for (var i = 0; i < m_BundleAsset.Entries.Length; i++)
            {
                guidList[i] = m_BundleAsset.Entries[i].guid;
            }
            return guidList;
        }

        public object GetAsset(string objectGuid)
        {
            if (m_BundleAsset == null)
            {
                return null;
            }

            // Array.Find returns the first matching entry, so a duplicate guid resolves to the
            // earlier row.
            var bundleAssetEntry = Array.Find(m_BundleAsset.Entries,
                                              e => e.guid == objectGuid);

            if (bundleAssetEntry == null)
            {
                return null;
            }

            // Returns whatever object the bundle holds under that name, which need not be a
            // GameObject.
            var gameObject = m_AssetBundle.LoadAsset(bundleAssetEntry.Name);

            return gameObject;
        }

        /// <summary>
        /// Initializes the container.
        /// </summary>
        /// <param name="archive"></param>
        /// <returns></returns>
        public IEnumerator Initialize(ZipArchive archive)
        {
            foreach (var entry in archive.Entries)
            {
                var extension = Path.GetExtension(entry.Name);
                // Matching is case sensitive, so an entry ending in ".JSON" goes to the default
                // branch.
                switch (extension)
                {
                    case ".json":
                        string jsonFile = null;
                        using (var stream = entry.Open())
                        {
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                jsonFile = reader.ReadToEnd();
                            }
                        }

                        // If the archive holds several .json entries, the last one read becomes
                        // the manifest.
                        m_BundleAsset = JsonConvert.DeserializeObject<BundleAsset>(jsonFile);
                        break;
                    case ".bundle" or ".unity3d": // bundle file, load this as asset bundle
                        byte[] bundleByteArray = null;
                        using (var stream = entry.Open())
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                stream.CopyTo(memoryStream);
                                bundleByteArray = memoryStream.ToArray();
                            }
                        }

                        var createRequest = AssetBundle.LoadFromMemoryAsync(bundleByteArray);
                        // Yielding the request pauses the coroutine until the bundle has loaded,
                        // so the next entry waits.
                        yield return createRequest;
                        m_AssetBundle = createRequest.assetBundle;
                        break;
                    default:
                        Debug.Log("unknown file in zip file: " + entry.Name);
                        break;
                }
            }
        }
    }
}
