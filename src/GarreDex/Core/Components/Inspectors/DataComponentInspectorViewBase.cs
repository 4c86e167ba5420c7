/*
 * Abstract inspector view that pairs an icon with the data component type it edits and builds that
 * component's entries into a UI window. Subclasses supply the type and the building method, and
 * the instance arrives untyped.
 */
using System;
using UnityEngine;
using GarreDex.Core.Misc;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.UI;
using UnityEngine.UIElements;


namespace GarreDex.Core.Components.Inspectors
{
    [GenerateRuntimeBindings]
    public abstract class DataComponentInspectorViewBase
    {
        public DataComponentInspectorViewBase(Texture2D icon)
        {
            m_Icon = icon;
        }

        public abstract Type TypeOfDataComponent { get; }

        public Texture2D Icon => m_Icon;
        
        private Texture2D m_Icon;
        
        public abstract
            void
            CreateInspectorEntries(VisualElement window, IReferenceProvider referenceProvider, IUIElementFactory elementFactory, object instance);


    }
}
