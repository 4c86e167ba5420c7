// Stand-in for the XR Interaction Toolkit (UnityEngine.XR.Interaction.Toolkit interactables, teleportation, select events): not its code, only the members this project calls.
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class SelectEnterEventArgs { }

    public class SelectExitEventArgs { }

    public class SelectEnterEvent : UnityEvent<SelectEnterEventArgs> { }

    public class SelectExitEvent : UnityEvent<SelectExitEventArgs> { }

    public class XRInteractionManager
    {
        /// <summary>
        /// Ends the interactor's selection of the interactable and raises its selectExited.
        /// </summary>
        public void SelectExit(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            var target = (XRBaseInteractable)interactable;
            target.firstInteractorSelecting = null;
            target.selectExited.Invoke(new SelectExitEventArgs());
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactors
{
    public interface IXRSelectInteractor { }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    public interface IXRSelectInteractable { }

    /// <summary>
    /// Settings are only stored; nothing selects by itself. The events are UnityEvents that others
    /// can Invoke, and firstInteractorSelecting can be set by whoever plays the interactor.
    /// </summary>
    public class XRBaseInteractable : MonoBehaviour, IXRSelectInteractable
    {
        public int interactionLayers { get; set; }
        public SelectEnterEvent selectEntered { get; } = new SelectEnterEvent();
        public SelectExitEvent selectExited { get; } = new SelectExitEvent();
        public IXRSelectInteractor firstInteractorSelecting { get; set; }
        public XRInteractionManager interactionManager { get; set; } = new XRInteractionManager();
    }

    public class XRGrabInteractable : XRBaseInteractable
    {
        public bool useDynamicAttach { get; set; }
        public bool matchAttachPosition { get; set; }
        public bool matchAttachRotation { get; set; }
        public bool snapToColliderVolume { get; set; }
        public bool reinitializeDynamicAttachEverySingleGrab { get; set; }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation
{
    public class TeleportationProvider : MonoBehaviour { }

    public class TeleportationArea : XRBaseInteractable
    {
        public TeleportationProvider teleportationProvider { get; set; }
        public bool matchDirectionalInput { get; set; }
    }
}
