/*
 * Runs as a step of the Process framework and unpacks a zip archive into a destination folder,
 * replacing whatever the folder held. ProcessFunc is a coroutine: it deletes and recreates the
 * folder, then extracts one entry per step. It yields after each entry so progress is reported
 * gradually, and it finally sets progress to 1.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using CaldaLia.Processes;

namespace Scripts.Processes
{
    public class ExtractFilesProcess : Process
    {
        private readonly string m_SourcePath;
        private readonly string m_DestinationPath;

        /// <summary>
        /// Only stores the paths; nothing is checked or touched on disk until ProcessFunc runs.
        /// </summary>
        public ExtractFilesProcess(string sourcePath, string destinationPath)
            : base("Extract Files from: " + sourcePath + " to: " + destinationPath)
        {
            m_SourcePath = sourcePath;
            m_DestinationPath = destinationPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (string.IsNullOrEmpty(m_DestinationPath))
            {
                throw new ArgumentException($"Destination path cannot be null or empty.", nameof(m_DestinationPath));
            }
            string extractPath = m_DestinationPath;
            
            if (Directory.Exists(extractPath))
            {
                // The recursive delete discards any earlier contents, so extraction always starts
                // from an empty folder.
                Directory.Delete(extractPath, true);
            }
            Directory.CreateDirectory(extractPath);

            string extractRoot = Path.GetFullPath(extractPath);
            // The trailing separator stops the prefix check below from accepting a sibling folder
            // such as C:\out2 when the root is C:\out.
            if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                extractRoot += Path.DirectorySeparatorChar;
            }

            using (ZipArchive archive = ZipFile.OpenRead(m_SourcePath))
            {
                int totalEntries = archive.Entries.Count;
                int extractedEntries = 0;
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string destinationPath = Path.GetFullPath(Path.Combine(extractRoot, entry.FullName));
                    // An entry whose name contains .. resolves outside the root after GetFullPath,
                    // and such an entry aborts the whole extraction with an IOException.
                    if (!destinationPath.StartsWith(extractRoot, StringComparison.Ordinal))
                    {
                        throw new IOException($"Archive entry is outside the destination folder: {entry.FullName}");
                    }
                    string destinationDirectory = Path.GetDirectoryName(destinationPath);
                    if (!Directory.Exists(destinationDirectory))
                    {
                        Directory.CreateDirectory(destinationDirectory);
                    }
                    // Directory entries have no name and only need their folder, made above.
                    if (entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(destinationPath, true);
                    }
                    // With 4 entries, progress reports 0.25, 0.5, 0.75 and 1. The cast to float
                    // avoids integer division.
                    ChangeProgress(++extractedEntries / (float)totalEntries);
                    yield return null;
                }
            }
            // This also reports completion for an empty archive, where the loop reports nothing.
            ChangeProgress(1f);
        }
    }
}
