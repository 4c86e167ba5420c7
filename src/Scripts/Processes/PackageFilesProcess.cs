/*
 * Zips every file under a source folder, subfolders included, into one archive at the output path,
 * then deletes the source folder. One file is added per frame, and progress follows the fraction
 * of files written.
 */
using System.Collections;
using System.IO.Compression;
using System.IO;
using CaldaLia.Processes;

namespace Scripts.Processes
{
    public class PackageFilesProcess : Process
    {
        private readonly string m_SourceFolderPath;
        private readonly string m_OutputZipPath;
        public PackageFilesProcess(string sourceFolderPath, string outputZipPath) : base($"Package Files from: {sourceFolderPath} to: {outputZipPath}")
        {
            m_SourceFolderPath = sourceFolderPath;
            m_OutputZipPath = outputZipPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (!Directory.Exists(m_SourceFolderPath))
            {
                // Thrown inside the coroutine, so it surfaces when the process first runs rather
                // than when it is constructed.
                throw new DirectoryNotFoundException($"Source folder not found: {m_SourceFolderPath}");
            }

            // Ensure output directory exists
            var outputDirectory = Path.GetDirectoryName(m_OutputZipPath);
            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }

            // Count total files for progress
            int totalFiles = Directory.GetFiles(m_SourceFolderPath, "*", SearchOption.AllDirectories).Length;
            int processedFiles = 0;

            // Create zip file
            using (FileStream zipToCreate = new FileStream(m_OutputZipPath, FileMode.Create))
            using (ZipArchive archive = new ZipArchive(zipToCreate, ZipArchiveMode.Create))
            {
                string[] files = Directory.GetFiles(m_SourceFolderPath, "*", SearchOption.AllDirectories);

                // Entry names are paths relative to the source folder, such as Assets/tree.png, so
                // the folder layout is kept inside the zip.
                foreach (string filePath in files)
                {
                    // Get relative path to maintain folder structure
                    string relativePath = Path.GetRelativePath(m_SourceFolderPath, filePath);

                    // Add file to zip
                    ZipFileExtensions.CreateEntryFromFile(archive, filePath, relativePath);

                    // With 4 files, progress goes 0.25, 0.5, 0.75, 1. An empty folder never enters
                    // the loop, so there is no division by zero.
                    ChangeProgress(++processedFiles / (float)totalFiles);
                    yield return null;
                }
            }

            // Runs after the using blocks have closed the archive, so the zip is complete before
            // the source files are removed recursively.
            Directory.Delete(m_SourceFolderPath, true);

            ChangeProgress(1f);
        }
    }
}
