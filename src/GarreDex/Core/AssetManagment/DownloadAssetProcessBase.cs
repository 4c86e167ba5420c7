/*
 * Base for asset download processes. It names the process after the asset and keeps the metadata
 * for subclasses; null metadata still yields a name.
 */
using CaldaLia.Processes;

namespace GarreDex.Core.AssetManagment
{
  public abstract class DownloadAssetProcessBase : Process
  {
    protected AssetMetaData m_MetaData;

    public DownloadAssetProcessBase(AssetMetaData metaData) : base($"Download asset: {metaData?.Name}")
    {
      m_MetaData = metaData;
    }
  }
}
