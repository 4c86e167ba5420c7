/*
 * Packs the given files into one WBB file at the asset path, then deletes every source file, all
 * in a single step.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// A <see cref="Process"/> for creating WBB file given a list of paths
    /// </summary>
    public class CreateWBBFileFromPathsProcess : Process
    {
        string m_AssetFilePath;
        List<string> m_Paths;
        public CreateWBBFileFromPathsProcess(string assetFilePath, List<string> paths) : base("CreateWBBFileFromPaths")
        {
            m_AssetFilePath = assetFilePath;
            m_Paths = paths;
        }

        protected override IEnumerator ProcessFunc()
        {
            // Files are deleted only after Create returns, so they still exist while they are
            // packed; if Create throws, none are deleted.
            AssetFileHelper.Create(m_AssetFilePath, m_Paths.ToArray());

            foreach (string path in m_Paths)
            {
                File.Delete(path);
            }
            yield break;
        }
    }
}
