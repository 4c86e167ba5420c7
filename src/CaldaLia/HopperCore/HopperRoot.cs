using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

namespace CaldaLia.HopperCore
{
    /// <summary>
    /// Holds the viewer's managers: each registers itself, and anyone looks it up by its class or
    /// by an interface it implements.
    /// </summary>
    public static class HopperRoot
    {
        private static readonly List<object> s_Managers = new List<object>();

        internal static void Register(object manager)
        {
            s_Managers.Insert(0, manager);
        }

        /// <summary>
        /// Returns the newest living manager that is a T, or null when none has registered yet.
        /// </summary>
        public static T Get<T>() where T : class
        {
            s_Managers.RemoveAll(manager => manager is Object unityObject && !unityObject);
            return s_Managers.OfType<T>().FirstOrDefault();
        }
    }
}
