/*
 * Implements a snap field: a trigger zone that accepts a matching object, moves it onto the field
 * and freezes its rigidbody, and shows a hologram preview of what belongs there. OnTriggerEnter
 * tests the entering object with IsSnappingValid, releases any grab, places and freezes the object
 * and hides the preview; OnTriggerExit reverses this for the same object only. All settings live
 * in one serialized SnapData, and each snap holds the current occupant in m_OccupyingObject, so
 * the field takes one object at a time. The preview is built asynchronously by GenerateHologram
 * through the CreateVisual coroutine and is rebuilt by RecreateVisual when the type or target
 * changes. When enabled or disabled, the field starts or stops highlighting on itself and, for
 * Object fields, on the target object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GLTFast;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Misc;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace GarreDex.Core.Components
{
    public class SnapFieldData : TriggerZoneData
    {
        /// <summary>
        /// Selects the acceptance test and the preview source: Zone checks tags only and previews
        /// with CreateCube, Asset requires the same asset GUID plus the tag check and previews a
        /// spawned asset, and Object requires one exact object GUID and previews a clone of that
        /// object.
        /// </summary>
        [System.Serializable]
        public enum SnapFieldTypes
        {
            Zone,
            Asset,
            Object
        }
        /// <summary>
        /// Tag rule used by Zone and Asset fields; All accepts any object, and the other three pass
        /// the field's tags first and the object's tags second to TagsUtility, so the argument
        /// order matters for the asymmetric TagsContainedIn.
        /// </summary>
        [System.Serializable]
        public enum SnapBehaviors
        {
            All,
            TagsEqual,
            TagsAny,
            TagsContainedIn
        }

        /// <summary>
        /// The serialized state of the field, read and written through the properties and Change
        /// methods below.
        /// </summary>
        public class SnapData : TriggerZoneData.Data
        {		
            [JsonProperty("SnapFieldType")] public SnapFieldTypes m_SnapFieldType;
            [JsonProperty("Tags")] public HashSet<string> m_Tags = new HashSet<string>();
            [JsonProperty("SnapBehavior")] public SnapBehaviors m_SnapBehavior;
            /// <summary>
            /// Orange zone color with alpha 0.35.
            /// </summary>
            [JsonProperty("ZoneColor")] public Color m_ZoneColor = new Color(1,0.5f,0, 0.35f);
            [JsonProperty("AssetGuid")]    public string m_AssetGuid = "";
            [JsonProperty("ObjectGuid")]   public string m_ObjectGuid = "";
            [JsonProperty("ShowHologram")] public bool   m_ShowHologram = true;
            [JsonProperty("DisableSnapFieldAfterInsertion")] public bool   m_DisableSnapFieldAfterInsertion = true;
            [JsonProperty("UseHighlighting")]              public bool    m_UseHighlighting;
            [JsonProperty("TargetIconAssetGuid")]          public string  m_TargetIconAssetGuid = "4b0ad7c2-25bd-44f9-a669-428b77aa17a4";
            [JsonProperty("TargetIconColor")]              public Color   m_TargetIconColor = Color.white;
            [JsonProperty("GrabIconAssetGuid")]            public string  m_GrabIconAssetGuid = "09feb75d-6b22-49c2-8f3f-e141cb4aa640";
            [JsonProperty("GrabIconColor")]                public Color   m_GrabIconColor = Color.white;
            [JsonProperty("DeactivateGrabbingAfterSnap")]  public bool    m_DeactivateGrabbingAfterSnap;

            /// <summary>
            /// Returns null whenever highlighting is off, even if an asset GUID is set. With
            /// highlighting on and an empty m_AssetGuid, the list holds just the two icon GUIDs;
            /// with a GUID set, it holds three.
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                if (!m_UseHighlighting) return null;
                
                List<string> guids = new List<string>()
                {
                    m_TargetIconAssetGuid,
                    m_GrabIconAssetGuid,
                };
                
                if (!string.IsNullOrEmpty(m_AssetGuid)) guids.Add(m_AssetGuid);
                
                return guids;
            }
        }


        /// <summary>
        /// SetData replaces this whole object, so every property reads the latest data instead of a
        /// cached copy.
        /// </summary>
        private SnapData m_SnapData = new SnapData();
        public SnapFieldTypes SnapFieldType => m_SnapData.m_SnapFieldType;
        public SnapBehaviors SnapBehavior => m_SnapData.m_SnapBehavior;
        public HashSet<string> Tags => m_SnapData.m_Tags;
        public override Color Color => m_SnapData.m_ZoneColor;
        public string AssetGuid => m_SnapData.m_AssetGuid;
        public string ObjectGuid => m_SnapData.m_ObjectGuid;
        public bool ShowHologram => m_SnapData.m_ShowHologram;
        /// <summary>
        /// AddMeshToClonedObject reads HasRenderer, so a hologram cloned with ShowHologram off gets
        /// colliders but no MeshRenderer.
        /// </summary>
        protected override bool HasRenderer => m_SnapData.m_ShowHologram;
        public bool DisableSnapFieldAfterInsertion => m_SnapData.m_DisableSnapFieldAfterInsertion;
        public bool    UseHighlighting              => m_SnapData.m_UseHighlighting;
        public string  TargetIconAssetGuid          => m_SnapData.m_TargetIconAssetGuid;
        public Color   TargetIconColor              => m_SnapData.m_TargetIconColor;
        public string  GrabIconAssetGuid            => m_SnapData.m_GrabIconAssetGuid;
        public Color   GrabIconColor                => m_SnapData.m_GrabIconColor;
        public bool    DeactivateGrabbingAfterSnap  => m_SnapData.m_DeactivateGrabbingAfterSnap;


        protected override Data MainData => m_SnapData;
        public override DataBase GetData() => m_SnapData;
        /// <summary>
        /// The `as` cast stores null when data is not a SnapData.
        /// </summary>
        public override void SetData(DataBase data) => m_SnapData = data as SnapData;
        /// <summary>
        /// The preview source depends on the type, so the visual is destroyed and rebuilt.
        /// </summary>
        public void ChangeSnapFieldType(SnapFieldTypes   type) { m_SnapData.m_SnapFieldType = type; RecreateVisual(); }
        public void ChangeSnapBehavior(SnapBehaviors behavior) { m_SnapData.m_SnapBehavior = behavior; }
        public void ChangeZoneColor(Color color) { m_SnapData.m_ZoneColor = color; SetColor(m_Visual); }
        /// <summary>
        /// Guid.Empty only removes the current preview and builds no new one; any other GUID
        /// rebuilds it from the new target.
        /// </summary>
        public void ChangeAssetGuid(Guid guid)   { m_SnapData.m_AssetGuid = guid.ToString(); RecreateVisual(guid == Guid.Empty); }
        public void ChangeObjectGuid(Guid guid)  { m_SnapData.m_ObjectGuid = guid.ToString(); RecreateVisual(guid == Guid.Empty); }
        /// <summary>
        /// Changing these flags does not rebuild the visual or restart highlighting; they take
        /// effect the next time the code reads them.
        /// </summary>
        public void ChangeShowHologram(bool show) { m_SnapData.m_ShowHologram = show; }
        public void ChangeDisableSnapFieldAfterInsertion(bool disable) { m_SnapData.m_DisableSnapFieldAfterInsertion = disable; }
        public void ChangeUseHighlighting(bool use) { m_SnapData.m_UseHighlighting = use; }
        public void ChangeTargetIconAssetGuid(Guid guid)  { m_SnapData.m_TargetIconAssetGuid = guid.ToString(); }
        public void ChangeTargetIconColor(Color color) { m_SnapData.m_TargetIconColor = color; }
        public void ChangeGrabIconAssetGuid(Guid guid)  { m_SnapData.m_GrabIconAssetGuid = guid.ToString(); }
        public void ChangeGrabIconColor(Color color) { m_SnapData.m_GrabIconColor = color; }
        public void ChangeDeactivateGrabbingAfterSnap(bool deactivate) { m_SnapData.m_DeactivateGrabbingAfterSnap = deactivate; }
        

        
        /// <summary>
        /// Highlighting starts each time the component is enabled, not only once.
        /// </summary>
        private void OnEnable() => HandleStartHighlighting();

        /// <summary>
        /// Uses the same ShowHologram and UseHighlighting gate as HandleStartHighlighting, so it
        /// stops only highlighting that could have been started. The null-conditional on
        /// ObjectManager.Instance allows the manager to be absent at this point.
        /// </summary>
        private void OnDisable()
        {
            if (!m_SnapData.m_ShowHologram || !m_SnapData.m_UseHighlighting) return;
            
            HopperReference.HopperHighlightingSystem.StopHighlighting(transform);
            
            if (SnapFieldType == SnapFieldTypes.Object)
            {
                ObjectIdentifierData objectIdentifierData = ObjectManager.Instance?.GetObjectIdentifierData(m_SnapData.m_ObjectGuid);
                if (objectIdentifierData != null)
                {
                    HopperReference.HopperHighlightingSystem.StopHighlighting(objectIdentifierData.transform);
                }
            }
        }


        /// <summary>
        /// Non-null while an object is snapped; any further trigger entries are ignored until
        /// OnTriggerExit clears it.
        /// </summary>
        private OccupyingObject m_OccupyingObject;
        /// <summary>
        /// Kept so that a new snap stops the previous suppression window before starting a fresh
        /// one.
        /// </summary>
        private Coroutine m_AvoidExitDirectlyAfterSnapCoroutine;
        /// <summary>
        /// Validates the object, then releases grabs, places and freezes it, notifies listeners,
        /// updates fly-back, hides the preview, opens the exit-suppression window and optionally
        /// hides the field. The early returns leave everything unchanged.
        /// </summary>
        protected override void OnTriggerEnter(Collider other)
        {
            if (!enabled)
                return;
            
            ObjectIdentifierData objectData = other.GetComponentInParent<ObjectIdentifierData>();
            if (objectData == null)
                return;
			
            // Colliders on an exposed child count as the parent object, so validation and
            // positioning act on the parent.
            if (objectData.IsExposedChild)
            {
                objectData = ObjectManager.Instance.GetObjectIdentifierData(objectData.GetParentGuidAsString());
            }

            Rigidbody rigidbody = other.GetComponentInParent<Rigidbody>();
            if (rigidbody == null)
                return;
            
            // Checked after the rigidbody lookup; an occupied field ignores everything else
            // entering it.
            if (m_OccupyingObject != null)
                return;

            if (!IsSnappingValid(objectData))
                return;
            
            m_OccupyingObject = new OccupyingObject();
            m_OccupyingObject.ObjectData = objectData;
            // Recorded so RestoreStateFromBeforeSnap can put back the kinematic state the object
            // had before it was frozen.
            m_OccupyingObject.RigidbodyKinematicStateBeforeSnap = rigidbody.isKinematic;
            
            // Ends XR and mouse grabs before the object is moved and frozen.
            ReleaseGrabbableOnSnap(other);
            
            // The object takes the field's position and rotation, and then ChangeCenterPosition is
            // called with the field's Center. Its center, rather than its pivot, is therefore what
            // gets aligned.
            var centerPosition = gameObject.GetComponent<TransformData>().Center;
            var objectTransformData = objectData.gameObject.GetComponent<TransformData>();
            objectTransformData.transform.position = transform.position;
            objectTransformData.transform.rotation = transform.rotation;
            objectTransformData.ChangeCenterPosition(centerPosition);
            
            // Zero velocities and the kinematic flag keep the object in place on the field;
            // gravity is not recorded and is restored from HasGravity on exit.
            rigidbody.useGravity = false;
            rigidbody.linearVelocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.isKinematic = true;
            
            m_OnTriggerEnterAction?.Invoke();
            MainData.m_ObjectSignalConnector.SetObject(objectData);
            
            // Points the object's fly-back target at this field and cancels any fly-back in
            // progress. Turning off fly-back on collision keeps the object from leaving after it
            // snaps.
            VisualObjectData visualObjectData = other.GetComponentInParent<VisualObjectData>();
            visualObjectData?.SetFlyBackTransform(transform);
            visualObjectData?.StopFlyBackCoroutine();
            visualObjectData?.SetFlyBackOnCollision(false);
            
            // ShowVisualRenderers does nothing when no preview m_Visual exists yet.
            ShowVisualRenderers(false);
            if (m_AvoidExitDirectlyAfterSnapCoroutine != null)
            {
                StopCoroutine(m_AvoidExitDirectlyAfterSnapCoroutine);
            }
            // StartCoroutine cannot run on an inactive GameObject, hence the check; in that case
            // m_AvoidExit is not set for this snap.
            if (gameObject.activeInHierarchy)
            {
                m_AvoidExitDirectlyAfterSnapCoroutine = StartCoroutine(AvoidExitDirectlyAfterSnap());
            }
            // Hides the whole field through VisibilityData, when present, once something is
            // inserted.
            if (m_SnapData.m_DisableSnapFieldAfterInsertion)
            {
                gameObject.GetComponent<VisibilityData>()?.ChangeVisibility(false);
            }
        }
        

        /// <summary>
        /// True for three frames after a snap. Exits seen then are ignored, so moving the object
        /// into place cannot unsnap it at once.
        /// </summary>
        private bool m_AvoidExit;
        /// <summary>
        /// Only the current occupant can release the field. Unlike entry, a collider on an exposed
        /// child is ignored here rather than resolved to its parent, so only the parent's own
        /// colliders count for the exit.
        /// </summary>
        protected override void OnTriggerExit(Collider other)
        {
            if (!enabled)
                return;
            
            if (m_AvoidExit)
                return;

            ObjectIdentifierData objectData = other.GetComponentInParent<ObjectIdentifierData>();
            if (objectData == null)
                return;

            if (objectData.IsExposedChild)
                return;

            if (m_OccupyingObject == null || m_OccupyingObject.ObjectData == null)
                return;

            if (objectData != m_OccupyingObject.ObjectData)
                return;

            // Rigidbody state is restored first, then the occupant is cleared, and then the
            // preview is shown again, in that order.
            RestoreStateFromBeforeSnap(other);
            
            m_OccupyingObject = null;
            
            ShowVisualRenderers(true);
        }


        /// <summary>
        /// Waits one frame, then polls the async task each frame so the coroutine resumes on the
        /// main thread. Because the task has completed, Result does not block. The visual can be
        /// null, for example for an unparsable asset GUID, and it is still passed to SetColor and
        /// setVisual.
        /// </summary>
        protected override IEnumerator CreateVisual(Action<GameObject> setVisual)
        {
            yield return null;
            var generateHologramTask = GenerateHologram();
            yield return new WaitUntil(()=>generateHologramTask.IsCompleted == true);

            var visual = generateHologramTask.Result;
            SetColor(visual);
            setVisual?.Invoke(visual);
        }


        /// <summary>
        /// Highlights the field with the target icon. For Object fields, the target object is also
        /// highlighted with the grab icon; if ObjectManager does not yet know that object, a
        /// coroutine keeps retrying until it appears.
        /// </summary>
        protected override void HandleStartHighlighting()
        {
            if (!m_SnapData.m_ShowHologram || !m_SnapData.m_UseHighlighting)
                return;
            
            Texture2D targetIcon = GetObjectFromAssetGuid<Texture2D>(m_SnapData.m_TargetIconAssetGuid);
            HopperReference.HopperHighlightingSystem.StartHighlighting(transform, true, targetIcon, m_SnapData.m_TargetIconColor);

            if (SnapFieldType == SnapFieldTypes.Object)
            {
                Texture2D grabIcon = GetObjectFromAssetGuid<Texture2D>(m_SnapData.m_GrabIconAssetGuid);
                ObjectIdentifierData objectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(m_SnapData.m_ObjectGuid);
                if (objectIdentifierData != null)
                {
                    HopperReference.HopperHighlightingSystem.StartHighlighting(objectIdentifierData.transform, true, grabIcon, m_SnapData.m_GrabIconColor);
                }
                else
                {
                    StartCoroutine(StartHighlightingGrabObjectCoroutine(grabIcon));
                }
            }
        }

        /// <summary>
        /// Any type other than Zone or Asset is handled as Object.
        /// </summary>
        private bool IsSnappingValid(ObjectIdentifierData otherObject)
        {
            bool valid;
            if (m_SnapData.m_SnapFieldType == SnapFieldTypes.Zone)   valid = HandleZone(otherObject);
            else if (m_SnapData.m_SnapFieldType == SnapFieldTypes.Asset)  valid = HandleAsset(otherObject);
            else valid = HandleObject(otherObject);

            return valid;
        }
        private bool HandleZone(ObjectIdentifierData otherData) => HandleBehavior(otherData);

        /// <summary>
        /// The VisualObjectData must sit on the identifier's own GameObject. The GUIDs are compared
        /// as exact strings, so a stored GUID in another letter case or format does not match.
        /// </summary>
        private bool HandleAsset(ObjectIdentifierData otherData)
        {
            VisualObjectData otherVisual = otherData.GetComponent<VisualObjectData>();
            if (otherVisual == null)
                return false;

            if (otherVisual.AssetGuid != m_SnapData.m_AssetGuid)
                return false;

            return HandleBehavior(otherData);
        }

        /// <summary>
        /// Only the exact GUID counts; tags and SnapBehavior play no part for Object fields.
        /// </summary>
        private bool HandleObject(ObjectIdentifierData otherData)
        {
            if (otherData.GuidString != m_SnapData.m_ObjectGuid)
                return false;

            return true;
        }

        /// <summary>
        /// Any behavior other than All, TagsEqual or TagsAny falls through to TagsContainedIn.
        /// </summary>
        private bool HandleBehavior(ObjectIdentifierData otherData)
        {
            if (m_SnapData.m_SnapBehavior == SnapBehaviors.All)              return true;
            else if (m_SnapData.m_SnapBehavior == SnapBehaviors.TagsEqual)   return TagsUtility.IsEqual(m_SnapData.m_Tags, otherData.Tags);
            else if (m_SnapData.m_SnapBehavior == SnapBehaviors.TagsAny)     return TagsUtility.HasOverlap(m_SnapData.m_Tags, otherData.Tags);
            else return TagsUtility.IsContainedIn(m_SnapData.m_Tags, otherData.Tags);
        }



        /// <summary>
        /// SelectExit through the interaction manager forces the current interactor to drop the
        /// object. RestoreCanMove runs whether or not anything was grabbed. The XR interactable is
        /// disabled only after that release, and only when DeactivateGrabbingAfterSnap is set.
        /// </summary>
        private void ReleaseGrabbableOnSnap(Collider other)
        {
            var grabInteractable = other.GetComponentInParent<XRGrabInteractable>();
            if (grabInteractable != null)
            {
                if (grabInteractable.firstInteractorSelecting != null)
                {
                    grabInteractable.interactionManager.SelectExit(grabInteractable.firstInteractorSelecting, grabInteractable);
                }
            }
            
            HopperReference.RestoreCanMove();

            if (m_SnapData.m_DeactivateGrabbingAfterSnap && grabInteractable != null)
            {
                grabInteractable.enabled = false;
            }

            var mouseGrabbable = other.GetComponentInParent<IMouseGrabbable>();
            mouseGrabbable?.Release();
        }


        /// <summary>
        /// Does nothing without a VisualObjectData in the parents. A recorded kinematic value of
        /// null would restore false. Gravity comes from HasGravity rather than the pre-snap state,
        /// because entry did not record it.
        /// </summary>
        private void RestoreStateFromBeforeSnap(Collider other)
        {
            var visualObjectData = other.GetComponentInParent<VisualObjectData>();
            var rigidbody = other.GetComponentInParent<Rigidbody>();
            if (visualObjectData != null)
            {
                if (m_OccupyingObject.RigidbodyKinematicStateBeforeSnap != null)
                {
                    rigidbody.isKinematic = (bool)m_OccupyingObject.RigidbodyKinematicStateBeforeSnap;
                }
                else
                {
                    rigidbody.isKinematic = false;
                }

                rigidbody.useGravity = visualObjectData.HasGravity;
            }
        }


        /// <summary>
        /// Object clones build synchronously, Asset spawns may await glTF instantiation, and every
        /// other type gets CreateCube.
        /// </summary>
        private async Task<GameObject> GenerateHologram()
        {
            if (m_SnapData.m_SnapFieldType == SnapFieldTypes.Object)
                return CloneObject();
            else if (m_SnapData.m_SnapFieldType == SnapFieldTypes.Asset)
                return await SpawnAsset();
            else
                return CreateCube();
        }

        
        /// <summary>
        /// Returns null for an unparsable GUID or a missing TransformData. A GameObject asset is
        /// instantiated directly; otherwise the asset is loaded as a glTF import whose scenes are
        /// instantiated under a new holder. The result is posed at the field center and turned into
        /// triggers.
        /// </summary>
        private async Task<GameObject> SpawnAsset()
        {
            if (!Guid.TryParse(m_SnapData.m_AssetGuid, out var assetGuid))
                return null;

            TransformData snapFieldTransformData = gameObject.GetComponent<TransformData>();
            if (snapFieldTransformData == null)
                return null;

            GameObject clone = null;
            var position = snapFieldTransformData.Center;

            //--- Directly Add Instantiated GameObject
            GameObject go = GetObjectFromAssetGuid<GameObject>(assetGuid);
            if (go != null)
            {
                clone = Instantiate(go, position, Quaternion.identity);
                clone.transform.SetParent(transform);
            }
            else
            {
                //--- Instantiate GLTF
                go = new GameObject("SnapFieldAssetVisual");
                go.transform.SetParent(transform);
                go.transform.localScale    = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                
                GltfImport gltfImport = GetObjectFromAssetGuid<GltfImport>(assetGuid);
                if (gltfImport != null)
                {
                    // Scenes are instantiated one after another, each awaited, into the same
                    // holder.
                    for (var sceneIndex = 0; sceneIndex < gltfImport.SceneCount; sceneIndex++)
                        await gltfImport.InstantiateSceneAsync(go.transform, sceneIndex);
                    
                    Model3DHelper.AdjustInstantiatedGltfImport(go);

                    // The holder created above was parented last, so it is taken here as the
                    // newest child of the field.
                    clone = transform.GetChild(transform.childCount-1).gameObject;
                }
                else
                {
                    Debug.LogError("Couldn't instantiate Asset as Snap Field");
                    return null;
                }

          
            }

            // The field's rotation is applied first, so the local-space Translate moves the clone
            // along the field's axes. For example, a CenterOffset of (0,0.5,0) on a field turned
            // 90° about Z shifts the clone along world −X.
            clone.transform.position = position;
            clone.transform.rotation = transform.rotation;
            
            clone.transform.Translate(snapFieldTransformData.CenterOffset, Space.Self);
            
            // Unity does not allow triggers on non-convex MeshColliders, so each one is made
            // convex before every collider becomes a trigger. This lets the hologram overlap
            // objects without pushing them.
            Collider[] colliders = clone.GetComponentsInChildren<Collider>();
            foreach (var c in colliders)
            {
                if (c is MeshCollider meshCollider)
                    meshCollider.convex = true;
              
                c.isTrigger = true;
            }
            
            return clone;
        }
        
        
        /// <summary>
        /// Builds a parallel hierarchy of empty GameObjects under the field that copies transforms
        /// and meshes but no other components. It returns null if the target is not registered or
        /// has no VisualObjectData.
        /// </summary>
        private GameObject CloneObject()
        {
            ObjectIdentifierData objectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(m_SnapData.m_ObjectGuid);
            if (objectIdentifierData == null)
                return null;
            
            VisualObjectData otherVisual = objectIdentifierData.gameObject.GetComponent<VisualObjectData>();
            if (otherVisual == null)
                return null;

            GameObject cloned = new GameObject("SnapFieldVisual_" + objectIdentifierData.gameObject.name);
            
            var centerPosition = gameObject.GetComponent<TransformData>().Center;
            var objectTransformData = objectIdentifierData.GetComponent<TransformData>();
            cloned.transform.SetParent(transform);
            cloned.transform.position = centerPosition;
            cloned.transform.rotation = transform.rotation;
            cloned.transform.localScale = objectIdentifierData.transform.localScale;
            cloned.transform.Translate(objectTransformData.CenterOffset, Space.Self);

            MeshFilter meshFilter = objectIdentifierData.gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                // A root that is itself a trigger zone contributes no mesh, but its children are
                // still cloned.
                if (objectIdentifierData.gameObject.GetComponent<TriggerZoneData>() == null)
                    AddMeshToClonedObject(cloned, meshFilter);
            }
            
            CloneChildrenRecursively(objectIdentifierData.transform, cloned.transform);

            return cloned;
        }
        
        
        /// <summary>
        /// Inactive children are skipped together with their whole subtree. The TriggerZoneData
        /// check looks at the parent `original`, not at the child, so the meshes of all children
        /// directly under a trigger zone are skipped.
        /// </summary>
        private void CloneChildrenRecursively(Transform original, Transform clone)
        {
            foreach (Transform child in original)
            {
                if (child.gameObject.activeInHierarchy)
                {
                    MeshFilter childMeshFilter = child.GetComponent<MeshFilter>();
                    
                    GameObject currentChildClone = new GameObject("SnapFieldVisual_" + child.name);
                    currentChildClone.transform.SetParent(clone);
                    currentChildClone.transform.localPosition = child.localPosition;
                    currentChildClone.transform.localRotation = child.localRotation;
                    currentChildClone.transform.localScale = child.localScale;
                    
                    if (childMeshFilter != null && childMeshFilter.sharedMesh != null)
                    {
                        if (original.gameObject.GetComponent<TriggerZoneData>() == null)
                            AddMeshToClonedObject(currentChildClone, childMeshFilter);
                    }
                        
                    
                    CloneChildrenRecursively(child, currentChildClone.transform);
                }
            }
        }
        
        
        /// <summary>
        /// The mesh is duplicated, so later changes to the hologram do not alter the source mesh.
        /// The collider is a convex trigger, like the spawned assets. The renderer, added only when
        /// HasRenderer is true, casts no shadows and gets a materials array of the source's length
        /// whose entries are left unset here.
        /// </summary>
        private void AddMeshToClonedObject(GameObject clone, MeshFilter originalMeshFilter)
        {
            var newMeshFilter = clone.AddComponent<MeshFilter>();
            var meshCopy = Instantiate(originalMeshFilter.sharedMesh);
            newMeshFilter.sharedMesh = meshCopy;
            
            var meshCollider = clone.AddComponent<MeshCollider>();
            meshCollider.convex = true;
            meshCollider.isTrigger = true;
            
            if (HasRenderer)
            {
                var meshRenderer = clone.AddComponent<MeshRenderer>();
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                var renderer = originalMeshFilter.GetComponent<Renderer>();
                meshRenderer.materials = new Material[renderer.materials.Length];
            }
        }

        
        /// <summary>
        /// Destroys the current preview at once, but the new one is assigned only when the
        /// CreateVisual coroutine finishes, so m_Visual is null for at least a frame.
        /// </summary>
        private void RecreateVisual(bool onlyDestroyExistingVisual = false)
        {
            if (m_Visual != null)
            {
                Destroy(m_Visual);
                m_Visual = null;
            }

            if (onlyDestroyExistingVisual)
                return;
            
            StartCoroutine(CreateVisual((visual) => { m_Visual = visual; }));
        }
        
        
        /// <summary>
        /// Toggles every renderer under the preview, including inactive ones, which
        /// GetComponentsInChildren&lt;Renderer&gt; does not return.
        /// </summary>
        private void ShowVisualRenderers(bool show)
        {
            if (m_Visual == null)
                return;
            var renderers = m_Visual.GetComponentsInChildren<Renderer>();
            if (renderers != null && renderers.Length > 0)
            {
                foreach (var renderer in renderers)
                {
                    renderer.enabled = show;
                }
            }
        }
        
        
        /// <summary>
        /// Three yields hold the flag for three frames.
        /// </summary>
        private IEnumerator AvoidExitDirectlyAfterSnap()
        {
            m_AvoidExit = true;
            yield return null;
            yield return null;
            yield return null;
            m_AvoidExit = false;
        }

        /// <summary>
        /// Checks once per frame with no limit until ObjectManager returns the object, then starts
        /// its highlight.
        /// </summary>
        private IEnumerator StartHighlightingGrabObjectCoroutine(Texture2D grabIcon)
        {
            ObjectIdentifierData grabObject = null;
            while (grabObject == null)
            {
                grabObject = ObjectManager.Instance.GetObjectIdentifierData(m_SnapData.m_ObjectGuid);
                
                yield return null;
            }

            HopperReference.HopperHighlightingSystem.StartHighlighting(grabObject.transform, true, grabIcon, m_SnapData.m_GrabIconColor);
        }
        
        
        /// <summary>
        /// Captured on entry and used on exit.
        /// </summary>
        private class OccupyingObject
        {
            public ObjectIdentifierData ObjectData;
            /// <summary>
            /// Nullable, but OnTriggerEnter always sets it from rigidbody.isKinematic.
            /// </summary>
            public bool? RigidbodyKinematicStateBeforeSnap;
        }
    }
}
