using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using CaldaLia.Avatar;

namespace CaldaLia.User
{
    /// <summary>
    /// The user and avatar the viewer starts with, kept in the persistent data folder.
    /// </summary>
    public static class UserPreferences
    {
        private class Preferences
        {
            public UserSettings User;
            public AvatarSettings Avatar;
        }

        public static void Load()
        {
            string path = Path.Combine(Application.persistentDataPath, "UserPreferences.json");
            if (!File.Exists(path))
                return;
            var preferences = JsonConvert.DeserializeObject<Preferences>(File.ReadAllText(path));
            UserSettings.global = preferences.User ?? UserSettings.global;
            AvatarSettings.global = preferences.Avatar ?? AvatarSettings.global;
        }
    }
}
