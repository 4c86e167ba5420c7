/*
 * Holds the inputs of an asset import: the target asset folder name, one or more metadata records,
 * the source file paths and a callback taking a Guid. Each constructor checks its arguments before
 * storing anything and throws on the first problem. A built instance therefore has a non-empty
 * folder name, metadata that passed Validate, and at least one file path that existed at
 * construction. The properties are read-only views of the stored values.
 */
using System;
using System.IO;


namespace GarreDex.Core.AssetManagment
{
    public class AssetImportData
    {
        public string            AssetFolderName => m_AssetFolderName;
        public AssetMetaData[]   MetaData => m_MetaData;
        public string[]          FilePaths => m_FilePaths;
        public Action<Guid> OnImportFinishedCallback => m_OnImportFinishedCallback;

        private string m_AssetFolderName;
        private AssetMetaData[] m_MetaData;
        private string[] m_FilePaths;
        private Action<Guid> m_OnImportFinishedCallback;

        /// <summary>
        /// Takes a single metadata record and wraps it in a one-element array. The number of file
        /// paths is not compared with it, so one record with three files is accepted.
        /// </summary>
        public AssetImportData(string assetFolderName, AssetMetaData metaData, string[] filePaths, Action<Guid> onImportFinishedCallback)
        {
            #region Parameter validation
            // An empty folder name also raises ArgumentNullException, not ArgumentException.
            if(string.IsNullOrEmpty(assetFolderName))
            { 
                throw new ArgumentNullException(nameof(assetFolderName));
            }
            
            if (metaData == null)
            { 
                throw new ArgumentNullException(nameof(metaData));
            }
            
            if (!metaData.Validate())
            { 
                throw new InvalidDataException("metaData is invalid.");
            }

            if (filePaths == null)
            { 
                throw new ArgumentNullException(nameof(filePaths));
            }

            if (filePaths.Length == 0)
            { 
                throw new ArgumentException("filePaths needs at least one file path entry.");
            }

            // Every path is checked for being non-empty and for existing on disk; the message
            // names the failing index, e.g. index 1 for the second path.
            for (int currentIndex = 0; currentIndex < filePaths.Length; currentIndex++)
            {
                var currentFilePath = filePaths[currentIndex];
        
                if (string.IsNullOrEmpty(currentFilePath))
                { 
                    throw new System.NullReferenceException($"Entry at index {currentIndex} of filePaths is null or empty.");
                }
                
                if (!File.Exists(currentFilePath))
                { 
                    throw new System.IO.FileNotFoundException($"File at index {currentIndex} of filePaths could not be found. File path = {currentFilePath}");
                }
            }
            #endregion
            
            #region Set values
            m_AssetFolderName        = assetFolderName;
            
            m_MetaData      = new AssetMetaData[1]
            {
                metaData
            };
            
            // The caller's array itself is stored, so later changes to its elements show through
            // FilePaths.
            m_FilePaths              = filePaths;
            // May be null; no check is made.
            m_OnImportFinishedCallback = onImportFinishedCallback;
            #endregion
        }

        /// <summary>
        /// Takes metadata records and file paths in two arrays that must be equally long, after
        /// each record has passed Validate. For example, two records and three paths throw
        /// ArgumentException.
        /// </summary>
        public AssetImportData(string assetFolderName, AssetMetaData[] metaDataArray, string[] filePaths, Action<Guid> onImportFinishedCallback)
        {
            #region Parameter validation
            if(string.IsNullOrEmpty(assetFolderName))
            { 
                throw new ArgumentNullException(nameof(assetFolderName));
            }
            
            if (metaDataArray == null)
            { 
                throw new ArgumentNullException(nameof(metaDataArray));
            }
            
            if (metaDataArray.Length == 0)
            { 
                throw new ArgumentException("metaDataArray needs at least one entry.");
            }

            for (int currentIndex = 0; currentIndex < metaDataArray.Length; currentIndex++)
            {
                var currentMetaData = metaDataArray[currentIndex];
                
                if (currentMetaData == null)
                { 
                    throw new NullReferenceException($"Entry at index {currentIndex} of metaDataArray is null.");
                }
                
                if (!currentMetaData.Validate())
                { 
                    throw new InvalidDataException($"Entry at index {currentIndex} of metaDataArray invalid.");
                }
            }

            if (filePaths == null)
            { 
                throw new ArgumentNullException(nameof(filePaths));
            }

            if (filePaths.Length == 0)
            { 
                throw new ArgumentException("filePaths needs at least one file path entry.");
            }
            
            // Runs only after both arrays are known to be non-null and non-empty, so the length
            // comparison never touches a null array.
            if (metaDataArray.Length != filePaths.Length)
            { 
                throw new ArgumentException("metaDataArray and filePaths must have the identical length");
            }

            for (int currentIndex = 0; currentIndex < filePaths.Length; currentIndex++)
            {
                var currentFilePath = filePaths[currentIndex];
        
                if (string.IsNullOrEmpty(currentFilePath))
                { 
                    throw new System.NullReferenceException($"Entry at index {currentIndex} of filePaths is null or empty.");
                }
                
                if (!File.Exists(currentFilePath))
                { 
                    throw new System.IO.FileNotFoundException($"File at index {currentIndex} of filePaths could not be found. File path = {currentFilePath}");
                }
            }
            #endregion
            
            #region Set values
            m_AssetFolderName        = assetFolderName;
            // Both arrays are kept by reference rather than copied.
            m_MetaData               = metaDataArray;
            m_FilePaths              = filePaths;
            m_OnImportFinishedCallback = onImportFinishedCallback;
            #endregion
        }
    }
}
