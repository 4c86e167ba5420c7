using System;

namespace GarreDex.Core
{
    /// <summary>
    /// Manager for GarreDex locations
    /// </summary>
    public static class LocationManager
    {
        /// <summary>
        /// Stays null until ChangeCurrentLocation is first called.
        /// </summary>
        private static Location m_CurrentLocation = default;
        public static Location CurrentLocation => m_CurrentLocation;
        public static event Action<ILocation> OnLocationLoaded;

        /// <summary>
        /// Change the current location, will fire <see cref="OnLocationLoaded"/> event on change
        /// </summary>
        /// <param name="location">The location to be loaded</param>
        public static void ChangeCurrentLocation(Location location)
        {
            m_CurrentLocation = location;
            // Listeners run after the field is set, so they can read CurrentLocation; passing null
            // throws in the log line after the event has fired.
            OnLocationLoaded?.Invoke(location);
            UnityEngine.Debug.Log("Location Loaded: " + location.Name);
        }
    }
}
