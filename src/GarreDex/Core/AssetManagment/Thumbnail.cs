/*
 * Wraps an asset thumbnail that is either a Texture2D image or a video file path, with Type saying
 * which, and turns it into bytes and back. The constructor checks that Data's runtime type matches
 * the requested type; if it does not, the thumbnail is marked Invalid and its Data is cleared.
 * GetThumbnailAsByteArray and ThumbnailDeserialized work as a pair: textures go through PNG bytes
 * and paths through ASCII bytes. So ThumbnailDeserialized must get the same type the bytes were
 * written with.
 */
using System.Text;
using UnityEngine;
namespace  GarreDex.Core.AssetManagment
{
    public class Thumbnail
    {
        public const int MAX_TEXTURE_THUMBNAIL_SIZE = 400;
        public enum ThumbnailType { Invalid = 0, Texture = 1, VideoFilePath = 2 };

        public object Data;
        public ThumbnailType Type;

        public Thumbnail(ThumbnailType type, object data)
        {
            this.Type = type;
            this.Data = data;

            // Null data always ends as Invalid, whatever type was asked for; a non-null Data with
            // type Invalid is kept, but every accessor then returns null.
            if (Data == null)
            {
                Debug.LogWarning("Couldn't construct Thumbnail properly. Data is null");
                Type = ThumbnailType.Invalid;
                return;
            }

            if (type == ThumbnailType.VideoFilePath)
            {
                // The runtime type must match exactly; a type that is merely assignable does not
                // pass.
                if (data.GetType() != typeof(string))
                {
                    Debug.LogWarning("Couldn't construct Thumbnail properly. Data is not a string, as expected from thumbnail type");
                    Type = ThumbnailType.Invalid;
                    this.Data = null;
                    return;
                }
            }
            else if (type == ThumbnailType.Texture)
            {
                if (data.GetType() != typeof(Texture2D))
                {
                    Debug.LogWarning("Couldn't construct Thumbnail properly. Data is not a Texture2D, as expected from thumbnail type");
                    Type = ThumbnailType.Invalid;
                    this.Data = null;
                    return;
                }
            }
        }

        public byte[] GetThumbnailAsByteArray()
        {
            if (Data == null) { return null; }
            if (this.Type == ThumbnailType.Invalid) { return null; }

            if (this.Type == ThumbnailType.VideoFilePath)
            {
                string stringData = (string)Data;

                // Encoding.ASCII writes '?' for each character outside ASCII, so a path with such
                // characters comes back with '?' in their place.
                return Encoding.ASCII.GetBytes(stringData);
            }
            else if (this.Type == ThumbnailType.Texture)
            {
                Texture2D textureData = (Texture2D)Data;

                // Returns the texture's current pixels as PNG bytes.
                return textureData.EncodeToPNG();
            }

            return null;
        }

        public Texture2D GetTextureThumbnail()
        {
            if (Data == null)
            {
                Debug.LogWarning("No Data to load from ");
                return null;
            }

            if (this.Type == ThumbnailType.Invalid)
            {
                Debug.LogWarning("Thumbnail Type is marked as invalid");
                return null;
            }

            // Data and Type are public fields, so Data can hold something other than a texture
            // here; in that case the thumbnail is downgraded to Invalid.
            if (this.Type == ThumbnailType.Texture)
            {
                Texture2D textureData = Data as Texture2D;

                if (textureData == null)
                {
                    this.Type = ThumbnailType.Invalid;
                    return null;
                }

                return textureData;
            }

            // Video path thumbnails return null here; GetVideoFilePath reads those.
            return null;
        }

        public string GetVideoFilePath()
        {
            if (Type == ThumbnailType.VideoFilePath)
            {
                return (string)Data;
            }
            else
            {
                Debug.LogWarning("Thumbnail type is not a video file path");

                return null;
            }
        }

        /// <summary>
        /// Rebuilds a thumbnail from bytes written by GetThumbnailAsByteArray.
        /// </summary>
        public static Thumbnail ThumbnailDeserialized(ThumbnailType type, byte[] thumbnailSerialized)
        {
            if (type == ThumbnailType.Invalid)
            {
                // Gives a Thumbnail with null Data, so the constructor logs its null-data warning.
                return new Thumbnail(type, null);
            }
            else if (type == ThumbnailType.Texture)
            {
                // LoadImage resizes the texture to the decoded PNG or JPG; its bool result is not
                // checked, so bytes that fail to decode still give a Texture-typed thumbnail.
                Texture2D textureData = new Texture2D(2, 2);
                textureData.LoadImage(thumbnailSerialized);

                return new Thumbnail(type, textureData);
            }
            else if (type == ThumbnailType.VideoFilePath)
            {
                string stringData = Encoding.ASCII.GetString(thumbnailSerialized);
                return new Thumbnail(type, stringData);
            }

            // Reached only for a ThumbnailType value outside the three that are defined.
            return null;
        }
    }
}
