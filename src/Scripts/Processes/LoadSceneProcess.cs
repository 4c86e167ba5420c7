using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using CaldaLia.Processes;

namespace Scripts.Processes
{
    /// <summary>
    /// Loads a scene additively and makes it the active scene.
    /// </summary>
    public class LoadSceneProcess : Process
    {
        private readonly string m_SceneName;

        public LoadSceneProcess(string sceneName) : base($"Load Scene: {sceneName}")
        {
            m_SceneName = sceneName;
        }

        protected override IEnumerator ProcessFunc()
        {
            // Unload the requested scene if it is already loaded.
            Scene s1 = SceneManager.GetSceneByName(m_SceneName);
            // Unloading first keeps an additive load from leaving two copies of the scene.
            if (s1.IsValid() && s1.isLoaded)
            {
                yield return SceneManager.UnloadSceneAsync(s1);
            }

            ChangeProgress(0.1f);

            // Load the requested scene
            AsyncOperation loadOp = SceneManager.LoadSceneAsync(m_SceneName, LoadSceneMode.Additive);
            loadOp.allowSceneActivation = true;
            yield return loadOp;

            ChangeProgress(0.2f);

            // Set the active scene to the newly loaded one
            s1 = SceneManager.GetSceneByName(m_SceneName);
            SceneManager.SetActiveScene(s1);

            ChangeProgress(1f);
        }
    }
}
