using UnityEngine;

namespace CaldaLia.HopperCore
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        private static T s_Instance;

        /// <summary>
        /// The one instance in the open scenes, looked up on first use and again once it is destroyed.
        /// </summary>
        public static T Instance => s_Instance ? s_Instance : (s_Instance = FindAnyObjectByType<T>());
    }
}
