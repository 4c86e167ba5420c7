/*
 * Serves as an abstract Unity base component for objects that hold a single float value and show a
 * model called the handle. The handle is either an imported model asset or an existing location
 * object taken from ObjectManager. All persisted state lives in the DataValueInteractable returned
 * by the subclass's SubData, and every public change writes there first and then updates the
 * scene. Init builds a "Visuals" child that hosts the handle, and AfterDeserialization re-runs it
 * and wires the value signal. Handle swaps must detach or destroy the previous handle before the
 * new one is parented under Visuals.
 */
using GLTFast;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
    public abstract class ValueInteractableData : DataComponentBase
    {
        /// <summary>
        /// Holds the serialized state of the component. Each field is written under its own name
        /// through JsonProperty, so renaming a field changes the JSON key.
        /// </summary>
        public class DataValueInteractable : DataBase
        {
            [JsonProperty(nameof(m_ModelSource))]
            public ModelSources m_ModelSource;
            [JsonProperty(nameof(m_ModelAssetGuid))]
            public string m_ModelAssetGuid;

            /// <summary>
            /// Reports the model asset as a dependency only when its GUID parses and is non-empty.
            /// It returns null instead of an empty list, so callers must handle null.
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                List<string> result = new List<string>();
                if (!string.IsNullOrEmpty(m_ModelAssetGuid) && Guid.TryParse(m_ModelAssetGuid, out Guid id) &&
                    id != Guid.Empty)
                {
                    result.Add(m_ModelAssetGuid);
                }

                return result.Count > 0 ? result : null;
            }

            [JsonProperty(nameof(m_Value))]
            public float m_Value = 0.5f;
            [JsonProperty(nameof(m_ValueSignalConnector))]
            public SignalConnector m_ValueSignalConnector = new SignalConnector(SignalTypes.Float, SignalTypes.Float);
            [JsonProperty(nameof(m_ModelPosition))]
            public Vector3 m_ModelPosition = Vector3.zero;
            [JsonProperty(nameof(m_ModelRotation))]
            public Vector3 m_ModelRotation = Vector3.zero;
            [JsonProperty(nameof(m_ModelScale))]
            public Vector3 m_ModelScale = Vector3.one;
            [JsonProperty(nameof(m_ObjectGuid))]
            public string m_ObjectGuid = "";
        }

        [Serializable]
        public enum ModelSources
        {
            Asset,
            Object,
        }

        /// <summary>
        /// Supplied by the concrete subclass. Every property and method here reads and writes
        /// through it, so it must return the same live instance on every call.
        /// </summary>
        protected abstract DataValueInteractable SubData { get; }

        public float Value => SubData.m_Value;
        public SignalConnector ValueSignalConnector => SubData.m_ValueSignalConnector;
        public string ModelAssetGuid => SubData.m_ModelAssetGuid;
        public Vector3 ModelPosition => SubData.m_ModelPosition;
        public Vector3 ModelRotation => SubData.m_ModelRotation;
        public Vector3 ModelScale => SubData.m_ModelScale;
        public string ObjectGuid => SubData.m_ObjectGuid;
        public ModelSources ModelSource => SubData.m_ModelSource;

        protected const string VISUALS_GAME_OBJECT_NAME = "Visuals";
        protected const string HANDLE_GAME_OBJECT_NAME = "Handle";

        /// <summary>
        /// These two fields are assigned only by SetDefaultModel and point at the components of the
        /// default handle.
        /// </summary>
        protected MeshFilter m_MeshFilter;
        protected MeshRenderer m_MeshRenderer;

        protected Transform m_Handle;
        protected Transform m_Visuals;
        /// <summary>
        /// Set only when a location object is attached. SetObjectCoroutine polls it to know when
        /// attaching has succeeded.
        /// </summary>
        protected Transform m_ObjectTransform;

        protected Color m_DefaultModelColor = Color.gray;

        /// <summary>
        /// A non-null value stops SetModel from starting a second attach coroutine.
        /// </summary>
        protected Coroutine m_SetObjectCoroutine;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Destroys every existing child first, so a repeated call starts from an empty hierarchy.
        /// Unity's Destroy is deferred to the end of the frame, so the old children still exist
        /// briefly beside the new Visuals object.
        /// </summary>
        protected virtual async void Init()
        {
            foreach (Transform tr in transform)
            {
                Destroy(tr.gameObject);
            }
            m_Visuals = new GameObject
            {
                name = VISUALS_GAME_OBJECT_NAME
            }.transform;
            m_Visuals.parent = transform;
            m_Visuals.localRotation = Quaternion.identity;

            // Position goes on Visuals rather than on the handle, so it survives every handle swap
            // without being reapplied.
            ApplyModelPosition(SubData.m_ModelPosition);

            AddRigidbody(); // to avoid collisions with character controller

            await Task.CompletedTask;
        }

        /// <summary>
        /// Removing the handler before adding it leaves at most one subscription, however often
        /// this method runs.
        /// </summary>
        public override void AfterDeserialization()
        {
            Init();

            // sadly anonymus functions cannot be unsubscribed
            SubData.m_ValueSignalConnector.IncomingFloatActions -= ChangeValueFromSignal;
            SubData.m_ValueSignalConnector.IncomingFloatActions += ChangeValueFromSignal;
            SubData.m_ValueSignalConnector.Setup();
        }

        /// <summary>
        /// Virtual so subclasses can react to a new value. The stored value is updated before it is
        /// sent through the connector.
        /// </summary>
        public virtual void ChangeValue(float value)
        {
            SubData.m_Value = value;
            SubData.m_ValueSignalConnector?.SetFloat(SubData.m_Value, true);
        }

        public void ChangeModelPosition(Vector3 newPosition)
        {
            SubData.m_ModelPosition = newPosition;
            ApplyModelPosition(SubData.m_ModelPosition);
            // Re-sends the unchanged value, so ChangeValue overrides and signal listeners run
            // again after the transform change.
            ChangeValue(SubData.m_Value);
        }

        public void ChangeModelRotation(Vector3 newRotation)
        {
            // Silently ignores a rotation with any axis outside -180 to 180. For example, (0, 190,
            // 0) leaves both the stored and the applied rotation as they were.
            if (newRotation.x < -180 || newRotation.x > 180 || newRotation.y < -180 || newRotation.y > 180 ||
                newRotation.z < -180 || newRotation.z > 180)
            {
                return;
            }
            SubData.m_ModelRotation = newRotation;
            ApplyModelRotation(SubData.m_ModelRotation);
            ChangeValue(SubData.m_Value);
        }

        public void ChangeModelScale(Vector3 newScale)
        {
            SubData.m_ModelScale = newScale;
            ApplyModelScale(SubData.m_ModelScale);
            ChangeValue(SubData.m_Value);
        }

        /// <summary>
        /// Guid.Empty means "clear the object". In that case the stored object is released, if one
        /// can be found, and errorMessage is null. Any other id is handed to
        /// TrySetLocationObjectAsHandle, which returns null on success or a reason for refusing.
        /// </summary>
        public virtual void ChangeObjectGuid(Guid id, out string errorMessage)
        {
            if (id == Guid.Empty)
            {
                if (SubData.m_ModelSource == ModelSources.Object &&
                    Guid.TryParse(SubData.m_ObjectGuid, out Guid objectId))
                {
                    ObjectIdentifierData objectInLocation =
                        ObjectManager.Instance.GetObjectIdentifierData(objectId);
                    if (objectInLocation != null)
                    {
                        DisconnectLocationObjectHandle(objectInLocation);
                    }
                }
                // The handle reference is dropped only in Object mode. In Asset mode the handle is
                // the asset model and stays in place.
                if (SubData.m_ModelSource == ModelSources.Object)
                {
                    m_Handle = null;
                }
                // The object GUID is cleared in both modes.
                SubData.m_ObjectGuid = null;
                errorMessage = null;
                return;
            }

            errorMessage = TrySetLocationObjectAsHandle(id.ToString(), true);
        }

        /// <summary>
        /// Resolves the asset first as a ready GameObject. Failing that, it resolves a GltfImport
        /// whose scenes are all instantiated into a temporary object. Either way a copy of the
        /// result becomes the handle, so the temporary object can be destroyed afterwards.
        /// </summary>
        public virtual async Task SetModelAsset(Guid modelAssetGuid)
        {
            if (m_Handle != null)
            {
                Destroy(m_Handle.gameObject);
            }

            if (modelAssetGuid == Guid.Empty)
            {
                // Stores the empty Guid's string form rather than null, then falls back to the
                // generated default model.
                SubData.m_ModelAssetGuid = modelAssetGuid.ToString();
                SetDefaultModel();
                return;
            }

            GameObject go = this.GetObjectFromAssetGuid<GameObject>(modelAssetGuid);
            bool destroyGO = false;
            // If neither lookup succeeds, the empty "Temp" object is still copied, which leaves an
            // empty handle.
            if (go == null)
            {
                go = new GameObject("Temp");
                GltfImport gltfImport = this.GetObjectFromAssetGuid<GltfImport>(modelAssetGuid);
                if (gltfImport != null)
                {
                    for (int i = 0; i < gltfImport.SceneCount; ++i)
                    {
                        // Scenes are instantiated one after another into the same parent, so a
                        // multi-scene file ends up as a single handle.
                        await gltfImport.InstantiateSceneAsync(go.transform, i);
                    }
                    Model3DHelper.AdjustInstantiatedGltfImport(go);
                }
                destroyGO = true;
            }

            Destroy(m_Handle?.gameObject);
            m_Handle = null;

            GameObject handle = Instantiate(go, m_Visuals);
            handle.name = HANDLE_GAME_OBJECT_NAME;
            m_Handle = handle.transform;

            if (destroyGO)
            {
                Destroy(go);
            }

            // Scale and rotation live on the handle itself, so they must be reapplied to every new
            // handle.
            ApplyModelScale(SubData.m_ModelScale);
            ApplyModelRotation(SubData.m_ModelRotation);
            SubData.m_ModelAssetGuid = modelAssetGuid.ToString();
        }

        /// <summary>
        /// Builds a gray opaque URP material and a handle with an empty MeshFilter. No mesh is
        /// assigned in this method.
        /// </summary>
        public virtual void SetDefaultModel()
        {
            Material material = MaterialHelper.CreateURPLitMaterial();
            material.name = "ZoneMaterial";
            MaterialHelper.SetSurfaceType(material, MaterialHelper.SurfaceType.Opaque);
            material.SetColor("_BaseColor", m_DefaultModelColor);

            GameObject handle = new GameObject(HANDLE_GAME_OBJECT_NAME);
            handle.transform.parent = m_Visuals;
            m_Handle = handle.transform;

            m_MeshFilter = handle.AddComponent<MeshFilter>();
            m_MeshRenderer = handle.AddComponent<MeshRenderer>();

            m_MeshRenderer.sharedMaterial = material;
            m_Handle.transform.localPosition = Vector3.zero;

            ApplyModelScale(SubData.m_ModelScale);
            ApplyModelRotation(SubData.m_ModelRotation);
        }

        /// <summary>
        /// A null or empty string selects the default model. Any other string must be a valid GUID,
        /// because Guid.Parse throws on bad input.
        /// </summary>
        public async Task SetModelAsset(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                await SetModelAsset(Guid.Empty);
                return;
            }
            await SetModelAsset(Guid.Parse(guidString));
        }

        /// <summary>
        /// Switching to Object destroys the current handle and attaches the stored location object.
        /// Switching to Asset releases that object back to its own parent and loads the stored
        /// asset.
        /// </summary>
        public void ChangeModelSource(ModelSources modelSource)
        {
            SubData.m_ModelSource = modelSource;
            if (modelSource == ModelSources.Object)
            {
                if (m_Handle != null)
                {
                    Destroy(m_Handle.gameObject);
                }
                TrySetLocationObjectAsHandle(SubData.m_ObjectGuid, true);
            }
            else if (modelSource == ModelSources.Asset)
            {
                ObjectIdentifierData objectInLocation =
                    ObjectManager.Instance.GetObjectIdentifierData(SubData.m_ObjectGuid);
                DisconnectLocationObjectHandle(objectInLocation);
                SetModelAsset(SubData.m_ModelAssetGuid);
            }
        }

        protected void ChangeValueFromSignal(float oldValue, float newValue)
        {
            ChangeValue(newValue);
        }

        /// <summary>
        /// In Asset mode the model loads directly. In Object mode the object may not be registered
        /// yet, so a coroutine retries the attach each frame.
        /// </summary>
        protected async Task SetModel()
        {
            if (SubData.m_ModelSource == ModelSources.Asset)
            {
                await SetModelAsset(SubData.m_ModelAssetGuid);
            }
            else if (SubData.m_ModelSource == ModelSources.Object && m_SetObjectCoroutine == null)
            {
                m_SetObjectCoroutine = StartCoroutine(SetObjectCoroutine());
            }
        }

        /// <summary>
        /// Returns null both on success and when there is nothing to do, that is, when the
        /// component is not in Object mode or the object is unknown. Only a refused object produces
        /// a message.
        /// </summary>
        protected virtual string TrySetLocationObjectAsHandle(string objectGuid, bool setPosToObjectPos = false)
        {
            if (SubData.m_ModelSource != ModelSources.Object)
            {
                return null;
            }

            ObjectIdentifierData newHandle = ObjectManager.Instance.GetObjectIdentifierData(objectGuid);
            if (newHandle == null)
            {
                return null;
            }

            // check if new handle is only on default layer
            // since interaction is not allowed on other layers
            if (!AreAllChildrenOnLayer(newHandle.gameObject, 0))
            {
                return
                    "Tried to set non-default-layer object as a handle for a value interactable. This is not allowed.";
            }

            // check if object has a parent that it can be reconstructed on
            if (Guid.TryParse(newHandle.GetParentGuidAsString(), out Guid guid) && guid != Guid.Empty)
            {
                return
                    "Tried to set a child object as a handle for a value interactable. This is not allowed.";
            }

            // The GUID is stored only after both checks pass, so a refused object never replaces
            // the saved one.
            SubData.m_ObjectGuid = objectGuid;

            if (m_Handle != null)
            {
                // A previous location-object handle is handed back to its own hierarchy, while a
                // previous asset or default handle is destroyed.
                ObjectIdentifierData existingHandle = m_Handle.gameObject.GetComponent<ObjectIdentifierData>();
                if (existingHandle != null)
                {
                    DisconnectLocationObjectHandle(existingHandle);
                }
                else
                {
                    Destroy(m_Handle.gameObject);
                }
            }

            if (setPosToObjectPos)
            {
                SetPositionToObjectPosition(newHandle);
            }

            newHandle.transform.SetParent(m_Visuals);
            m_Handle = newHandle.transform;
            m_ObjectTransform = newHandle.transform;
            // Stops the object from being restored under its own parent, because the Visuals
            // object now owns it. DisconnectLocationObjectHandle sets this back to true.
            newHandle.SetReconstructParent(false);

            AddRigidbody(); // to avoid collisions with character controller

            return null;
        }

        /// <summary>
        /// Updates and sends the value like ChangeValue does, but bypasses ChangeValue overrides.
        /// </summary>
        protected void OnValueChanged(float newValue)
        {
            SubData.m_Value = newValue;
            SubData.m_ValueSignalConnector?.SetFloat(SubData.m_Value, true);
        }

        /// <summary>
        /// Called only when TrySetLocationObjectAsHandle is asked to move to the object. Subclasses
        /// decide how the component is placed relative to the object.
        /// </summary>
        protected abstract void SetPositionToObjectPosition(ObjectIdentifierData objectInLocation);

        /// <summary>
        /// Builds a box centred on the origin. Negative sizes are folded to positive half-extents,
        /// so width -4 gives w = 2, the same as width 4.
        /// </summary>
        protected Mesh GenerateCubeMesh(float width, float height, float depth)
        {
            float w = width / 2f;
            float h = height / 2f;
            float d = depth / 2f;

            if (width < 0)
            {
                w *= -1f;
            }

            if (height < 0)
            {
                h *= -1f;
            }

            if (depth < 0)
            {
                d *= -1f;
            }

            Vector3 topLeftNearCorner = new Vector3(-w, h, -d);
            Vector3 topRightNearCorner = new Vector3(w, h, -d);
            Vector3 bottomRightNearCorner = new Vector3(w, -h, -d);
            Vector3 bottomLeftNearCorner = new Vector3(-w, -h, -d);
            Vector3 topLeftFarCorner = new Vector3(-w, h, d);
            Vector3 bottomLeftFarCorner = new Vector3(-w, -h, d);
            Vector3 bottomRightFarCorner = new Vector3(w, -h, d);
            Vector3 topRightFarCorner = new Vector3(w, h, d);

            Vector3 frontTopLeft = new Vector3(w, h, d);
            Vector3 frontBottomLeft = new Vector3(w, -h, d);
            Vector3 frontBottomRight = new Vector3(w, -h, -d);
            Vector3 frontTopRight = new Vector3(w, h, -d);
            Vector3 backTopLeft = new Vector3(-w, h, d);
            Vector3 backTopRight = new Vector3(-w, h, -d);
            Vector3 backBottomRight = new Vector3(-w, -h, -d);
            Vector3 backBottomLeft = new Vector3(-w, -h, d);

            // Each face has its own four vertices, 24 in total, so every face can carry a flat
            // normal instead of sharing smoothed corners.
            Vector3[] vertices = new Vector3[]
            {
                topLeftNearCorner, //0
                topRightNearCorner, //1
                bottomRightNearCorner, //2
                bottomLeftNearCorner, //3
                topLeftFarCorner, //4
                bottomLeftFarCorner, //5
                bottomRightFarCorner, //6
                topRightFarCorner, //7

                frontTopLeft, //8
                frontBottomLeft, //9
                frontBottomRight, //10
                frontTopRight, //11
                backTopLeft, //12
                backTopRight, //13
                backBottomRight, //14
                backBottomLeft, //15

                backTopLeft, //16
                frontTopLeft, //17
                frontTopRight, //18
                backTopRight, //19
                backBottomLeft, //20
                backBottomRight, //21
                frontBottomRight, //22
                frontBottomLeft, //23
            };

            int[] triangles = new int[]
            {
                0, 1, 2, // front face
                2, 3, 0,
                4, 5, 6, // back face
                6, 7, 4,
                8, 9, 10, // right face
                10, 11, 8,
                12, 13, 14, // left face
                14, 15, 12,
                16, 17, 18, // top face
                18, 19, 16,
                20, 21, 22, // bottom face
                22, 23, 20
            };

            // Normals follow vertex order, four per face, matching the vertex groups above.
            Vector3[] normals = new Vector3[]
            {
                new Vector3(0, 0, -1),
                new Vector3(0, 0, -1),
                new Vector3(0, 0, -1),
                new Vector3(0, 0, -1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(1, 0, 0),
                new Vector3(1, 0, 0),
                new Vector3(1, 0, 0),
                new Vector3(1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, -1, 0),
                new Vector3(0, -1, 0),
                new Vector3(0, -1, 0),
                new Vector3(0, -1, 0),
            };

            Mesh mesh = new Mesh
            {
                vertices = vertices,
                triangles = triangles,
                normals = normals
            };
            return mesh;
        }

        private void AddRigidbody() // to avoid collisions with character controller
        {
            // Reuses an existing Rigidbody, so calling this from both Init and
            // TrySetLocationObjectAsHandle never adds a second one.
            Rigidbody rb = gameObject.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = gameObject.AddComponent<Rigidbody>();
            }
            rb.useGravity = false;
            rb.interpolation = RigidbodyInterpolation.None;
            rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rb.isKinematic = true;
        }

        /// <summary>
        /// Walks the whole hierarchy recursively and assigns the layer to every descendant.
        /// </summary>
        private void SetLayer(GameObject go, int layer)
        {
            go.layer = layer;
            int childCount = go.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                SetLayer(child, layer);
            }
        }

        private void ApplyModelPosition(Vector3 modelPosition)
        {
            m_Visuals.localPosition = modelPosition;
        }

        private void ApplyModelRotation(Vector3 modelRotation)
        {
            if (m_Handle == null)
            {
                return;
            }
            m_Handle.localRotation = Quaternion.Euler(modelRotation);
        }

        private void ApplyModelScale(Vector3 modelScale)
        {
            if (m_Handle == null)
            {
                return;
            }
            m_Handle.localScale = modelScale;
        }

        /// <summary>
        /// Checks the object and only its direct children. Grandchildren are not inspected.
        /// </summary>
        private bool AreAllChildrenOnLayer(GameObject go, int layer)
        {
            if (go.layer != layer)
            {
                return false;
            }
            int childCount = go.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.layer != layer)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Looks at direct children only. The object itself is included when checkGameObjectItself
        /// is true.
        /// </summary>
        private bool CheckForObjectIdentifierInChildren(GameObject go, bool checkGameObjectItself = false)
        {
            if (checkGameObjectItself && go.GetComponent<ObjectIdentifierData>() != null)
            {
                return true;
            }
            int childCount = go.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.GetComponent<ObjectIdentifierData>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Detaches the object to the scene root and re-enables restoring it under its own parent.
        /// A null object is ignored.
        /// </summary>
        private void DisconnectLocationObjectHandle(ObjectIdentifierData obj)
        {
            if (obj == null)
            {
                return;
            }
            obj.SetParent(null);
            obj.SetReconstructParent(true);
            m_Handle = null;
        }

        /// <summary>
        /// Exits without retrying if the stored GUID is missing or empty. Otherwise it attempts the
        /// attach once per frame until m_ObjectTransform is set, and then clears the coroutine
        /// reference so SetModel can start a new one later.
        /// </summary>
        protected IEnumerator SetObjectCoroutine()
        {
            if (!Guid.TryParse(SubData.m_ObjectGuid, out Guid objectGuid) || objectGuid == Guid.Empty)
            {
                yield break;
            }

            while (m_ObjectTransform == null)
            {
                TrySetLocationObjectAsHandle(SubData.m_ObjectGuid);
                yield return null;
            }

            m_SetObjectCoroutine = null;
        }
    }
}
