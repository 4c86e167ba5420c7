/*
 * Wraps a project folder path that is fixed at construction, and derives from it the project's
 * name and its Assets, Exports and Temp subfolder paths.
 */
using GarreDex.Core.Publishing;
using GarreDex.Core.Settings;

namespace GarreDex.Core
{
    /// <summary>
    /// A project folder: its assets, exports, temporary files and locations live in subfolders.
    /// </summary>
    public class Project : IProject
    {
        private readonly string m_Path;

        public Project(string path)
        {
            m_Path = path;
        }

        /// <summary>
        /// The folder's last path segment, so /work/Park gives Park.
        /// </summary>
        public string Name => System.IO.Path.GetFileName(m_Path);
        public string Path => m_Path;
        /// <summary>
        /// Built on each read and never created on disk here; /work/Park gives /work/Park/Assets,
        /// and AssetDatabase checks that this folder exists.
        /// </summary>
        public string AssetPath => System.IO.Path.Combine(m_Path, "Assets");
        public string ExportsPath => System.IO.Path.Combine(m_Path, "Exports");
        public string TempDirectoryPath => System.IO.Path.Combine(m_Path, "Temp");
        public ISettingsSystem ProjectSettings { get; }
        public string BuilderProjectSettingsNewFileName { get; }

        public ILocation[] ILocations { get; }

        public void DeleteExport(Export export)
        {
        }

        public void SavePublishingTargetList()
        {
        }

        public void AddPublishingTarget(PublishingTarget target)
        {
        }

        public void DeletePublishingTarget(PublishingTarget target)
        {
        }

        public void SavePlacingSlots()
        {
        }
    }
}
