/*
 * Component on a child object that is exposed from a parent visual object; it records the parent's
 * identifier and the applied material. Both values are JsonIgnore, so neither is part of a JSON
 * copy, and the Data payload lists no asset references. OnDelete removes the child from its
 * parent's ExposedChildren, from the object manager and from the scene, then refreshes the
 * hierarchy view and reinstantiates the parent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Misc;

namespace GarreDex.Core.Components
{

	public class ExposedChildData : DataComponentBase
	{
		public class Data : DataBase
		{
			public override List<string> GetAssetReferences()
			{
				return null;
			}
		}

		[JsonIgnore] 
		private Guid m_ParentObjectIdentifierGuid;
		[JsonIgnore]
		public Guid ParentObjectIdentifierGuid
		{
			get
			{
				return m_ParentObjectIdentifierGuid;
			}
		}


		[JsonIgnore]
		private Guid m_MaterialGuid;
		[JsonIgnore]
		public Guid MaterialGuid
		{
			get
			{
				return m_MaterialGuid;
			}
		}


		private Data m_Data = new Data();

		public override void AfterDeserialization()
		{
			
		}

		public override DataBase GetData()
		{
			return m_Data;
		}

		public override void SetData(DataBase data)
		{
			// A payload of any other type leaves m_Data null.
			m_Data = data as Data;
		}

		public void SetParentGuid(Guid parentGuid)
		{
			m_ParentObjectIdentifierGuid = parentGuid;
		}

		public void ApplyMaterial(Guid materialGuid)
		{
			if (gameObject != null)
			{
				Material objectFromAssetGuid = GetObjectFromAssetGuid<Material>(materialGuid);

				// An unresolved material clears the recorded GUID and leaves the object's current
				// materials in place.
				if (objectFromAssetGuid == null)
				{
					m_MaterialGuid = Guid.Empty;
					return;
				}
					

				MaterialHelper.ApplyMaterialRecursively(objectFromAssetGuid, gameObject, true);

				m_MaterialGuid = materialGuid;
			}
		}

		public void OnDelete()
		{
			// Each of the three lookups logs an error and returns before anything is changed.
			ObjectIdentifierData objectIdentifier = ObjectManager.Instance.GetObjectIdentifierData(m_ParentObjectIdentifierGuid);

			if (objectIdentifier == null)
			{
				Debug.LogError("Couldn't find parent Object Identifier of exposed child");
				return;
			}

			VisualObjectData visualObject = objectIdentifier.GetComponent<VisualObjectData>();

			if (visualObject == null)
			{
				Debug.LogError("Couldn't find parent visual object of exposed child");
				return;
			}

			ObjectIdentifierData childObjId = GetComponent<ObjectIdentifierData>();

			if (childObjId == null)
			{
				Debug.LogError("Couldn't find Object Identifier of exposed child");
				return;
			}

			// test if exposed object was used logic editor
			if (ReferenceProvider.LogicRunner.NodeTreesContainObject(childObjId.Guid))
			{
				// Thrown before any removal, so a refused delete leaves the parent, the manager
				// and the object untouched.
				throw new InvalidOperationException($"Exposed Object {childObjId.name} can't be deleted. Delete the corresponding nodes in the logic editor first.");
			}

			visualObject.ExposedChildren.RemoveAll(child => child.Id == childObjId.Guid);

			// deregister child in ObjectManager
			ObjectManager.Instance.DeregisterObject(childObjId);

			// Unity defers the actual destruction to the end of the frame, so the calls below
			// still run on this instance.
			Destroy(this);

			// invoke Runtime visual editor hierarchy changed to update runtime visualization
			ObjectManager.Instance.InvokeOnLocationObjectsChanged();

			ReferenceProvider.ObjectReinstantiator.Reinstantiate(visualObject);
		}
	}
}
