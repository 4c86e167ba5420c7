/*
 * Exposes a bound object instance and a separate read-only Type value.
 */
using System;

namespace GarreDex.Core.Components
{

    public interface IDataComponentBase_ProxyBinding
    {
        object ObjectInstance { get; }
        Type GetInstanceType { get; }
    }
}
