namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Plugins implement this to have their strings loaded from the named folder.
    /// </summary>
    public interface ILocalization
    {
        /// <summary>
        /// Folder name to load from the plugin's Localization folder.
        /// </summary>
        string LocalizationFolderName { get; }
    }
}
