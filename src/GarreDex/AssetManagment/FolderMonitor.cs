using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GarreDex.AssetManagment
{
    /// <summary>
    /// Monitors specified folders for changes in files.
    /// </summary>
    public class FolderMonitor
    {
        private Dictionary<string, Dictionary<string, DateTime>> _folderStates = new Dictionary<string, Dictionary<string, DateTime>>();
        private Dictionary<string, bool> _includeSubfolders = new Dictionary<string, bool>();

        /// <summary>
        /// Adds a folder to the being monitored.
        /// </summary>
        /// <param name="folderPath">Path to the folder</param>
        /// <param name="includeSubfolders">Should subfolders be monitored with this folder</param>
        public void AddFolder(string folderPath, bool includeSubfolders = true)
        {
            if (!Directory.Exists(folderPath))
            {
                UnityEngine.Debug.LogWarning($"Cannot monitor non-existent folder: {folderPath}");
                return;
            }

            _includeSubfolders[folderPath] = includeSubfolders;
            ScanFolder(folderPath, includeSubfolders);
        }

        public void RemoveFolder(string folderPath)
        {
            if (_folderStates.ContainsKey(folderPath))
            {
                _folderStates.Remove(folderPath);
            }
        }

        /// <summary>
        /// Checks all monitored folders for changes
        /// </summary>
        /// <returns>Folders that have been changed</returns>
        public List<string> CheckForChanges()
        {
            List<string> changedFolders = new List<string>();

            // Keys are copied to a list because HasFolderChanged replaces dictionary values during
            // the loop.
            foreach (var folderPath in _folderStates.Keys.ToList())
            {
                if (HasFolderChanged(folderPath))
                {
                    changedFolders.Add(folderPath);
                }
            }

            return changedFolders;
        }

        /// <summary>
        /// Checks if a specific folder has changed since it was last checked.
        /// </summary>
        /// <param name="folderPath">Path to the folder we want to check</param>
        /// <returns>If the folder has changed</returns>
        public bool HasFolderChanged(string folderPath)
        {
            // Folders not added first, or deleted since, report no change rather than throwing.
            if (!_folderStates.ContainsKey(folderPath) || !Directory.Exists(folderPath))
                return false;

            // Rechecks scan as deep as the folder was added with.
            bool includeSubfolders = _includeSubfolders[folderPath];
            var currentState = GetFolderState(folderPath, includeSubfolders);
            var previousState = _folderStates[folderPath];

            // Check if the number of files has changed
            if (currentState.Count != previousState.Count)
            {
                // The stored snapshot is replaced as soon as a change is found, so a later
                // GetChangedFiles call sees no difference for the same change.
                _folderStates[folderPath] = currentState;
                return true;
            }

            // Check if any file has changed (modified date)
            foreach (var file in currentState)
            {
                if (!previousState.ContainsKey(file.Key) ||
                    previousState[file.Key] != file.Value)
                {
                    _folderStates[folderPath] = currentState;
                    return true;
                }
            }

            // Deletions that are balanced by an equal number of additions are still caught by the
            // key check above; equal counts with the same names and times mean no change.
            return false;
        }

        /// <summary>
        /// Gets the details of changed files in a folder
        /// </summary>
        /// <param name="folderPath">Path to the folder</param>
        /// <returns>A list of changed files</returns>
        public List<string> GetChangedFiles(string folderPath)
        {
            List<string> changedFiles = new List<string>();

            if (!_folderStates.ContainsKey(folderPath) || !Directory.Exists(folderPath))
                return changedFiles;

            var currentState = GetFolderState(folderPath, _includeSubfolders[folderPath]);
            var previousState = _folderStates[folderPath];

            // Find new or modified files
            foreach (var file in currentState)
            {
                if (!previousState.ContainsKey(file.Key) ||
                    previousState[file.Key] != file.Value)
                {
                    changedFiles.Add(file.Key);
                }
            }

            // Find deleted files
            foreach (var file in previousState)
            {
                if (!currentState.ContainsKey(file.Key))
                {
                    changedFiles.Add(file.Key);
                }
            }

            // Update the current state if changes were found
            if (changedFiles.Count > 0)
                _folderStates[folderPath] = currentState;

            return changedFiles;
        }

        private void ScanFolder(string folderPath, bool includeSubfolders)
        {
            _folderStates[folderPath] = GetFolderState(folderPath, includeSubfolders);
        }

        private Dictionary<string, DateTime> GetFolderState(string folderPath, bool includeSubfolders)
        {
            var fileStates = new Dictionary<string, DateTime>();

            try
            {
                // Get all files in the folder (and subfolders if specified)
                SearchOption searchOption = includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // Only C# script files are tracked; the pattern "*.cs" can also match longer
                // extensions, which is why .csproj files are filtered out.
                string[] files = Directory.GetFiles(folderPath, "*.cs", searchOption)
                    .Where(file => !file.EndsWith(".csproj"))
                    .ToArray();

                foreach (var file in files)
                {
                    fileStates[file] = File.GetLastWriteTimeUtc(file);
                }
            }
            catch (Exception ex)
            {
                // A scan error returns an empty or partial state, which the next comparison
                // reports as a change.
                UnityEngine.Debug.LogError($"Error scanning folder {folderPath}: {ex.Message}");
            }

            return fileStates;
        }
    }
}
