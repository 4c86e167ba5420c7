/*
 * An abstract base class for asset previews that declares no members of its own.
 */
using CaldaLia.Processes;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;
using GarreDex.Core.AssetManagment;

namespace GarreDex.UI
{
    public abstract class AssetPreviewBase
    {
        protected AssetPreviewBase() {}
    }
}
