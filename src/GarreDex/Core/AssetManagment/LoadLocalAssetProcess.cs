using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.AssetManagment
{
  /// <summary>
  /// A <see cref="Process"/> for loading an asset from a file path
  /// </summary>
  public class LoadLocalAssetProcess : LoadAssetProcessBase
  {
    private readonly IReferenceProvider m_ReferenceProvider;
    public LoadLocalAssetProcess(AssetMetaData metaData, IReferenceProvider referenceProvider) : base(metaData)
    {
      m_ReferenceProvider = referenceProvider;
    }

    //client functions
    public static Dictionary<string, MemoryStream> GetFilesAsMemoryStreams(string folderPath)
    {
      if (!Directory.Exists(folderPath))
      {
        throw new DirectoryNotFoundException($"The folder path '{folderPath}' does not exist.");
      }

      var result = new Dictionary<string, MemoryStream>();
      string[] files = Directory.GetFiles(folderPath, "*.cs");
      // Directory.GetFiles with "*.cs" can also match ".csproj" on some platforms, so those are
      // excluded.
      var csFiles = files.Where(file => !file.EndsWith(".csproj"));
      foreach (var file in csFiles)
      {
        var memoryStream = new MemoryStream(File.ReadAllBytes(file));
        string fileName = Path.GetFileName(file);
        result[fileName] = memoryStream;
      }

      return result;
    }

    /// <summary>
    /// Reads every file entry of the archive into memory, keyed by its name without its folder,
    /// so a later entry with the same name in a different folder replaces the earlier one.
    /// Directory entries have an empty name and carry no content, so they are skipped.
    /// </summary>
    public static Dictionary<string, MemoryStream> GetEntriesAsMemoryStreams(ZipArchive archive)
    {
      var memoryStreams = new Dictionary<string, MemoryStream>();
      foreach (ZipArchiveEntry entry in archive.Entries)
      {
        if (string.IsNullOrEmpty(entry.Name))
        {
          continue;
        }
        using (Stream stream = entry.Open())
        {
          MemoryStream memoryStream = new MemoryStream();
          stream.CopyTo(memoryStream);
          // Reset the position of the MemoryStream to 0, so it can be read from the start.
          memoryStream.Position = 0;
          memoryStreams[entry.Name] = memoryStream;
        }
      }
      return memoryStreams;
    }

    protected override IEnumerator ProcessFunc()
    {
      // Script assets are a folder of sources; every other type is a zip archive.
      if (m_Asset.MetaData.AssetType == AssetTypes.Script)
      {
        var streams = GetFilesAsMemoryStreams(m_Asset.LocalAssetPath);
        var loadProcess = new LoadAssetFromMemoryStreamProcess(
          m_Asset.MetaData.Id.ToString(),
          streams,
          m_Asset.MetaData.AssetType,
          m_ReferenceProvider,
          m_Asset.LocalAssetPath);
        loadProcess.Start();
        yield return new UnityEngine.WaitUntil(() => loadProcess.IsFinished());
        m_LoadedObject = loadProcess.LoadedObject;
        m_DependantAssets = loadProcess.DependantAssets;
      }
      else
      {
        using (ZipArchive archive = ZipFile.OpenRead(m_Asset.LocalAssetPath))
        {
          var memoryStreams = GetEntriesAsMemoryStreams(archive);

          var loadProcess = new LoadAssetFromMemoryStreamProcess(
            m_Asset.MetaData.Id.ToString(),
            memoryStreams,
            m_Asset.MetaData.AssetType,
            m_ReferenceProvider,
            m_Asset.LocalAssetPath);
          loadProcess.Start();
          // The archive stays open until the inner process finishes, since the whole wait is
          // inside the using block.
          yield return new UnityEngine.WaitUntil(() => loadProcess.IsFinished());

          if(loadProcess.LoadedObject != null)
          {
            UnityEngine.Debug.Log($"LoadLocalAssetProcess: loaded type {m_Asset.MetaData.AssetType} path={m_Asset.LocalAssetPath} " );
          }
          else
          {
            UnityEngine.Debug.Log($"LoadLocalAssetProcess: failed to load type {m_Asset.MetaData.AssetType} path={m_Asset.LocalAssetPath} " );
          }

          m_LoadedObject = loadProcess.LoadedObject;
          m_DependantAssets = loadProcess.DependantAssets;
        }
      }
    }
  }
}
