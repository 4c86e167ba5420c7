/*
 * Defines a popup whose priority, title, message and buttons are set once in the constructor and
 * then read-only.
 */
using CaldaLia.UI.Elements;

namespace CaldaLia.UI
{
    public enum PopupPriorities
    {
        High,
        Medium,
        Low
    }

    public class Popup
    {
        public readonly PopupPriorities Priority;
        public readonly string Title;
        public readonly string Message;
        /// <summary>
        /// Holds the array that was passed in, not a copy, so later changes to that array show
        /// through.
        /// </summary>
        public readonly Button[] Buttons;

        public Popup(PopupPriorities priority, string title, string message, Button[] buttons)
        {
            Priority = priority;
            Title = title;
            Message = message;
            Buttons = buttons;
        }
    }
}
