using System.Collections;
using UnityEngine.SceneManagement;

namespace CaldaLia.Processes
{
    /// <summary>
    /// Puts the loading scene on top of the open scenes while a location changes.
    /// </summary>
    public class EnterLoadingSceneProcess : Process
    {
        public const string LOADING_SCENE = "LoadingScene";

        public EnterLoadingSceneProcess() : base("Enter loading scene")
        {
        }

        protected override IEnumerator ProcessFunc()
        {
            yield return SceneManager.LoadSceneAsync(LOADING_SCENE, LoadSceneMode.Additive);
        }
    }
}
