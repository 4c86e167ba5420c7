/*
 * Holds the file and folder names a project template uses. It also extracts a template zip into a
 * template folder and then deletes the zip.
 */
using System.IO;
using System.IO.Compression;

namespace GarreDex.Core
{
    public static class ProjectTemplateHelper
    {
        // Template Banner File
        public static string BANNER_FILENAME = "Template_Banner.png";
        public static string DESCRIPTION_FILENAME = "Description.txt";
        public static string PROJECT_FOLDER_NAME = "Project";
        public static string PROJECT_SETTINGS_FILE_NAME = "projectSettings.json";
        public static string DATETIME_FILENAME = "DateTime.txt";
        public static void UnzipAndDeleteTemplateProjectZip(string templatePath, string filePath)
        {
            // A missing zip is a silent no-op.
            if (System.IO.File.Exists(filePath) == false)
            {
                return;
            }

            bool rootFolderInfoMissingCheck = false;
            using (ZipArchive archive = ZipFile.Open(filePath, ZipArchiveMode.Read))
            {
                string templateFolderLower = PROJECT_FOLDER_NAME.ToLower();
                foreach (var entry in archive.Entries)
                {
                    // If any entry starts with "project" (matched case-insensitively) and is not
                    // the settings file, the zip already has the Project folder at its root. It is
                    // then extracted straight into templatePath. For example, "Project/Scene.json"
                    // triggers this, while a zip whose only match is "projectSettings.json" is
                    // extracted into a new templatePath/Project folder.
                    if (entry.FullName.ToLower().StartsWith(templateFolderLower) && entry.FullName.Contains(PROJECT_SETTINGS_FILE_NAME) == false)
                    {
                        rootFolderInfoMissingCheck = true;
                        break;
                    }
                }
            }


            string newPath = rootFolderInfoMissingCheck ? templatePath : Path.Combine(templatePath, PROJECT_FOLDER_NAME);

            // ExtractToDirectory throws if a target file already exists, and in that case the zip
            // is not deleted.
            ZipFile.ExtractToDirectory(filePath, newPath);
            File.Delete(filePath);
        }
    }
}
