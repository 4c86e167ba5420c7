/*
 * Turns the in-memory entries of an asset into a loaded Unity object, which is stored in
 * LoadedObject. Script assets are passed as a whole to the runtime scripting manager. Every other
 * type iterates the entry streams and dispatches on the asset type to an asset importer call, some
 * synchronous and some coroutine-based. With several entries, later ones overwrite LoadedObject,
 * except image sequences, which append frames to the existing list. Video entries are first
 * written to a temp file, and materials also report their texture's GUID in DependantAssets.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Serialization;

namespace GarreDex.Core.AssetManagment
{
    public class LoadAssetFromMemoryStreamProcess : Process
    {
        private string m_AssetId;
        private Dictionary<string, MemoryStream> m_AssetMemoryStreams;
        private AssetTypes m_AssetType;
        private IReferenceProvider m_ReferenceProvider;
        /// <summary>
        /// Path of the local archive. Archive-based video extraction reads from it and derives the
        /// temp file name from it.
        /// </summary>
        private string m_LocalAssetPath;
        /// <summary>
        /// Path.Combine throws on a null directory, so this must be set whenever videos load from
        /// their stream.
        /// </summary>
        private string m_VideoExtractionDirectory;
        /// <summary>
        /// Non-null marks a load that has its shallow assets. The script manager receives this as a
        /// flag, and material textures are then resolved from this list instead of from the
        /// project's asset database.
        /// </summary>
        private List<ShallowAsset> m_ShallowAssets;
        private bool m_LoadVideoFromStream;
        /// <summary>
        /// Stays null when no case assigns it, for example for Avatar and Prototype types.
        /// </summary>
        public object LoadedObject;
        /// <summary>
        /// Set only by the material case: it holds the texture GUID, or null.
        /// </summary>
        public List<string> DependantAssets;

        public LoadAssetFromMemoryStreamProcess(
            string assetId,
            Dictionary<string, MemoryStream> assetMemoryStreams,
            AssetTypes assetType,
            IReferenceProvider referenceProvider,
            string localAssetPath,
            string videoExtractionDirectory = null,
            bool loadVideoFromStream = false,
            List<ShallowAsset> shallowAssets = null) : base("Load Asset From Memory Stream Process")
        {
            m_AssetId = assetId;
            m_AssetMemoryStreams = assetMemoryStreams;
            m_AssetType = assetType;
            m_ReferenceProvider = referenceProvider;
            m_LocalAssetPath = localAssetPath;
            m_LoadVideoFromStream = loadVideoFromStream;
            m_VideoExtractionDirectory = videoExtractionDirectory;
            m_ShallowAssets = shallowAssets;
        }

        protected override IEnumerator ProcessFunc()
        {
            // Scripts are handled in one call that takes all streams, so the per-entry loop does
            // not run for them.
            if (m_AssetType == AssetTypes.Script)
            {
                m_ReferenceProvider.RuntimeScriptingManager.AddScriptAsset(
                    m_AssetId,
                    m_AssetMemoryStreams,
                    m_ReferenceProvider,
                    m_ShallowAssets != null);
            }
            else
            {
                foreach (var entry in m_AssetMemoryStreams)
                {
                    string zipEntryName = entry.Key;
                    IAssetImporter assetImporter = m_ReferenceProvider.AssetImporter;

                    switch (m_AssetType)
                    {
                        case AssetTypes.Model3d:
                            yield return assetImporter.LoadModel3D(entry.Value, zipEntryName, (loadedObj) =>
                            {
                                LoadedObject = loadedObj;
                            });
                            break;
                        case AssetTypes.Avatar:
                            // Avatar and Prototype entries are ignored and leave LoadedObject
                            // unchanged.
                            break;
                        case AssetTypes.Prototype:
                            break;
                        case AssetTypes.UnityBundle:
                            yield return assetImporter.LoadUnityBundle(entry.Value, Path.GetFileNameWithoutExtension(zipEntryName), (loadedObj) =>
                            {
                                LoadedObject = loadedObj;
                            });
                            break;
                        case AssetTypes.Image:
                            LoadedObject = assetImporter.ImportImage(entry.Value, zipEntryName)[0]; // this only gets called with .wbb so the texture returned from import image is already hooked up to a material
                            break;
                        case AssetTypes.ImageSequence:
                            // The coroutine reads LoadedObject as the frame list gathered so far,
                            // so frames accumulate across loop iterations.
                            yield return LoadImageSequenceCoroutine(entry.Value, zipEntryName, assetImporter);
                            break;
                        case AssetTypes.Text:
                            LoadedObject = assetImporter.ImportText(entry.Value);
                            break;
                        case AssetTypes.Audio:
                            yield return assetImporter.ImportAudioFromMemoryStream(entry.Value, (clip) => { LoadedObject = clip; }, zipEntryName);
                            break;
                        case AssetTypes.Video:
                            // With m_LoadVideoFromStream the entry bytes are written out.
                            // Otherwise the entry is extracted again from the archive at
                            // m_LocalAssetPath and the stream is not read.
                            string path = m_LoadVideoFromStream ? CreateTempFileFromZipEntry(entry.Value, zipEntryName) : CreateTempFileFromZipEntry(zipEntryName);
                            LoadedObject = assetImporter.ImportVideoFileUrl(path);
                            break;
                        case AssetTypes.Texture:
                            LoadedObject = assetImporter.ImportImage(entry.Value, zipEntryName)[0];
                            break;
                        case AssetTypes.SkyBox:
                            LoadedObject = assetImporter.ImportCubemapMaterial(entry.Value, zipEntryName);
                            break;
                        case AssetTypes.Material:
                            var wbMaterial = assetImporter.ImportMaterial(entry.Value, zipEntryName);
                            // Gets the texture GUID, or null when the material references no
                            // texture.
                            DependantAssets = CreateDependantAssetsFromWBMaterial(wbMaterial);
                            LoadedObject = CreateMaterialFromWBMaterial(wbMaterial);
                            break;
                    }
                }
            }
            // A final frame yield, so the process spans at least one frame even when no case
            // yielded.
            yield return null;
        }

        #region HelperMethods

        /// <summary>
        /// Writes the given stream to a temp file in the video extraction directory, unless that file already exists, and registers it as a temp file
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="zipEntryName"></param>
        /// <returns></returns>
        private string CreateTempFileFromZipEntry(Stream stream, string zipEntryName)
        {
            // zipEntryName can contain folder parts or "..". The check below throws before
            // anything is written when the combined path leaves the directory.
            string tempFilePath = Path.Combine(m_VideoExtractionDirectory, zipEntryName);
            EnsureInsideDirectory(m_VideoExtractionDirectory, tempFilePath, zipEntryName);

            // An existing file is reused without comparing its contents, so repeated loads of the
            // same entry name write it only once.
            if (!File.Exists(tempFilePath))
            {
                var bytes = ReadFully(stream);
                File.WriteAllBytes(tempFilePath, bytes);
                AssetFileHelper.RegisterTempFilePath(tempFilePath);
            }
            return tempFilePath;
        }

        /// <summary>
        /// Copies from the stream's current position to its end in 16 KB chunks, stopping when Read
        /// returns 0. For a 40,000-byte memory stream that is reads of 16384, 16384 and 7232 bytes.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Extracts the entry from the archive at m_LocalAssetPath into a folder named after the
        /// asset id, under the project's temp directory. For archive "clip.wbb" and entry
        /// "movie.mp4", the file becomes "clip_movie.mp4" in that folder.
        /// </summary>
        private string CreateTempFileFromZipEntry(string zipEntryName)
        {
            // Define the directory path
            string directoryPath = Path.Combine(m_ReferenceProvider.Project.TempDirectoryPath, m_AssetId);

            // Ensure the directory exists
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Define the full path for the video file
            string tempFilePath = Path.Combine(directoryPath, Path.GetFileName(m_LocalAssetPath));
            tempFilePath = tempFilePath.Replace(".wbb", "_" + zipEntryName);
            EnsureInsideDirectory(directoryPath, tempFilePath, zipEntryName);

            if (!File.Exists(tempFilePath))
            {
                // Extract the file from the ZIP archive
                byte[] data = AssetFileHelper.GetDataFromZipFile(m_LocalAssetPath, zipEntryName);

                // Write the extracted file to the temporary file path
                File.WriteAllBytes(tempFilePath, data);
                AssetFileHelper.RegisterTempFilePath(tempFilePath);
            }

            return tempFilePath;
        }

        /// <summary>
        /// Throws IOException when filePath, resolved to an absolute path, does not start with the
        /// directory's absolute path. The added trailing separator makes a sibling such as
        /// "/tmp/abc2" fail against "/tmp/abc". An empty directory is taken as the working
        /// directory, and the comparison is ordinal, so case matters.
        /// </summary>
        private static void EnsureInsideDirectory(string directory, string filePath, string zipEntryName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            if (!Path.GetFullPath(filePath).StartsWith(basePath, System.StringComparison.Ordinal))
            {
                throw new IOException($"Zip entry '{zipEntryName}' resolves to a path outside of '{directory}'.");
            }
        }

        /// <summary>
        /// Appends the frames decoded from one entry to the list already held in LoadedObject.
        /// Image entries add what ImportImage returns, and PDF entries add nothing. Frames end up
        /// in the order the entries are visited.
        /// </summary>
        private IEnumerator LoadImageSequenceCoroutine(Stream stream, string path, IAssetImporter assetImporter)
        {
            // as yields null when LoadedObject is unset or holds another type; a fresh list then
            // starts.
            var currentListOfTextureFrames = LoadedObject as List<TextureFrame>;
            if (currentListOfTextureFrames == null)
            {
                currentListOfTextureFrames = new List<TextureFrame>();
            }

            List<TextureFrame> newTextureFrames = null;

            string fileEnding = Path.GetExtension(path).ToLower();
            switch (fileEnding)
            {
                case ".jpg":
                case ".png":
                case ".jpeg":
                case ".webp":
                    newTextureFrames = assetImporter.ImportImage(stream, path);
                    newTextureFrames[0].Texture.name = path; //Change name so that ImageSequenceData recognizes it when loading from a scene (AssetId cannot be used for this since it's not assigned yet)

                    break;
                case ".pdf":
                    newTextureFrames = new List<TextureFrame>(); // Stream based loading is not implemented for Pdf Files

                    break;
                default:
                    // Unsupported extensions return before LoadedObject is reassigned, so the
                    // frames gathered so far remain.
                    yield break;
            }

            if (newTextureFrames != null && newTextureFrames.Count > 0)
            {
                currentListOfTextureFrames.AddRange(newTextureFrames);
            }

            // Reassigned even when no frames were added, so a PDF entry still leaves a list,
            // possibly empty, in LoadedObject.
            LoadedObject = currentListOfTextureFrames;

            yield break;
        }

        // This method creates a proper Unity Material from a WBMaterial instance
        private Material CreateMaterialFromWBMaterial(WBMaterial wbMaterial)
        {
            // The material held by the WBMaterial is returned and has its texture set in place.
            var material = wbMaterial.Material;

            // When the referenced shallow texture is missing, not loaded or of another type, the material
            // is returned without a texture.
            if (!string.IsNullOrEmpty(wbMaterial.TextureAssetGuidAsString))
            {
                // Without shallow assets (the builder's load) the texture comes from the project's asset database.
                if (m_ShallowAssets == null)
                {
                    // Without shallow assets, the texture asset is looked up by GUID in the
                    // project's asset database. If it is still loading, an OnAssetLoaded handler
                    // sets the texture later, so the material can receive its texture after this
                    // method has returned.
                    var projectTextureAsset = m_ReferenceProvider.AssetDatabase.Search(wbMaterial.TextureAssetGuidAsString);
                    if (projectTextureAsset == null)
                    {
                        return material;
                    }

                    if (projectTextureAsset.IsLoaded)
                    {
                        ApplyTextureAssetToMaterial(material, projectTextureAsset);
                    }
                    else
                    {
                        projectTextureAsset.OnAssetLoaded += (loadedAsset) => ApplyTextureAssetToMaterial(material, loadedAsset);
                    }
                    return material;
                }

                // With shallow assets, the texture must already be loaded into the matching
                // shallow asset's Object; nothing waits for it here.
                var textureAsset = m_ShallowAssets.Find(x => x.Guid == wbMaterial.TextureAssetGuidAsString);
                if (textureAsset == null)
                {
                    return material;
                }

                if (textureAsset.Object == null)
                {
                    return material;
                }

                // Object can be a plain Texture2D or a TextureFrame from an image import; for a
                // frame, its Texture is used.
                var tex = textureAsset.Object as Texture2D;
                if (tex == null)
                {
                    var frame = textureAsset.Object as TextureFrame;
                    
                    if (frame == null)
                    {
                        return material;
                    }

                    tex = frame.Texture;
                }

                material.mainTexture = tex;
            }

            return material;
        }

        /// <summary>
        /// Returns a one-item list with the texture GUID, or null when there is no texture
        /// reference, never an empty list.
        /// </summary>
        private List<string> CreateDependantAssetsFromWBMaterial(WBMaterial wbMaterial)
        {
            if (string.IsNullOrEmpty(wbMaterial.TextureAssetGuidAsString))
            {
                return null;
            }

            return new List<string>() { wbMaterial.TextureAssetGuidAsString };
        }

        /// <summary>
        /// Handles an asset whose object is a Texture2D or a TextureFrame; in the frame case
        /// GetObject is called a second time.
        /// </summary>
        private void ApplyTextureAssetToMaterial(Material material, Asset textureAsset)
        {
            var texture = textureAsset.GetObject() as Texture2D;
            if (texture == null)
            {
                texture = (textureAsset.GetObject() as TextureFrame).Texture;
            }
            
            material.mainTexture = texture;
        }
        #endregion
    }
}
