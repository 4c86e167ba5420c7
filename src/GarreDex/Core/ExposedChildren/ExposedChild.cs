/*
 * Keeps a serializable list of a parent's descendants that are exposed for editing. Each entry is
 * found by a path of child indices from the parent's transform and is tied to an object id.
 * AddExposedChildPath records a new path and InitializeExposedChildren rebuilds components on
 * load; both walk the path with GetChildByPath and attach identifier, visibility, transform and
 * exposed-child components through AddDataComponentsToExposedChild. UpdateExposedChild finds an
 * object by id and copies its live visibility, material and transform values back into the record.
 * RemoveExposedChild deletes the object after notifying its exposed-child component.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.ExposedChildren
{
    /// <summary>
    /// Persisted description of one exposed descendant. The JSON names are given explicitly, so
    /// renaming the fields does not change saved data.
    /// </summary>
    public class ExposedChild
    {
        [JsonProperty("TransformData")]
        public ExposedChildTransformData TransformData;
        /// <summary>
        /// Child indices walked from the parent, one per hierarchy level, without the parent's own
        /// entry. For example, [2, 0] is the first child of the parent's third child.
        /// </summary>
        [JsonProperty("IndexPath")]
        public List<int> IndexPath = new List<int>();
        /// <summary>
        /// Guid.Empty marks a record without an id; UpdateExposedChild finds nothing for it and
        /// RemoveExposedChild throws.
        /// </summary>
        [JsonProperty("Object Id")]
        public Guid Id = Guid.Empty;
        [JsonProperty("Visibility")]
        public bool Visibility = true;
        [JsonProperty("Material")]
        public Guid MaterialGuid = Guid.Empty;
    }
    
    /// <summary>
    /// Snapshot of the values UpdateExposedChild reads from a TransformData component and
    /// AddDataComponentsToExposedChild writes back; every vector defaults to zero.
    /// </summary>
    public class ExposedChildTransformData
    {
        [JsonProperty("WorldPosition")]
        public Vector3 WorldPosition = Vector3.zero;
        [JsonProperty("Rotation")]
        public Vector3 Rotation = Vector3.zero;
        [JsonProperty("Scale")]
        public Vector3 Scale = Vector3.zero;
        [JsonProperty("CenterOffset")]
        public Vector3 CenterOffset = Vector3.zero;
    }

    public static class ExposedChildrenUtilities
    {

        /// <summary>
        /// Rebuilds components for each stored record, then applies its stored material. A record
        /// whose path no longer resolves gets no components, and its material is skipped because
        /// childData stays null.
        /// </summary>
        public static void InitializeExposedChildren(List<ExposedChild> exposedChildren, Transform parent)
        {
            foreach (ExposedChild exposedChild in exposedChildren)
            {
                GameObject child = GetChildByPath(parent, exposedChild.IndexPath);
                AddDataComponentsToExposedChild(parent.gameObject, child, exposedChild, out var childData);
                if (childData != null)
                {
                    childData.ApplyMaterial(exposedChild.MaterialGuid);
                }
            }
        }

        public static void AddExposedChildPath(Transform parent, List<ExposedChild> exposedChildren, List<int> indexPath)
        {
            // A null or empty path is ignored, as is a path holding only the root, which would
            // refer to the parent itself.
            if (indexPath == null || indexPath.Count <= 1)
            {
                return;
            }

            // The path arrives with the parent's own entry first. Removing it also changes the
            // caller's list; for example, [0, 2, 1] becomes [2, 1].
            indexPath.RemoveAt(0);

            // A path that is already exposed is not added twice; the comparison runs after the
            // leading entry has been dropped.
            if (ContainsChildIndexPath(exposedChildren, indexPath))
            {
                return;
            }

            ExposedChild newExposedChild = new ExposedChild();

            // A fresh id is generated, and no transform snapshot is set yet.
            newExposedChild.Id = Guid.NewGuid();
            newExposedChild.IndexPath = indexPath;
            exposedChildren.Add(newExposedChild);

            GameObject child = GetChildByPath(parent, indexPath);
            AddDataComponentsToExposedChild(parent.gameObject, child, newExposedChild, out _);
        }

        /// <summary>
        /// Updates the data of a specific exposed child from the in world object.
        /// </summary>
        /// <param name="parent">Transform of the parent GameObject that contains the exposed children.</param>
        /// <param name="exposedChild">Exposed child object to get the data from.</param>
        public static void UpdateExposedChild(Transform parent, ExposedChild exposedChild)
        {
            // Searches by id rather than by path, including inactive descendants; nothing is
            // updated when the id is empty or not found.
            GameObject child = GetExposedChildGameObjectById(parent, exposedChild.Id);

            if (child != null)
            {
                if (child.GetComponent<VisibilityData>() != null)
                {
                    exposedChild.Visibility = child.GetComponent<VisibilityData>().IsVisible;
                }

                ExposedChildData exposedChildData = child.GetComponent<ExposedChildData>();
                if (exposedChildData != null)
                {
                    exposedChild.MaterialGuid = exposedChildData.MaterialGuid;
                }

                TransformData transformData = child.GetComponent<TransformData>();
                if (transformData != null)
                {
                    // A new snapshot object is assigned on each update instead of changing the old
                    // one.
                    exposedChild.TransformData = new ExposedChildTransformData()
                    {
                        WorldPosition = transformData.WorldPosition,
                        Rotation = transformData.Rotation,
                        Scale = transformData.Scale,
                        CenterOffset = transformData.CenterOffset
                    };
                }
            }
        }

        /// <summary>
        /// Each missing piece throws a NullReferenceException with its own message. OnDelete runs
        /// before the game object is destroyed, and Unity carries out Destroy at the end of the
        /// current frame.
        /// </summary>
        public static void RemoveExposedChild(IReferenceProvider referenceProvider, ExposedChild exposedChild)
        {
            if (exposedChild == null  || exposedChild.Id == Guid.Empty)
            {
                throw new NullReferenceException("ExposedChild is null or has an empty Id");
            }
            
            ObjectIdentifierData objectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(exposedChild.Id);

            if (objectIdentifierData == null)
            {
                throw new NullReferenceException($"ExposedChild with Id {exposedChild.Id} not found in ObjectManager");
            }

            ExposedChildData exposedChildData = objectIdentifierData.GetComponent<ExposedChildData>();

            if (exposedChildData == null)
            {
                throw new NullReferenceException($"ExposedChildData component not found on object with Id {exposedChild.Id}");
            }

            exposedChildData.OnDelete();
            UnityEngine.Object.Destroy(objectIdentifierData.gameObject);
        }

        /// <summary>
        /// Compares index lists element by element; lists of different length never match. For
        /// example, [1, 2] matches [1, 2] but not [1, 2, 0].
        /// </summary>
        private static bool ContainsChildIndexPath(List<ExposedChild> exposedChildren, List<int> indexPath)
        {
            foreach (var exposedChild in exposedChildren)
            {
                bool isEqual = true;
                if (exposedChild.IndexPath.Count == indexPath.Count)
                {
                    for (int i = 0; i < exposedChild.IndexPath.Count; i++)
                    {
                        if (exposedChild.IndexPath[i] != indexPath[i])
                        {
                            isEqual = false;
                            break;
                        }
                    }

                    if (isEqual)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static GameObject GetExposedChildGameObjectById(Transform parent, Guid exposedChildId)
        {
            if (exposedChildId == Guid.Empty)
            {
                return null;
            }

            // Passing true includes inactive objects, so hidden exposed children are still found;
            // the parent's own component is part of the search too.
            ObjectIdentifierData[] objectIdentifierDatas = parent.GetComponentsInChildren<ObjectIdentifierData>(true);

            foreach (var objectIdentifierData in objectIdentifierDatas)
            {
                if (objectIdentifierData.Guid == exposedChildId)
                {
                    return objectIdentifierData.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the path with one GetChild per index. An out-of-range index logs a warning naming
        /// the parent and returns null, and an empty path returns the parent itself. For example,
        /// with path [1, 0] it moves to child 1, then to that child's first child.
        /// </summary>
        private static GameObject GetChildByPath(Transform parent, List<int> path)
        {
            Transform currentTransform = parent;
            foreach (int index in path)
            {
                if (index < 0 || index >= currentTransform.childCount)
                {
                    Debug.LogWarning(string.Format("Invalid path index {0} for object {1}", index, parent.gameObject.name));
                    return null;
                }
                currentTransform = currentTransform.GetChild(index);
            }
            return currentTransform.gameObject;
        }

        /// <summary>
        /// Needs an ObjectIdentifierData on the parent, whose guid links the child back to it;
        /// without one, an exception is logged and nothing is added. childData is null whenever no
        /// components were added.
        /// </summary>
        private static void AddDataComponentsToExposedChild(GameObject parentObject, GameObject childObject, ExposedChild exposedChild, out ExposedChildData childData)
        {
                
            childData = null;
            ObjectIdentifierData parentData = parentObject.GetComponent<ObjectIdentifierData>();

            if (parentData == null)
            {
                Debug.LogException(new NullReferenceException("Couldn't find object identifier data"));
                return;
            }

            if (childObject != null)
            {
                var idData = childObject.AddComponent<ObjectIdentifierData>();
                idData.ChangeName(childObject.name, false);
                    
                        
                childObject.AddComponent<VisibilityData>().ChangeVisibility(exposedChild.Visibility);
                TransformData transformData = childObject.AddComponent<TransformData>();

                // Stored values are applied only when a snapshot exists; a newly exposed child has
                // none, so its transform is left as it is.
                if (exposedChild.TransformData != null)
                {
                    transformData.ChangePosition(exposedChild.TransformData.WorldPosition);
                    transformData.ChangeRotation(exposedChild.TransformData.Rotation);
                    transformData.ChangeScale(exposedChild.TransformData.Scale);
                    transformData.ChangeCenterOffset(exposedChild.TransformData.CenterOffset);
                }
                        
                childData = childObject.AddComponent<ExposedChildData>();
                childData.SetParentGuid(parentData.Guid);
                idData.RegisterExposedChild(exposedChild.Id);
            }
        }
    }
}
