/*
 * Recursively copies a directory tree and overwrites files of the same name. Each level's files go
 * into the target folder, then each subdirectory recurses into a same-named target subfolder.
 */
using System.IO;
using UnityEngine;

namespace Scripts
{
    public static class DirectoryUtilities
    {
        public static void CopyFiles(string sourceDir, string targetDir)
        {
            if (!Directory.Exists(sourceDir))
            {
                Debug.LogError($"Source directory not found: {sourceDir}");
            }

            // This runs before any copy, because File.Copy needs its destination folder to exist.
            Directory.CreateDirectory(targetDir);

            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string fileName = Path.GetFileName(file);
                string destFile = Path.Combine(targetDir, fileName);
                File.Copy(file, destFile, true);
            }

            foreach (string subDir in Directory.GetDirectories(sourceDir))
            {
                string destSubDir = Path.Combine(targetDir, Path.GetFileName(subDir));
                CopyFiles(subDir, destSubDir);
            }
        }
    }
}
