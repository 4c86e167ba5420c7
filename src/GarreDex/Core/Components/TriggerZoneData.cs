/*
 * Builds a box-shaped trigger volume of Width by Height by Depth and turns physics trigger events
 * into signals about which object entered or left and whether the rig's body, head or hands are
 * inside. Initialize is started by OnPlace or AfterDeserialization. It gives the zone a kinematic
 * Rigidbody, destroys the first child, makes a new cube child with a trigger BoxCollider, sets up
 * the six connectors and applies the stored size. ChangeSize later rebuilds the mesh and collider
 * from the same MainData dimensions. Virtual members such as MainData, Color, HasRenderer,
 * CreateVisual and HandleStartHighlighting let subclasses change the data, look and visual
 * creation.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using GarreDex.Core.AssetManagment;
using GarreDex.Signals;
using static GarreDex.Core.Components.DataComponentBase;
using float3 = Unity.Mathematics.float3;

namespace GarreDex.Core.Components
{
    public class TriggerZoneData : DataComponentBase
    {
        /// <summary>
        /// Semi-transparent red returned by the base Color property.
        /// </summary>
        protected static readonly Color m_MeshColor = new Color(1f, 0f, 0f, 0.35f);
        /// <summary>
        /// Material cache keyed by colour and shared by every zone instance, so all zones of one
        /// colour use the same Material object; nothing here removes entries.
        /// </summary>
        private static Dictionary<Color, Material> m_MaterialDictionary = new Dictionary<Color, Material>();

        private Rigidbody m_Rigidbody;
        /// <summary>
        /// The generated cube child; it is null while Initialize waits between destroying the old
        /// cube and receiving the new one from CreateVisual.
        /// </summary>
        protected GameObject m_Visual;
        protected Coroutine m_InitializeCoroutine;

        /// <summary>
        /// Only GetData and SetData use this field directly; everything else goes through MainData,
        /// which returns this field unless a subclass overrides it.
        /// </summary>
        protected TriggerZoneData.Data m_Data = new TriggerZoneData.Data();
        public float Width { get => MainData.m_Width; }
        public float Height { get => MainData.m_Height; }
        public float Depth { get => MainData.m_Depth; }

        public SignalConnector ObjectEnteredSignalConnector { get => MainData.m_ObjectSignalConnector; }
        public SignalConnector ObjectExitedSignalConnector { get => MainData.m_ObjectExitedSignalConnector; }
        public SignalConnector IsHeadInsideSignalConnector { get => MainData.m_IsHeadInsideSignalConnector; }
        public SignalConnector IsLeftHandInsideSignalConnector { get => MainData.m_IsLeftHandInsideSignalConnector; }
        public SignalConnector IsRightHandInsideSignalConnector { get => MainData.m_IsRightHandInsideSignalConnector; }
        public SignalConnector IsBodyInsideSignalConnector { get => MainData.m_IsBodyInsideSignalConnector; }

        /// <summary>
        /// Used both as the material cache key and as the material's base colour.
        /// </summary>
        public virtual Color Color { get => m_MeshColor; }

        /// <summary>
        /// Holds a single callback, which SetOnTriggerEnterFunction replaces rather than adds to.
        /// </summary>
        protected System.Action m_OnTriggerEnterAction;
        /// <summary>
        /// True from a trigger enter until this component's next Update or an exit, whichever comes
        /// first.
        /// </summary>
        protected bool m_IsTriggered = false;

        /// <summary>
        /// False in the base class, so the base zone gets no MeshRenderer and stays invisible, and
        /// SetColor finds no renderers to change.
        /// </summary>
        protected virtual bool HasRenderer => false;

        protected virtual Data MainData => m_Data;
        /// <summary>
        /// Sizes default to a 1 by 1 by 1 box.
        /// </summary>
        public class Data : DataBase
        {
            [JsonProperty("m_Width")]
            public float m_Width = 1.0f;
            [JsonProperty("m_Height")]
            public float m_Height = 1.0f;
            [JsonProperty("m_Depth")]
            public float m_Depth = 1.0f;

            [JsonProperty("m_ObjectSignalConnector")]
            public SignalConnector m_ObjectSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Object);

            [JsonProperty("m_ObjectExitedSignalConnector")]
            public SignalConnector m_ObjectExitedSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Object);

            [JsonProperty("m_IsHeadInsideSignalConnector")]
            public SignalConnector m_IsHeadInsideSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);
            [JsonProperty("m_IsLeftHandInsideSignalConnector")]
            public SignalConnector m_IsLeftHandInsideSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);
            [JsonProperty("m_IsRightHandInsideSignalConnector")]

            public SignalConnector m_IsRightHandInsideSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);
            [JsonProperty("m_IsBodyInsideSignalConnector")]
            public SignalConnector m_IsBodyInsideSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);

            public override List<string> GetAssetReferences()
            {
                return null;
            }
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            // If the argument is of another DataBase type, the as-cast leaves m_Data null.
            m_Data = data as Data;
        }

        /// <summary>
        /// Runs the same build as AfterDeserialization; the zone is not ready until the Initialize
        /// coroutine finishes.
        /// </summary>
        public void OnPlace()
        {
            StartCoroutine(Initialize());
        }

        /// <summary>
        /// Clears the flag on the first Update after an enter, so IsTriggered only reports enters
        /// that happened since this component's previous Update.
        /// </summary>
        protected virtual void Update()
        {
            if (m_IsTriggered == true)
            {
                m_IsTriggered = false;
            }
        }

        public override void AfterDeserialization()
        {
            StartCoroutine(Initialize());
        }

        /// <summary>
        /// Stores the dimensions, then rebuilds the mesh and resizes the collider. Before
        /// Initialize has made the visual, both steps do nothing, and Initialize applies the stored
        /// size later.
        /// </summary>
        public void ChangeSize(Vector3 size)
        {
            MainData.m_Width = size.x;
            MainData.m_Height = size.y;
            MainData.m_Depth = size.z;

            RegenerateCubeMesh();
            ResizeCollider();
        }

        public void SetOnTriggerEnterFunction(System.Action action)
        {
            m_OnTriggerEnterAction = action;
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            // Unity also sends trigger messages to disabled behaviours, so a disabled zone has to
            // return here to stay silent.
            if (!enabled)
                return;

            // The flag and the callback fire for any collider, before the identity checks below.
            m_IsTriggered = true;
            m_OnTriggerEnterAction?.Invoke();

            ObjectIdentifierData objectIdentifierData = other.GetComponentInParent<ObjectIdentifierData>();
            int leftHandLayer = 26;
            int rightHandLayer = 30;
            // With no ObjectIdentifierData and neither of these two layers, no object is sent; a
            // collider on one of these layers without an identifier sends null to SetObject.
            if (objectIdentifierData != null || other.gameObject.layer == leftHandLayer || other.gameObject.layer == rightHandLayer)
            {
                MainData.m_ObjectSignalConnector.SetObject(objectIdentifierData);
            }

            // Body is tested on its own, while head and hands form one else-if chain, so a
            // collider matches at most one of those three.
            if (other.gameObject == HopperReference.Rig.Body())
            {
                MainData.m_IsBodyInsideSignalConnector.SetBool(true, true);
            }

            if (other.gameObject == HopperReference.Rig.Head())
            {
                MainData.m_IsHeadInsideSignalConnector.SetBool(true, true);
            }
            else if (other.gameObject == HopperReference.Rig.LeftHand())
            {
                MainData.m_IsLeftHandInsideSignalConnector.SetBool(true, true);
            }
            else if (other.gameObject == HopperReference.Rig.RightHand())
            {
                MainData.m_IsRightHandInsideSignalConnector.SetBool(true, true);
            }

        }

        protected virtual void OnTriggerExit(Collider other)
        {
            if (!enabled)
                return;

            // Any collider leaving clears the flag and the entered-object signal, even if other
            // colliders are still inside.
            m_IsTriggered = false;

            MainData.m_ObjectSignalConnector.SetObject(null);

            if (other.gameObject == HopperReference.Rig.Body())
            {
                MainData.m_IsBodyInsideSignalConnector.SetBool(false, true);
            }

            if (other.gameObject == HopperReference.Rig.Head())
            {
                MainData.m_IsHeadInsideSignalConnector.SetBool(false, true);
            }
            else if (other.gameObject == HopperReference.Rig.LeftHand())
            {
                MainData.m_IsLeftHandInsideSignalConnector.SetBool(false, true);
            }
            else if (other.gameObject == HopperReference.Rig.RightHand())
            {
                MainData.m_IsRightHandInsideSignalConnector.SetBool(false, true);
            }
            // Unlike the entered connector, the exited connector fires only when the leaving
            // collider has an ObjectIdentifierData in its parents.
            ObjectIdentifierData objectIdentifierData = other.GetComponentInParent<ObjectIdentifierData>();
            if (objectIdentifierData != null)
                MainData.m_ObjectExitedSignalConnector.SetObject(objectIdentifierData);
        }


        public bool IsTriggered()
        {
            return m_IsTriggered;
        }
        /// <summary>
        /// A Rigidbody on the zone lets its child trigger collider report enters and exits even
        /// against colliders that have none; setting it kinematic keeps physics from moving the
        /// zone.
        /// </summary>
        protected IEnumerator Initialize()
        {
            m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
            m_Rigidbody.isKinematic = true;

            // Child 0 is taken as the previous visual, so a repeat run replaces the cube it made
            // before, as long as that cube is the first child.
            if (this.transform.childCount > 0)
            {
                m_Visual = this.transform.GetChild(0).gameObject;
            }
            if (m_Visual != null)
            {
                GameObject.Destroy(m_Visual);
                // Destroy only takes effect at the end of the frame, so clearing the reference now
                // makes the WaitUntil below wait for the new visual instead of seeing the old one.
                m_Visual = null;
            }


            MainData.m_ObjectSignalConnector.Setup();
            MainData.m_ObjectExitedSignalConnector.Setup();
            MainData.m_IsHeadInsideSignalConnector.Setup();
            MainData.m_IsLeftHandInsideSignalConnector.Setup();
            MainData.m_IsRightHandInsideSignalConnector.Setup();
            MainData.m_IsBodyInsideSignalConnector.Setup();

            // CreateVisual returns its result through this callback; the base version calls it
            // before its first yield, while overrides may take longer.
            StartCoroutine(CreateVisual((visual) =>
            {
                m_Visual = visual;
            }));

            
            // Resumes only after the callback has stored a visual, so the steps below have a mesh
            // and a collider to work on.
            yield return new WaitUntil(() => m_Visual != null);

            HandleStartHighlighting();

            // SnapFieldData zones skip the ChangeSize call below, so Initialize does not resize
            // their mesh and collider.
            if (this is SnapFieldData)
                yield break;
            // In the base cube the mesh already matches these dimensions, but the BoxCollider is
            // only sized here.
            ChangeSize(new Vector3(MainData.m_Width, MainData.m_Height, MainData.m_Depth));
        }

        /// <summary>
        /// Gets or creates the shared material for Color, then puts it into every material slot of
        /// every Renderer under go.
        /// </summary>
        protected void SetColor(GameObject go)
        {
            if (go == null)
                return;
            Material mat = null;
            // The first zone with a given colour builds a transparent URP Lit material; later
            // zones of that colour reuse it.
            if (!m_MaterialDictionary.TryGetValue(Color, out mat))
            {
                mat = MaterialHelper.CreateURPLitMaterial();
                mat.name = "ZoneMaterial";
                MaterialHelper.SetSurfaceType(mat, MaterialHelper.SurfaceType.Transparent);
                mat.SetColor("_BaseColor", Color);
                m_MaterialDictionary.Add(Color, mat);
            }
            var renderers = go.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                // The materials getter returns a copy of the array, so the slots are filled in
                // that copy and assigned back; writing into the copy alone would not change the
                // renderer.
                Material[] materials = renderer.materials;
                for (int j = 0; j < renderer.materials.Length; j++)
                {
                    materials[j] = mat;
                }
                renderer.materials = materials;
            }
        }

        /// <summary>
        /// The base version builds the cube synchronously and hands it over before yielding once.
        /// </summary>
        protected virtual IEnumerator CreateVisual(Action<GameObject> setVisual)
        {
            GameObject visual = CreateCube();
            setVisual?.Invoke(visual);
            yield return null;
        }

        /// <summary>
        /// Identity local transform and unit scale keep the mesh and collider in the zone's own
        /// local units, so the dimensions map directly onto the zone's axes.
        /// </summary>
        protected GameObject CreateCube()
        {
            GameObject visual = new GameObject("TriggerZoneVisual");
            visual.transform.SetParent(this.transform);
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localRotation = Quaternion.identity;
            visual.transform.localScale = Vector3.one;
            BoxCollider boxCollider = visual.AddComponent<BoxCollider>();
            MeshFilter meshFilter = visual.AddComponent<MeshFilter>();

            if (HasRenderer)
            {
                MeshRenderer meshRenderer = visual.AddComponent<MeshRenderer>();
                meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            }

            // A trigger lets other colliders pass through and only produces enter and exit
            // messages.
            boxCollider.isTrigger = true;

            // The mesh is built from the MainData dimensions current at creation.
            meshFilter.mesh = GenerateCubeMesh();
            SetColor(visual);
            return visual;
        }

        /// <summary>
        /// Does nothing until a visual with a MeshFilter exists.
        /// </summary>
        private void RegenerateCubeMesh()
        {
            if (m_Visual == null)
                return;
            MeshFilter meshFilter = m_Visual.GetComponent<MeshFilter>();
            if (meshFilter == null)
                return;

            meshFilter.mesh = GenerateCubeMesh();
        }

        /// <summary>
        /// Empty hook that Initialize calls once the visual exists; subclasses override it.
        /// </summary>
        protected virtual void HandleStartHighlighting()
        {

        }

        /// <summary>
        /// Builds a box centred on the origin with half-extents of the stored dimensions. Each face
        /// has its own four vertices so it can carry a flat normal, giving 24 vertices and 12
        /// triangles. Example: dimensions 2, 1, 4 put the corners at ±1, ±0.5 and ±2.
        /// </summary>
        private Mesh GenerateCubeMesh()
        {
            float3 scaledSize = new float3(MainData.m_Width * 0.5f, MainData.m_Height * 0.5f, MainData.m_Depth * 0.5f);


            // Negative dimensions are flipped, so -2 gives the same ±1 extents as 2 and the vertex
            // layout is never mirrored.
            if (MainData.m_Width < 0)
                scaledSize.x *= -1;

            if (MainData.m_Height < 0)
                scaledSize.y *= -1;

            if (MainData.m_Depth < 0)
                scaledSize.z *= -1;

            // Faces come in the order -Z, +Z, +X, -X, +Y, -Y, four corners each, matching the
            // blocks of normals below.
            Vector3 p0 = new Vector3(-scaledSize.x, scaledSize.y, -scaledSize.z);
            Vector3 p1 = new Vector3(scaledSize.x, scaledSize.y, -scaledSize.z);
            Vector3 p2 = new Vector3(scaledSize.x, -scaledSize.y, -scaledSize.z);
            Vector3 p3 = new Vector3(-scaledSize.x, -scaledSize.y, -scaledSize.z);

            Vector3 p4 = new Vector3(-scaledSize.x, scaledSize.y, scaledSize.z);
            Vector3 p5 = new Vector3(-scaledSize.x, -scaledSize.y, scaledSize.z);
            Vector3 p6 = new Vector3(scaledSize.x, -scaledSize.y, scaledSize.z);
            Vector3 p7 = new Vector3(scaledSize.x, scaledSize.y, scaledSize.z);

            Vector3 p8 = new Vector3(scaledSize.x, scaledSize.y, -scaledSize.z);
            Vector3 p9 = new Vector3(scaledSize.x, scaledSize.y, scaledSize.z);
            Vector3 p10 = new Vector3(scaledSize.x, -scaledSize.y, scaledSize.z);
            Vector3 p11 = new Vector3(scaledSize.x, -scaledSize.y, -scaledSize.z);

            Vector3 p12 = new Vector3(-scaledSize.x, scaledSize.y, scaledSize.z);
            Vector3 p13 = new Vector3(-scaledSize.x, scaledSize.y, -scaledSize.z);
            Vector3 p14 = new Vector3(-scaledSize.x, -scaledSize.y, -scaledSize.z);
            Vector3 p15 = new Vector3(-scaledSize.x, -scaledSize.y, scaledSize.z);

            Vector3 p16 = new Vector3(-scaledSize.x, scaledSize.y, scaledSize.z);
            Vector3 p17 = new Vector3(scaledSize.x, scaledSize.y, scaledSize.z);
            Vector3 p18 = new Vector3(scaledSize.x, scaledSize.y, -scaledSize.z);
            Vector3 p19 = new Vector3(-scaledSize.x, scaledSize.y, -scaledSize.z);

            Vector3 p20 = new Vector3(-scaledSize.x, -scaledSize.y, scaledSize.z);
            Vector3 p21 = new Vector3(-scaledSize.x, -scaledSize.y, -scaledSize.z);
            Vector3 p22 = new Vector3(scaledSize.x, -scaledSize.y, -scaledSize.z);
            Vector3 p23 = new Vector3(scaledSize.x, -scaledSize.y, scaledSize.z);

            Vector3[] vertices = new Vector3[]
            {
                p0, p1, p2, p3,
                p4, p5, p6, p7,
                p8, p9, p10, p11,
                p12, p13, p14, p15,
                p16, p17, p18, p19,
                p20, p21, p22, p23,
            };

            // Each quad is two triangles that share its first and third vertex, for example 0-1-2
            // and 2-3-0.
            int[] triangles = new int[]
            {
               0, 1, 2, 2, 3, 0,
               4, 5, 6, 6, 7, 4,
               8, 9, 10, 10, 11, 8,
               12, 13, 14, 14, 15, 12,
               16, 17, 18, 18, 19, 16,
               20, 21, 22, 22, 23, 20
            };

            Vector3[] normals = new Vector3[]{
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

        /// <summary>
        /// Does nothing without a visual or a BoxCollider.
        /// </summary>
        private void ResizeCollider()
        {
            if (m_Visual == null)
                return;
            BoxCollider boxCollider = m_Visual.GetComponent<BoxCollider>();
            if (boxCollider == null)
                return;

            // The collider takes the full stored dimensions, which match the mesh whose vertices
            // sit at half of each; here the values are copied as stored, without the sign flip the
            // mesh applies.
            Vector3 size = new Vector3()
            {
                x = MainData.m_Width,
                y = MainData.m_Height,
                z = MainData.m_Depth
            };
            boxCollider.size = size;
        }
    }
}
