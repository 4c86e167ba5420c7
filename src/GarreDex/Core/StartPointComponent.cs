using System.Collections;
using UnityEngine;

namespace GarreDex.Core
{
	/// <summary>
	/// A component that marks its GameObject as the starting point within GarreDex.
	/// The values of this component are saved within the Location Data.
	/// </summary>
	public class StartPointComponent : SpecialSceneObject
	{
		private Coroutine m_SelectionCoroutine;

		public void SetStartPoint(StartPointData startPointData)
		{
			// Rotation holds Euler angles in degrees.
			transform.position = startPointData.Position;
			transform.rotation = Quaternion.Euler(startPointData.Rotation);
		}

		public override void StartSelection()
		{
			if (m_SelectionCoroutine == null)
			{
				// Guarded so that repeated selection starts only one save loop.
				m_SelectionCoroutine = StartCoroutine(SelectedCorroutine());
			}
		}

		public override void EndSelection()
		{
			if (m_SelectionCoroutine != null)
			{
				StopCoroutine(m_SelectionCoroutine);
				m_SelectionCoroutine = null;
			}
			// A final save catches any change made in the frame the selection ended.
			Save();
		}

		private void Save()
		{
			// Needs LocationManager.CurrentLocation to be set, otherwise this throws.
			LocationManager.CurrentLocation.LocationData.StartPointData.Position = transform.position;
			LocationManager.CurrentLocation.LocationData.StartPointData.Rotation = transform.rotation.eulerAngles;
		}

		/// <summary>
		/// Copies the transform into the location data each frame while selected, so dragging the
		/// start point updates it live.
		/// </summary>
		private IEnumerator SelectedCorroutine()
		{
			while (true)
			{
				Save();
				yield return null;
			}
		}
	}
}
