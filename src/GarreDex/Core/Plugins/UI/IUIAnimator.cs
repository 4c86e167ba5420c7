using System;
using UnityEngine.UIElements;

namespace GarreDex.Core.Plugins.UI
{
    /// <summary>
    /// Interface for UI animation functionality.
    /// </summary>
    public interface IUIAnimator
    {
        /// <summary>
        /// Animates a processing icon for the specified element.
        /// </summary>
        void AnimateProcessingIcon(VisualElement window, Button button, Func<bool> isFinished, Action onFinished);
    }
}
