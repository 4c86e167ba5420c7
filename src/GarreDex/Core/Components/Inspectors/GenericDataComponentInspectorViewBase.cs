/*
 * Typed inspector base in which T fixes TypeOfDataComponent, and the untyped
 * CreateInspectorEntries forwards to a typed abstract overload that subclasses implement.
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
    public abstract class GenericDataComponentInspectorViewBase<T> : DataComponentInspectorViewBase where T : DataComponentBase
    {
        public GenericDataComponentInspectorViewBase(Texture2D icon) : base(icon)
        { }

        public override Type TypeOfDataComponent => typeof(T);


        public override void CreateInspectorEntries(VisualElement window, IReferenceProvider referenceProvider,
                                                    IUIElementFactory elementFactory, object instance)
        {
            // The as cast turns an instance of any other type into null instead of throwing, so
            // the typed override may receive null.
            CreateInspectorEntries(window, referenceProvider, elementFactory, instance as T);
        }

        protected abstract void CreateInspectorEntries(VisualElement window, IReferenceProvider referenceProvider,
                                                       IUIElementFactory elementFactory, T instance);
    }
}
