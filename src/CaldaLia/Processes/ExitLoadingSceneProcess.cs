/*
 * Undoes EnterLoadingSceneProcess: it finds the loading scene by that class's name constant and
 * finishes once the engine has unloaded it.
 */
using System.Collections;
using UnityEngine.SceneManagement;

namespace CaldaLia.Processes
{
    public class ExitLoadingSceneProcess : Process
    {
        public ExitLoadingSceneProcess() : base("Exit loading scene")
        {
        }

        protected override IEnumerator ProcessFunc()
        {
            yield return SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(EnterLoadingSceneProcess.LOADING_SCENE));
        }
    }
}
