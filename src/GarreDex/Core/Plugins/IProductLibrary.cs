/*
 * Plugin contract with one method creating a CaldaLia Process for refresh.
 */
using CaldaLia.Processes;

namespace GarreDex.Core.Plugins
{
    public interface IProductLibrary
    {
        Process CreateRefreshProcess();
    }
}
