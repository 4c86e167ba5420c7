/*
 * Opens the stream as a zip archive, waits for a bundle container to initialize from it, then
 * hands the container to the callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Networking;
using GarreDex.Core.AssetManagment;

namespace GarreDex.AssetManagment.UnityBundle
{
    public static class UnityBundleLoader
    {
        public static IEnumerator LoadAsset(Stream stream, string name, Action<object> onLoaded)
        {
            // Disposing the archive also disposes the stream passed in.
            using (var archive = new ZipArchive(stream))
            {
                var container = new BundleAssetContainer();
                yield return container.Initialize(archive);
                // Called before the using block ends, so the archive is still open while the
                // callback runs.
                onLoaded(container);
            }
        }

    }
}
