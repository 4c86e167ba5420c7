/*
 * Builds the four-step process for entering a GarreDex location: enter the loading scene, remove
 * all portal scenes, load the location whose path the protocol holds, then exit the loading scene.
 * Each Add after the first passes the preceding step as its second argument.
 */
using CaldaLia.Processes;

namespace CaldaLia.VRML.Protocols.Processes
{
    public class LoadGarreDexProtocolProcess : ContainerProcess
    {
        public LoadGarreDexProtocolProcess(Portal portal, VRMLFile_GarreDexProtocol protocol): base("Load garredex location")
        {
            EnterLoadingSceneProcess enterLoadingSceneProcess = new EnterLoadingSceneProcess();
            Add(enterLoadingSceneProcess);

            RemoveAllPortalScenesProcess removeAllScenesProcess = new RemoveAllPortalScenesProcess();
            Add(removeAllScenesProcess, enterLoadingSceneProcess);

            LoadGarreDexSceneProcess loadLocationProcess = new LoadGarreDexSceneProcess(protocol.LocationPath);
            Add(loadLocationProcess, removeAllScenesProcess);

            ExitLoadingSceneProcess exitLoadingSceneProcess = new ExitLoadingSceneProcess();
            Add(exitLoadingSceneProcess, loadLocationProcess);
        }
    }
}
