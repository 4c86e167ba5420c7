/*
 * Plugin contract naming an assets folder, with a parameterless Refresh.
 */
namespace GarreDex.Core.Plugins
{
    public interface IAssetsProvider
    {
        string AssetsFolderName { get; }
        void Refresh();
    }
}
