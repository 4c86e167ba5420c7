/*
 * Shows an image asset on a generated screen mesh that uses a transparent URP Simple Lit material.
 * SetImage resolves a Guid to a Texture2D, or else to a TextureFrame's texture, and moves the
 * asset-refresh registration to that id. It then assigns the texture and starts a coroutine that
 * waits for nonzero texture dimensions before it updates the content ratio and resizes the screen.
 * AfterDeserialization rebuilds the material and mesh from the restored Data and then reapplies
 * the saved image. Refresh reapplies the image when its asset updates.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using UnityEngine;
using UnityEngine.Rendering;
using GarreDex.Core.AssetManagment;
using Guid = System.Guid;

namespace GarreDex.Core.Components
{
    public class ImageScreenData : ScreenData
    {
        /// <summary>
        /// Holds the serialized state; SetData replaces the whole instance, so every later read and
        /// write goes to the new one.
        /// </summary>
        private Data m_Data = new Data();
        private Texture2D m_Image;
        /// <summary>
        /// Handle of the pending size adjustment, or null when none is running; SetImage uses it to
        /// keep only one running.
        /// </summary>
        private Coroutine m_InitialAdjustScreenCoroutine;
        protected override DataScreen SubData => m_Data;

        protected override void Awake()
        {
            m_MeshFilter = this.AddOrGetComponent<MeshFilter>();
            m_MeshRenderer = this.AddOrGetComponent<MeshRenderer>();
            Material mat = MaterialHelper.CreateURPSimpleLitMaterial();
            MaterialHelper.SetSurfaceType(mat, MaterialHelper.SurfaceType.Transparent);
            m_MeshRenderer.material = mat;
            // Mesh and collider start from the Data defaults; deserialized sizes are applied later
            // in AfterDeserialization.
            GenerateMesh(m_Data.m_Width, m_Data.m_Height, m_Data.m_IsDoubleSided, m_Data.m_ScreenType, null);
            ScaleCollider(m_Data.m_Width, m_Data.m_Height);
        }

        public override DataComponentBase.DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataComponentBase.DataBase data)
        {
            // The argument must be this class's Data; the as-cast yields null for any other type.
            m_Data = data as Data;
        }

        /// <summary>
        /// sets image texture as _MainTex, already registers this screen image for asset updates
        /// </summary>
        public void SetImage(Guid id)
        {
            // An empty id returns at once and leaves the current image and asset registration as
            // they were.
            if (id == Guid.Empty)
                return;
            Texture2D texture = this.GetObjectFromAssetGuid<Texture2D>(id);
            // Falls back to a TextureFrame under the same id; if neither asset resolves, the
            // method returns with nothing changed.
            if (texture == null)
            {
                TextureFrame textureFrame = this.GetObjectFromAssetGuid<TextureFrame>(id);
                if (textureFrame == null)
                    return;
                texture = textureFrame.Texture;
            }
            m_Image = texture;
            // The old id is deregistered before m_ImageAssetGuid is overwritten, so refresh
            // callbacks follow only the new asset.
            DeregisterAssetRefreshCallback(m_Data.m_ImageAssetGuid);
            m_Data.m_ImageAssetGuid = id.ToString();
            RegisterAssetRefreshCallback(id);
            m_MeshRenderer.material.mainTexture = texture;
            m_MeshRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
            // A second call while an adjustment is pending stops the older wait first, so only one
            // adjustment runs per screen.
            if (m_InitialAdjustScreenCoroutine == null)
            {
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
            }
            else
            {
                StopCoroutine(m_InitialAdjustScreenCoroutine);
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
            }
        }

        public override void AfterDeserialization()
        {
            base.AfterDeserialization();
            m_MeshFilter = this.AddOrGetComponent<MeshFilter>();
            m_MeshRenderer = this.AddOrGetComponent<MeshRenderer>();
            Material mat = MaterialHelper.CreateURPSimpleLitMaterial();
            MaterialHelper.SetSurfaceType(mat, MaterialHelper.SurfaceType.Transparent);
            m_MeshRenderer.material = mat;
            int cullId = Shader.PropertyToID("_Cull");
            // A _Cull value of 0 is CullMode.Off, so both faces of the mesh render; Awake does not
            // set it.
            m_MeshRenderer.material.SetFloat(cullId, 0);
            ChangeHasShadow(m_Data.m_HasShadow);
            GenerateMesh(m_Data.m_Width, m_Data.m_Height, m_Data.m_IsDoubleSided, m_Data.m_ScreenType, null);
            ScaleCollider(m_Data.m_Width, m_Data.m_Height);
            if (!string.IsNullOrEmpty(m_Data.m_ImageAssetGuid))
                SetImage(Guid.Parse(m_Data.m_ImageAssetGuid));
        }

        void UpdateContentRatio()
        {
            if (m_Image == null || m_Image.width == 0 || m_Image.height == 0)
                return;
            // For example, a 1920 by 1080 texture gives a ratio of about 1.778.
            m_ContentRatio = (float)m_Image.width / (float)m_Image.height;
        }

        IEnumerator InitialAdjustScreenCoroutine()
        {
            // The texture can report zero size right after assignment, so sizing waits until both
            // dimensions are nonzero.
            yield return new WaitUntil(() => m_Image.width != 0 && m_Image.height != 0);
            UpdateContentRatio();
            AdjustSize();
            m_InitialAdjustScreenCoroutine = null;
        }

        private void OnAssetLoaded(Asset asset)
        {
            // Unsubscribes first, so each subscription triggers at most one reload.
            asset.OnAssetLoaded -= OnAssetLoaded;
            if (!string.IsNullOrEmpty(m_Data.m_ImageAssetGuid))
                SetImage(Guid.Parse(m_Data.m_ImageAssetGuid));
        }

        protected override void Refresh(Asset asset)
        {
            // Reloads the image through SetImage under the updated asset's id, which also renews
            // the refresh registration.
            SetImage(asset.MetaData.Id);
        }

        public class Data : DataScreen
        {
            /// <summary>
            /// Returns an empty list, not null, when no image is set.
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                List<string> assetGuids = new List<string>();
                if(!string.IsNullOrEmpty(m_ImageAssetGuid))
                    assetGuids.Add(m_ImageAssetGuid);
                return assetGuids;
            }

            [JsonProperty]
            public string m_ImageAssetGuid = "";
        }
    }
}
