using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarreDex.Core.Components {

	/// <summary>
	/// Handles creating serialized objects based on the object ids
	/// </summary>
	public class ObjectManager : MonoBehaviour {
		/// <summary>
		/// Only the first instance to wake becomes Instance; later ones stay reachable but are
		/// never returned here.
		/// </summary>
		public static ObjectManager Instance { get; private set; }
		/// <summary> Event called when the location objects change </summary>
		public event Action<List<ObjectIdentifierData>> OnLocationObjectsChanged;

		/// <summary> The active location's objects </summary>
		public List<ObjectIdentifierData> Objects => m_Objects.Values.ToList();

		/// <summary> Called from Unity </summary>
		void Awake() {
			if (Instance == null) {
				Instance = this;
			}
		}

		/// <summary> Called from Unity </summary>
		void OnDestroy() {
			if (Instance == this) {
				Instance = null;
			}
		}

		/// <summary> Register a new ObjectIdentifierData with this manager </summary>
		public void RegisterObject(ObjectIdentifierData objectIdentifier) {
			if (objectIdentifier == null) {
				return;
			}

			// Dictionary.Add throws on a duplicate Guid, so registering the same object twice
			// fails before any event fires.
			m_Objects.Add(objectIdentifier.Guid, objectIdentifier);
			// Listeners receive a fresh copy of the values, so changing that list never touches
			// the registry.
			OnLocationObjectsChanged?.Invoke(Objects);
		}

		/// <summary> Deregister an existing ObjectIdentifierData from this manager </summary>
		public void DeregisterObject(ObjectIdentifierData objectIdentifier) {
			if (objectIdentifier == null) {
				return;
			}

			// Removing an unknown Guid is a no-op, yet the change event still fires.
			m_Objects.Remove(objectIdentifier.Guid);
			OnLocationObjectsChanged?.Invoke(Objects);
		}

		/// <summary> Returns an ObjectIdentifierData from a Guid </summary>
		public ObjectIdentifierData GetObjectIdentifierData(Guid guid) {
			m_Objects.TryGetValue(guid, out var returnId);
			return returnId;
		}

		/// <summary> Returns an ObjectIdentifierData from a Guid string </summary>
		public ObjectIdentifierData GetObjectIdentifierData(string guid) {
			if (Guid.TryParse(guid, out var result)) {
				return GetObjectIdentifierData(result);
			}
			return null;
		}

		/// <summary>
		/// Returns the live dictionary itself; edits through it skip OnLocationObjectsChanged.
		/// </summary>
		public Dictionary<Guid, ObjectIdentifierData> GetObjectIdentifierDict() {
			return m_Objects;
		}

		/// <summary> Get a list of ObjectIdentifierData that have a certain object component on them </summary>
		public List<ObjectIdentifierData> GetList(Type filterType = null) {
			if (filterType == null) {
				return Objects;
			}
			// Builds the full copy first, then keeps only objects carrying a component of
			// filterType.
			return Objects.Where(x => x.GetComponent(filterType) != null).ToList();
		}

		/// <summary> Invoke OnLocationObjectsChanged externally </summary>
		public void InvokeOnLocationObjectsChanged() {
			OnLocationObjectsChanged?.Invoke(Objects);
		}

		/// <summary> Clears all objects, regardless of lifecycle </summary>
		public void ClearAllObjects() {
			// No change event is raised here; call InvokeOnLocationObjectsChanged if listeners
			// must refresh.
			m_Objects.Clear();
		}

		private Dictionary<Guid, ObjectIdentifierData> m_Objects = new();
	}
}
