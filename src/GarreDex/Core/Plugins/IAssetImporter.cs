/*
 * Plugin importer contract: reports its AssetTypes, normal and experimental file endings, and
 * builds an AssetImportProcess from input and output paths.
 */
using GarreDex.Core.AssetManagment;
using GarreDex.Core.AssetManagment.Processes;

namespace GarreDex.Core.Plugins
{
    public interface IAssetImporter
    {
        AssetTypes SupportedAssetType { get; }
        string[] SupportedFileEndings { get; }
        bool UseExperimental {get;}
        string[] ExperimentalFileEndings {get;}
        AssetImportProcess CreateImportProcess(string filePath, string outputPath);
    }
}
