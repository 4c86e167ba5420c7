using System.IO;
using System.IO.Compression;
using Scripts.Serialization;
using UnityEngine;

namespace GarreDex.Core
{
	/// <summary>
	/// Provides functionality for creating and managing GarreDex locations.
	/// A location represents a project within the GarreDex and contains information about paths,
	/// file structure, and export settings.
	/// </summary>
	public static class LocationCreator
	{
		/// <summary>
		/// Creates a new, empty location with the specified name within the project.
		/// </summary>
		/// <param name="projectPath">The root path of the project</param>
		/// <param name="name">The name of the new location</param>
		/// <returns>The newly created location</returns>
		public static Location CreateNewLocation(string projectPath, string name)
		{
			Location location = new Location(projectPath, name);
			string locationPath = location.LocationPath;
			if (!Directory.Exists(locationPath))
			{
				Directory.CreateDirectory(locationPath);
			}
			// LocationData is written with the shared serializer settings so that it reads back
			// the same way SaveAssetArchiveProcess reads its own JSON.
			string json = Newtonsoft.Json.JsonConvert.SerializeObject(location.LocationData,
				Newtonsoft.Json.Formatting.Indented,
				JsonSerializationHelper.CreateJsonSerializerSettings());
			File.WriteAllText(Path.Combine(locationPath, LocationData.LOCATION_DATA_FILE_NAME), json);
			// The location file starts as an empty JSON array.
			File.WriteAllText(Path.Combine(locationPath, location.LocationData.LocationFile), "[]");
			return location;
		}

		/// <summary>
		/// Creates a new location based on a template contained in a ZipArchive.
		/// </summary>
		/// <param name="projectPath">The directory to the project this location belongs to</param>
		/// <param name="assetsPath">The path to the project assets folder</param>
		/// <param name="name">The name of the location</param>
		/// <param name="templatePath">The template to be used</param>
		/// <returns>The loaded location</returns>
		public static Location CreateNewLocationFromTemplatePath(string projectPath, string assetsPath, string name, string templatePath)
		{
			Location location = new Location(projectPath, name);
			string locationPath = location.LocationPath;
			// An existing folder is reused, and its files are kept unless the template holds an
			// entry of the same name.
			if (!Directory.Exists(locationPath))
			{
				Directory.CreateDirectory(locationPath);
			}
			using (ZipArchive zip = ZipFile.OpenRead(templatePath))
			{
				zip.GetEntry("Location");
				// Template entries under "Location/" go into the location folder, and entries
				// under "Assets/" go into the project's Local assets folder.
				Extract(zip, "Location/", locationPath);
				Extract(zip, "Assets/", Path.Combine(assetsPath, "Local"));
			}
            return location;
		}

		/// <summary>
		/// Extracts a subdirectory from a ZipArchive to a destination directory.
		/// </summary>
		/// <param name="zipArchive">The archive to extract from</param>
		/// <param name="entryDirectory">The subdirectory inside the archive</param>
		/// <param name="destinationDirectory">The destination directory</param>
		public static void Extract(ZipArchive zipArchive, string entryDirectory, string destinationDirectory)
		{
			string destinationRoot = Path.GetFullPath(destinationDirectory);
			if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				destinationRoot += Path.DirectorySeparatorChar;
			}
			foreach (ZipArchiveEntry entry in zipArchive.Entries)
			{
				//Entry not directory and is meant for the target folder
				if (entry.FullName.Length != entryDirectory.Length && entry.FullName.StartsWith(entryDirectory, System.StringComparison.InvariantCultureIgnoreCase))
				{
					// The prefix is cut off, so "Location/Location.json" lands at
					// <destination>/Location.json.
					string destinationPath = Path.GetFullPath(Path.Combine(destinationDirectory, entry.FullName.Substring(entryDirectory.Length)));
					// The resolved path must stay under the destination root, so an entry such as
					// "Location/../x" throws instead of writing outside it. The trailing separator
					// added above keeps a sibling such as "LocalX" from passing as being under
					// "Local".
					if (!destinationPath.StartsWith(destinationRoot, System.StringComparison.Ordinal))
					{
						throw new IOException($"Archive entry '{entry.FullName}' would be extracted outside of '{destinationRoot}'.");
					}
					Debug.Log(destinationPath);
					// ExtractToFile without overwrite throws if the file already exists; a directory
					// entry (no name) makes its folder, so nested entries that follow it find it.
					if (entry.Name.Length == 0)
					{
						Directory.CreateDirectory(destinationPath);
						continue;
					}
					entry.ExtractToFile(destinationPath);
				}
			}
		}
	}
}
