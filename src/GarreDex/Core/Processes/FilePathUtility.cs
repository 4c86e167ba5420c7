using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarreDex.Core.Processes
{
    /// <summary>
    /// Utility class to recursively obtain file paths
    /// </summary>
    public class FilePathUtility :  MonoBehaviour
    {
        /// <summary>
        /// Method to collect all file paths in a given folder, including file paths
        /// containing the searched pattern in any subfolder (even recursively). 
        /// Errors are logged and result in an empty enumerable.
        /// </summary>
        /// <param name="folderPath">Path folder to search</param>
        /// <param name="searchPattern">Any additional search pattern, default is wildcard '*.*'</param>
        /// <param name="includeSubdirectories">True to search recursively through subdirectories</param>
        /// <param name="excludeFolders">Array of folder names to exclude from search</param>
        /// <returns>An enumerable of string elements, containing the file paths</returns>
        public static IEnumerable GetFilePaths(string folderPath, string searchPattern = "*.*", bool includeSubdirectories = true, string[] excludeFolders = null)
        {
            try
            {
                if (!System.IO.Directory.Exists(folderPath))
                {
                    throw new System.IO.DirectoryNotFoundException($"Directory not found: {folderPath}");
                }

                // If not including subdirectories, just return files in current directory
                if (!includeSubdirectories)
                {
                    // Excluded folders don't matter here, since no subfolders are searched.
                    return System.IO.Directory.GetFiles(folderPath, searchPattern, System.IO.SearchOption.TopDirectoryOnly);
                }

                // Recursively include subdirectories
                List<string> files = new List<string>();

                // Process each subdirectory except excluded ones
                foreach (var directory in System.IO.Directory.GetDirectories(folderPath))
                {
                    var dirInfo = new System.IO.DirectoryInfo(directory);
                    
                    // Skip excluded directory names
                    if (excludeFolders != null && 
                        excludeFolders.Contains(dirInfo.Name, StringComparer.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    
                    // The result is untyped IEnumerable, so the recursive result is cast back to
                    // strings.
                    files.AddRange(GetFilePaths(directory, searchPattern, true, excludeFolders).Cast<string>());
                }

                // Add files from current directory
                files.AddRange(System.IO.Directory.GetFiles(folderPath, searchPattern));

                return files;
            }
            catch (UnauthorizedAccessException uae)
            {
                Debug.LogError($"Access denied to directory: {uae.Message}");
                return Enumerable.Empty<string>();
            }
            catch (System.IO.PathTooLongException pte)
            {
                Debug.LogError($"Path too long: {pte.Message}");
                return Enumerable.Empty<string>();
            }
            catch (System.IO.DirectoryNotFoundException dnfe)
            {
                Debug.LogError($"Directory not found: {dnfe.Message}");
                return Enumerable.Empty<string>();
            }
            catch (Exception ex)
            {
                Debug.LogError($"Unexpected error accessing directory: {ex.Message}");
                return Enumerable.Empty<string>();
            }
        }
    }
}
