using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using GarreDex.Core.ExposedChildren;

namespace GarreDex.Core.Components
{
    /// <summary>
    /// Identity of a scene object: guid, display name, tags, parent link and exposed-child state,
    /// registered with ObjectManager.
    /// </summary>
    public class ObjectIdentifierData : DataComponentBase
    {
        private Data m_Data = new Data();
        private Guid m_MaterialGuid = Guid.Empty; // Only used when is exposed child

        public Guid Guid => m_Data.m_Guid;
        public string GuidString => m_Data.m_Guid.ToString();
        public string Name => m_Data.m_ObjectName;
        public bool IsExposedChild => m_Data.m_IsExposedChild;
        /// <summary>
        /// Outside exposed children, this always returns Guid.Empty, even after SetMaterialGuid.
        /// </summary>
        public Guid MaterialGuid => m_Data.m_IsExposedChild ? m_MaterialGuid : Guid.Empty;
        public bool HasExposedChild
        {
            get
            {
                VisualObjectData visualObjectData = GetComponent<VisualObjectData>();
                if (visualObjectData == null)
                    return false;

                return visualObjectData.HasExposedChild;
            }
        }
        public HashSet<string> Tags => m_Data.m_Tags;
        public bool HasExposedChildrenLegacyHandlingSucceeded => m_Data.m_HasExposedChildrenLegacyHandlingSucceeded;

        void Awake()
        {
            m_Data.m_GameObject = gameObject;
        }

        void OnDestroy()
        {
            ObjectManager.Instance?.DeregisterObject(this);
        }

        public override void AfterDeserialization()
        {
            // Deregister under the old guid before replacing it, so the manager does not keep a
            // stale key.
            ObjectManager.Instance?.DeregisterObject(this);

            // Throws if the stored string is empty or not a guid.
            m_Data.m_Guid = new Guid(m_Data.m_GuidString);

            ObjectManager.Instance?.RegisterObject(this);

            // A saved name wins over the object name. If no name was saved, the current object
            // name is stored.
            if (string.IsNullOrEmpty(m_Data.m_ObjectName))
                m_Data.m_ObjectName = gameObject.name;
            else
                gameObject.name = m_Data.m_ObjectName;
            m_Data.m_GameObject = gameObject;

            // Runs as a coroutine because VisualObjectData may be added only after this component.
            StartCoroutine(HandleExposedChildrenLegacyCompability());
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            m_Data = data as Data;
        }

        /// <summary>
        /// adds a new tag to the object tags if name is not empty
        /// </summary>
        public void AddTag(string tag)
        {
            if (string.IsNullOrEmpty(tag))
                return;
            m_Data.m_Tags.Add(tag);
        }

        /// <summary>
        /// removes a tag if object tags are containing the tag
        /// </summary>
        public void RemoveTag(string tag)
        {
            if (!m_Data.m_Tags.Remove(tag))
                Debug.LogWarning("Tag " + tag + " couldn't be removed, because Object doesn't has this tag");
        }

        public void ChangeName(string name, bool invokeOnLocationObjectsChanged = true)
        {
            // Null or empty names are ignored, so an object can never be renamed to blank.
            if (string.IsNullOrEmpty(name))
                return;
            m_Data.m_ObjectName = name;
            gameObject.name = name;
            // ObjectManager.Instance is accessed here without a null check.
            if (invokeOnLocationObjectsChanged)
                ObjectManager.Instance.InvokeOnLocationObjectsChanged();
        }

        public void SetParent(ObjectIdentifierData parent)
        {
            if (m_Data.m_IsExposedChild)
                return; // Can not change parents of exosed children

            if (parent == null)
            {
                // A null parent detaches the object to the scene root and clears the stored link.
                m_Data.m_ParentGuid = null;
                transform.SetParent(null);
                return;
            }

            m_Data.m_ParentGuid = parent.GuidString;
            transform.SetParent(parent.transform);
        }

        public void ReconstructParent()
        {
            // An unresolved parent guid yields null, which detaches the object.
            if (string.IsNullOrEmpty(m_Data.m_ParentGuid) || !m_Data.m_ReconstructParent || m_Data.m_IsExposedChild)
                return;
            ObjectIdentifierData parentObject = ObjectManager.Instance?.GetObjectIdentifierData(m_Data.m_ParentGuid);
            SetParent(parentObject);
        }

        /// <summary>
        /// Keeps the guid and its string form in step. The registration in ObjectManager is not
        /// updated here.
        /// </summary>
        public void ChangeGuid(Guid guid)
        {
            m_Data.m_Guid = guid;
            m_Data.m_GuidString = guid.ToString();
        }

        public void SetReconstructParent(bool value)
        {
            m_Data.m_ReconstructParent = value;
        }

        /// <summary>
        /// Sets the material guid, which is returned by MaterialGuid when this object is an exposed child
        /// </summary>
        public void SetMaterialGuid(Guid materialGuid)
        {
            m_MaterialGuid = materialGuid;
        }

        /// <summary>
        /// Returns the guid of the parent of this Object. For exposed children it is the guid of the owning parent object
        /// </summary>
        public string GetParentGuidAsString()
        {
            if (!m_Data.m_IsExposedChild)
                return m_Data.m_ParentGuid;

            ExposedChildData ownerOfExposedChild = GetComponent<ExposedChildData>();
            if (ownerOfExposedChild == null)
            {
                Debug.LogError(" No exposed Child Data found");
                return null;
            }
            return ownerOfExposedChild.ParentObjectIdentifierGuid.ToString();
        }

        /// <summary>
        /// Turns the current Object to an Exposed Child, using the given guid, and register it to the ObjectManger
        /// </summary>
        public void RegisterExposedChild(Guid childGuid)
        {
            m_Data.m_Guid = childGuid;
            m_Data.m_IsExposedChild = true;
            ObjectManager.Instance?.RegisterObject(this);
        }

        public bool HasTag(string tag)
        {
            return m_Data.m_Tags.TryGetValue(tag, out _);
        }

        IEnumerator HandleExposedChildrenLegacyCompability()
        {
            // Only data that still holds legacy lists needs conversion.
            if (m_Data.m_ExposedChildPaths.Count == 0)
                yield break;
            m_Data.m_HasExposedChildrenLegacyHandlingSucceeded = false;

            VisualObjectData visualObject = null;
            // Polls once per frame until the visual component exists. This never ends if it is
            // never added.
            while (visualObject == null)
            {
                visualObject = GetComponent<VisualObjectData>();
                yield return null;
            }

            List<ExposedChild> exposedChildren = new List<ExposedChild>();
            for (int i = 0; i < m_Data.m_ExposedChildPaths.Count; i++)
            {
                ExposedChild exposedChild = new ExposedChild();
                exposedChild.IndexPath = m_Data.m_ExposedChildPaths[i];
                // The guid list is indexed in step with the paths. It is assumed to be at least as
                // long.
                if (!System.Guid.TryParse(m_Data.m_ExposedChildGuids[i], out System.Guid id))
                {
                    Debug.LogError("Handling Exposed Children legacy failed. Couldn't parse guid.");
                    m_Data.m_HasExposedChildrenLegacyHandlingSucceeded = false;
                    // Marking failure keeps the legacy lists from being cleared on the next save.
                    yield break;
                }
                exposedChild.Id = id;
                // Missing visibility or material entries default to visible and no material.
                if (m_Data.m_ExposedChildrenVisibilities.Count > i)
                    exposedChild.Visibility = m_Data.m_ExposedChildrenVisibilities[i];
                else
                    exposedChild.Visibility = true;
                if (m_Data.m_ExposedChildrenMaterials.Count > i)
                    exposedChild.MaterialGuid = m_Data.m_ExposedChildrenMaterials[i];
                else
                    exposedChild.MaterialGuid = Guid.Empty;
                exposedChildren.Add(exposedChild);
            }

            visualObject.HandleExposedChildrenLegacyCompability(exposedChildren);
            m_Data.m_HasExposedChildrenLegacyHandlingSucceeded = true;
        }

        public class Data : DataBase
        {
            /// <summary>
            /// Guid or string! there is a seperate Guid field that you can get via "Guid"
            /// </summary>
            [JsonProperty]
            public string m_GuidString = "";
            /// <summary>
            /// the name of the object. for example the displayname of a user interface
            /// this is shown in the editor object hierachy
            /// </summary>
            [JsonProperty]
            public string m_ObjectName = "";
            /// <summary>
            /// True when is exposed child
            /// </summary>
            [JsonProperty]
            public bool m_IsExposedChild = false;
            /// <summary>
            /// If m_IsExposedChild is true, m_ParentGuid is the Guid of the Parent otherwise it is the guid of the parent Object, if it has one (can be null)
            /// </summary>
            [JsonProperty]
            public string m_ParentGuid;

            [JsonIgnore]
            public GameObject m_GameObject;

            /// <summary>
            /// legacy first child path, from game object, with Indexes leading to parent
            /// </summary>
            [JsonProperty]
            public List<List<int>> m_ExposedChildPaths = new List<List<int>>();
            /// <summary>
            /// legacy, guids of all exposed children of the object. to identify them after restarting the app
            /// </summary>
            [JsonProperty]
            public List<string> m_ExposedChildGuids = new List<string>();
            /// <summary>
            /// legacy, visibilities of all exposed children of the object
            /// </summary>
            [JsonProperty]
            public List<bool> m_ExposedChildrenVisibilities = new List<bool>();
            /// <summary>
            /// legacy first applied material guids to all exposed children of the object.
            /// </summary>
            [JsonProperty]
            public List<Guid> m_ExposedChildrenMaterials = new List<Guid>();
            /// <summary>
            /// the tags, that are assigned to this object
            /// </summary>
            [JsonProperty]
            public HashSet<string> m_Tags = new HashSet<string>();
            [JsonProperty]
            public bool m_ReconstructParent = true;

            /// <summary>
            /// Not serialized. It is rebuilt from m_GuidString after load, so a new random guid
            /// only survives for objects that were never saved.
            /// </summary>
            [JsonIgnore]
            public Guid m_Guid = Guid.NewGuid();
            [JsonIgnore]
            public bool m_HasExposedChildrenLegacyHandlingSucceeded = true;

            public override List<string> GetAssetReferences()
            {
                return null;
            }

            [OnSerializing]
            internal void OnSerializingMethod(StreamingContext context)
            {
                m_GuidString = m_Guid.ToString();
                // Comparing with null here also catches a GameObject that Unity has destroyed.
                if (this != null && m_GameObject != null && string.IsNullOrEmpty(m_ObjectName))
                    m_ObjectName = m_GameObject.name;
                // Once conversion succeeded, legacy lists are dropped so they are not saved again.
                if (m_HasExposedChildrenLegacyHandlingSucceeded)
                {
                    // Clear lists
                    m_ExposedChildPaths.Clear();
                    m_ExposedChildGuids.Clear();
                    m_ExposedChildrenVisibilities.Clear();
                    m_ExposedChildrenMaterials.Clear();
                }
            }
        }
    }
}
