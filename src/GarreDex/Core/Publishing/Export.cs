/*
 * Describes one project export as a folder whose name is a timestamp in the pattern yyyy-MM-dd
 * HH-mm-ss, then a space, then the export name. One constructor creates such a folder under the
 * project's exports path. The other parses an existing export path back into the project name,
 * timestamp and export name.
 */
using System;
using System.Globalization;
using System.IO;

namespace GarreDex.Core.Publishing
{
    public class Export
    {
        private const string DATE_FORMAT_PATTERN = "yyyy-MM-dd HH-mm-ss";

        private string m_ExportPath;
        private DateTime m_ExportTimeStamp;
        private string m_Name;
        private string m_ProjectName;

        public string ExportPath => m_ExportPath;
        public DateTime ExportTimeStamp => m_ExportTimeStamp;
        public string Name => m_Name;
        public string ProjectName => m_ProjectName;

        public Export(IProject project, string name)
        {
            m_Name = name;
            m_ProjectName = project.Name;
            m_ExportTimeStamp = DateTime.Now;

            // The pattern contains exactly one space, so the second space in the folder name
            // separates the timestamp from the export name; the parsing constructor relies on
            // this.
            string exportName = $"{DateTime.Now.ToString(DATE_FORMAT_PATTERN)} {name}";
            m_ExportPath = Path.Combine(project.ExportsPath, exportName);

            if (Directory.Exists(m_ExportPath) == false)
            {
                Directory.CreateDirectory(m_ExportPath);
            }
        }

        public Export(string exportPath)
        {
            m_ExportPath = exportPath;

            DirectoryInfo pathInfo = new DirectoryInfo(exportPath);
            // The project name is the name of the folder that contains the export folder.
            m_ProjectName = pathInfo.Parent.Name;

            string folderName = pathInfo.Name;
            // Finds the second space. For a folder named with the 19-character timestamp and then
            // " Build", it is at index 19, so the timestamp is Substring(0, 19) and the name
            // starts at 20. A folder name with fewer than two spaces gives -1, and Substring
            // throws.
            int length = folderName.IndexOf(' ', folderName.IndexOf(' ') + 1);

            bool wasParsable = DateTime.TryParseExact(folderName.Substring(0, length), DATE_FORMAT_PATTERN, CultureInfo.InvariantCulture, DateTimeStyles.None, out m_ExportTimeStamp);
            if (wasParsable == false)
            {
                throw new Exception("Parsing of export path for a time stamp failed: " + exportPath);
            }

            m_Name = folderName.Substring(length + 1);
        }
    }
}
