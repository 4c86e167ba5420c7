/*
 * Turns a DataScreen record into a flat rectangular screen in the scene: a quad mesh, a lit
 * material with culling off and a thin box collider, all sized from the stored width and height.
 * Subclasses supply the record through SubData. Every Change method writes to that record and then
 * rebuilds the mesh, and size changes also rebuild the collider; the screen type decides how width
 * and height stay tied to the content ratio. Awake and AfterDeserialization both build the
 * renderer, material and mesh. After deserialization the grabbable or teleport components are also
 * added when LoadShallowAssets is set, and the pose from TransformData is stored as the home pose.
 * When a grabbed screen is released with fly back on, a coroutine waits out the delay and then
 * moves the screen back to that pose over the fly back time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;
using GarreDex.Core.AssetManagment;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
    /// <summary>
    /// Concrete subclasses own the DataScreen instance and expose it through SubData, which all
    /// logic here reads and writes.
    /// </summary>
    public abstract class ScreenData : DataComponentBase
    {
        /// <summary>
        /// Data for a screen.
        /// Default values are the sizes of a big 16:9 monitor
        /// </summary>
        public class DataScreen : DataBase
        {
            /// <summary>
            /// Height of the sceen, in unity units (meters)
            /// </summary>
            [JsonProperty("m_Height")] public float m_Height = STANDARD_HEIGHT;

            /// <summary>
            /// Width of the screen, in unity units (meters)
            /// </summary>
            [JsonProperty("m_Width")] public float m_Width = STANDARD_WIDTH;

            /// <summary>
            /// Whether the screen is visible from both sides or only from the front
            /// </summary>
            [JsonProperty("m_IsDoubleSided")] public bool m_IsDoubleSided;

            /// <summary>
            /// How to adjust the screen size
            /// </summary>
            [JsonProperty("m_ScreenType")] public ScreenTypes m_ScreenType = ScreenTypes.FixedWidth;
            
            /// <summary>
            /// What type of screen is this?
            /// </summary>
            [JsonProperty("m_ScreenDataType")] public ScreenDataTypes m_ScreenDataType;
            
            /// <summary>
            /// If it has a shadow
            /// </summary>
            [JsonProperty("m_HasShadow")] public bool m_HasShadow = true;
            
            /// <summary>
            /// If hopper type is SolidAndGrabbable, the fly back to original position
            /// </summary>
            [JsonProperty("m_FlyBack")] public bool m_FlyBack;
            
            /// <summary>
            /// If hopper type is SolidAndGrabbabe and fly back is true, the delay for fly back
            /// </summary>
            [JsonProperty("m_FlyBackDelay")] public float m_FlyBackDelay = 1.0f;
            
            /// <summary>
            /// If hopper type is SolidAndGrabbabe and fly back is true, the time duration for fly back
            /// </summary>
            [JsonProperty("m_FlyBackTime")] public float m_FlyBackTime = 1.0f;
            
            /// <summary>
            /// If hopper type is Grabbable, whether to apply gravity
            /// </summary>
            [JsonProperty("m_HasGravity")] public bool m_HasGravity = true;
            
            /// <summary>
            /// The on grab signal connector
            /// </summary>
            [JsonProperty("m_OnGrabSignalConnector")] public SignalConnector m_OnGrabSignalConnector =
                new SignalConnector(SignalTypes.Unknown, SignalTypes.Object);

            public DataScreen()
            {
            }

            /// <summary>
            /// Returns null rather than a list, so the screen record contributes no asset
            /// references of its own.
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                return null;
            }
        }
        
        [Serializable]
        public enum ScreenTypes : byte
        {
            /// <summary>
            /// Width is the input and height follows as width divided by the content ratio.
            /// </summary>
            FixedWidth,
            /// <summary>
            /// Height is the input and width follows as height times the content ratio.
            /// </summary>
            FixedHeight,
            /// <summary>
            /// Width and height are set independently, and the texture is scaled and offset so the
            /// content keeps its ratio inside the quad.
            /// </summary>
            FixedWidthAndFixedHeight
        }
        
        /// <summary>
        /// 1.6 by 0.9 is exactly the 16:9 ratio held in m_ContentRatio, so the default size needs
        /// no letterboxing.
        /// </summary>
        public const float STANDARD_HEIGHT = 0.9f;
        public const float STANDARD_WIDTH = 1.6f;

        /// <summary>
        /// Width over height of the displayed content, 16/9 by default; every derived size and
        /// texture centering step divides or multiplies by it.
        /// </summary>
        protected float m_ContentRatio = 1.7777779f;
        protected MeshFilter m_MeshFilter;
        protected MeshRenderer m_MeshRenderer;
        protected Rigidbody m_Rigidbody;

        /// <summary>
        /// Handle of the running fly back, kept so that a new grab can stop it midway.
        /// </summary>
        private Coroutine m_FlyBackCoroutine;
        
        /// <summary>
        /// Home pose for fly back. It stays zero until SetOriginalPositionAfterDeserialization
        /// copies it from TransformData.
        /// </summary>
        private Vector3 m_OriginalPosition = Vector3.zero;
        private Vector3 m_OriginalRotation = Vector3.zero;
        private Vector3 m_OriginalScale = Vector3.zero;

        /// <summary>
        /// Must return a non-null record before Awake runs, since Awake and every property below
        /// read straight through it.
        /// </summary>
        protected abstract DataScreen SubData { get; }
        public float Height => SubData.m_Height;
        public float Width => SubData.m_Width;
        public bool IsDoubleSided => SubData.m_IsDoubleSided;
        public ScreenTypes ScreenType => SubData.m_ScreenType;
        public ScreenDataTypes ScreenDataType => SubData.m_ScreenDataType;
        public bool HasShadow => SubData.m_HasShadow;
        public bool FlyBack => SubData.m_FlyBack;
        public float FlyBackDelay => SubData.m_FlyBackDelay;
        public float FlyBackTime => SubData.m_FlyBackTime;
        public bool HasGravity => SubData.m_HasGravity;
        public SignalConnector OnGrabSignalConnector => SubData.m_OnGrabSignalConnector;
        
        protected virtual void Awake()
        {
            m_MeshFilter = this.AddOrGetComponent<MeshFilter>();
            m_MeshRenderer = this.AddOrGetComponent<MeshRenderer>();
            // Setting _Cull to 0 turns face culling off, so the single quad is drawn from both
            // front and back.
            int _CULL = Shader.PropertyToID("_Cull");
            m_MeshRenderer.material = MaterialHelper.CreateURPSimpleLitMaterial();
            m_MeshRenderer.material.SetFloat(_CULL, 0); // off
            // Only the rigidbody is added here. Gravity, kinematic state and the grab interactable
            // come later from HandleHopperAssets.
            if (SubData.m_ScreenDataType == ScreenDataTypes.Grabbable)
            {
                m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
                m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
            
            // Passing null makes GenerateMesh write into m_MeshFilter fetched just above.
            GenerateMesh(SubData.m_Width, SubData.m_Height, SubData.m_IsDoubleSided, SubData.m_ScreenType, null);
            ScaleCollider(SubData.m_Width, SubData.m_Height);
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
        }

        /// <summary>
        /// Change the with of the screen
        /// </summary>
        public virtual void ChangeWidth(float width, bool ignoreScreenType = false)
        {
            // Zero or negative widths are ignored outright, leaving the current size unchanged.
            if (width <= 0)
                return;
            // For a FixedHeight screen the width is derived, so a direct width change is refused
            // unless ignoreScreenType forces it.
            if (SubData.m_ScreenType == ScreenTypes.FixedHeight && !ignoreScreenType) return;
            SubData.m_Width = width;
            if (!ignoreScreenType)
            {
                if (SubData.m_ScreenType == ScreenTypes.FixedWidth)
                {
                    // Example: width 3.2 gives height 3.2 / 1.7777779 = 1.8, keeping 16:9.
                    SubData.m_Height = SubData.m_Width / m_ContentRatio;
                }
                else if (SubData.m_ScreenType == ScreenTypes.FixedWidthAndFixedHeight)
                {
                    // Height is left alone here, and the texture is re-centered for the new width
                    // instead.
                    CenterContentInMesh();
                }
            }

            // Mesh and collider are rebuilt after the data change so both match the new size.
            GenerateMesh(SubData.m_Width, SubData.m_Height, SubData.m_IsDoubleSided, SubData.m_ScreenType);
            ScaleCollider(SubData.m_Width, SubData.m_Height);
        }

        /// <summary>
        /// Only writes the record. Mesh, collider and shadow mode keep their previous state until a
        /// Change call or AfterDeserialization rebuilds them.
        /// </summary>
        public void SetData(float height, float width, bool isDoubleSided, ScreenTypes screenTypes, bool hasShadows)
        {
            SubData.m_Height = height;
            SubData.m_Width = width;
            SubData.m_IsDoubleSided = isDoubleSided;
            SubData.m_ScreenType = screenTypes;
            SubData.m_HasShadow = hasShadows;
        }

        /// <summary>
        /// Change the height of the screen
        /// </summary>
        public virtual void ChangeHeight(float height, bool ignoreScreenType = false)
        {
            if (height <= 0)
                return;
            // The mirror of ChangeWidth: a FixedWidth screen derives its height, so a direct
            // height change is refused unless forced.
            if (SubData.m_ScreenType == ScreenTypes.FixedWidth && !ignoreScreenType)
                return;
            SubData.m_Height = height;
            if (!ignoreScreenType)
            {
                if (SubData.m_ScreenType == ScreenTypes.FixedHeight)
                {
                    // Example: height 1.8 gives width 1.8 * 1.7777779 = 3.2.
                    SubData.m_Width = SubData.m_Height * m_ContentRatio;
                }
                else if (SubData.m_ScreenType == ScreenTypes.FixedWidthAndFixedHeight)
                {
                    CenterContentInMesh();
                }
            }

            GenerateMesh(SubData.m_Width, SubData.m_Height, SubData.m_IsDoubleSided, SubData.m_ScreenType);
            ScaleCollider(SubData.m_Width, SubData.m_Height);
        }

        /// <summary>
        /// Change the is double sided property
        /// </summary>
        public void ChangeIsDoubleSided(bool isDoubleSided)
        {
            // The collider is not rebuilt because its size does not depend on sidedness.
            SubData.m_IsDoubleSided = isDoubleSided;
            GenerateMesh(SubData.m_Width, SubData.m_Height, SubData.m_IsDoubleSided, SubData.m_ScreenType);
        }

        /// <summary>
        /// Change the screen type
        /// </summary>
        public void ChangeScreenType(ScreenTypes screenType)
        {
            // Without a renderer and material nothing is changed, not even the stored type.
            if (m_MeshRenderer == null || m_MeshRenderer.material == null) return;
            SubData.m_ScreenType = screenType;
            // Resets any letterboxing left by FixedWidthAndFixedHeight before the new type is
            // applied. For that type, AdjustSize sets it again.
            m_MeshRenderer.material.mainTextureOffset = new Vector2(0f, 0f);
            m_MeshRenderer.material.mainTextureScale = new Vector2(1f, 1f);
            // AdjustSize calls ChangeHeight or ChangeWidth with ignoreScreenType true, so the
            // derived side is recomputed even though the new type would normally refuse the call.
            AdjustSize();
            GenerateMesh(SubData.m_Width, SubData.m_Height, SubData.m_IsDoubleSided, SubData.m_ScreenType);
        }

        /// <summary>
        /// Change whether the screen has a shadow
        /// </summary>
        public virtual void ChangeHasShadow(bool value)
        {
            // ChangeHasShadow returns early when there is no renderer, so in that case the stored
            // flag is not updated.
            if (m_MeshRenderer == null) return;
            SubData.m_HasShadow = value;
            m_MeshRenderer.shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off;
        }
        
        /// <summary>
        /// Change the screen data type
        /// </summary>
        public void ChangeScreenDataType(ScreenDataTypes screenDataType)
        {
            SubData.m_ScreenDataType = screenDataType;
        }

        public void SetGravity(bool value)
        {
            SubData.m_HasGravity = value;
        }

        /// <summary>
        /// Rebuilds everything Awake built, because the record has just been replaced and its sizes
        /// and flags may differ from those Awake used.
        /// </summary>
        public override void AfterDeserialization()
        {
            m_MeshFilter = this.AddOrGetComponent<MeshFilter>();
            m_MeshRenderer = this.AddOrGetComponent<MeshRenderer>();
            int _CULL = Shader.PropertyToID("_Cull");
            m_MeshRenderer.material = MaterialHelper.CreateURPSimpleLitMaterial();
            m_MeshRenderer.material.SetFloat(_CULL, 0); // off
            // Re-applying the stored values pushes them onto the renderer, since only the Change
            // methods apply them to components.
            ChangeHasShadow(SubData.m_HasShadow);
            ChangeScreenDataType(SubData.m_ScreenDataType);

            GenerateMesh(SubData.m_Width, SubData.m_Height, SubData.m_IsDoubleSided, SubData.m_ScreenType);
            ScaleCollider(SubData.m_Width, SubData.m_Height);
            // Grab and teleport components are added only when shallow assets are loaded;
            // otherwise the screen stays a plain collider.
            if (LoadShallowAssets)
            {
                HandleHopperAssets();
            }
            SubData.m_OnGrabSignalConnector.Setup();

            // Started as a coroutine because TransformData may not be present yet. It polls each
            // frame until TransformData exists.
            StartCoroutine(SetOriginalPositionAfterDeserialization());
        }

        public void ToggleFlyBack(bool toggle)
        {
            SubData.m_FlyBack = toggle;
        }

        public void SetFlyBack(bool flyback)
        {
            SubData.m_FlyBack = flyback;
        }

        public void ChangeFlyBackTime(float time)
        {
            SubData.m_FlyBackTime = time;
        }

        public void ChangeFlyBackDelay(float delay)
        {
            SubData.m_FlyBackDelay = delay;
        }

        /// <summary>
        /// Adds the interaction components that match the screen data type. Types other than
        /// Grabbable and SolidAndTeleport get nothing extra here.
        /// </summary>
        protected void HandleHopperAssets()
        {
            if (SubData.m_ScreenDataType == ScreenDataTypes.Grabbable)
            {
                m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
                m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                // Without gravity the body is made kinematic, so it stays where it is released
                // instead of falling.
                m_Rigidbody.isKinematic = !SubData.m_HasGravity;
                MeshCollider[] meshColliders = GetComponentsInChildren<MeshCollider>();
                for (int i = 0; i < meshColliders.Length; i++)
                {
                    // Unity needs mesh colliders on a non-kinematic rigidbody to be convex.
                    // Colliders with no mesh are skipped.
                    if (meshColliders[i].sharedMesh != null)
                    {
                        meshColliders[i].convex = true;
                    }
                }
                XRGrabInteractable xrGrabInteractable = this.AddOrGetComponent<XRGrabInteractable>();
                xrGrabInteractable.interactionLayers = 268435457;
                // Dynamic attach grabs the screen at the point where the interactor touches it,
                // instead of at a fixed attach transform, and that point is recomputed on every
                // grab.
                xrGrabInteractable.useDynamicAttach = true;
                xrGrabInteractable.matchAttachPosition = true;
                xrGrabInteractable.matchAttachRotation = true;
                xrGrabInteractable.snapToColliderVolume = true;
                xrGrabInteractable.reinitializeDynamicAttachEverySingleGrab = true;
            }
            else if (SubData.m_ScreenDataType == ScreenDataTypes.SolidAndTeleport)
            {
                TeleportationArea teleportationArea = this.AddOrGetComponent<TeleportationArea>();
                // Binds to the first TeleportationProvider found in the scene; if none exists the
                // field is left null.
                teleportationArea.teleportationProvider = GameObject.FindFirstObjectByType<TeleportationProvider>();
                teleportationArea.interactionLayers = int.MinValue;
                teleportationArea.matchDirectionalInput = true;
            }
        }

        /// <summary>
        /// Grab entry point: frees all rigidbody constraints, cancels any pending fly back so it
        /// cannot pull the screen out of the hand, and gives the grab signal the identified object.
        /// </summary>
        public void OnSelectEntered()
        {
            m_Rigidbody.constraints = RigidbodyConstraints.None;
            HandleFlyBackOnSelectEntered();
            ObjectIdentifierData data = base.gameObject.GetComponent<ObjectIdentifierData>();
            if (data != null)
            {
                // The object is resolved again through ObjectManager by Guid instead of passing
                // the component found on this GameObject.
                SubData.m_OnGrabSignalConnector.SetObject(ObjectManager.Instance.GetObjectIdentifierData(data.Guid));
            }
        }
        
        public void OnSelectExited()
        {
            // Release starts the fly back only if it is enabled. Clearing the signal object
            // mirrors OnSelectEntered and also depends on an ObjectIdentifierData being present.
            HandleFlyBackOnSelectExited();
            ObjectIdentifierData data = base.gameObject.GetComponent<ObjectIdentifierData>();
            if (data != null)
            {
                SubData.m_OnGrabSignalConnector.SetObject(null);
            }
        }

        private void HandleFlyBackOnSelectEntered()
        {
            // No coroutine is running, so there is nothing to stop.
            if (m_FlyBackCoroutine == null) return;
            StopCoroutine(m_FlyBackCoroutine);
            m_FlyBackCoroutine = null;
        }


        private void HandleFlyBackOnSelectExited()
        {
            if (!SubData.m_FlyBack) return;
            m_FlyBackCoroutine = StartCoroutine(FlyBackCoroutine());
        }

        /// <summary>
        /// Collects only the colliders that are enabled now, so that fly back later re-enables
        /// exactly these and leaves disabled ones off.
        /// </summary>
        private HashSet<Collider> GetAllActiveEnabledCollidersInChildren()
        {
            HashSet<Collider> colliders = new HashSet<Collider>();
            Collider[] rootColliders = gameObject.GetComponentsInChildren<Collider>();
        
            foreach (Collider c in rootColliders)
            {
                if (c.enabled)
                {
                    colliders.Add(c);
                }
            }
            return colliders;
        }

        private IEnumerator FlyBackCoroutine()
        {
            // Fly back may have been switched off after release, so the coroutine ends at once and
            // clears its handle.
            if (!SubData.m_FlyBack)
            {
                m_FlyBackCoroutine = null;
                yield break;
            }
            
            float flyBackTimer = 0;
            
            //waiting the delay before starting fly back
            while (flyBackTimer < SubData.m_FlyBackDelay)
            {
                flyBackTimer += Time.deltaTime;
                // Yields once per frame, so the timer adds one frame's deltaTime per iteration.
                yield return new WaitForEndOfFrame();
            }

            // Checked again after the delay so that turning fly back off during the wait still
            // cancels the move.
            if (!SubData.m_FlyBack)
            {
                m_FlyBackCoroutine = null;
                yield break;
            }
            
            HashSet<Collider> colliders = GetAllActiveEnabledCollidersInChildren();
            if (colliders != null && colliders.Count > 0)
            {
                foreach (Collider collider in colliders)
                {
                    // Colliders are disabled and the body made kinematic so physics does not push
                    // back while the transform is moved directly.
                    collider.enabled = false;
                }
            }
            m_Rigidbody.isKinematic = true;
            
            flyBackTimer = 0;
            // Offsets from home are captured once, so each frame removes a fixed share of them and
            // the motion is linear. Example: FlyBackTime 1 s at 0.02 s per frame removes 2% per
            // frame.
            Vector3 flyDirection = transform.position - m_OriginalPosition;
            Vector3 rotateDirection = transform.eulerAngles - m_OriginalRotation;
            Vector3 scaleDirection = transform.localScale - m_OriginalScale;
            
        
            while (flyBackTimer < SubData.m_FlyBackTime)
            {
                flyBackTimer += Time.deltaTime;
                // Stops early once position and rotation already match home.
                if (transform.position == m_OriginalPosition && transform.eulerAngles == m_OriginalRotation)
                {
                    break;
                }
                if (flyBackTimer >= SubData.m_FlyBackTime)
                {
                    // On the last frame the pose snaps exactly to home, hiding rounding left by
                    // the per-frame steps.
                    transform.position = m_OriginalPosition;
                    transform.eulerAngles = m_OriginalRotation;
                }
                else
                {
                    float fraction = Time.deltaTime / SubData.m_FlyBackTime;
                    Vector3 flyDelta = flyDirection * fraction;
                    Vector3 rotateDelta = rotateDirection * fraction;
                    Vector3 scaleDelta = scaleDirection * fraction;
                    transform.position -= flyDelta;
                    transform.eulerAngles -= rotateDelta;
                    transform.localScale -= scaleDelta;
                }

                yield return new WaitForEndOfFrame();
            }

            if (colliders != null && colliders.Count > 0)
            {
                foreach (Collider collider in colliders)
                {
                    collider.enabled = true;
                }
            }
            // Leftover velocity is cleared before physics resumes, so the screen does not drift
            // off from home. Gravity follows HasGravity.
            m_Rigidbody.linearVelocity = Vector3.zero;
            m_Rigidbody.angularVelocity = Vector3.zero;
            m_Rigidbody.isKinematic = false;
            m_Rigidbody.useGravity = SubData.m_HasGravity;
            m_FlyBackCoroutine = null;
            yield return null;
        }

        private IEnumerator SetOriginalPositionAfterDeserialization()
        {
            // Yields a frame at a time until TransformData appears, and only then copies its pose
            // as the home for fly back.
            while (gameObject.GetComponent<TransformData>() == null)
            {
                yield return null;
            }

            TransformData data = gameObject.GetComponent<TransformData>();
            m_OriginalPosition = data.WorldPosition;
            m_OriginalRotation = data.Rotation;
            m_OriginalScale = data.Scale;
        }

        /// <summary>
        /// Generates a mesh
        /// </summary>
        /// <param name="width">The width of the mesh.</param>
        /// <param name="height">The height of the mesh.</param>
        /// <param name="meshFilter">The mensh filter to apply the mesh</param>
        protected void GenerateMesh(float width, float height, bool isDoubleSided, ScreenTypes screenType, MeshFilter meshFilter = null)
        {
            // Nothing is built when there is no filter to receive the mesh.
            if (meshFilter == null && m_MeshFilter == null)
                return;

            Mesh mesh = new Mesh();

            // The quad lies in the local XY plane with its pivot at the lower left corner and
            // spans from the origin to (width, height).
            var vertices = new Vector3[]
            {
                new Vector3(0, 0, 0),
                new Vector3(width, 0, 0),
                new Vector3(0, height, 0),
                new Vector3(width, height, 0)
            };
            mesh.vertices = vertices;

            var tris = new int[]
            {
                // lower left triangle
                0, 2, 1,
                // upper right triangle
                2, 3, 1
            };
            mesh.triangles = tris;

            // All normals face -Z, toward a viewer looking along +Z, which is the screen's front
            // side.
            var normals = new Vector3[]
            {
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward
            };
            mesh.normals = normals;
            // UVs span the full texture once. CenterContentInMesh adjusts the material tiling and
            // offset rather than these coordinates.
            var uv = new Vector2[]
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(1, 1)
            };
            mesh.uv = uv;

            if (meshFilter == null)
            {
                m_MeshFilter.mesh = mesh;
            }
            else
            {
                meshFilter.mesh = mesh;
            }
        }
        
        
        /// <summary>
        /// Scale the box collider collider so it has the same size as the screen
        /// </summary>
        protected virtual void ScaleCollider(float width, float height)
        {
            // Ghost screens get no box collider, and any existing one is removed.
            if (ScreenDataType == ScreenDataTypes.Ghost)
            {
                BoxCollider boxCollider = GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    Destroy(boxCollider);
                }

                return;
            }

            var collider = this.AddOrGetComponent<BoxCollider>();
            // The collider is 0.01 thick, and its center is shifted by half the size because the
            // quad's pivot is at its corner. Z is kept from the existing center.
            collider.size = new Vector3(width, height, 0.01f);
            collider.center = new Vector3(width / 2, height / 2, collider.center.z);
        }

        protected void CenterContentInMesh()
        {
            if (m_MeshRenderer == null || m_MeshRenderer.material == null) return;
            // Branches on whether the quad is narrower than the content at this height, which
            // decides which texture axis is stretched.
            if (SubData.m_Width <= SubData.m_Height * m_ContentRatio)
            {
                // Example: width 1, height 1 gives scale y = 1.7778 and offset y = -(1.7778 - 1) /
                // 1 / 2 = -0.3889.
                m_MeshRenderer.material.mainTextureScale = new Vector2(1f,
                    SubData.m_Height * m_ContentRatio / SubData.m_Width);
                m_MeshRenderer.material.mainTextureOffset = new Vector2(0f,
                    -(SubData.m_Height * m_ContentRatio - SubData.m_Width) / SubData.m_Width / 2f);
            }
            else
            {
                // Example: width 2, height 0.5 gives content width 0.8889, scale x = 2 / 0.5 /
                // 1.7778 = 2.25 and offset x = -(2 - 0.8889) / 0.8889 / 2 = -0.625.
                m_MeshRenderer.material.mainTextureScale = new Vector2(
                    SubData.m_Width / SubData.m_Height / m_ContentRatio,
                    1f);
                m_MeshRenderer.material.mainTextureOffset = new Vector2(
                    -(SubData.m_Width - SubData.m_Height * m_ContentRatio) / (SubData.m_Height * m_ContentRatio) / 2f,
                    0f);
            }
        }
        
        /// <summary>
        /// Re-derives the dependent side for the current type from the independent one, or
        /// re-centers the texture when both sides are fixed.
        /// </summary>
        protected void AdjustSize()
        {
            if (SubData.m_ScreenType == ScreenTypes.FixedWidth)
            {
                float newHeight = SubData.m_Width / m_ContentRatio;
                ChangeHeight(newHeight, ignoreScreenType: true);
            }
            else if (SubData.m_ScreenType == ScreenTypes.FixedHeight)
            {
                float newWidth = SubData.m_Height * m_ContentRatio;
                ChangeWidth(newWidth, ignoreScreenType: true);
            }
            else if (SubData.m_ScreenType == ScreenTypes.FixedWidthAndFixedHeight)
            {
                CenterContentInMesh();
            }
        }
    }
}
