/*
 * Pairs a button label with the action to run when it is clicked; PopupManager tolerates a null
 * action.
 */
using System;

namespace CaldaLia.UI.Elements
{
    public class Button
    {
        public string Text;
        public Action OnClick;

        public static Button CreateTextButton(string text, Action onClick)
        {
            return new Button { Text = text, OnClick = onClick };
        }
    }
}
