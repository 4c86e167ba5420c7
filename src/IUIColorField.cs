/*
 * Contract for a color field with a button and a color picker window whose color, offset and
 * parent element can be set.
 */
using UnityEngine;
using UnityEngine.UIElements;

public interface IUIColorField
{
    VisualElement Root { get; } 
    Button Button { get; }
    void ChangeColor(Color color);
    Color GetColor();
    void SetColorPickerWindowOffset(Vector2 offset);
    void SetColorPickerParent(VisualElement parent);
    void ResetColorPickerParent();
}
