/*
 * Answers questions about asset types from fixed tables. The static constructor fills a map from
 * each asset type to its flag settings, plus arrays of file endings that need no external
 * conversion. The flag queries all read that map through HasSetting. The file-ending methods map
 * an ending to a type, or a type to its endings, with two separate switches. GetApplyComponentType
 * and HasRequiredComponent decide which data component a GameObject must carry before an asset of
 * a type can be applied to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarreDex.Core.Components;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Tools that assist with the functionality of all tools revolving around AssetTypes.
    /// </summary>
    public static class AssetTypeUtilities
    {
        /// <summary>
        /// Flag settings per asset type, filled once in the static constructor. The Can... queries
        /// index this map directly, so a type with no entry here, such as SkyBox, throws
        /// KeyNotFoundException instead of returning false.
        /// </summary>
        private static Dictionary<AssetTypes, AssetTypeSettings> m_SettingsByAssetType;

        /// <summary>
        /// Endings usable without external conversion, one array per type family.
        /// GetInternalFileTypesByAssetType hands out these same array instances, so a caller that
        /// writes into one changes what IsInternalFileType and later callers see.
        /// </summary>
        private static string[] m_InternalAudioFileTypes;
        private static string[] m_InternalVideoFileTypes;
        private static string[] m_InternalImageFileTypes;
        private static string[] m_InternalModel3DFileTypes;
        private static string[] m_InternalSkyboxTypes;

        #region Generate AssetTypes Settings

        /// <summary>
        /// Runs once before the first access to any member, so every public method can assume the
        /// map and arrays are already filled.
        /// </summary>
        static AssetTypeUtilities()
        {
            // No entry includes DynamicSlot, so CanBeInADynamicSlot returns false for every type
            // listed here.
            m_SettingsByAssetType = new Dictionary<AssetTypes, AssetTypeSettings>
            {
                { AssetTypes.Undefined, AssetTypeSettings.Nothing },
                { AssetTypes.Model3d, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.Image, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.ImageSequence, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.Audio, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.Video, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.Text, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.TextObject, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.TriggerZone, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.SnapField, AssetTypeSettings.HardwareSize | AssetTypeSettings.Placable },
                { AssetTypes.Material, AssetTypeSettings.Appliable },
                { AssetTypes.Script, AssetTypeSettings.Appliable },
                { AssetTypes.ProceduralMaterial, AssetTypeSettings.Appliable },
                { AssetTypes.AvatarMask, AssetTypeSettings.Appliable },
                { AssetTypes.AvatarBody, AssetTypeSettings.Slot | AssetTypeSettings.Appliable | AssetTypeSettings.BasicSettings },
                { AssetTypes.AvatarAnimation, AssetTypeSettings.Slot | AssetTypeSettings.Appliable | AssetTypeSettings.BasicSettings },
                { AssetTypes.Button, AssetTypeSettings.Slot | AssetTypeSettings.Appliable | AssetTypeSettings.BasicSettings },
                { AssetTypes.Slider, AssetTypeSettings.Slot | AssetTypeSettings.Appliable | AssetTypeSettings.BasicSettings },
                { AssetTypes.Knob, AssetTypeSettings.Slot | AssetTypeSettings.Appliable | AssetTypeSettings.BasicSettings },
                { AssetTypes.Toggle, AssetTypeSettings.Slot | AssetTypeSettings.Appliable | AssetTypeSettings.BasicSettings },
                { AssetTypes.AssetTemplateModel, AssetTypeSettings.HardwareSize | AssetTypeSettings.FixedSlot },
                { AssetTypes.UnityBundle, AssetTypeSettings.ContainerAsset },
                { AssetTypes.AssetContainer, AssetTypeSettings.ContainerAsset },
            };

            // The audio and video lists match those in GetFileEndingsByAssetType, so every
            // supported audio or video ending counts as internal.
            m_InternalAudioFileTypes = new string[] {"mp3", "wav", "ogg"};
            m_InternalVideoFileTypes = new string[]
            {
                "asf", "avi", "dv", "m4v", "mp4", "mov", "mpg", "mpeg", "ogv", "vp8", "webm", "wmv"
            };
            // Images omit webp, and models accept only glb. Those endings, and fbx, obj, ifc or
            // gltf, are supported but count as needing conversion in IsInternalFileType.
            m_InternalImageFileTypes = new[] { "jpg", "jpeg", "png" };
            m_InternalModel3DFileTypes = new[] { "glb" };
            m_InternalSkyboxTypes = new string[] { "jpg", "png", "hdr" };
        }

        #endregion

        /// <summary>
        /// Checks if the asset can be put into a <see cref="WorldAssetSlot"/>
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static bool CanBeInASlot(AssetTypes assetType)
        {
            // Example: Button is Slot | Appliable | BasicSettings, so masking with Slot leaves
            // Slot, which is non-zero, and the result is true. The same Button gives false in
            // CanBeInAFixedSlot.
            return HasSetting(AssetTypeSettings.Slot, m_SettingsByAssetType[assetType]);
        }

        /// <summary>
        /// Checks if the asset can be put into a <see cref="WorldAssetFixedSlot"/>
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static bool CanBeInAFixedSlot(AssetTypes assetType)
        {
            return HasSetting(AssetTypeSettings.FixedSlot, m_SettingsByAssetType[assetType]);
        }

        /// <summary>
        /// Checks if the asset can be put into a <see cref="WorldAssetDynamicSlot"/>
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static bool CanBeInADynamicSlot(AssetTypes assetType)
        {
            return HasSetting(AssetTypeSettings.DynamicSlot, m_SettingsByAssetType[assetType]);
        }

        /// <summary>
        /// Checks if the asset can be directly placed inside the world.
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static bool CanBePlaced(AssetTypes assetType)
        {
            return HasSetting(AssetTypeSettings.Placable, m_SettingsByAssetType[assetType]);
        }

        /// <summary>
        ///  Checks if the asset can be applied to a <see cref="VisualObject"/>
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static bool CanBeApplied(AssetTypes assetType)
        {
            return HasSetting(AssetTypeSettings.Appliable, m_SettingsByAssetType[assetType]);
        }

        /// <summary>
        /// Returns the type of the component that is required to be able to apply an asset of a specified type to a gameobject.
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static Type GetApplyComponentType(AssetTypes assetType)
        {
            // A chain of equality checks, in place of a lookup table. Text and TextObject both
            // need TextObjectData.
            if (assetType == AssetTypes.Material) return typeof(VisualObjectData);
            if (assetType == AssetTypes.Image) return typeof(ImageScreenData);
            if (assetType == AssetTypes.ImageSequence) return typeof(ImageCollectionScreenData);
            if (assetType == AssetTypes.Text) return typeof(TextObjectData);
            if (assetType == AssetTypes.TextObject) return typeof(TextObjectData);
            if (assetType == AssetTypes.TriggerZone) return typeof(TriggerZoneData);
            if (assetType == AssetTypes.SnapField) return typeof(SnapFieldData);
            if (assetType == AssetTypes.Button) return typeof(ButtonData);
            if (assetType == AssetTypes.Slider) return typeof(SliderData);
            if (assetType == AssetTypes.Knob) return typeof(KnobData);
            if (assetType == AssetTypes.Audio) return typeof(AudioData);
            // A null here means no component is needed, which HasRequiredComponent treats as
            // always satisfied.
            if (assetType == AssetTypes.Script) return null; //Scripts have no component requirement and can be applied to the gameobject itself.
            if (assetType == AssetTypes.Video) return typeof(VideoScreenData);

            // Every other type, Model3d and AvatarBody among them, also gives null.
            // HasRequiredComponent therefore reports them as applicable to any GameObject.
            return null;
        }

        /// <summary>
        /// Checks to see if the given gameObject has the required component for the given asset type.
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static bool HasRequiredComponent(GameObject gameObject, AssetTypes assetType)
        {
            var componentType = GetApplyComponentType(assetType);

            // Short-circuits, so GetComponent is only called when a component type exists.
            // Example: Script gives null and returns true at once, while Video looks for a
            // VideoScreenData on the object.
            return componentType is null || gameObject.GetComponent(componentType) != null;
        }

        #region Internal methods
        private static bool HasSetting(AssetTypeSettings checkSetting, AssetTypeSettings settings)
        {
            // True when the two masks share at least one bit. If checkSetting combines several
            // flags, any single match is enough.
            return (settings & checkSetting) != 0;
        }
        #endregion

        /// <summary>
        /// Get an asset type by it's main ending, we use to associated it.
        /// </summary>
        /// <param name="fileEnding"></param>
        /// <returns></returns>
        public static AssetTypes GetAssetTypeByFileEnding(string fileEnding)
        {
            // Null and empty input are handled first because the index access below would throw on
            // an empty string.
            if (string.IsNullOrEmpty(fileEnding))
            {
                return AssetTypes.Undefined;
            }

            // Lowercasing comes before the dot check, so ".MP4" becomes "mp4" and matches below.
            fileEnding = fileEnding.ToLower();
            if (fileEnding[0] == '.')
            {
                // Strips one leading dot. A lone "." becomes an empty string, matches no case and
                // gives Undefined.
                fileEnding = fileEnding.Substring(1, fileEnding.Length - 1);
            }

            // Only the endings listed here are recognized. Others, including glb, gltf and hdr,
            // which GetFileEndingsByAssetType lists, fall through to Undefined.
            switch (fileEnding)
            {
                case "fbx":
                case "obj":
                case "ifc":
                    return AssetTypes.Model3d;
                // jpg and png map to Image, never to SkyBox, even though SkyBox also lists them.
                case "jpg":
                case "jpeg":
                case "png":
                case "webp":
                    return AssetTypes.Image;
                case "mp3":
                case "wav":
                case "ogg":
                    return AssetTypes.Audio;
                case "asf":
                case "avi":
                case "dv":
                case "m4v":
                case "mp4":
                case "mov":
                case "mpg":
                case "mpeg":
                case "ogv":
                case "vp8":
                case "webm":
                case "wmv":
                    return AssetTypes.Video;
                // Document and slide formats map to ImageSequence, which IsInternalFileType only
                // accepts as image endings.
                case "pdf":
                case "ppt":
                case "pptx":
                    return AssetTypes.ImageSequence;
                case "csv":
                case "txt":
                case "odt":
                    return AssetTypes.Text;
                case "unity3d":
                case "bundle":
                    return AssetTypes.UnityBundle;
            }

            return AssetTypes.Undefined;
        }

        /// <summary>
        /// Returns all supported file endings for an asset type.
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static string[] GetFileEndingsByAssetType(AssetTypes assetType)
        {
            // Each call builds a new array, so callers may change the result freely, unlike
            // GetInternalFileTypesByAssetType.
            switch (assetType)
            {
                case AssetTypes.Audio:
                    return new[] { "mp3", "wav", "ogg" };
                case AssetTypes.Video:
                    return new[]
                    {
                        "asf", "avi", "dv", "m4v", "mp4", "mov", "mpg", "mpeg", "ogv", "vp8", "webm",
                        "wmv"
                    };
                case AssetTypes.Image:
                    return new[] { "jpg", "jpeg", "png", "webp" };
                case AssetTypes.ImageSequence:
                    return new[] { "pdf", "ppt", "pptx" };
                case AssetTypes.Model3d:
                    return new[] { "fbx", "obj", "ifc", "glb", "gltf" };
                case AssetTypes.UnityBundle:
                    return new[] { "unity3d", "bundle" };
                case AssetTypes.SkyBox:
                    return new[] { "jpg", "png", "hdr" };
            }
            // Types without a case, such as Text or Script, give null, not an empty array, so
            // callers must check for null.
            return null;
        }


        /// <summary>
        /// Checks if a file ending can be used for an asset type without external conversion.
        /// It returns true for, e.g. ".glb" and "glb"
        /// </summary>
        /// <param name="assetType"></param>
        /// <param name="fileEnding"></param>
        /// <returns></returns>
        public static bool IsInternalFileType(AssetTypes assetType, string fileEnding)
        {
            // Example: for Model3d, ".GLB" is lowercased to ".glb" and stripped to "glb", which is
            // in the model array, so the result is true. "fbx" gives false.
            if (string.IsNullOrEmpty(fileEnding))
            {
                return false;
            }

            fileEnding = fileEnding.ToLower();
            if (fileEnding[0] == '.')
            {
                fileEnding = fileEnding.Substring(1, fileEnding.Length - 1);
            }

            switch (assetType)
            {
                case AssetTypes.Audio:
                    // LINQ Contains on the array does an exact, case-sensitive match. That is why
                    // the input is lowercased first.
                    return m_InternalAudioFileTypes.Contains(fileEnding);
                case AssetTypes.Video:
                    return m_InternalVideoFileTypes.Contains(fileEnding);
                case AssetTypes.Image:
                // ImageSequence reuses the image list. A "png" counts as internal for it, while
                // "pdf" does not.
                case AssetTypes.ImageSequence:
                    return m_InternalImageFileTypes.Contains(fileEnding);
                case AssetTypes.Model3d:
                    return m_InternalModel3DFileTypes.Contains(fileEnding);
                case AssetTypes.SkyBox:
                    return m_InternalSkyboxTypes.Contains(fileEnding);
            }

            // Every other type, including UnityBundle, returns false for any ending.
            return false;
        }

        /// <summary>
        /// Returns all supported file endings that do not need to be externally converted for an asset type.
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public static string[] GetInternalFileTypesByAssetType(AssetTypes assetType)
        {
            // The returned arrays are the shared static instances, not copies.
            switch (assetType)
            {
                case AssetTypes.Audio:
                    return m_InternalAudioFileTypes;
                case AssetTypes.Video:
                    return m_InternalVideoFileTypes;
                case AssetTypes.Image:
                case AssetTypes.ImageSequence:
                    return m_InternalImageFileTypes;
                case AssetTypes.Model3d:
                    return m_InternalModel3DFileTypes;
                case AssetTypes.SkyBox:
                    return m_InternalSkyboxTypes;
                case AssetTypes.UnityBundle:
                    // UnityBundle gets an empty array, while unlisted types get null. The importer
                    // settings page shows both as the localized "none" label through
                    // GenerateSupportedFileTypesText.
                    return new string[]{};
            }

            return null;
        }
    }

}
