/*
 * Holds the saved settings of one visual object (mesh asset, material, interaction type, fly-back,
 * physics, gravity, shadow and texture tiling) and turns them into live Unity components. After
 * loading, AfterDeserialization parses the stored type string into the enum and adds the mesh,
 * collider and rigidbody components. It then applies the material, either sets up grabbing or
 * teleport or strips the Rigidbody, wires the signal connectors, and starts a coroutine that
 * records the original pose from TransformData. Grab events set m_IsGrabbed and start or cancel
 * FlyBackCoroutine, which shares m_FlyBackCoroutine (set while a flight runs) and m_StopFlyBack
 * (cancel request) with the grab handlers and OnCollisionEnter. Before saving, the nested Data
 * class writes the enum back to the string and refreshes exposed children from the live hierarchy,
 * so m_GameObject must already be set by Awake or AfterDeserialization.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.ExposedChildren;
using GarreDex.Signals;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace GarreDex.Core.Components
{
    public class VisualObjectData : DataComponentBase
    {
        /// <summary>
        /// The serialized state. Each JsonProperty name fixes the JSON key, so renaming a field
        /// keeps the stored key, but changing a key stops data written under the old key from being
        /// read.
        /// </summary>
        public class Data : DataBase
        {
            [JsonProperty("m_AssetGuid")]
            public string m_AssetGuid = "";
            [JsonProperty("m_MaterialGuid")]
            public string m_MaterialGuid = "";
            [JsonProperty("m_VisualObjectType")]
            public string m_VisualObjectType = "";
            /// <summary>
            /// Has no initializer, so it stays null when the key is absent from the JSON; the
            /// legacy handling below checks for null before touching it.
            /// </summary>
            [JsonProperty("m_ExposedChildrenIndexPaths")]
            public List<int[]> m_ExposedChildrenIndexPaths;
            [JsonProperty("m_ExposedChildren")]
            public List<ExposedChild> m_ExposedChildren = new List<ExposedChild>();
            [JsonProperty("m_FlyBack")]
            public bool m_FlyBack = false;
            [JsonProperty("m_FlyBackDelay")]
            public float m_FlyBackDelay = 0;
            /// <summary>
            /// Stored under the key m_TimeToFlyBack, which differs from the field name.
            /// </summary>
            [JsonProperty("m_TimeToFlyBack")]
            public float m_FlyBackTime;
            [JsonProperty("m_HasPhysics")]
            public bool m_HasPhysics = true;
            [JsonProperty("m_HasGravity")]
            public bool m_HasGravity = true;
            [JsonProperty("m_HasShadow")]
            public bool m_HasShadow = true;
            [JsonProperty("m_UseSharedMaterial")]
            public bool m_UseSharedMaterial = true;
            [JsonProperty("m_Tiling")]
            public Vector2 m_Tiling = new Vector2(1, 1);
            [JsonProperty("m_Offset")]
            public Vector2 m_Offset = new Vector2(0, 0);
            [JsonProperty("m_FlyBackOnCollision")]
            public bool m_FlyBackOnCollision = false;
            [JsonProperty("m_OnGrabSignalConnector")]
            public SignalConnector m_OnGrabSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Object);
            [JsonProperty("m_HasPhysicsSignalConnector")]
            public SignalConnector m_HasPhysicsSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);
            [JsonProperty("m_HasGravitySignalConnector")]
            public SignalConnector m_HasGravitySignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

            /// <summary>
            /// Not serialized. It is set in Awake and AfterDeserialization, and OnSerializingMethod
            /// dereferences it, so serializing earlier throws a NullReferenceException.
            /// </summary>
            [JsonIgnore]
            public GameObject m_GameObject = null;
            /// <summary>
            /// Runtime form of the type; only the string m_VisualObjectType is saved and parsed
            /// back in AfterDeserialization.
            /// </summary>
            [JsonIgnore]
            public VisualObjectTypes m_ObjectType;

            /// <summary>
            /// The main asset GUID is always added, even when empty, while the material and
            /// exposed-child materials are added only when set. Example: asset "A", no material,
            /// and two exposed children of which one has a material gives ["A", that child's GUID
            /// as a string].
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                var assetReferences = new List<string>();

                assetReferences.Add(m_AssetGuid);

                if (!string.IsNullOrEmpty(m_MaterialGuid))
                {
                    assetReferences.Add(m_MaterialGuid);
                }

                foreach (var exposedChild in m_ExposedChildren)
                {
                    if (exposedChild.MaterialGuid != Guid.Empty)
                    {
                        assetReferences.Add(exposedChild.MaterialGuid.ToString());

                    }
                }

                return assetReferences;
            }

            /// <summary>
            /// Json.NET calls this before writing. It copies the enum into the saved string and
            /// updates each exposed child from the live transforms, then may empty the legacy path
            /// list.
            /// </summary>
            [OnSerializing]
            internal void OnSerializingMethod(StreamingContext context)
            {
                m_VisualObjectType = m_ObjectType.ToString();

                foreach (var exposedChild in m_ExposedChildren)
                {
                    ExposedChildrenUtilities.UpdateExposedChild(m_GameObject.transform, exposedChild);
                }

                HandleExposedChildrenLegacyCompability();
            }

            /// <summary>
            /// The legacy index paths are cleared, and so saved as an empty list, only when
            /// ObjectIdentifierData reports that its legacy handling succeeded; otherwise they are
            /// saved unchanged.
            /// </summary>
            private void HandleExposedChildrenLegacyCompability()
            {
                if (m_ExposedChildrenIndexPaths != null)
                {
                    var objectIdentifier = m_GameObject.GetComponent<ObjectIdentifierData>();
                    if (objectIdentifier != null && objectIdentifier.HasExposedChildrenLegacyHandlingSucceeded)
                    {
                        m_ExposedChildrenIndexPaths.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// SetData replaces this instance with the deserialized one, so the default only applies
        /// when no data is set.
        /// </summary>
        private Data m_Data = new Data();

        private MeshFilter m_Filter;
        private MeshRenderer m_Renderer;
        private Collider m_Collider;
        private Rigidbody m_Rigidbody;
        /// <summary>
        /// Non-null exactly while a flight runs: IsFlyingBack, OnCollisionEnter and the grab
        /// handlers read it, and FlyBackCoroutine sets it back to null when it ends.
        /// </summary>
        private Coroutine m_FlyBackCoroutine = null;
        private bool m_TransformSaved = false;
        /// <summary>
        /// Target pose of the fly-back, filled by SetFlyBackTransform or by
        /// SetOriginalPositionAfterDeserialization; the rotation is kept as Euler angles.
        /// </summary>
        private Vector3 m_OriginalPosition = Vector3.zero;
        private Vector3 m_OriginalRotation = Vector3.zero;
        private Vector3 m_OriginalScale = Vector3.zero;
        private bool m_IsGrabbed = false;
        /// <summary>
        /// Cancel request checked by the flight loop each frame and reset to false when the
        /// coroutine finishes.
        /// </summary>
        private bool m_StopFlyBack = false;

        public string AssetGuid => m_Data.m_AssetGuid;
        public VisualObjectTypes ObjectType => m_Data.m_ObjectType;

        public MeshRenderer Renderer => m_Renderer;
        public List<int[]> ExposedChildrenIndexPaths => m_Data.m_ExposedChildrenIndexPaths;
        public List<ExposedChild> ExposedChildren => m_Data.m_ExposedChildren;
        public bool FlyBack => m_Data.m_FlyBack;
        public float FlyBackDelay => m_Data.m_FlyBackDelay;
        public float FlyBackTime => m_Data.m_FlyBackTime;
        public bool HasPhysics => m_Data.m_HasPhysics;
        public bool HasGravity => m_Data.m_HasGravity;
        public bool HasShadow => m_Data.m_HasShadow;
        public bool UseSharedMaterial => m_Data.m_UseSharedMaterial;
        public Vector2 Tiling => m_Data.m_Tiling;
        public Vector2 Offset => m_Data.m_Offset;
        public string MaterialAssetGuid => m_Data.m_MaterialGuid;
        public SignalConnector OnGrabSignalConnector => m_Data.m_OnGrabSignalConnector;
        public SignalConnector HasGravitySignalConnector => m_Data.m_HasGravitySignalConnector;
        public SignalConnector HasPhysicsSignalConnector => m_Data.m_HasPhysicsSignalConnector;
        public bool HasExposedChild => m_Data.m_ExposedChildren.Count > 0;
        public bool FlyBackOnCollision => m_Data.m_FlyBackOnCollision;
        public bool IsGrabbed => m_IsGrabbed;

        public bool IsFlyingBack => m_FlyBackCoroutine != null;

        /// <summary>
        /// Uses whatever object type m_Data holds when Awake runs: Ghost gets no collider, and only
        /// Grabbable gets a Rigidbody. AfterDeserialization repeats this after parsing the saved
        /// type.
        /// </summary>
        private void Awake()
        {
            m_Filter = AddOrGetComponent<MeshFilter>();
            m_Renderer = AddOrGetComponent<MeshRenderer>();

            if (m_Data.m_ObjectType != VisualObjectTypes.Ghost)
            {
                m_Collider = AddOrGetComponent<MeshCollider>();
            }

            if (m_Data.m_ObjectType == VisualObjectTypes.Grabbable)
            {
                m_Rigidbody = AddOrGetComponent<Rigidbody>();
            }

            m_Data.m_GameObject = gameObject;
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        /// <summary>
        /// The as cast yields null for a DataBase of another subclass, which would leave m_Data
        /// null.
        /// </summary>
        public override void SetData(DataBase data)
        {
            m_Data = data as Data;
        }

        /// <summary>
        /// Looks up the texture through its TextureFrame and returns silently if either is missing.
        /// For each material on the Renderer, the first name in textureProperty that the material
        /// has is used. Example: ["_BaseMap", "_MainTex"] on a material with only _MainTex sets
        /// _MainTex.
        /// </summary>
        public void ApplyTexture(Guid textureGuid, string[] textureProperty)
        {
            string textureGuidString = textureGuid.ToString();

            var textureFrame = GetObjectFromAssetGuid<TextureFrame>(textureGuidString);

            if (textureFrame == null)
            {
                return;
            }

            Texture2D texture = textureFrame.Texture;

            if (texture == null)
            {
                return;
            }

            Material[] materials = gameObject.GetComponent<Renderer>().materials;

            foreach (Material material in materials)
            {
                string textureName = "";
                foreach(string textureProp in textureProperty)
                {
                    if(material.HasProperty(textureProp))
                    {
                        textureName = textureProp;
                        break;
                    }
                }

                if(string.IsNullOrEmpty(textureName))
                {
                    // Reached when no listed property exists; with an empty textureProperty array,
                    // indexing [0] here throws IndexOutOfRangeException.
                    Debug.LogWarning($"Material {material.name} does not have a property for {textureProperty[0]}");
                    continue;
                }

                material.SetTexture(textureName, texture);
            }
        }


        /// <summary>
        /// The order matters: m_GameObject is set first so later saving works, and the type is
        /// parsed before the type-dependent components are added.
        /// </summary>
        public override void AfterDeserialization()
        {
            m_Data.m_GameObject = gameObject;

            m_Filter = AddOrGetComponent<MeshFilter>();
            m_Renderer = AddOrGetComponent<MeshRenderer>();

            // An empty saved type falls back to Solid; any other string that is not a
            // VisualObjectTypes name makes Enum.Parse throw.
            if(m_Data.m_VisualObjectType == "")
            {
                m_Data.m_VisualObjectType = VisualObjectTypes.Solid.ToString();
            }

            m_Data.m_ObjectType = Enum.Parse<VisualObjectTypes>(m_Data.m_VisualObjectType);

            if (m_Data.m_ObjectType != VisualObjectTypes.Ghost)
            {
                m_Collider = AddOrGetComponent<MeshCollider>();
            }

            if (m_Data.m_ObjectType == VisualObjectTypes.Grabbable)
            {
                m_Rigidbody = AddOrGetComponent<Rigidbody>();
            }

            if (!string.IsNullOrEmpty(m_Data.m_MaterialGuid))
            {
                ChangeMaterial(Guid.Parse(m_Data.m_MaterialGuid));
            }


            // LoadShallowAssets chooses between full interaction setup (grabbing, teleport, or
            // collider removal for Ghost) and only stripping the Rigidbody.
            if (LoadShallowAssets)
            {
                HandleHopperAssets();
            }
            else
            {
                HandleGarreDexAssets();
            }

            m_Data.m_OnGrabSignalConnector.Setup();

            // Unity cannot start a coroutine on an inactive object, so in that case the original
            // pose keeps its previous value until SetFlyBackTransform is called.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(SetOriginalPositionAfterDeserialization());
            }

            m_Data.m_HasPhysicsSignalConnector.Setup();
            // Removing before adding keeps exactly one handler when AfterDeserialization runs more
            // than once on the same data.
            m_Data.m_HasPhysicsSignalConnector.IncomingBoolActions -= SetPhysicsFromSignal;
            m_Data.m_HasPhysicsSignalConnector.IncomingBoolActions += SetPhysicsFromSignal;

            m_Data.m_HasGravitySignalConnector.Setup();
            m_Data.m_HasGravitySignalConnector.IncomingBoolActions -= SetGravityFromSignal;
            m_Data.m_HasGravitySignalConnector.IncomingBoolActions += SetGravityFromSignal;

            ExposedChildrenUtilities.InitializeExposedChildren(m_Data.m_ExposedChildren, transform);

            // Called last so shadow mode and material reach every renderer, including the exposed
            // children initialized just above; both store the value they already had.
            SetHasShadow(m_Data.m_HasShadow);
            SetUseSharedMaterial(m_Data.m_UseSharedMaterial);
        }

        /// <summary>
        /// Replaces the exposed child list wholesale and binds the new entries to this transform.
        /// </summary>
        public void HandleExposedChildrenLegacyCompability(List<ExposedChild> exposedChildren)
        {
            m_Data.m_ExposedChildren = exposedChildren;
            ExposedChildrenUtilities.InitializeExposedChildren(m_Data.m_ExposedChildren, transform);
        }

        /// <summary>
        /// Works on full paths whose first element is the root index 0, as produced by
        /// GetExposedChildrenIndexPaths. Example: children [2] and [2,1] give old paths [0,2] and
        /// [0,2,1]; a new list [[0,2],[0,4]] removes [2,1] and adds [0,4]. An exception shows a
        /// popup, and changes made before it are kept.
        /// </summary>
        public void SetExposedChildrenIndexPaths(List<int[]> indexPaths)
        {
            try
            {
                var oldIndexPaths = GetExposedChildrenIndexPaths();
                var removedPaths = oldIndexPaths
                    .Where(removedPath => !indexPaths.Any(oldPath => oldPath.SequenceEqual(removedPath)))
                    .ToList();

                // Sorted by length in descending order so deeper paths are removed before their
                // ancestors.
                removedPaths.Sort((a, b) => b.Length.CompareTo(a.Length));

                foreach (var path in removedPaths)
                {
                    // Strips the root 0 to match ExposedChild.IndexPath, which is stored without
                    // it.
                    var indexPathWithoutFirst = path.Skip(1).ToArray();

                    var exposedChild = m_Data.m_ExposedChildren.FirstOrDefault(child => child.IndexPath.SequenceEqual(indexPathWithoutFirst));
                    if (exposedChild != null)
                    {
                        ExposedChildrenUtilities.RemoveExposedChild(ReferenceProvider, exposedChild);
                    }
                }

                var newExposedPaths = indexPaths
                    .Where(newPath => !oldIndexPaths.Any(oldPath => oldPath.SequenceEqual(newPath)))
                    .ToList();

                foreach (var path in newExposedPaths)
                {
                    // New paths are passed on with their leading 0 still in place.
                    ExposedChildrenUtilities.AddExposedChildPath(transform, m_Data.m_ExposedChildren, path.ToList());
                }
            }
            catch (Exception e)
            {
                ReferenceProvider.PopupSystem.ShowErrorPopup("Couldn't change exposed object parts. " + e.Message);
            }
        }

        /// <summary>
        /// Builds fresh arrays with a 0 in front of each child's path; for example [3,1] becomes
        /// [0,3,1]. Editing the result does not change the children.
        /// </summary>
        public List<int[]> GetExposedChildrenIndexPaths()
        {
            var indexPaths = new List<int[]>();

            foreach (var exposedChild in m_Data.m_ExposedChildren)
            {
                var oldPath = exposedChild.IndexPath.ToArray();
                var newPath = new int[oldPath.Length + 1];
                newPath[0] = 0;
                Array.Copy(oldPath, 0, newPath, 1, oldPath.Length);

                indexPaths.Add(newPath);
            }

            return indexPaths;
        }

        public void SetGuid(Guid guid)
        {
            m_Data.m_AssetGuid = guid.ToString();
        }

        /// <summary>
        /// Takes world position, world Euler angles and local scale from the given transform.
        /// </summary>
        public void SetFlyBackTransform(Transform flyBackTransform)
        {
            m_OriginalPosition = flyBackTransform.position;
            m_OriginalRotation = flyBackTransform.eulerAngles;
            m_OriginalScale = flyBackTransform.localScale;
        }

        public void SetFlyBack(bool flyback)
        {
            m_Data.m_FlyBack = flyback;
        }

        public void SetFlyBackOnCollision(bool value)
        {
            m_Data.m_FlyBackOnCollision = value;
        }

        public void SetPhysics(bool value)
        {
            m_Data.m_HasPhysics = value;
        }

        public void SetGravity(bool value)
        {
            m_Data.m_HasGravity = value;
        }

        /// <summary>
        /// The flag is stored even when there is no renderer yet. Renderers under nested
        /// VisualObjectData children are skipped by GetAllRenderersRecursive.
        /// </summary>
        public void SetHasShadow(bool value)
        {
            m_Data.m_HasShadow = value;

            if (m_Renderer == null)
            {
                return;
            }

            foreach (var renderer in GetAllRenderersRecursive())
            {
                renderer.shadowCastingMode = value ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }

        /// <summary>
        /// Shared mode applies the material asset itself; otherwise a new copy with this object's
        /// tiling and offset is made. If either result is null, the hierarchy's materials are left
        /// as they are.
        /// </summary>
        public void SetUseSharedMaterial(bool value)
        {
            m_Data.m_UseSharedMaterial = value;
            var material = m_Data.m_UseSharedMaterial ? GetObjectFromAssetGuid<Material>(m_Data.m_MaterialGuid) : CreateMaterial();

            if (material != null)
            {
                MaterialHelper.ApplyMaterialRecursively(material, gameObject);
            }
        }

        /// <summary>
        /// Ignored entirely, and not even stored, while the shared material is in use. Each call
        /// creates and applies a new Material copy.
        /// </summary>
        public void SetTiling(Vector2 tiling)
        {
            if (m_Data.m_UseSharedMaterial)
                return;

            m_Data.m_Tiling = tiling;
            MaterialHelper.ApplyMaterialRecursively(CreateMaterial(), gameObject);
        }

        /// <summary>
        /// Clones the material asset and then overrides only the main texture offset and scale;
        /// returns null when the GUID does not resolve.
        /// </summary>
        private Material CreateMaterial()
        {
            var material = GetObjectFromAssetGuid<Material>(m_Data.m_MaterialGuid);

            if (material == null)
            {
                return null;
            }

            Material newMaterial = new Material(material);
            newMaterial.CopyPropertiesFromMaterial(material);
            newMaterial.mainTextureOffset = m_Data.m_Offset;
            newMaterial.mainTextureScale = m_Data.m_Tiling;

            return newMaterial;
        }

        public void SetOffset(Vector2 offset)
        {
            if (m_Data.m_UseSharedMaterial)
                return;

            m_Data.m_Offset = offset;
            MaterialHelper.ApplyMaterialRecursively(CreateMaterial(), gameObject);
        }

        /// <summary>
        /// Only requests a stop. The coroutine sees the flag at its next loop check, skips the
        /// final snap, and still restores colliders and Rigidbody state.
        /// </summary>
        public void StopFlyBackCoroutine()
        {
            if (m_FlyBackCoroutine != null)
            {
                m_StopFlyBack = true;
            }
        }

        /// <summary>
        /// Only changes the stored type. Colliders, the Rigidbody and interactables are not added
        /// or removed here, and the new type is written out at the next save.
        /// </summary>
        public void ChangeObjectType(VisualObjectTypes objectType)
        {
            m_Data.m_ObjectType = objectType;
        }

        public void ToggleFlyBack(bool toggle)
        {
            m_Data.m_FlyBack = toggle;
        }

        public void ChangeFlyBackDelay(float delay)
        {
            m_Data.m_FlyBackDelay = delay;
        }

        public void ChangeFlyBackTime(float time)
        {
            m_Data.m_FlyBackTime = time;
        }

        /// <summary>
        /// Returns true only for an empty GUID, which clears the stored GUID without touching the
        /// current renderer materials. Otherwise it stores the GUID, reapplies through
        /// SetUseSharedMaterial and returns false.
        /// </summary>
        public bool ChangeMaterial(Guid materialGuid)
        {
            bool reRender = false;
            if (materialGuid == Guid.Empty)
            {
                m_Data.m_MaterialGuid = "";
                reRender = true;
                return reRender;
            }

            m_Data.m_MaterialGuid = materialGuid.ToString();
            SetUseSharedMaterial(m_Data.m_UseSharedMaterial);

            return reRender;
        }

        /// <summary>
        /// Depends on m_Rigidbody, which is assigned only for Grabbable objects; a signal on
        /// another type throws a NullReferenceException.
        /// </summary>
        private void SetPhysicsFromSignal(bool oldValue, bool newValue)
        {
            SetPhysics(newValue);
            m_Rigidbody.isKinematic = !newValue;
        }

        private void SetGravityFromSignal(bool oldValue, bool newValue)
        {
            SetGravity(newValue);
            m_Rigidbody.useGravity = newValue;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the Rigidbody still exists for the rest
        /// of this one.
        /// </summary>
        private void HandleGarreDexAssets()
        {
            if (TryGetComponent(out Rigidbody rb))
            {
                Destroy(rb);
            }
        }

        /// <summary>
        /// Configures per type: Ghost loses its Rigidbody and every collider in the hierarchy,
        /// Grabbable gets physics and a grab interactable, and SolidAndTeleport becomes a teleport
        /// area. Other types get nothing extra.
        /// </summary>
        private void HandleHopperAssets()
        {
            if (m_Data.m_ObjectType == VisualObjectTypes.Ghost)
            {
                if (TryGetComponent(out Rigidbody rb))
                {
                    Destroy(rb);
                }
                foreach (var c in gameObject.GetComponentsInChildren<Collider>())
                {
                    Destroy(c);
                }
            }
            else if (m_Data.m_ObjectType == VisualObjectTypes.Grabbable)
            {
                m_Rigidbody = AddOrGetComponent<Rigidbody>();

                m_Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                // The interaction flags come from the saved data; OnSelectExited reapplies the
                // same values after each release.
                m_Rigidbody.isKinematic = !m_Data.m_HasPhysics;
                m_Rigidbody.useGravity = m_Data.m_HasGravity;

                var meshColliders = gameObject.GetComponentsInChildren<MeshCollider>();

                // From testing purposes colliders on grabbables must be convex to not behave in an unrealistic way.
                foreach (var meshCollider in meshColliders)
                {
                    if (meshCollider.sharedMesh != null)
                    {
                        meshCollider.convex = true;
                    }
                }

                var interactable = AddOrGetComponent<XRGrabInteractable>();
                // The mask has bits 28 and 0 set, which is 268435457.
                interactable.interactionLayers = (1 << 28) | (1 << 0);
                interactable.useDynamicAttach = true;
                interactable.matchAttachPosition = true;
                interactable.matchAttachRotation = true;
                interactable.snapToColliderVolume = true;
                interactable.reinitializeDynamicAttachEverySingleGrab = true;

                // Listeners are removed before being added, so running this again on the same
                // interactable keeps a single handler.
                interactable.selectEntered.RemoveListener(OnSelectEnteredEvent);
                interactable.selectEntered.AddListener(OnSelectEnteredEvent);
                interactable.selectExited.RemoveListener(OnSelectExitedEvent);
                interactable.selectExited.AddListener(OnSelectExitedEvent);
            }
            else if (m_Data.m_ObjectType == VisualObjectTypes.SolidAndTeleport)
            {
                var interactable = AddOrGetComponent<TeleportationArea>();
                // Uses the first TeleportationProvider in the scene, or null if there is none.
                interactable.teleportationProvider = FindFirstObjectByType<TeleportationProvider>();
                // Bit 31 of an int is its sign bit, so the mask value is int.MinValue. Index 31 is
                // also applied as the physics layer of the whole hierarchy.
                interactable.interactionLayers = 1 << 31;
                SetLayerRecursively(gameObject, 31);
                interactable.matchDirectionalInput = true;
            }
        }

        private void OnSelectEnteredEvent(SelectEnterEventArgs evt) => OnSelectEntered();

        private void OnSelectExitedEvent(SelectExitEventArgs evt) => OnSelectExited();

        /// <summary>
        /// Public so grab state can be driven without the XR event. It cancels any running flight,
        /// publishes this object's identifier data through the grab signal, and then marks the
        /// object as held.
        /// </summary>
        public void OnSelectEntered()
        {
            HandleFlyBackOnSelectEntered();

            var objectIdentifier = gameObject.GetComponent<ObjectIdentifierData>();
            if (objectIdentifier != null)
            {
                m_Data.m_OnGrabSignalConnector.SetObject(ObjectManager.Instance.GetObjectIdentifierData(objectIdentifier.Guid));
            }

            m_IsGrabbed = true;
        }

        /// <summary>
        /// Starts a fly-back if enabled, clears the grab signal and restores kinematic and gravity
        /// from the stored flags before marking the object as released.
        /// </summary>
        public void OnSelectExited()
        {
            HandleFlyBackOnSelectExited();

            if (gameObject.GetComponent<ObjectIdentifierData>() != null)
            {
                m_Data.m_OnGrabSignalConnector.SetObject(null);
            }

            if (m_Rigidbody != null)
            {
                m_Rigidbody.isKinematic = !m_Data.m_HasPhysics;
                m_Rigidbody.useGravity = m_Data.m_HasGravity;
            }

            m_IsGrabbed = false;
        }

        /// <summary>
        /// Starts a flight only when all of these hold: fly-back on collision and fly-back are both
        /// enabled, no flight is running, the other object is not a trigger zone and not a
        /// non-grabbable visual object, and this object is not held. A collision with something
        /// that has no VisualObjectData passes the visual-object check.
        /// </summary>
        public void OnCollisionEnter(Collision collision)
        {
            if (!m_Data.m_FlyBackOnCollision)
            {
                return;
            }

            if (!m_Data.m_FlyBack || m_FlyBackCoroutine != null)
            {
                return;
            }

            // Ignore trigger zone objects
            if (collision.transform.GetComponent<TriggerZoneData>() != null)
            {
                return;
            }

            // Ignore collisions with visual objects that are not grabbable.
            var parentVisualObject = collision.transform.GetComponentInParent<VisualObjectData>();
            if (parentVisualObject != null && parentVisualObject.ObjectType != VisualObjectTypes.Grabbable)
            {
                return;
            }

            // Only fly back if not held.
            if (m_IsGrabbed)
            {
                return;
            }

            m_FlyBackCoroutine = StartCoroutine(FlyBackCoroutine());
        }

        /// <summary>
        /// Recursive layer assignment over a Transform tree, equivalent to SetLayerRecursively.
        /// </summary>
        private void SetLayerWithChildren(Transform root, int layer)
        {
            root.gameObject.layer = layer;

            foreach (Transform child in root)
            {
                SetLayerWithChildren(child, layer);
            }
        }

        /// <summary>
        /// Includes the root's own renderer but stops descending at children that carry their own
        /// VisualObjectData, so nested visual objects keep their own settings.
        /// </summary>
        private List<Renderer> GetAllRenderersRecursive(Transform root = null)
        {
            if (root == null)
            {
                root = transform;
            }

            var renderers = new List<Renderer>();

            var rendererComponent = root.GetComponent<Renderer>();

            if (rendererComponent != null)
            {
                renderers.Add(rendererComponent);
            }

            foreach (Transform child in root)
            {
                if (child.GetComponent<VisualObjectData>() != null)
                    continue;

                renderers.AddRange(GetAllRenderersRecursive(child));
            }

            return renderers;
        }

        private void HandleFlyBackOnSelectEntered()
        {
            if (m_FlyBackCoroutine == null)
                return;

            m_StopFlyBack = true;
        }

        /// <summary>
        /// A new flight replaces any running one; the stop flag is cleared so a request aimed at
        /// the old flight does not cancel the new one.
        /// </summary>
        private void HandleFlyBackOnSelectExited()
        {
            if (!m_Data.m_FlyBack)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // A previous flight is stopped before the new one replaces the stored coroutine handle.
            if (m_FlyBackCoroutine != null)
            {
                StopCoroutine(m_FlyBackCoroutine);
                m_StopFlyBack = false;
            }
            m_FlyBackCoroutine = StartCoroutine(FlyBackCoroutine());
        }

        /// <summary>
        /// Passing false leaves out colliders on inactive objects, and disabled colliders are
        /// filtered too, so only colliders that were actually working are later turned back on.
        /// </summary>
        private HashSet<Collider> GetAllActiveEnabledCollidersInChildren()
        {
            HashSet<Collider> colliders = new HashSet<Collider>();

            var gameObjectColliders = gameObject.GetComponentsInChildren<Collider>(false);

            foreach (var c in gameObjectColliders)
            {
                if (c.enabled)
                {
                    colliders.Add(c);
                }
            }

            return colliders;
        }

        /// <summary>
        /// Phases: wait FlyBackDelay, disable colliders and make the Rigidbody kinematic, move
        /// linearly toward the original pose, snap exactly onto it, then restore the saved state.
        /// It assumes m_Rigidbody is assigned.
        /// </summary>
        private IEnumerator FlyBackCoroutine()
        {
            // Don't fly back if it's not desired. This is necessary to make changes take effect while coroutine is running.
            if (!m_Data.m_FlyBack)
            {
                m_FlyBackCoroutine = null;
                yield break;
            }

            float flyBackTimer = 0;


            // With a delay of 0 no frame is waited, and flight starts in the same frame.
            while (flyBackTimer < m_Data.m_FlyBackDelay)
            {
                flyBackTimer += Time.deltaTime;

                yield return null;
            }

            // Don't fly back if it's not desired. This is necessary to make changes take effect while coroutine is running.
            if (!m_Data.m_FlyBack)
            {
                m_FlyBackCoroutine = null;
                yield break;
            }

            // Only the set captured here is re-enabled afterwards, so colliders that were already
            // disabled stay disabled.
            var colliders = GetAllActiveEnabledCollidersInChildren();

            if (colliders?.Count > 0)
            {
                foreach (var c in colliders)
                {
                    c.enabled = false;
                }
            }

            var isKinematicStateBeforeFlyBack = m_Rigidbody.isKinematic;
            var detectCollisionStateBeforeFlyBack = m_Rigidbody.detectCollisions;

            m_Rigidbody.isKinematic = true;
            m_Rigidbody.detectCollisions = false;

            flyBackTimer = 0;

            // The offset is captured once and a fraction is subtracted each frame, giving linear
            // motion. Example: offset (2,0,0) and FlyBackTime 0.5 s at 0.1 s frames moves 0.4
            // units per frame over five frames.
            var flyDirection = transform.position - m_OriginalPosition;
            var rotateDirection = transform.eulerAngles - m_OriginalRotation;

            // With FlyBackTime 0 this loop never runs and the snap loop below places the object.
            while (flyBackTimer < m_Data.m_FlyBackTime && !m_StopFlyBack)
            {
                flyBackTimer += Time.deltaTime;

                if (ApproximatelyEqual(transform.position, m_OriginalPosition)
                    && ApproximatelyEqualAngles(transform.eulerAngles, m_OriginalRotation))
                {
                    break;
                }

                if (flyBackTimer >= m_Data.m_FlyBackTime)
                {
                    // to avoid overshooting, always set to original position and rotation if time is up.
                    transform.position = m_OriginalPosition;
                    transform.eulerAngles = m_OriginalRotation;
                }
                else
                {
                    float factor = Time.deltaTime / m_Data.m_FlyBackTime;

                    var flyBackDeltaPosition = flyDirection * factor;
                    var flyBackDeltaRotation = rotateDirection * factor;

                    transform.position -= flyBackDeltaPosition;
                    transform.eulerAngles -= flyBackDeltaRotation;
                }

                yield return null;
            }

            // Ensure that object lands at exact position to prevent unwanted behaviour.
            if (!m_StopFlyBack)
            {
                while (!ApproximatelyEqual(transform.position, m_OriginalPosition) || !ApproximatelyEqualAngles(transform.eulerAngles, m_OriginalRotation))
                {
                    transform.position = m_OriginalPosition;
                    transform.eulerAngles = m_OriginalRotation;

                    yield return null;
                }
            }

            if (colliders?.Count > 0)
            {
                foreach (var c in colliders)
                {
                    c.enabled = true;
                }
            }

            // Velocities are zeroed before the kinematic state is restored, so the object does not
            // resume motion from before the flight.
            m_Rigidbody.angularVelocity = Vector3.zero;
            m_Rigidbody.linearVelocity = Vector3.zero;

            m_Rigidbody.isKinematic = isKinematicStateBeforeFlyBack;
            m_Rigidbody.detectCollisions = detectCollisionStateBeforeFlyBack;

            m_FlyBackCoroutine = null;
            m_StopFlyBack = false;
        }

        /// <summary>
        /// Polls once per frame until a TransformData component appears, then copies its pose as
        /// the fly-back target.
        /// </summary>
        private IEnumerator SetOriginalPositionAfterDeserialization()
        {
            while (gameObject.GetComponent<TransformData>() == null)
            {
                yield return null;
            }

            TransformData transformData = gameObject.GetComponent<TransformData>();

            m_OriginalPosition = transformData.WorldPosition;
            m_OriginalRotation = transformData.Rotation;
            m_OriginalScale = transformData.Scale;
        }

        public static void SetLayerRecursively(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;

            foreach (Transform child in gameObject.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }

        private bool ApproximatelyEqual(Vector3 a, Vector3 b, float tolerance = 0.001f)
        {
            // Positions count as equal within 0.001 world units.
            return Vector3.Distance(a, b) < tolerance;
        }

        private bool ApproximatelyEqualAngles(Vector3 a, Vector3 b, float tolerance = 0.1f)
        {
            // DeltaAngle wraps around 360, so 359.95 and 0 differ by 0.05 and count as equal
            // within the 0.1 degree tolerance.
            return Mathf.Abs(Mathf.DeltaAngle(a.x, b.x)) < tolerance
                && Mathf.Abs(Mathf.DeltaAngle(a.y, b.y)) < tolerance
                && Mathf.Abs(Mathf.DeltaAngle(a.z, b.z)) < tolerance;
        }

        /// <summary>
        /// Rebuilds the object: a new GameObject with the same name and parent receives copies of
        /// the four data components. Children whose saved parent GUID matches this object are moved
        /// to it, and the old object is destroyed.
        /// </summary>
        protected override void Refresh(Asset asset)
        {
            var gameObject = new GameObject(base.gameObject.name);

            gameObject.transform.parent = base.transform.parent;

            var identifierData = GetComponent<ObjectIdentifierData>();
            identifierData.Copy<ObjectIdentifierData>(gameObject);

            var visibilityData = GetComponent<VisibilityData>();
            visibilityData.Copy<VisibilityData>(gameObject);

            var transformData = GetComponent<TransformData>();
            transformData.Copy<TransformData>(gameObject);

            var visualObjectData = GetComponent<VisualObjectData>();
            visualObjectData.Copy<VisualObjectData>(gameObject);

            // The children are copied into a list first because reparenting changes the
            // transform's child collection while it is being enumerated.
            foreach (Transform child in transform.Cast<Transform>().ToList())
            {
                var childIdentifierData = child.GetComponent<ObjectIdentifierData>();
                if (childIdentifierData != null)
                {
                    var childParentString = childIdentifierData.GetParentGuidAsString();
                    if (childParentString == identifierData.GuidString)
                    {
                        childIdentifierData.transform.parent = gameObject.transform;
                    }
                }
            }

            Destroy(base.gameObject);
        }
    }
}
