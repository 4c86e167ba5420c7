using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// One image of a sequence, together with its ordering data.
    /// </summary>
    public class TextureFrame
    {
        public Texture2D Texture;

        /// <summary>
        /// Used to sort the frames and PDF pages
        /// </summary>
        public int TimeStampMS;
        public int PageNumber;
    }
}
