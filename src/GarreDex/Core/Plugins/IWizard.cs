using CaldaLia.Processes;
using System;
using UnityEngine.UIElements;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// An interface for a wizard. A wizard is a plugin that can be run as a process.
    /// </summary>
    public interface IWizard
    {
    /// <summary>
    /// These three properties set how the wizard is listed for the user.
    /// </summary>
    public string WizardName { get; } // The name of the wizard displayed to the user
    public string WizardDescription { get; } // The description of the wizard displayed to the user
    public bool VisibleInWizardList { get; } // If the wizard is visible in the wizard list in the plugin manager
    // Important: Must be called on main thread because it creates a UI root and thus a panel settings instance which cannot be made within a thread, even if this function itself is run on a background thread
    // Can be called on any thread if the actual process can be run on a background thread and has a main thread awaiter

    public CaldaLia.Processes.Process CreateRunProcess(VisualElement root, Action onCancel = null);
    }
}
