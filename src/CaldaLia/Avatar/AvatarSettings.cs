using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace CaldaLia.Avatar
{
    /// <summary>
    /// An avatar: a prefab name and the asset bundle link it loads from, saved as one file per avatar
    /// under the persistent data folder. global is the avatar in use.
    /// </summary>
    public class AvatarSettings
    {
        public static AvatarSettings global = new AvatarSettings();

        public string PrivateAvatarPrefabName;
        public string PrivateAvatarUri;

        private static string Folder => Path.Combine(Application.persistentDataPath, "Avatars");

        public static string[] ListAvatarSettingsFileNames()
        {
            return Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json") : new string[0];
        }

        public static AvatarSettings Load(string fileName)
        {
            return JsonConvert.DeserializeObject<AvatarSettings>(File.ReadAllText(fileName));
        }

        public static void Save(AvatarSettings avatarSettings)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, avatarSettings.PrivateAvatarPrefabName + ".json"), JsonConvert.SerializeObject(avatarSettings));
        }

        /// <summary>
        /// The avatar's picture from the player's resources, or null when it has none.
        /// </summary>
        public Sprite GetSprite()
        {
            return Resources.Load<Sprite>(PrivateAvatarPrefabName);
        }
    }
}
