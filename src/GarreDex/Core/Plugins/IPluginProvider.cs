using System.Collections.Generic;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Gives plugins access to the other loaded plugins by type.
    /// </summary>
    public interface IPluginProvider
    {
        /// <summary>
        /// Returns loaded plugin types that match the requested type.
        /// </summary>
        List<T> GetPlugins<T>() where T : class;
        /// <summary>
        /// Returns one plugin of type T, for callers that need only one.
        /// </summary>
        T GetFirstPlugin<T>() where T : class;
    }
}
