/*
 * Reads a whole stream into memory, starts a binary glTF load on those bytes and, as a coroutine,
 * waits for that task to finish before handing the import object to the callback.
 */
using GLTFast;
using System.Collections;
using System.IO;
using System;
using UnityEngine;
using System.IO.Compression;
using GarreDex.AssetManagment.UnityBundle;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;

namespace GarreDex.AssetManagment.AssetLoader
{
    public static class Model3DLoader
    {
        public static IEnumerator LoadAsset(Stream stream, string path, Action<object> onLoaded)
        {
            var gltFast = new GltfImport();

            byte[] arr = null;
            using (var memoryStream = new BinaryReader(stream))
            {
                // Reads Length bytes, so the stream must report its length; disposing the reader
                // also closes the stream.
                arr = memoryStream.ReadBytes((int)stream.Length);
            }

            var loadTask = gltFast.LoadGltfBinary(arr);

            yield return new WaitUntil(() => loadTask.IsCompleted);

            onLoaded?.Invoke(gltFast);
        }
    }
}
