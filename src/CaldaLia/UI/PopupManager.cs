using System.Linq;
using UnityEngine;
using CaldaLia.HopperCore;

namespace CaldaLia.UI
{
    /// <summary>
    /// Shows popups to the visitor: a scene object named by the title, with a UI button a child,
    /// named by its text, that runs the button's action and closes the popup.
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
            GameObject popupObject = new GameObject(popup.Title);
            foreach (var button in popup.Buttons)
            {
                GameObject buttonObject = new GameObject(button.Text);
                buttonObject.transform.SetParent(popupObject.transform, false);
                buttonObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    button.OnClick?.Invoke();
                    Destroy(popupObject);
                });
            }
        }
    }
}
