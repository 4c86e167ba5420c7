/*
 * Copies every instance field, public and non-public, from one data component to another by
 * reflection. When both components are proxy bindings, it copies between their wrapped object
 * instances instead of between the components themselves.
 */
using System.Reflection;
using GarreDex.Core.Components;

namespace GarreDex.Core 
{

    public static class DataComponentBaseExtensions
    {
        public static void CopyFrom(this DataComponentBase target, DataComponentBase source)
        {
            IDataComponentBase_ProxyBinding proxySource = source as IDataComponentBase_ProxyBinding;
            IDataComponentBase_ProxyBinding proxyTarget = target as IDataComponentBase_ProxyBinding;

            // Both sides must be proxies. If only one is, the fallback copies the source type's
            // fields directly between the two components.
            if (proxySource != null && proxyTarget != null)
            {
                foreach (FieldInfo field in proxySource.GetInstanceType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    field.SetValue(proxyTarget.ObjectInstance, field.GetValue(proxySource.ObjectInstance));
                }
            }
            else
            {
                // The target must be the source's runtime type or a subtype, or SetValue throws.
                // GetFields does not return private fields declared on base classes, so those are
                // not copied.
                foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    field.SetValue(target, field.GetValue(source));
                }
            }
        }
    }

}
