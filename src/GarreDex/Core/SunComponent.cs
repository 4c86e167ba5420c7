/*
 * Applies a location's SunData to the Light on the same GameObject, setting its colour, its
 * intensity and a rotation built from XAngle and YAngle with no roll.
 */
using UnityEngine;

namespace GarreDex.Core
{
	/// <summary>
	/// The component that makes a scene object a sun.
	/// </summary>
	[RequireComponent(typeof(Light))]
	public class SunComponent : MonoBehaviour
	{
		private Light m_Light;

		private void Awake()
		{
			m_Light = GetComponent<Light>();
		}

		public void ApplyLocationSunData(SunData sunData)
		{
			// A call that arrives before Awake finds m_Light null and changes nothing.
			if (sunData == null)
				return;
			if (m_Light == null)
				return;

			m_Light.color = sunData.Color;
			m_Light.intensity = sunData.Intensity;
			Vector3 euler = new Vector3(sunData.XAngle, sunData.YAngle, 0);
			transform.rotation = Quaternion.Euler(euler);
		}
	}
}
