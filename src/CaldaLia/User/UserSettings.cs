using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace CaldaLia.User
{
    /// <summary>
    /// A user profile, saved as one file per user under the persistent data folder. global is the
    /// user who is signed in.
    /// </summary>
    public class UserSettings
    {
        public static UserSettings global = new UserSettings();

        public string UUID;
        public string FirstName;
        public string Lastname;
        public string Handle;

        private static string Folder => Path.Combine(Application.persistentDataPath, "Users");

        public static string[] ListUserSettingsFileNames()
        {
            return Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json") : new string[0];
        }

        public static UserSettings Load(string fileName)
        {
            return JsonConvert.DeserializeObject<UserSettings>(File.ReadAllText(fileName));
        }

        /// <summary>
        /// Null, which the settings room passes for entries it rejected, saves nothing.
        /// </summary>
        public static void Save(UserSettings userSettings)
        {
            if (userSettings == null)
                return;
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, userSettings.UUID + ".json"), JsonConvert.SerializeObject(userSettings));
        }
    }
}
