/*
 * Abstract base for components whose state travels as a DataBase payload through GetData, SetData
 * and AfterDeserialization. It resolves asset objects by GUID, either from a static shallow-asset
 * dictionary or from the reference provider's asset database. A static flag shared by all
 * components chooses the mode. Provider objects are found by scene object name on first use and
 * cached in static fields. Copy clones serialized state onto another GameObject through a JSON
 * round trip.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Hopper;
using GarreDex.Core.Misc;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Serialization;

namespace GarreDex.Core.Components
{
	[GenerateRuntimeBindings]
	public abstract class DataComponentBase : MonoBehaviour
	{
		public abstract class DataBase
		{
			public abstract List<string> GetAssetReferences();
		}

		public const int DEFAULT_LAYER = 0;
		public const int TELEPORT_LAYER = 31;
		public const int INTERACTABLE_LAYER = 28;
		public const int INTERACTION_DEFAULT_LAYER = 0;
		public const int PLAYER_LAYER = 30;
		public const int HAND_LAYER = 27;
		public const int GIZMO_LAYER = 10;

		private static IHopperReference m_HopperReference;
		private static IReferenceProvider m_ReferenceProvider;

		private static bool s_LoadShallowAssets = false;
		/// <summary>
		/// Keyed by asset GUID string. It must be set with SetShallowAssets before any lookup in
		/// shallow mode, because the lookups do not check it for null.
		/// </summary>
		private static Dictionary<string, ShallowAsset> s_ShallowAssets;

		public abstract DataBase GetData();
		public abstract void SetData(DataBase data);
		public abstract void AfterDeserialization();

		public static void SetLoadShallowAssets(bool loadShallowAssets)
		{
			s_LoadShallowAssets = loadShallowAssets;
		}
		public static bool LoadShallowAssets => s_LoadShallowAssets;

		public static void SetShallowAssets(Dictionary<string, ShallowAsset> shallowAssets)
		{
			s_ShallowAssets = shallowAssets;
		}

		protected T AddOrGetComponent<T>() where T : Component
		{
			// Actually try to get component before adding one.
			return (!gameObject.TryGetComponent<T>(out var t)) ? gameObject.AddComponent<T>() : t;
		}

		/// <summary>
		/// In shallow mode the string is used as the dictionary key exactly as given. Otherwise it
		/// must parse as a Guid, or null is returned.
		/// </summary>
		protected T GetObjectFromAssetGuid<T>(string assetGuid) where T : class
		{
			if (s_LoadShallowAssets)
			{
				if (!s_ShallowAssets.ContainsKey(assetGuid))
				{
					return null;
				}

				return s_ShallowAssets[assetGuid].Object as T;
			}
			if (Guid.TryParse(assetGuid, out var result))
			{
				return GetObjectFromAssetGuid<T>(result);
			}
			return null;
		}

		public static T GetShallowObjectFromAssetGuid<T>(string assetGuid) where T : class
		{
			if (!s_ShallowAssets.ContainsKey(assetGuid))
			{
				return null;
			}
			return s_ShallowAssets[assetGuid].Object as T;
		}

		protected T GetObjectFromAssetGuid<T>(Guid assetGuid) where T : class
		{
			// In shallow mode the Guid is turned back into a string with ToString, which gives the
			// lowercase hyphenated form. Dictionary keys must use that form to be found.
			return (LoadShallowAssets) ? GetObjectFromAssetGuid<T>(assetGuid.ToString()) : ReferenceProvider.AssetDatabase.Search(assetGuid)?.GetObject() as T;
		}

		protected void RegisterAssetRefreshCallback(string assetGuid)
		{
			try
			{
				// Strings that fail to parse throw here and the exception is swallowed, so the
				// call then does nothing.
				Guid assetGuid2 = Guid.Parse(assetGuid);
				RegisterAssetRefreshCallback(assetGuid2);
			}
			catch
			{
			}
		}

		protected void RegisterAssetRefreshCallback(Guid assetGuid)
		{
		}

		protected void DeregisterAssetRefreshCallback(string assetGuid)
		{
			try
			{
				Guid assetGuid2 = Guid.Parse(assetGuid);
				DeregisterAssetRefreshCallback(assetGuid2);
			}
			catch
			{
			}
		}

		protected void DeregisterAssetRefreshCallback(Guid assetGuid)
		{
		}

		protected virtual void Refresh(Asset asset)
		{
		}

		protected IHopperReference HopperReference
		{
			get
			{
				// A failed search leaves the field null, so the scene is searched again on each
				// access until the object exists. Once found, the cached value is shared by every
				// component.
				if (m_HopperReference == null)
				{
					GameObject gameObject = GameObject.Find("HopperProvider");
					if (gameObject != null)
					{
						m_HopperReference = gameObject.GetComponent<IHopperReference>();
					}
				}
				return m_HopperReference;
			}
		}

		protected IReferenceProvider ReferenceProvider
		{
			get
			{
				if (m_ReferenceProvider == null)
				{
					GameObject gameObject = GameObject.Find("ReferenceProvider");
					if (gameObject != null)
					{
						m_ReferenceProvider = gameObject.GetComponent<IReferenceProvider>();
					}
				}
				return m_ReferenceProvider;
			}
		}

		public virtual void OnInspectorClosed()
		{
		}

		public virtual void OnInspectorOpened()
		{
		}

		public T Copy<T>(GameObject target) where T : DataComponentBase
		{
			// Only members that Json.NET serializes are copied, so JsonIgnore fields and
			// unattributed private fields keep the target's values. Reference loops are skipped
			// rather than throwing.
			string value = JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			});
			T val = target.GetComponent<T>();
			if (val == null)
			{
				val = target.AddComponent<T>();
			}
			// Overwrites matching members on an existing or newly added T on the target.
			JsonConvert.PopulateObject(value, val);
			return val;
		}
	}
}
