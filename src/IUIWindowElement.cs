/*
 * Requires implementers to expose the VisualElement that serves as their window.
 */
using UnityEngine.UIElements;

public interface IUIWindowElement
{
    VisualElement Window { get; }
}
