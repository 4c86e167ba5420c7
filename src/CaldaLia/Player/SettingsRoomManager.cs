/*
 * Drives a settings room UI that lists saved user profiles and avatars as buttons, fills input
 * fields from a selection, and saves or applies them. Start waits until the command-line parser is
 * registered with HopperRoot and the RigScene is loaded, then loads preferences and builds both
 * lists. Each list clones the first child of its container, one entry per settings file, spread
 * over frames. Selecting an entry copies its values into the input fields, and selecting the same
 * entry again within 0.4 s acts as a confirm. ReadUserEntries and ReadAvatarEntries turn the
 * fields back into settings objects, returning null and showing a self-clearing error on invalid
 * input.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using CaldaLia.Tracking;
using CaldaLia.Rig;
using CaldaLia.Utils;
using CaldaLia.User;
using CaldaLia.Managers;
using CaldaLia.HopperCore;
using CaldaLia.Avatar;

namespace CaldaLia.Player
{
    public class SettingsRoomManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_UserList;
        [SerializeField]
        private GameObject m_NoUserDefinedText;
        [SerializeField]
        private GameObject m_AvatarList;
        [SerializeField]
        private GameObject m_NoAvatarDefinedText;
        [Header("User Data Input Fields")]
        [SerializeField]
        private TMP_InputField m_FirstNameInputField;
        [SerializeField]
        private TMP_InputField m_LastNameInputField;
        [SerializeField]
        private TMP_InputField m_HandleInputField;
        [SerializeField]
        private TMP_InputField m_InitialHostInputField;
        [SerializeField]
        private TMP_InputField m_AvatarResourceInputField;
        [SerializeField]
        private TMP_InputField m_AvatarPrefabNameInputField;
        [SerializeField]
        private TMP_Text m_CreateUserErrorText;
        [SerializeField]
        private TMP_Text m_CreateAvatarErrorText;
        /// <summary>
        /// Holds the UUID of the selected user; ReadUserEntries reuses it as the profile UUID when
        /// it parses as a GUID.
        /// </summary>
        [SerializeField]
        private TMP_Text m_GuidAlwaysInvisible;

        private CommandlineParser m_CommandlineParser;

        /// <summary>
        /// Last selected user UUID and avatar prefab name; together with the one timestamp shared
        /// by both kinds, they detect a repeated selection.
        /// </summary>
        private string m_LastUUIDSelected;
        private string m_LastAvatarSelected;
        private float m_LastClickedTime=0f;

        /// <summary>
        /// The lists are built only after both waits complete; if the parser never registers or the
        /// RigScene never loads, they are never built.
        /// </summary>
        IEnumerator Start(){
            // wait for the HopperRoot.Instance.CommandlineParser to signal it was populated
            yield return new WaitUntil(() => HopperRoot.Get<CommandlineParser>() != null);

            var rigScene = SceneManager.GetSceneByName("RigScene");
            yield return new WaitUntil(() => rigScene.isLoaded);

            UserPreferences.Load();
            InitializeUserList();
            InitializeAvatarList();
        }

        /// <summary>
        /// Try to return to the last known location. Return true if valid location was found / else false.
        /// </summary>
        private bool TryToReturn(TrackHistory trackHistory)
        {
            if (!trackHistory.IsTracklistEmpty)
            {
                // Uses only the first entry of the track list.
                var entry = trackHistory.TrackList[0];
                // Replaces the global user settings with an anonymous profile keyed by the entry's
                // Guid, dropping any previously chosen user.
                UserSettings.global = new UserSettings() { UUID = entry.Guid.ToString(), Handle = "anonymous" };

                Debug.Log("-return leads to World " + entry.Link);
                // LoadPortal will start the loading async coroutine of the new page
                HopperRoot.Get<PortalManager>().LoadPortal(entry.Link);
                return true;
            }
            else
            {
                Debug.LogWarning("TryToReturn() failed: TrackHistory is empty.");
            }
            return false;

        }

        /// <summary>
        /// Shows either the list or the no-users text, depending on whether any settings files
        /// exist. Also runs after a user is saved, to rebuild the list.
        /// </summary>
        private void InitializeUserList()
        {
            var userSettingsFilenameList = UserSettings.ListUserSettingsFileNames();
            bool userListPopulated = userSettingsFilenameList.Length > 0;
            m_UserList.SetActive(userListPopulated);
            m_NoUserDefinedText.SetActive(!userListPopulated);

            if (userListPopulated)
            {
                StartCoroutine(ListUsersInUI(userSettingsFilenameList));
            }
        }

        /// <summary>
        /// When no avatar files exist, the list stays hidden and is not built, even though
        /// ListAvatarsInUI would add the built-in default entry.
        /// </summary>
        private void InitializeAvatarList()
        {
            var avatarFilenameList = AvatarSettings.ListAvatarSettingsFileNames();
            bool userListPopulated = avatarFilenameList.Length > 0;
            m_AvatarList.SetActive(userListPopulated);
            m_NoAvatarDefinedText.SetActive(!userListPopulated);
            if (userListPopulated)
            {
                StartCoroutine(ListAvatarsInUI(avatarFilenameList));
            }
        }

        IEnumerator ListUsersInUI(string[] userSettingsFilenameList)
        {
            // Child 0 is the template: it stays hidden and every entry is cloned from it, so the
            // container needs at least one child.
            var buttonTemplate = m_UserList.transform.GetChild(0).gameObject;
            buttonTemplate.SetActive(false);
            buttonTemplate.name = "buttonTemplate";
            // Removes entries from an earlier build. Destroy is deferred by Unity, so the children
            // stay during this loop and the indices remain valid.
            for (int i = 1; i < m_UserList.transform.childCount; i++)
            {
                Destroy(m_UserList.transform.GetChild(i).gameObject);
            }
            foreach (var userFileName in userSettingsFilenameList)
            {
                // A file that throws while loading or building its entry is skipped without any
                // message.
                try
                {
                    UserSettings userSettings = UserSettings.Load(userFileName);
                    var buttonObject = GameObject.Instantiate(buttonTemplate, buttonTemplate.transform.parent);
                    buttonObject.SetActive(true);
                    var button = buttonObject.GetComponentInChildren<Button>();
                    button.onClick.RemoveAllListeners();
                    // An entry can be picked by a click or by a collider entering its trigger;
                    // both paths call OnUserSelected with that iteration's settings.
                    button.onClick.AddListener(() =>
                    {
                        OnUserSelected(userSettings);
                    });
                    var text = buttonObject.GetComponentInChildren<TMP_Text>();
                    // Without a handle, the label falls back to first and last name joined by a
                    // space.
                    if (string.IsNullOrEmpty(userSettings.Handle))
                    {
                        text.text = userSettings.FirstName + " " + userSettings.Lastname;
                    }
                    else
                    {
                        text.text = userSettings.Handle;
                    }
                    buttonObject.GetComponent<TriggerForwarder>().onTrigger.AddListener((Collider c, TriggerForwarder.TriggerType t) => {
                        if (t == TriggerForwarder.TriggerType.Enter)
                        {
                            OnUserSelected(userSettings);
                        }
                    });

                                   }
                catch (Exception)
                {
                    // ignore broken format files
                }

                // Yields after each file, so one entry is built per frame.
                yield return null;
            }

        }

        IEnumerator ListAvatarsInUI(string[] avatarFilenameList)
        {
            // Hides the template; CreateAvatarListEntry looks it up again at child 0 for each
            // clone.
            var avatarListGameObject = m_AvatarList.transform.GetChild(0).gameObject;
            avatarListGameObject.SetActive(false);
            for (int i = 1; i < m_AvatarList.transform.childCount; i++)
            {
                Destroy(m_AvatarList.transform.GetChild(i).gameObject);
            }

            // Avatar 2.0 default avatar setting fileglename is always pre-installed with empty URI
            CreateAvatarListEntry(new AvatarSettings() { PrivateAvatarPrefabName = "avatar 2.0", PrivateAvatarUri = ""});

            // Saved avatars follow the built-in default entry, one file per frame.
            foreach (var fileName in avatarFilenameList)
            {
                AvatarSettings avatarSettings = AvatarSettings.Load(fileName);
                CreateAvatarListEntry(avatarSettings);
                yield return null;
            }
        }

        /// <summary>
        /// Clones the hidden template at child 0 into a new active entry. Any failure is shown in
        /// the avatar error text for 4 seconds instead of being thrown.
        /// </summary>
        private void CreateAvatarListEntry(AvatarSettings avatarSettings)
        {
            var avatarListGameObject = m_AvatarList.transform.GetChild(0).gameObject;
            try
            {
                var buttonObject = GameObject.Instantiate(avatarListGameObject, avatarListGameObject.transform.parent);
                buttonObject.SetActive(true);
                var button = buttonObject.GetComponentInChildren<Button>();
                button.onClick.AddListener(() =>
                {
                    OnAvatarSelected(avatarSettings);
                });
                var text = buttonObject.GetComponentInChildren<TMP_Text>();
                if (string.IsNullOrEmpty(avatarSettings.PrivateAvatarPrefabName))
                {
                    text.text = "no name";
                }
                else
                {
                    text.text = avatarSettings.PrivateAvatarPrefabName;
                }

                // The settings sprite replaces the button image only when both exist; otherwise
                // the template's image stays.
                var buttonImageComponent = button.gameObject.GetComponent<Image>();
                var sprite = avatarSettings.GetSprite();
                if (buttonImageComponent != null && sprite != null)
                {
                    buttonImageComponent.sprite = sprite;
                }

                buttonObject.GetComponent<TriggerForwarder>().onTrigger.AddListener((Collider c, TriggerForwarder.TriggerType t) => {
                    if (t == TriggerForwarder.TriggerType.Enter)
                    {
                        OnAvatarSelected(avatarSettings);
                    }
                });
            }
            catch (Exception avatarException)
            {
                m_CreateAvatarErrorText.text = "failed to create entry for avatar " + avatarSettings.PrivateAvatarPrefabName + ".\n" + avatarException.Message;
                // hide error message after 4 sec
                StartCoroutine(DelayedClearText(m_CreateAvatarErrorText, 4f));
            }
        }

        /// <summary>
        /// A second selection of the same UUID confirms when the previous one was under 0.4 s ago.
        /// With the first at 10.0 s, a second at 10.3 s enters the world (10.0 &gt; 9.9), while one
        /// at 10.5 s only refills the fields. A confirm does not update the timestamp.
        /// </summary>
        private void OnUserSelected(UserSettings userSettings)
        {
            // if selected with a click again, we enter the world...
            if (m_LastUUIDSelected == userSettings.UUID && m_LastClickedTime > Time.time - 0.4f)
            {
                OnButtonEnterWorld();
                return;
            }
            m_LastClickedTime = Time.time;
            m_LastUUIDSelected = userSettings.UUID;
            m_FirstNameInputField.text = userSettings.FirstName;
            m_LastNameInputField.text = userSettings.Lastname;
            m_HandleInputField.text = userSettings.Handle;
            // Putting the UUID in the hidden field makes ReadUserEntries keep it instead of
            // creating a new one.
            m_GuidAlwaysInvisible.text = userSettings.UUID;
        }

        /// <summary>
        /// Same 0.4 s rule, keyed by prefab name, so avatars with equal names count as the same
        /// selection.
        /// </summary>
        private void OnAvatarSelected(AvatarSettings avatarSettings)
        {
            // if selected with a click again, we enter the world...
            if (m_LastAvatarSelected == avatarSettings.PrivateAvatarPrefabName && m_LastClickedTime > Time.time - 0.4f)
            {
                OnSelectAvatar();
                return;
            }
            m_LastClickedTime = Time.time;
            m_LastAvatarSelected = avatarSettings.PrivateAvatarPrefabName;
            m_AvatarResourceInputField.text = avatarSettings.PrivateAvatarUri;
            m_AvatarPrefabNameInputField.text = avatarSettings.PrivateAvatarPrefabName;
        }

        /// <summary>
        /// Avatar selected, proceed to load it
        /// </summary>
        public void OnSelectAvatar()
        {
            // Does nothing when the fields are rejected; otherwise the global avatar settings are
            // set before LoadAvatar is called on the UserRig singleton.
            var avatarSettings = ReadAvatarEntries();
            if (avatarSettings != null)
            {
                // store current avatar settings
                AvatarSettings.global = avatarSettings;
                // populate selected avatar to currently logged in user
                var userRigInstance = SingletonMonoBehaviour<UserRig>.Instance;
                // load the new avatar
                userRigInstance.LoadAvatar();
            }
        }

        /// <summary>
        /// User profile selected, proceed to world
        /// </summary>
        public void OnButtonEnterWorld()
        {
            // Rejected fields leave the global user unchanged; otherwise the portal manager
            // reloads its current URL with the new user set.
            var userSettings = ReadUserEntries();
            if (userSettings != null)
            {
                // store user credentials
                UserSettings.global = userSettings;

                // re-enter last visited or home page world
                HopperRoot.Get<PortalManager>().LoadPortal(HopperRoot.Get<PortalManager>().CurrentVrmlUrl);
            }
        }

        /// <summary>
        /// Saves whatever ReadUserEntries returns, then rebuilds the user list from the files.
        /// </summary>
        public void OnCreateNewUser()
        {
            // store user credentials
            UserSettings.Save(ReadUserEntries());
            // and list user settings in scene
            InitializeUserList();
        }

        /// <summary>
        /// Rejected input and the built-in "avatar 2.0" entry are not saved; a saved avatar
        /// rebuilds the list.
        /// </summary>
        public void OnCreateNewAvatar()
        {
            var avatarSettings = ReadAvatarEntries();
            if (avatarSettings == null)
            {
                return;
            }
            if (avatarSettings.PrivateAvatarPrefabName == "avatar 2.0")
            {
                return;
            }
            AvatarSettings.Save(avatarSettings);
            InitializeAvatarList();
        }

        /// <summary>
        /// Reads every field but uses only the names, the handle and the hidden UUID. On a
        /// validation error it shows the message for 4 seconds and returns null.
        /// </summary>
        public UserSettings ReadUserEntries()
        {
            var firstName = m_FirstNameInputField.text;
            var lastName = m_LastNameInputField.text;
            var handle = m_HandleInputField.text;
            var hostAdress = m_InitialHostInputField.text;
            var avatarUri = m_AvatarResourceInputField.text;
            var avatarPrefabName = m_AvatarPrefabNameInputField.text;
            var guid = m_GuidAlwaysInvisible.text;

            if (firstName == "" || lastName == "")
            {
                // not ok
                m_CreateUserErrorText.text = "<color=red>Please give a first and last name to create a user profile!</color>";
                // hide error message after 4 sec
                StartCoroutine(DelayedClearText(m_CreateUserErrorText, 4f));
                return null;
            }
            // char.IsLetterOrDigit accepts Unicode letters, so é passes while a space or hyphen
            // fails.
            if (firstName.Any(ch => !char.IsLetterOrDigit(ch)) ||
                lastName.Any(ch => !char.IsLetterOrDigit(ch)))
            {
                // not ok
                m_CreateUserErrorText.text = "<color=red>The user name may not contain any special characters</color>\nPlease only use a-z, A-Z, 0-9!";
                // hide error message after 4 sec
                StartCoroutine(DelayedClearText(m_CreateUserErrorText, 4f));
                return null;
            }

            // A UUID that fails to parse, including an empty one for a new user, becomes a fresh
            // GUID in braces format. A valid one is kept exactly as typed.
            Guid parsedGuid = Guid.Empty;
            bool guidIssue = false;
            try
            {
                parsedGuid = Guid.Parse(guid);
            }
            catch
            {
                guidIssue = true;
            }

            return new UserSettings()
            {
                UUID = guidIssue ? Guid.NewGuid().ToString("B") : guid,
                FirstName = firstName,
                Lastname = lastName,
                Handle = handle,
            };
        }

        public AvatarSettings ReadAvatarEntries()
        {
            var avatarUri = m_AvatarResourceInputField.text;
            var avatarPrefabName = m_AvatarPrefabNameInputField.text;

            // The built-in name wins: any URI typed with it is discarded, and the default with an
            // empty URI is returned.
            if (avatarPrefabName == "avatar 2.0")
            {
                return new AvatarSettings()
                {
                    PrivateAvatarUri = "",
                    PrivateAvatarPrefabName = "avatar 2.0"
                };
            }
            // The checks run in order, so with both fields empty only the URI message shows.
            if (avatarUri == "")
            {
                // not ok
                m_CreateAvatarErrorText.text = "<color=red>Please provide an asset bundle link!</color>";
                // hide error message after 4 sec
                StartCoroutine(DelayedClearText(m_CreateAvatarErrorText, 4f));
                return null;
            }

            if (avatarPrefabName == "")
            {
                // not ok
                m_CreateAvatarErrorText.text = "<color=red>Please provide an avatar prefab name!</color>";
                // hide error message after 4 sec
                StartCoroutine(DelayedClearText(m_CreateAvatarErrorText, 4f));
                return null;
            }

            return new AvatarSettings()
            {
                PrivateAvatarUri = avatarUri,
                PrivateAvatarPrefabName = avatarPrefabName
            };
        }

        /// <summary>
        /// Clears the text regardless of what was written since. An error shown at 0 s and another
        /// at 3 s are both cleared at 4 s.
        /// </summary>
        IEnumerator DelayedClearText(TMP_Text textField, float delay)
        {
            yield return new WaitForSeconds(delay);
            textField.text = "";
        }

    }
}
