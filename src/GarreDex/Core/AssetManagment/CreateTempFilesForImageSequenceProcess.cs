/*
 * Turns a list of user-picked files into a flat list of image paths for an image sequence.
 * ProcessFunc walks the files in order. Image files pass through unchanged. PDF and presentation
 * files go to the asset importer, which yields while it renders pages to temporary images and
 * reports them through a callback into HandleResult, and the source file is then deleted. Files
 * with any other extension are skipped. Result fills up while the process runs, so it is complete
 * only once the process has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CaldaLia.Processes;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.AssetManagment
{
    public class CreateTempFilesForImageSequenceProcess : Process
    {
        IReferenceProvider m_ReferenceProvider;
        List<string> m_FilePaths;

        private List<string> m_Result = new List<string>();
        public List<string> Result => m_Result;

        public CreateTempFilesForImageSequenceProcess(IReferenceProvider referenceProvider, List<string> filePaths) : base("CreateTempFilesForImageSequence") 
        {
            m_ReferenceProvider = referenceProvider;
            m_FilePaths = filePaths;
        }

        protected override IEnumerator ProcessFunc()
        {
            IAssetImporter assetImporter = m_ReferenceProvider.AssetImporter;
            foreach (var file in m_FilePaths)
            {
                // ToLower lets upper-case extensions such as ".PNG" match the lower-case cases
                // below.
                string fileEnding = Path.GetExtension(file).ToLower();
                string fileName = Path.GetFileName(file);

                switch (fileEnding)
                {
                    case ".jpg":
                    case ".png":
                    case ".jpeg":
                    case ".webp":
                        m_Result.Add(file);
                        break;
                    case ".pdf":
                        yield return assetImporter.CreateTempPDFImages(file, (result) =>
                        {
                            HandleResult(fileName, result);
                        });
                        // The source file is deleted after the importer's coroutine returns,
                        // whether or not HandleResult received any pages.
                        File.Delete(file);
                        break;
                    case ".ppt":
                    case ".pptx":
                        yield return assetImporter.CreateTempPowerPointImages(file, (result, processOutput) =>
                        {
                            HandleResult(fileName, result, processOutput);
                        });
                        File.Delete(file);
                        break;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Null paths show a generic error popup. An empty list with process output gets a popup
        /// chosen by whether the output contains a specific error code. Any other list, including
        /// an empty one with no output, is appended to Result in the order returned.
        /// </summary>
        private void HandleResult(string fileName, List<string> filePaths, string processOutput = null)
        {
            if (filePaths == null)
            {
                m_ReferenceProvider.PopupSystem.ShowErrorPopup($"Failed to generate image sequence for file: {fileName}");
            }
            else if (filePaths.Count == 0 && !string.IsNullOrEmpty(processOutput))
            {
                if (processOutput.Contains("80040154"))
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup($"Failed to generate image sequence for file: {fileName}, because you probably don't have Power Point installed on your device");
                }
                else
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup($"Failed to generate image sequence for file: {fileName}");
                }
            }
            else
            {
                m_Result.AddRange(filePaths);
            }
        }
    }
}
