/*
 * Declares an interface with no members for implementers to supply.
 */
namespace GarreDex.Core.Plugins
{
    public interface IPluginManager
    {
    }
}
