/*
 * When called, renders every ReflectionProbeData probe in the scene typed OnLocationLoaded,
 * because ApplyType gives those probes scripted refresh.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace GarreDex.Core.Components
{
	public class ReflectionProbeHopperManager : MonoBehaviour
	{
		public void OnLocationLoaded() {
			ReflectionProbeData[] rps = FindObjectsByType<ReflectionProbeData>(FindObjectsSortMode.None);
			foreach( ReflectionProbeData rp in rps ) {
				if( rp.ReflectionProbeType == ReflectionProbeData.ReflectionProbeTypes.OnLocationLoaded ) {
					rp.ReflectionProbe.RenderProbe();
				}
			}
		}
	}
}
