using System.Linq;
using UnityEngine;
using CaldaLia.HopperCore;

namespace CaldaLia.UI
{
    /// <summary>
    /// Shows popups to the visitor; the stand-in shows UI by logging it.
    /// </summary>
    public class PopupManager : HopperManagerMonoBehaviour<PopupManager>
    {
        private void Awake()
        {
            RegisterManager();
        }

        public void ShowPopup(Popup popup)
        {
            Debug.Log($"Popup ({popup.Priority}): {popup.Title}: {popup.Message} {string.Concat(popup.Buttons.Select(button => "[" + button.Text + "]"))}");
        }
    }
}
