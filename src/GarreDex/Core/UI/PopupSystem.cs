using System;
using UnityEngine;
using UnityEngine.UIElements;
using GarreDex.UI;

namespace GarreDex.Core.UI
{
    /// <summary>
    /// The builder's popups. The builder runs without a window here, so a popup is shown by logging
    /// it, errors to the error log. The popups nothing in this code opens are not supported.
    /// </summary>
    public class PopupSystem : IPopupSystem
    {
        public string InvalidInputPopupTitleLocalizationKey => throw new NotSupportedException();

        public void ShowOkPopup(string title, string text)
        {
            Debug.Log($"Popup: {title}: {text} [Ok]");
        }

        public void ShowErrorPopup(string text)
        {
            Debug.LogError($"Error popup: {text} [Ok]");
        }

        public void ShowOkPopupLocalized(string titleKey, string textKey) => throw new NotSupportedException();
        public void ShowInvalidInputPopup(string valueName) => throw new NotSupportedException();
        public void ShowErrorPopupLocalized(string key) => throw new NotSupportedException();
        public VisualElement ShowEmptyPopup(string title, PopupButton[] buttons, string text = "", Action onClose = null) => throw new NotSupportedException();
        public void ShowYesNoPopup(string title, string text, Action onYes, Action onNo) => throw new NotSupportedException();
        public Button GetButton(string buttonName) => throw new NotSupportedException();
    }
}
