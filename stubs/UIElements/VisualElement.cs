// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements.VisualElement and its inline style): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public struct StyleColor
    {
        public Color value;
        public StyleColor(Color v) { value = v; }
    }

    /// <summary>
    /// The inline style of an element: values are only stored, there is no layout.
    /// </summary>
    public class InlineStyle
    {
        public float flexGrow, flexShrink, left, top;
        public DisplayStyle display;
        public StyleColor backgroundColor;
    }

    public struct CustomStyleProperty<T>
    {
        public string name;
        public CustomStyleProperty(string propertyName) { name = propertyName; }
    }

    public interface ICustomStyle
    {
        bool TryGetValue(CustomStyleProperty<Color> property, out Color value);
    }

    public class VisualElement : ICustomStyle
    {
        private readonly List<VisualElement> m_Children = new List<VisualElement>();
        private readonly HashSet<string> m_Classes = new HashSet<string>();
        private readonly Dictionary<Type, Delegate> m_Callbacks = new Dictionary<Type, Delegate>();
        private int m_CapturedPointer = -1;

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public InlineStyle style { get; } = new InlineStyle();
        public bool enabledSelf { get; set; } = true;
        public Rect layout { get; }
        public int childCount => m_Children.Count;
        public VisualElement this[int index] => m_Children[index];

        // No style sheets are loaded, so no custom property resolves.
        public ICustomStyle customStyle => this;
        bool ICustomStyle.TryGetValue(CustomStyleProperty<Color> property, out Color value) { value = default; return false; }

        public void Remove(VisualElement child)
        {
            if (m_Children.Remove(child))
                child.parent = null;
        }

        public void RemoveFromHierarchy() => parent?.Remove(this);

        public void Clear()
        {
            foreach (var child in m_Children)
                child.parent = null;
            m_Children.Clear();
        }

        /// <summary>
        /// First element of type T, this one or below, depth first, with the given name (any name when null).
        /// </summary>
        public T Q<T>(string name = null) where T : VisualElement
        {
            if (this is T t && (name == null || this.name == name))
                return t;
            foreach (var child in m_Children)
            {
                var found = child.Q<T>(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void AddToClassList(string className) => m_Classes.Add(className);
        public void RemoveFromClassList(string className) => m_Classes.Remove(className);

        public void RegisterCallback<T>(EventCallback<T> callback) where T : EventBase
            => m_Callbacks[typeof(T)] = Delegate.Combine(m_Callbacks.GetValueOrDefault(typeof(T)), callback);

        public void UnregisterCallback<T>(EventCallback<T> callback) where T : EventBase
            => m_Callbacks[typeof(T)] = Delegate.Remove(m_Callbacks.GetValueOrDefault(typeof(T)), callback);

        /// <summary>
        /// Hands the event to the callbacks of its type registered on this element (no propagation).
        /// </summary>
        public void SendEvent(EventBase e) => m_Callbacks.GetValueOrDefault(e.GetType())?.DynamicInvoke(e);

        public void CapturePointer(int pointerId) => m_CapturedPointer = pointerId;
        public bool HasPointerCapture(int pointerId) => m_CapturedPointer == pointerId;
        public void ReleasePointer(int pointerId) { if (m_CapturedPointer == pointerId) m_CapturedPointer = -1; }
    }
}
