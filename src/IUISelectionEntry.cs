/*
 * Contract for a selectable UI entry; the invoke flag chooses whether Select and Unselect raise
 * their events.
 */
using System;
using UnityEngine.UIElements;

public interface IUISelectionEntry
{
    event Action<IUISelectionEntry> OnSelect;
    event Action<IUISelectionEntry> OnUnselect;

    VisualElement TopElement { get; }
    VisualElement ActiveLabel { get; }

    bool IsSelected { get; }

    void Select(bool invoke = true);
    void Unselect(bool invoke = true);
    void ToggleSelection();
}
