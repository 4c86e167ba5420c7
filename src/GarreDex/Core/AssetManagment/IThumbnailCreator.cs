/*
 * Declares thumbnail production from textures, materials, images and skyboxes;
 * CaptureRenderTexture returns a Texture2D, the same type CreateDownSizedThumbnailFromTexture
 * accepts.
 */
using System;
using UnityEngine;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.AssetManagment
{
    public interface IThumbnailCreator
    {
        void CreateThumbnailInProcess(IReferenceProvider referenceProvider, Guid assetGuid);
        Thumbnail CreateDownSizedThumbnailFromTexture(Texture2D texture);
        Texture2D CaptureRenderTexture(RenderTexture renderTexture);
        Thumbnail CreateSingleColorThumbnailFromMaterial(Material material);
        Thumbnail CreateImageThumbnail(Asset asset);
        Thumbnail CreateSkyboxThumbail(IReferenceProvider referenceProvider, Asset asset);
    }
}
