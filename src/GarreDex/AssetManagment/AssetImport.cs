using GLTFast;
using Newtonsoft.Json;
using Scripts.Serialization;
using Superla.RadianceHDR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Video;
using GarreDex.AssetManagment.AssetLoader;
using GarreDex.AssetManagment.UnityBundle;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using Debug = UnityEngine.Debug;

namespace GarreDex.AssetManagment
{
    /// <summary>
    /// Class to import different asset types
    /// </summary>
    public class AssetImport : IAssetImporter
    {
        /// <summary>
        /// Holds the most recently started converter process, so a second conversion started before
        /// the first exits replaces the reference the first one's Exited handler reads its output
        /// from.
        /// </summary>
        private static Process m_ConvertionProcess;
        /// <summary>
        /// Relative to the streaming assets folder; the converter is run as a separate executable,
        /// so this path only works where that file is shipped.
        /// </summary>
        private const string POWER_POINT_CONVERTER_FILE_PATH = "PowerPointConverter/PowerPointConverter.exe";

        /// <summary>
        /// Import audio from memory stream
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        public IEnumerator ImportAudioFromMemoryStream(MemoryStream ms, Action<AudioClip> callback, string filename)
        {
            return ImportAudioFromMemoryStreamStatic(ms, callback, filename);
        }

        /// <summary>
        /// Imports a image file to an unity Texture2D object
        /// </summary>
        /// <param name="stream">Stream we got from the asset loader</param>
        /// <param name="path">File path, we use it for the extention, so we know what kind of file we are importing</param>
        /// <returns></returns>
        public List<TextureFrame> ImportImage(Stream stream, string path)
        {
            return ImportImageStatic(stream, path);
        }

        public string ImportVideoFileUrl(string path)
        {
            return ImportVideoFileUrlStatic(path);
        }

        /// <summary>
        /// Creates temporary images for each PDF page and returns their paths.
        /// </summary>
        /// <param name="path">Path to the PDF file.</param>
        /// <param name="resultCallback">Callback function to call when PDF pages are ready.</param>
        /// <returns></returns>
        public IEnumerator CreateTempPDFImages(string path, Action<List<string>> resultCallback)
        {
            yield break;
        }

        /// <summary>
        /// Converts PowerPoint to temporary PNG images.
        /// </summary>
        /// <returns></returns>
        /// <param name="path">PowerPoint path.</param>
        /// <param name="resultCallback">PowerPoint convertion callback, which returns list of new image paths and process output.</param>
        public IEnumerator CreateTempPowerPointImages(string path, Action<List<string>, string> resultCallback)
        {
            return CreateTempPowerPointImagesStatic(path, resultCallback);
        }

        public GameObject ImportModel(Stream stream, string path)
        {
            return ImportModelStatic(stream, path);
        }

        public List<TextureFrame> ImportImage(string path)
        {
            return ImportImageStatic(path);
        }

        public string ImportText(Stream stream)
        {
            return ImportTextStatic(stream);
        }


        /// <summary>
        /// imports an image
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<TextureFrame> ImportImageStatic(string path)
        {
            // Remove(0, 1) strips the leading dot; a path with no extension gives an empty string,
            // and Remove then throws instead of falling through to the default case.
            var extention = Path.GetExtension(path).ToUpper().Remove(0, 1);
            switch (extention)
            {
                case "HDR":
                    return LoadHDRImage(path);
                case "JPG":
                case "JPEG":
                case "PNG":
                    return LoadImage(path);
                default:
                    // Unsupported extensions return null rather than an empty list, so callers
                    // that index the result must check for null first.
                    return null;
            }
        }

        /// <summary>
        /// Imports a image file to an unity Texture2D
        /// </summary>
        /// <param name="extention">The file extention to check for image type</param>
        /// <param name="dataStream">The data stream contaning the image data</param>
        /// <returns></returns>
        public static List<TextureFrame> ImportImageStatic(Stream stream, string path)
        {
            // Same dot stripping as the path overload, with the same exception for paths that have
            // no extension.
            var extention = Path.GetExtension(path).ToUpper().Remove(0, 1);
            switch (extention)
            {
                case "HDR":
                    return LoadHDRImage(stream);
                case "JPG":
                case "JPEG":
                case "PNG":
                    return LoadImage(stream);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Imports a audio file to an unity audioclip
        /// </summary>
        /// <param name="path">Path to the audio file</param>
        /// <returns></returns>
        public static AudioClip ImportAudio(string path)
        {
            // This blocks nothing and returns immediately, so the clip may not be fully loaded
            // when it is returned; the second argument asks for a streamed clip.
            WWW www = new WWW("file://" + path);
            return www.GetAudioClip(false, true);
        }

        /// <summary>
        /// Imports a audio file to an unity audioclip
        /// </summary>
        /// <param name="path">Path to the audio file</param>
        /// <returns></returns>
        public static IEnumerator ImportAudio(string path, Action<AudioClip> callback)
        {
            var uri = "file://" + path;
            // AudioType.UNKNOWN leaves format detection to Unity, unlike the memory stream
            // variant, which picks the type from the file name.
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.UNKNOWN))
            {
                yield return www.SendWebRequest();

                // Both error kinds produce a null clip through the callback, so callers always get
                // exactly one callback on completion.
                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError(www.error);
                    callback(null);
                }
                else
                {
                    AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
                    callback(myClip);
                }
            }
        }

        /// <summary>
        /// Imports a audio file to an unity audioclip
        /// </summary>
        /// <param name="path">Path to the audio file</param>
        /// <returns></returns>
        public static IEnumerator ImportAudioFromMemoryStreamStatic(MemoryStream ms, Action<AudioClip> callback, string filename)
        {
            // The audio request loader only reads from a URI, so the bytes are written to a temp
            // file with a unique name per import and loaded from there.
            string tempFilePath = "";
            AudioType audioType;
            // Extension checks are case insensitive; anything other than wav, mp3 or ogg logs an
            // error and ends without ever invoking the callback.
            if (filename.ToLower().EndsWith(".wav"))
            {
                tempFilePath = Path.Combine(Application.temporaryCachePath, "tempaudio.wav");
                audioType = AudioType.WAV;
            }
            else if (filename.ToLower().EndsWith(".mp3"))
            {
                tempFilePath = Path.Combine(Application.temporaryCachePath, "tempaudio.mp3");
                audioType = AudioType.MPEG;
            }
            else if (filename.ToLower().EndsWith(".ogg"))
            {
                tempFilePath = Path.Combine(Application.temporaryCachePath, "tempaudio.ogg");
                audioType = AudioType.OGGVORBIS;
            }
            else
            {
                Debug.LogError("Couldn't import audio file " + filename);
                yield break;
            }
            // Each import gets its own temp file name, so imports running at the same time do not
            // overwrite or delete each other's data.
            tempFilePath = Path.Combine(Path.GetDirectoryName(tempFilePath), Path.GetFileNameWithoutExtension(tempFilePath) + "_" + Guid.NewGuid().ToString("N") + Path.GetExtension(tempFilePath));
            File.WriteAllBytes(tempFilePath, ms.ToArray());
            var uri = "file://" + tempFilePath;
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(uri, audioType))
            {
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError(www.error);
                    callback(null);
                }
                else
                {
                    AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
                    callback(myClip);
                }
            }

            // The temp file is deleted only after the request is disposed, so the loader has
            // finished reading it by then.
            File.Delete(tempFilePath);
        }

        /// <summary>
        ///  Imports a .mp4 file to a VideoClip
        /// </summary>
        /// <param name="path">Path to the .mp4 file</param>
        /// <param name="extention">The file extention to check for image type</param>
        /// <returns></returns>
        public static VideoClip ImportVideoClip(string path)
        {
            Debug.LogWarning("ImportVideoClip: This feature doesn't exist yet");
            return null;
        }

        /// <summary>
        /// Takes an video path or URL and returns the url for the stream
        /// We can't get a stream from the VideoPlayer class, so we just return the path
        /// </summary>
        /// <param name="path">Path or URL og the video file</param>
        /// <returns>The URL</returns>
        public static string ImportVideoFileUrlStatic(string path)
        {
            // Paths and URLs pass through unchanged, because the video player streams from the
            // location itself.
            return path;
        }

        /// <summary>
        /// Imports model from path and returns game object.
        /// </summary>
        /// <param name="path">Model path.</param>
        /// <returns>Model GameObject.</returns>
        public static GameObject ImportModel(string path)
        {
            return null;
        }

        /// <summary>
        /// Imports model from path and returns game object.
        /// </summary>
        /// <param name="path">Model path.</param>
        /// <returns>Model GameObject.</returns>
        public static GameObject ImportModelStatic(Stream stream, string path)
        {
            return null;
        }

        /// <summary>
        /// Converts PowerPoint to temporary PNG images.
        /// </summary>
        /// <param name="path">PowerPoint path.</param>
        /// <param name="resultCallback">PowerPoint convertion callback, which returns list of new image paths and process output.</param>
        public static IEnumerator CreateTempPowerPointImagesStatic(string path, Action<List<string>, string> resultCallback)
        {
            // Bridges the event-based external conversion into a coroutine: the flag is cleared by
            // the Exited callback and the coroutine polls it once per frame.
            var isRunning = true;
            List<string> result = null;
            string processOutput = null;

            CreateTempPowerPointImagesExternal(path, (list, output) =>
            {
                isRunning = false;
                result = list;
                processOutput = output;
            });

            // If the converter never exits, or Start throws after the catch path has already
            // invoked the callback, this wait either never ends or ends on the next frame.
            yield return new WaitWhile(() =>
            {
                return isRunning;
            });

            resultCallback?.Invoke(result, processOutput);
        }

        /// <summary>
        /// Creates temporary images for each PowerPoint slide and returns their paths.
        /// </summary>
        /// <param name="path">Path to the PowerPoint file.</param>
        /// <param name="resultCallback">Callback function to call when PowerPoint slides are ready.</param>
        /// <returns></returns>
        public static void CreateTempPowerPointImagesExternal(string path, Action<List<string>, string> resultCallback)
        {
            string outputFilePath;
            string exportPath;

            try
            {
                var converterFilePath = Path.Combine(Application.streamingAssetsPath, POWER_POINT_CONVERTER_FILE_PATH);
                // Output goes into a folder named after the presentation file, so two
                // presentations with the same file name share one folder.
                exportPath = Path.Combine(Application.temporaryCachePath, "Temp", Path.GetFileNameWithoutExtension(path));

                if (!Directory.Exists(exportPath))
                {
                    Directory.CreateDirectory(exportPath);
                }

                foreach (var oldImage in Directory.GetFiles(exportPath, "*.png"))
                {
                    File.Delete(oldImage);
                }

                // Both paths are wrapped in double quotes so that spaces inside them reach the
                // converter as single arguments.
                var startInfo = new ProcessStartInfo(converterFilePath, '"' + path + '"' + ' ' + '"' + exportPath + '"');
                startInfo.UseShellExecute = false;
                // Output must be redirected so the Exited handler can read it; UseShellExecute has
                // to be false for redirection to work.
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                m_ConvertionProcess = new Process();
                m_ConvertionProcess.StartInfo = startInfo;
                // Without EnableRaisingEvents the Exited event is never raised and the coroutine
                // waiting on it never finishes.
                m_ConvertionProcess.EnableRaisingEvents = true;

                outputFilePath = Path.Combine(exportPath, "process_output.txt");

                var outputBuilder = new StringBuilder();
                var errorBuilder = new StringBuilder();
                m_ConvertionProcess.OutputDataReceived += (s, e) => { if (e.Data != null) outputBuilder.AppendLine(e.Data); };
                m_ConvertionProcess.ErrorDataReceived += (s, e) => { if (e.Data != null) errorBuilder.AppendLine(e.Data); };

                // Runs on a thread pool thread rather than the Unity main thread, so the callback
                // must only touch thread-safe state, as the flag setter here does.
                m_ConvertionProcess.Exited += (obj, args) =>
                {
                    // Output is read as it arrives; waiting here lets both streams finish draining.
                    ((Process)obj).WaitForExit();
                    var processOutput = outputBuilder.ToString();

                    File.WriteAllText(outputFilePath, processOutput);
                    File.AppendAllText(outputFilePath, errorBuilder.ToString());

                    // Every PNG in the export folder is returned; older ones were removed before
                    // the conversion started.
                    resultCallback?.Invoke(Directory.GetFiles(exportPath, "*.png").ToList(), processOutput);
                };

                m_ConvertionProcess.Start();
                m_ConvertionProcess.BeginOutputReadLine();
                m_ConvertionProcess.BeginErrorReadLine();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log("An error occurred while converting the PowerPoint presention: " + ex.Message + "\nPath: " + path);
                // On failure the callback still fires, with an empty list and the exception
                // message in place of the process output.
                resultCallback?.Invoke(new List<string>(), ex.Message);
            }
        }

        /// <summary>Imports a text file
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static string ImportTextStatic(Stream stream)
        {
            byte[] tempBytes = GetBytesFromStream(stream);
            // Encoding.Default depends on the platform and runtime, so non-ASCII text may decode
            // differently between machines.
            return Encoding.Default.GetString(tempBytes);
        }

        public Material ImportCubemapMaterial(string path)
        {
            var frames = ImportImage(path);
            var extention = Path.GetExtension(path).ToUpper().Remove(0, 1);
            if (extention == "HDR")
            {
                // An equirectangular panorama spans 360 degrees across its width and 180 down its
                // height, so each cube face gets half the height, for example 2048x1024 gives 512
                // pixel faces.
                return CreateCubemapMaterial(ConvertEquirectangularToCubemap(frames[0].Texture, frames[0].Texture.height / 2));
            }
            else
            {
                // Non-HDR images are treated as a 4x3 cross layout; a null result from an
                // unsupported extension throws here.
                return CreateCubemapMaterial(ConvertCubemapTextureToCubemap(frames[0].Texture));
            }
        }

        public Material ImportCubemapMaterial(Stream stream, string path)
        {
            var frames = ImportImage(stream, path);
            var extention = Path.GetExtension(path).ToUpper().Remove(0, 1);
            if (extention == "HDR")
            {
                return CreateCubemapMaterial(ConvertEquirectangularToCubemap(frames[0].Texture, frames[0].Texture.height / 2));
            }
            else
            {
                return CreateCubemapMaterial(ConvertCubemapTextureToCubemap(frames[0].Texture));
            }
        }

        public WBMaterial ImportMaterial(Stream stream, string path)
        {
            // The bytes are passed through AssetFileHelper.DecodeString before deserialization
            // rather than decoded as plain text.
            string jsonStr = AssetFileHelper.DecodeString(GetBytesFromStream(stream));
            WBMaterial assetData = JsonConvert.DeserializeObject<WBMaterial>(jsonStr, JsonSerializationHelper.CreateJsonSerializerSettings());

            return assetData;
        }

        /// <summary>
        /// Load a High Dynamic Range image from a datastream
        /// </summary>
        /// <param name="dataStream"></param>
        /// <returns>A Texture2D</returns>
        private static List<TextureFrame> LoadHDRImage(Stream dataStream)
        {
            RadianceHDRTexture radianceHDRTexture = null;

            // Convert Stream to MemoryStream
            using (var memoryStream = new MemoryStream())
            {
                dataStream.CopyTo(memoryStream);

                // Convert to byte array
                radianceHDRTexture = new RadianceHDRTexture(memoryStream.ToArray());
            }

            var result = new List<TextureFrame>();
            var frame = new TextureFrame();
            frame.Texture = radianceHDRTexture.texture;
            // -1 marks a still image with no position in a timeline.
            frame.TimeStampMS = -1;

            result.Add(frame);

            return result;
        }

        /// <summary>
        /// Load a High Dynamic Range image from filepath
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>A Texture2D</returns>
        private static List<TextureFrame> LoadHDRImage(string filepath)
        {
            RadianceHDRTexture radianceHDRTexture = null;
            radianceHDRTexture = new RadianceHDRTexture(File.ReadAllBytes(filepath));

            var result = new List<TextureFrame>();
            var frame = new TextureFrame();
            frame.Texture = radianceHDRTexture.texture;
            frame.TimeStampMS = -1;

            result.Add(frame);
            return result;
        }

        /// <summary>
        /// Loads a image from a file path.
        /// </summary>
        /// <param name="dataStream">The datastream contaning the data</param>
        private static List<TextureFrame> LoadImage(string path)
        {
            var tempBytes = File.ReadAllBytes(path);
            var frame = LoadPNGFromBytes(tempBytes);

            return new List<TextureFrame>() { frame };
        }

        /// <summary>
        /// Loads a image from a data stream.
        /// </summary>
        /// <param name="dataStream">The datastream contaning the data</param>
        private static List<TextureFrame> LoadImage(Stream stream)
        {
            var bytes = GetBytesFromStream(stream);
            var frame = LoadPNGFromBytes(bytes);
            return new List<TextureFrame>() { frame };
        }


        /// <summary>
        /// Load a png image from a byte array
        /// </summary>
        /// <param name="bytes">Bytes contaning the image</param>
        /// <returns></returns>
        private static TextureFrame LoadPNGFromBytes(byte[] bytes)
        {
            // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image,
            // and on bad data the placeholder is kept.
            Texture2D tempTexture = new Texture2D(1, 1);
            tempTexture.LoadImage(bytes);
            return new TextureFrame() { Texture = tempTexture, TimeStampMS = -1 };
        }

        /// <summary>
        /// Utility function, we need these when importing assets.
        /// </summary>
        /// <param name="stream">The stream</param>
        /// <returns></returns>
        public static byte[] GetBytesFromStream(Stream stream)
        {
            byte[] assetBytes;
            // A memory stream is copied out directly, whatever its current position, while other
            // streams are read only from their current position onward.
            if (stream is MemoryStream ms)
            {
                return ms.ToArray();
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                assetBytes = memoryStream.ToArray();
            }

            return assetBytes;
        }

        private static Cubemap ConvertEquirectangularToCubemap(Texture2D equirectangularTexture, int cubemapSize)
        {
            // RGB24 drops alpha and clamps HDR values that are above 1 when the faces are written.
            var cubemap = new Cubemap(cubemapSize, TextureFormat.RGB24, false);

            for (int i = 0; i < 6; i++)
            {
                CubemapFace face = (CubemapFace)i;
                Color[] pixels = GetCubeMapFacePixels(equirectangularTexture, face, cubemapSize);
                cubemap.SetPixels(pixels, face);
            }

            cubemap.Apply();
            return cubemap;
        }

        private static Color[] GetCubeMapFacePixels(Texture2D texture, CubemapFace face, int faceSize)
        {
            // Every face pixel samples the panorama once with bilinear filtering, so the cost is
            // six times the face size squared.
            Color[] pixels = new Color[faceSize * faceSize];

            for (int y = 0; y < faceSize; y++)
            {
                for (int x = 0; x < faceSize; x++)
                {
                    Vector3 dir = CubeMapFaceCoordinatesToDirection(face, x, y, faceSize);
                    Vector2 uv = DirectionToEquirectangularUV(dir);
                    var color = texture.GetPixelBilinear(uv.x, uv.y);
                    int index = y * faceSize + x;
                    pixels[index] = color;
                }
            }
            return pixels;
        }

        private static Vector3 CubeMapFaceCoordinatesToDirection(CubemapFace face, int x, int y, int faceSize)
        {
            // Uses pixel centres mapped to the range -1 to 1; for a face size of 4, x = 0 gives
            // -0.75 and x = 3 gives 0.75.
            float u = (x + 0.5f) / faceSize * 2f - 1f;
            float v = (y + 0.5f) / faceSize * 2f - 1f;

            switch (face)
            {
                case CubemapFace.PositiveX:
                    // The sign pattern per face follows Unity's cubemap face orientation, with v
                    // negated so rows run top to bottom.
                    return new Vector3(1f, -v, -u).normalized;
                case CubemapFace.NegativeX:
                    return new Vector3(-1f, -v, u).normalized;
                case CubemapFace.PositiveY:
                    return new Vector3(u, 1f, v).normalized;
                case CubemapFace.NegativeY:
                    return new Vector3(u, -1f, -v).normalized;
                case CubemapFace.PositiveZ:
                    return new Vector3(u, -v, 1f).normalized;
                case CubemapFace.NegativeZ:
                    return new Vector3(-u, -v, -1f).normalized;
            }

            return Vector3.zero;
        }

        private static Vector2 DirectionToEquirectangularUV(Vector3 dir)
        {
            Vector2 uv = new Vector2
            {
                x = Mathf.Atan2(dir.z, dir.x) / (2f * Mathf.PI) + 0.5f,
                y = Mathf.Asin(dir.y) / Mathf.PI + 0.5f
            };
            return uv;
        }

        private Cubemap ConvertCubemapTextureToCubemap(Texture2D texture2D)
        {
            // The face size comes from the width only; it matches the height / 3 slices only when
            // the image is exactly 4:3.
            var cubemap = new Cubemap(texture2D.width / 4, TextureFormat.RGBA32, false);

            for (int i = 0; i < 6; i++)
            {
                // Assuming your texture has the skybox made up of 6 separate textures in a cross layout
                CubemapFace face = (CubemapFace)i;

                var x = texture2D.width / 4;
                var y = texture2D.height / 3;

                Rect source = GetFaceRect(face, x, y);

                // GetPixels counts rows from the bottom, so the rectangles are in bottom-up
                // texture coordinates.
                Color[] pixels = texture2D.GetPixels((int)source.x, (int)source.y, (int)source.width, (int)source.height);
                Texture2D destinationTexture = new Texture2D(x, y, TextureFormat.RGBA32, false);
                destinationTexture.SetPixels(pixels);
                destinationTexture.Apply();

                // Flipped because Cubemap.SetPixels expects rows from the top, while GetPixels
                // returns them from the bottom.
                FlipTextureVertically(destinationTexture);

                cubemap.SetPixels(destinationTexture.GetPixels(), face);

                // The temporary texture is destroyed on every loop pass so that six per import do
                // not pile up.
                UnityEngine.Object.DestroyImmediate(destinationTexture);
            }

            cubemap.Apply();
            return cubemap;
        }

        private Rect GetFaceRectAlt(CubemapFace face, int textureWidth, int textureHeight)
        {
            int width = textureWidth / 4;
            int height = textureHeight / 3;

            // Widens each face region by 1.5 pixels on each side, clamped to the texture bounds.
            var overflow = 1.5f;

            float Clamp(float value, float min, float max)
            {
                return Mathf.Max(min, Mathf.Min(value, max));
            }

            switch (face)
            {
                case CubemapFace.PositiveX:
                    return new Rect(Clamp(2 * width - overflow, 0, textureWidth), height, Clamp(width + (2 * overflow), 0, textureWidth), height);
                case CubemapFace.NegativeX:
                    return new Rect(0, height, Clamp(width + (2 * overflow), 0, textureWidth), height);
                case CubemapFace.PositiveY:
                    return new Rect(width, Clamp(2 * height - overflow, 0, textureHeight), width, Clamp(height + (2 * overflow), 0, textureHeight));
                case CubemapFace.NegativeY:
                    return new Rect(width, 0, width, Clamp(height + (2 * overflow), 0, textureHeight));
                case CubemapFace.PositiveZ:
                    return new Rect(width, height, Clamp(width + (2 * overflow), 0, textureWidth), height);
                case CubemapFace.NegativeZ:
                    return new Rect(Clamp(3 * width - overflow, 0, textureWidth), height, Clamp(width + (2 * overflow), 0, textureWidth), height);
                default:
                    throw new ArgumentOutOfRangeException(nameof(face), $"Invalid cubemap face: {face}");
            }
        }

        // 4x3 cross layout for below function
        // +y +x -y
        // -x +z -x
        // +y -z -y
        private Rect GetFaceRect(CubemapFace face, int width, int height)
        {
            switch (face)
            {
                case CubemapFace.PositiveX:
                    return new Rect(2 * width, height, width, height);
                case CubemapFace.NegativeX:
                    return new Rect(0, height, width, height);
                case CubemapFace.PositiveY:
                    return new Rect(width, 2 * height, width, height);
                case CubemapFace.NegativeY:
                    return new Rect(width, 0, width, height);
                case CubemapFace.PositiveZ:
                    return new Rect(width, height, width, height);
                case CubemapFace.NegativeZ:
                    return new Rect(3 * width, height, width, height);
                default:
                    throw new ArgumentOutOfRangeException(nameof(face), $"Invalid cubemap face: {face}");
            }
        }

        private void FlipTextureVertically(Texture2D texture)
        {
            int width = texture.width;
            int height = texture.height;
            Color[] originalPixels = texture.GetPixels();
            Color[] flippedPixels = new Color[originalPixels.Length];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Row y takes source row height - 1 - y; for height 4, row 0 takes row 3.
                    flippedPixels[x + y * width] = originalPixels[x + (height - y - 1) * width];
                }
            }

            texture.SetPixels(flippedPixels);
            texture.Apply();
        }

        private Material CreateCubemapMaterial(Cubemap cubemap)
        {
            // The builtin skybox cubemap shader reads its cube texture from _Tex.
            var material = new Material(Shader.Find("Skybox/Cubemap"));
            material.SetTexture("_Tex", cubemap);
            return material;
        }

        public IEnumerator LoadModel3D(Stream stream, string path, Action<object> onLoaded)
        {
            return Model3DLoader.LoadAsset(stream, path, onLoaded);
        }

        public IEnumerator LoadUnityBundle(Stream stream, string path, Action<object> onLoaded)
        {
            return UnityBundleLoader.LoadAsset(stream, path, onLoaded);
        }
    }

    public class PageData
    {
        public int Width;
        public int Height;
        public Color32[] Colors;
    }
}
