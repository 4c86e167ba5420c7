/*
 * Exposes a toolbar root plus setup events carrying a VisualElement and an IUIDropdownMenu.
 */
using UnityEngine.UIElements;
using GarreDex.Core.UI;

namespace GarreDex.Core.Plugins
{
    public interface ILocationViewToolbar
    {
        VisualElement ToolbarRoot { get; }

        event System.Action<VisualElement> OnToolbarSetup;
        event System.Action<IUIDropdownMenu> OnMenuSetup;
    }
}
