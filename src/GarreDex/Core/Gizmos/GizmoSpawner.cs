/*
 * Scene singleton that attaches a gizmo prefab to a data component, picking the prefab by the
 * component's full type name from a list filled in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using GarreDex.Core.Components;

namespace GarreDex.Core.Gizmos
{
    public class GizmoSpawner : MonoBehaviour
    {
        public static GizmoSpawner Instance { get; private set; }

        [System.Serializable]
        public class GizmoData
        {
            public string DataComponentType;
            public GameObject Prefab;
        }

        [SerializeField]
        private List<GizmoData> m_GizmoData = new List<GizmoData>();

        /// <summary>
        /// The first instance wins; later ones leave Instance unchanged, and OnDestroy clears it
        /// only if this object holds it.
        /// </summary>
        private void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            if(Instance == this)
            {
                Instance = null;
            }
        }

        public void SpawnGizmo(DataComponentBase dataComponent)
        {
            if(dataComponent == null)
            {
                return;
            }

            // Type.ToString gives the namespace-qualified name, so entries must use it, for
            // example GarreDex.Core.Components.AudioData. The first matching entry is used, and a
            // missing entry or prefab logs an error.
            string dataComponentType = dataComponent.GetType().ToString();
            GizmoData gizmoData = m_GizmoData.Find(x => x.DataComponentType == dataComponentType);

            if (gizmoData != null && gizmoData.Prefab != null)
            {
                 // Parenting to the component's transform makes the gizmo move with the object.
                 Instantiate(gizmoData.Prefab, dataComponent.transform);
            }
            else
            {
                Debug.LogError("Couldn't find entry for: " + dataComponentType);
            }
        }
    }
}
