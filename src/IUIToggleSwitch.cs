/*
 * Contract for an on/off switch that can be set and reports value changes.
 */
using System;
using UnityEngine.UIElements;

public interface IUIToggleSwitch
{
    event Action<bool> OnValueChanged;
    bool Value { get; } 
    VisualElement Root { get; }
    void SetValue(bool value);
}
