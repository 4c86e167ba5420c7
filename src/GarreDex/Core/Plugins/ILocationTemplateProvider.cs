/*
 * Plugin contract whose single method creates a GetLocationTemplatePathProcess.
 */
using GarreDex.Core.Processes;

namespace GarreDex.Core.Plugins
{
    public interface ILocationTemplateProvider
    {
        GetLocationTemplatePathProcess CreateGetLocationTemplatePathProcess();
    }
}
