/*
 * Keeps a reflection probe's settings in a serializable data object and applies them to a Unity
 * ReflectionProbe found or created under this object. Awake and AfterDeserialization both apply
 * every stored value to the probe. The Change methods update the data and the probe together,
 * except ChangeType, which only stores the value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace GarreDex.Core.Components {
	public class ReflectionProbeData : DataComponentBase {
		public class Data : DataComponentBase.DataBase {
			/// <summary>
			/// The default is the first enum member, OnLocationLoaded.
			/// </summary>
			[JsonProperty("m_Type")] public ReflectionProbeTypes m_Type;
			[JsonProperty("m_UseBoxProjection")] public bool m_UseBoxProjection = true;
			[JsonProperty("m_Size")] public Vector3 m_Size = Vector3.one * 10;
			/// <summary>
			/// This is an index into RESOLUTIONS, not a pixel size; the default 1 selects 64.
			/// </summary>
			[JsonProperty("m_ResolutionId")] public int m_ResolutionId = 1;

			public override List<string> GetAssetReferences() {
				return new List<string>();
			}
		}

		[Serializable]
		public enum ReflectionProbeTypes {
			OnLocationLoaded,
			Realtime,
		}

		public static readonly int[] RESOLUTIONS = new int[] { 32, 64, 128, 256, 512, 1024 };

		Data m_Data = new();
		ReflectionProbe m_ReflectionProbe;

		public ReflectionProbeTypes ReflectionProbeType => m_Data.m_Type;
		public bool UseBoxProjection => m_Data.m_UseBoxProjection;
		public Vector3 Size => m_Data.m_Size;
		public int ResolutionId => m_Data.m_ResolutionId;

		public ReflectionProbe ReflectionProbe => m_ReflectionProbe;

		void Awake() {
			m_ReflectionProbe = AddOrGetReflectionProbe();
			m_ReflectionProbe.cullingMask = -1025;

			// ChangeType only records the type, so ApplyType must follow before the probe's
			// refresh mode changes.
			ChangeType(m_Data.m_Type);
			ApplyType();
			ChangeProjection(m_Data.m_UseBoxProjection);
			ChangeSize(m_Data.m_Size);
			ChangeResolution(m_Data.m_ResolutionId);

			Gizmos.GizmoSpawner.Instance?.SpawnGizmo(this);
		}

		public override DataBase GetData() {
			return m_Data;
		}

		/// <summary>
		/// Only swaps the data object; the probe keeps its old settings until AfterDeserialization
		/// applies the new values.
		/// </summary>
		public override void SetData(DataBase data) {
			m_Data = data as Data;
		}

		public override void AfterDeserialization() {
			if (m_ReflectionProbe == null) {
				m_ReflectionProbe = AddOrGetReflectionProbe();
			}

			ChangeType(m_Data.m_Type);
			ApplyType();
			ChangeProjection(m_Data.m_UseBoxProjection);
			ChangeSize(m_Data.m_Size);
			ChangeResolution(m_Data.m_ResolutionId);
		}

		public void ChangeType(ReflectionProbeTypes rpType) {
			m_Data.m_Type = rpType;
		}

		public void ApplyType() {
			m_ReflectionProbe.mode = ReflectionProbeMode.Realtime;
			// Realtime probes refresh every frame; OnLocationLoaded probes get ViaScripting, so
			// they render only when RenderProbe is called, as ReflectionProbeHopperManager does.
			m_ReflectionProbe.refreshMode = ReflectionProbeTypes.Realtime == m_Data.m_Type ? ReflectionProbeRefreshMode.EveryFrame : ReflectionProbeRefreshMode.ViaScripting;
		}

		public void ChangeProjection( bool useBoxProjection ) {
			m_Data.m_UseBoxProjection = useBoxProjection;
			m_ReflectionProbe.boxProjection = useBoxProjection;
		}

		public void ChangeResolution(int resolutionId) {
			m_Data.m_ResolutionId = resolutionId;
			// resolutionId must lie from 0 to 5; for example, 3 sets 256, while 6 throws
			// IndexOutOfRangeException.
			m_ReflectionProbe.resolution = RESOLUTIONS[resolutionId];
		}

		public void ChangeSize( Vector3 size ) {
			m_Data.m_Size = size;
			m_ReflectionProbe.size = size;
		}

		/// <summary>
		/// Reuses a probe already on this object or any child; otherwise creates a child named
		/// ReflectionProbe at local origin with zero rotation.
		/// </summary>
		private ReflectionProbe AddOrGetReflectionProbe() {
			ReflectionProbe reflectionProbe = GetComponentInChildren<ReflectionProbe>();
			if( reflectionProbe == null ) {
				GameObject reflectionProbeChild = new GameObject();
				reflectionProbeChild.name = "ReflectionProbe";
				reflectionProbeChild.transform.parent = transform;
				reflectionProbeChild.transform.localPosition = Vector3.zero;
				reflectionProbeChild.transform.localEulerAngles = new Vector3(0, 0, 0);

				reflectionProbe = reflectionProbeChild.AddComponent<ReflectionProbe>();
			}
			return reflectionProbe;
		}
	}
}
