using System.Collections;
using UnityEngine.SceneManagement;

namespace CaldaLia.Processes
{
    /// <summary>
    /// Unloads the scenes earlier portals brought in. The start scene (the first), the rig and the
    /// loading scene stay.
    /// </summary>
    public class RemoveAllPortalScenesProcess : Process
    {
        public RemoveAllPortalScenesProcess() : base("Remove portal scenes")
        {
        }

        protected override IEnumerator ProcessFunc()
        {
            for (int i = SceneManager.sceneCount - 1; i > 0; i--)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.name != "RigScene" && scene.name != EnterLoadingSceneProcess.LOADING_SCENE)
                    yield return SceneManager.UnloadSceneAsync(scene);
            }
        }
    }
}
