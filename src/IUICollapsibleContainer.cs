/*
 * Contract exposing a collapsible container's root element and its content element.
 */
using UnityEngine.UIElements;

public interface IUICollapsibleContainer
{
    VisualElement Root { get; }
    VisualElement Content { get; }
}
