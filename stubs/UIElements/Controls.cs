// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements controls, UIDocument, DropdownMenuAction): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// A field with a label and a value; setting a different value sends a ChangeEvent to the
    /// value changed callbacks.
    /// </summary>
    public class BaseField<T> : VisualElement
    {
        private T m_Value;

        public string label { get; set; }

        public T value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                    return;
                var evt = new ChangeEvent<T> { previousValue = m_Value, newValue = value };
                m_Value = value;
                SendEvent(evt);
            }
        }

        public void RegisterValueChangedCallback(EventCallback<ChangeEvent<T>> callback) => RegisterCallback(callback);
    }

    public class TextField : BaseField<string> { }
    public class Toggle : BaseField<bool> { }
    public class FloatField : BaseField<float> { }
    public class IntegerField : BaseField<int> { }
    public class Vector2Field : BaseField<Vector2> { }
    public class Vector3Field : BaseField<Vector3> { }
    public class DropdownField : BaseField<string> { }
    public class Slider : BaseField<float> { }

    public class Label : VisualElement
    {
    }

    public class Button : VisualElement
    {
    }

    public enum ScrollViewMode { Vertical, Horizontal }

    public class ScrollView : VisualElement { }

    public class TreeView : VisualElement { }

    public class UIDocument : MonoBehaviour
    {
        public VisualElement rootVisualElement { get; } = new VisualElement();
    }

    public class DropdownMenuAction
    {
        public enum Status { Normal }
    }
}
