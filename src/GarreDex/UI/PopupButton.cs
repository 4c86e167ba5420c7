/*
 * Settings for one popup button. By default it is a secondary button labelled Cancel that closes
 * the popup when clicked.
 */
using UnityEngine;
using System;

namespace GarreDex.UI
{
    [Serializable]
    public class PopupButton
    {
        public Action onClick;
        public PopupButtonType type = PopupButtonType.Secondary;
        public string label ="Cancel";
        public bool onClickClosePopup = true;
    }
}
