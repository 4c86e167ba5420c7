/*
 * Records which runtime script assets are attached to an object and lists component and inspector
 * view types through the reference provider's RuntimeScriptingManager. Adding a component stores
 * its asset id in the serialized data before attaching the component to this GameObject.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarreDex.Core.Components.Inspectors;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.Components {
	public class RuntimeScriptingData : DataComponentBase {
		public class Data : DataBase {
			[JsonProperty("m_AssignedScriptAssets")] public List<string> m_AssignedScriptAssets = new();
			/// <summary>
			/// Returns the live list rather than a copy.
			/// </summary>
			public override List<string> GetAssetReferences() {
				return m_AssignedScriptAssets;
			}
		}

		Data m_Data = new();
		public List<string> AssignedScriptAssets => m_Data.m_AssignedScriptAssets;

		public List<KeyValuePair<string, Type>> GetAvailableCustomDataComponents(IReferenceProvider referenceProvider) {
			return referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(DataComponentBase));
		}

		public List<Type> GetAvailableCustomDataComponentViews(IReferenceProvider referenceProvider) {
			// Only each pair's Value type is kept, in the order returned.
			var cDataPairs = referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(DataComponentInspectorViewBase));
			var returnList = new List<Type>();
			foreach( var pair in cDataPairs ) {
				returnList.Add(pair.Value);
			}
			return returnList;
		}

		public object AddCustomDataComponent( Type type, IReferenceProvider referenceProvider ) {
			// The asset id is recorded on every call, so adding the same type twice stores it
			// twice.
			m_Data.m_AssignedScriptAssets.Add(referenceProvider.RuntimeScriptingManager.GetAssetIdFromType(type));
			return referenceProvider.RuntimeScriptingManager.AddRuntimeComponent( this.gameObject, type );
		}

		public override DataBase GetData() {
			return m_Data;
		}

		public override void SetData( DataBase data ) {
			m_Data = data as Data;
		}

		/// <summary>
		/// Nothing needs restoring after load; the asset ids live entirely in m_Data.
		/// </summary>
		public override void AfterDeserialization() {
		}
	}
}
