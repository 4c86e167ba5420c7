/*
 * Contract for an open project: its name and folder paths, its settings and locations, and methods
 * that save or change exports, publishing targets and placing slots.
 */
using GarreDex.Core.Publishing;
using GarreDex.Core.Settings;

namespace GarreDex.Core {
    public interface IProject {
        string Name { get; }
        string Path { get; }
        string AssetPath { get; }
        string ExportsPath { get; }
        string TempDirectoryPath { get; }
        ISettingsSystem ProjectSettings { get; }
        void DeleteExport(Export export);
        void SavePublishingTargetList();
        void AddPublishingTarget(PublishingTarget target);
        void DeletePublishingTarget(PublishingTarget target);
        void SavePlacingSlots();
        ILocation[] ILocations { get; }
        string BuilderProjectSettingsNewFileName { get; }
    }
}
