using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GarreDex.Core.AssetManagment.Processes;

namespace GarreDex.Core.AssetManagment
{
    public interface IAssetImporter
    {
        /// <summary>
        /// Runs as a coroutine, so the clip arrives through the callback rather than a return
        /// value; callers must drive it with StartCoroutine.
        /// </summary>
        IEnumerator ImportAudioFromMemoryStream(MemoryStream ms, Action<AudioClip> callback, string filename);

        /// <summary>
        /// Imports an image from a stream and returns it in the form of a list of TextureFrames.
        /// </summary>
        List<TextureFrame> ImportImage(Stream stream, string path);

        /// <summary>
        /// Returns a location the video player can open rather than decoded frames, so no video
        /// data is read here.
        /// </summary>
        string ImportVideoFileUrl(string path);

        /// <summary>
        /// Each entry of the result list is a path to a temporary page image, delivered through the
        /// callback once the coroutine finishes.
        /// </summary>
        IEnumerator CreateTempPDFImages(string path, Action<List<string>> resultCallback);
        /// <summary>
        /// The callback takes the page image paths plus one further string alongside them.
        /// </summary>
        IEnumerator CreateTempPowerPointImages(string path, Action<List<string>, string> resultCallback);

        /// <summary>
        /// Imports a 3D model from a stream and returns it as a Unity game object.
        /// </summary>
        GameObject ImportModel(Stream stream, string path);

        /// <summary>
        /// Imports an image and returns it in the form of a list of TextureFrames.
        /// </summary>
        List<TextureFrame> ImportImage(string path);

        /// <summary>
        /// Imports text from a stream and returns a string.
        /// </summary>
        string ImportText(Stream stream);

        /// <summary>
        /// Import a cubemap from stream and path
        /// </summary>
        Material ImportCubemapMaterial(string path);
        /// <summary>
        /// Overload of the path-only version for callers that already hold an open stream; the path
        /// is still passed with it.
        /// </summary>
        Material ImportCubemapMaterial(Stream stream, string path);

        /// <summary>
        /// Returns a WBMaterial wrapper, unlike the cubemap importers, which return a plain Unity
        /// Material.
        /// </summary>
        WBMaterial ImportMaterial(Stream stream, string path);

        /// <summary>
        /// Import a UnityBundle from a stream.
        /// </summary>
        IEnumerator LoadUnityBundle(Stream stream, string path, Action<object> onLoaded);

        /// <summary>
        /// Imports a 3D model from a stream and returns it as a UnityBundle(Asset Bundle).
        /// </summary>
        IEnumerator LoadModel3D(Stream stream, string path, Action<object> onLoaded);
    }
}
