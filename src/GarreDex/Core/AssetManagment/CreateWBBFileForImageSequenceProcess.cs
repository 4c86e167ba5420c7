/*
 * Builds one WBB asset file at the destination path, either from one source file or from several
 * images. A single PDF or presentation file is first converted to temporary page images by the
 * asset importer, and a single image is used as it is. The resulting list is packed by
 * AssetFileHelper.Create, and afterwards every path in that list is deleted. With several files,
 * each must map to the image asset type; otherwise the process logs an error and stops without
 * writing anything. Progress is reported at fixed steps, with a frame yield between them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.AssetManagment
{
    public class CreateWBBFileForImageSequenceProcess : Process
    {
        IReferenceProvider m_ReferenceProvider;
        List<string> m_AssetFilePaths;
        string m_DestinationPath;

        public CreateWBBFileForImageSequenceProcess(IReferenceProvider referenceProvider, List<string> assetFilePaths, string destinationPath) : base("CreateWBBFileForImageSequence")
        {
            m_ReferenceProvider = referenceProvider;
            m_AssetFilePaths = assetFilePaths;
            m_DestinationPath = destinationPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            // Stays null until a branch assigns it. The converters set it from their callbacks, so
            // it is checked right after each yield.
            List<string> imagePaths = null;

            ChangeProgress(0f);
            if (m_AssetFilePaths.Count == 1)
            {
                string fileEnding = Path.GetExtension(m_AssetFilePaths[0]).ToLower();
                var assetImporter = m_ReferenceProvider.AssetImporter;

                // Check for PDF or PPT file endings and create image(s)
                if (fileEnding == ".pdf")
                {
                    yield return assetImporter.CreateTempPDFImages(m_AssetFilePaths[0], (result) =>
                    {
                        imagePaths = result;
                    });

                    // A missing or empty PDF result ends the process without creating the WBB file
                    // and without a popup.
                    if (imagePaths == null || imagePaths.Count == 0)
                    {
                         yield break;
                    }
                }
                else if (fileEnding == ".ppt" || fileEnding == ".pptx")
                {
                    yield return assetImporter.CreateTempPowerPointImages(m_AssetFilePaths[0], (result, processOutput) =>
                    {
                        imagePaths = result;
                        // HandleProcessOutput only reports the failure to the user; the decision
                        // to stop is made by the check after the yield.
                        HandleProcessOutput(imagePaths, processOutput, Path.GetFileName(m_AssetFilePaths[0]));
                    });

                    if (imagePaths == null || imagePaths.Count == 0)
                    {
                        yield break;
                    }
                }
                else if (AssetTypeUtilities.GetAssetTypeByFileEnding(fileEnding) == AssetTypes.Image)
                {
                    // A single image is used directly, so the cleanup loop below deletes the
                    // caller's original file once it has been packed.
                    imagePaths = m_AssetFilePaths;
                }
                else
                {
                    Debug.LogError($" File Ending {fileEnding} not supported. ");
                    yield break;
                }
                // 0.33 marks conversion done and 0.66 marks the file written. Each yield return
                // null gives the caller a frame to show the change.
                ChangeProgress(0.33f);
                yield return null;
                AssetFileHelper.Create(m_DestinationPath, imagePaths.ToArray());
                ChangeProgress(0.66f);
                yield return null;

                foreach (string path in imagePaths)
                {
                    File.Delete(path);
                }
            }
            else
            {
                foreach (var filePath in m_AssetFilePaths)
                {
                    string fileEnding = Path.GetExtension(filePath).ToLower();

                    // One non-image file aborts the whole import before anything is written.
                    if (AssetTypeUtilities.GetAssetTypeByFileEnding(fileEnding) != AssetTypes.Image)
                    {
                        Debug.LogError($"All Files selected for import must be image files. One has the wrong file ending {fileEnding}");
                        yield break;
                    }

                    // Every pass assigns the same list, so after the loop it holds all input
                    // paths.
                    imagePaths = m_AssetFilePaths;
                }
                
                // The input images in this branch are packed but not deleted afterwards.
                ChangeProgress(0.5f);
                yield return null;

                AssetFileHelper.Create(m_DestinationPath, imagePaths.ToArray());
            }
        }

        /// <summary>
        /// Null paths give a generic popup. An empty list with output gives a message chosen by
        /// whether the output contains a specific error code. A non-empty list, or empty output,
        /// shows nothing.
        /// </summary>
        private void HandleProcessOutput(List<string> imagePaths, string processOutput, string fileName)
        {
            if (imagePaths == null)
            {
                m_ReferenceProvider.PopupSystem.ShowErrorPopup($"Failed to generate image sequence for file: {fileName}");
            }
            else if (imagePaths.Count == 0 && !string.IsNullOrEmpty(processOutput))
            {
                if (processOutput.Contains("80040154"))
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup($"Failed to generate image sequence for file {fileName}, because Power Point is not installed on your device");
                    return;
                }
                else
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup($"Failed to generate image sequence for file {fileName}");
                }
            }
        }
    }
}
