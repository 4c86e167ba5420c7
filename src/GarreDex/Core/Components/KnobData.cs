/*
 * Turns an object into a rotary knob driven by an XRKnob and keeps the knob's angle limits, step
 * and value in serializable Data. Init adds the XRKnob, applies the stored settings and loads the
 * model, then turns the knob off for one frame and on again. Later changes to the angle limits,
 * the increment, the model or the handle object write Data or rebuild the visuals. They then send
 * the stored value to the XRKnob again, so its rotation matches. The default model is a generated
 * mesh: a flat block with a small block offset along z.
 */
using GarreDex.Signals;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.XR.Content.Interaction;
using static GarreDex.Core.Components.VisualObjectData;
using Guid = System.Guid;
using System.Collections;

namespace GarreDex.Core.Components
{
    public class KnobData : ValueInteractableData
    {
        /// <summary>
        /// Holds angle limits, increment and value; SetData replaces it as a whole.
        /// </summary>
        private Data m_Data = new Data();

        private const string KNOB_GAME_OBJECT_NAME = "Knob";
        private XRKnob m_XRKnob;

        public float MinAngle => m_Data.m_MinAngle;
        public float MaxAngle => m_Data.m_MaxAngle;
        public float AngleIncrement => m_Data.m_AngleIncrement;
        protected override DataValueInteractable SubData => m_Data;

        private void OnEnable()
        {
            // m_XRKnob stays null until Init has run, so an enable before that adds no listener.
            if(m_XRKnob != null)
                m_XRKnob.onValueChange.AddListener(OnValueChanged);
        }
        private void OnDisable()
        {
            if(m_XRKnob != null)
                m_XRKnob.onValueChange.RemoveListener(OnValueChanged);
        }

        protected override async void Init()
        {
            base.Init();
            gameObject.name = KNOB_GAME_OBJECT_NAME;
            m_XRKnob = this.AddOrGetComponent<XRKnob>();
            m_XRKnob.onValueChange.AddListener(OnValueChanged);
            m_XRKnob.SetRotationRange(m_Data.m_MinAngle, m_Data.m_MaxAngle);
            m_XRKnob.SetAngleIncrement(m_Data.m_AngleIncrement);
            m_XRKnob.value = m_Data.m_Value;
            // Sets bits 0 and 28 of the interaction layer mask: (1 << 28) | 1 equals 268435457.
            m_XRKnob.interactionLayers = (1 << 28) | 1;
            m_DefaultModelColor = Color.red;
            // Init is async void, so its callers do not wait here; the lines below run only after
            // the model is set.
            await SetModel();
            // StartCoroutine needs an active GameObject, so an inactive knob skips the restart.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(RestartKnobCoroutine());
            }
        }

        public override DataComponentBase.DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataComponentBase.DataBase data)
        {
            m_Data = data as Data;
        }

        public override void ChangeValue(float value)
        {
            base.ChangeValue(value);
            // After the base handling, the XRKnob is moved to the same value.
            m_XRKnob.value = value;
        }

        public void ChangeMinAngle(float angle)
        {
            m_Data.m_MinAngle = angle;
            // The stored value is sent again after each limit or increment change, so the XRKnob
            // applies it under the new settings.
            m_XRKnob.SetRotationRange(m_Data.m_MinAngle, m_Data.m_MaxAngle);
            m_XRKnob.value = m_Data.m_Value;
        }

        public void ChangeMaxAngle(float angle)
        {
            m_Data.m_MaxAngle = angle;
            m_XRKnob.SetRotationRange(m_Data.m_MinAngle, m_Data.m_MaxAngle);
            m_XRKnob.value = m_Data.m_Value;
        }

        public void ChangeAngleIncrement(float angle)
        {
            m_Data.m_AngleIncrement = angle;
            m_XRKnob.SetAngleIncrement(m_Data.m_AngleIncrement);
            m_XRKnob.value = m_Data.m_Value;
        }

        public override void ChangeObjectGuid(Guid id, out string errorMessage)
        {
            base.ChangeObjectGuid(id, out errorMessage);
            // The knob is pointed at m_Handle after the base call, whatever errorMessage holds.
            m_XRKnob.SetHandle(m_Handle);
        }

        public override async Task SetModelAsset(Guid modelAssetGuid)
        {
            await base.SetModelAsset(modelAssetGuid);
            m_XRKnob.SetHandle(m_Handle);
            m_XRKnob.value = m_Data.m_Value;
            // Colliders come from every child of m_Visuals, so the new model's colliders become
            // the knob's interaction colliders.
            var colliders = m_Visuals.GetComponentsInChildren<Collider>();
            m_XRKnob.SetColliders(colliders);
        }

        public override void SetDefaultModel()
        {
            base.SetDefaultModel();
            m_MeshFilter.sharedMesh = GenerateHandle();
            // The BoxCollider goes on m_Handle's object, while the knob's handle is set to
            // m_Visuals.
            BoxCollider boxCollider = m_Handle.gameObject.AddComponent<BoxCollider>();
            Collider[] colliders = { boxCollider };
            m_XRKnob.SetColliders(colliders);
            m_XRKnob.SetHandle(m_Visuals);
            m_XRKnob.value = m_Data.m_Value;
        }

        protected override string TrySetLocationObjectAsHandle(string objectGuid, bool setPosToObjectPos = false)
        {
            // The base error message is returned unchanged; the knob's handle and value are
            // updated even when the message is not empty.
            string errorMessage = base.TrySetLocationObjectAsHandle(objectGuid, setPosToObjectPos);
            m_XRKnob.SetHandle(m_Handle);
            m_XRKnob.value = m_Data.m_Value;
            return errorMessage;
        }

        protected override void SetPositionToObjectPosition(ObjectIdentifierData objectInLocation)
        {
            // Only the position is copied; the knob keeps its own rotation.
            transform.position = objectInLocation.transform.position;
        }

        /// <summary>
        /// Generates the Mesh of the Handle, based on a Cube and a smaller offset Cube
        /// </summary>
        private Mesh GenerateHandle()
        {
            Mesh combinedMesh = new Mesh();
            // The base block measures 0.25 by 0.1 by 0.25; the lock block is 0.1 on each side.
            Mesh baseMesh = GenerateCubeMesh(0.25f, 0.1f, 0.25f);
            Mesh lockMesh = GenerateCubeMesh(0.1f, 0.1f, 0.1f);
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<int> triangles = new List<int>();
            int[] baseMeshIndices = baseMesh.GetIndices(0);
            //base mesh
            vertices.AddRange(baseMesh.vertices);
            normals.AddRange(baseMesh.normals);
            triangles.AddRange(baseMeshIndices);
            //lock mesh
            for (int i = 0; i < lockMesh.vertices.Length; i++)
            {
                Vector3 vertex = lockMesh.vertices[i];
                // Shifts every lock vertex 0.15 along z, so the lock block sits off-center on the
                // base.
                vertex.z += 0.15f;
                vertices.Add(vertex);
            }
            normals.AddRange(lockMesh.normals);
            foreach (int lockmeshIndex in lockMesh.GetIndices(0))
            {
                int index = lockmeshIndex;
                // Lock indices must point past the base vertices appended first; 24 matches a base
                // cube with four vertices on each of six faces, so lock index 3 becomes 27.
                index += 24;
                triangles.Add(index);
            }


            combinedMesh.vertices = vertices.ToArray();
            combinedMesh.normals = normals.ToArray();
            combinedMesh.triangles = triangles.ToArray();
            return combinedMesh;
        }

        private IEnumerator RestartKnobCoroutine()
        {
            // Disabling and re-enabling one frame apart runs the XRKnob's disable and enable
            // handling after its settings and handle are in place.
            m_XRKnob.enabled = false;
            yield return null;
            m_XRKnob.enabled = true;
        }
        public class Data : DataValueInteractable
        {
            [JsonProperty]
            public float m_AngleIncrement;

            /// <summary>
            /// The limits default to -90 and 90 degrees, a 180-degree sweep.
            /// </summary>
            [JsonProperty]
            public float m_MinAngle = -90;

            [JsonProperty]
            public float m_MaxAngle = 90;
        }
    }
}
