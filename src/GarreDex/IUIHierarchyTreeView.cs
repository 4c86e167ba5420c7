/*
 * Contract for a hierarchy tree view that wraps a UIElements TreeView, can be refreshed, and
 * reports selection changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using GarreDex.Core.Components;

namespace GarreDex {
    public interface IUIHierarchyTreeView {
        TreeView TreeView { get; } 
        void Refresh();
        void Select(List<ObjectIdentifierData> selectedObjects);
        event Action<List<ObjectIdentifierData>> OnSelectionChanged;
    }
}
