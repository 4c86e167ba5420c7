using System;
using UnityEngine.UIElements;

namespace GarreDex.Core.UI
{
    /// <summary>
    /// A class to use for constructing a generic menu in UI Toolkit.
    /// </summary>
    public class DropdownItem
    {
        /// <summary>
        /// True when given null for callback.
        /// </summary>
        public bool IsSeperator => m_IsSeperator;

        /// <summary>
        /// Name of the menu item. Use '/' for creating submenus.
        /// </summary>
        public string MenuName => m_MenuName;

        /// <summary>
        /// Callback that will fire when option is clicked.
        /// </summary>
        public Action<DropdownMenuAction> Callback => m_Callback;

        /// <summary>
        /// Only meaningful for non-separator items. Separators keep the default status.
        /// </summary>
        public DropdownMenuAction.Status Status => m_Status;

        private string m_MenuName;
        /// <summary>
        /// Starts true so the parameterless constructor yields a separator without setting it.
        /// </summary>
        private bool m_IsSeperator = true;
        private Action<DropdownMenuAction> m_Callback;
        private DropdownMenuAction.Status m_Status;

        /// <summary>
        /// Constructor for a seperator item with a null callback.
        /// </summary>
        /// <param name="subMenuPath">Used for categorizing options into submenus.</param>
        public DropdownItem(string subMenuPath = null)
        {
            // A separator keeps a null callback. The path only decides which submenu the separator
            // lands in.
            m_MenuName = subMenuPath;
        }

        /// <summary>
        /// Constructor for an item that performs an action on being clicked.
        /// </summary>
        /// <param name="menuName">Used for categorizing options into submenus.</param>
        /// <param name="callback">Fired when the option is clicked.</param>
        public DropdownItem(string menuName, Action<DropdownMenuAction> callback, DropdownMenuAction.Status status = DropdownMenuAction.Status.Normal)
        {
            // Cleared here even when callback is null, so IsSeperator reflects the constructor
            // used and not the callback value.
            m_IsSeperator = false;
            m_MenuName = menuName;
            m_Callback = callback;
            m_Status = status;
        }
    }
}
