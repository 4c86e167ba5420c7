using System;
using UnityEngine.UIElements;

namespace GarreDex.UI
{
    /// <summary>
    /// Entries are indexed in the order they were added.
    /// </summary>
    public interface IUISelection
    {
        VisualElement Root { get; }
        void Add(string label, Action onSelect);
        void SelectNoNotify(int index);
    }
}
