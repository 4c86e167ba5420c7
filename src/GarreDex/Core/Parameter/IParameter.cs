using System;

namespace GarreDex.Core.Parameter
{
    /// <summary>
    /// A shared parameter with a typed value.
    /// Provides event handles for reacting to parameter changes at runtime.
    /// </summary>
    public interface IParameter<T>
    {
        /// <summary>
        /// Fired when the parameter value changes at runtime.
        /// </summary>
        event Action<T> OnValueChanged;
    }
}
