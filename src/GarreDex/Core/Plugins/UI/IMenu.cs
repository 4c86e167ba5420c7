namespace GarreDex.Core.Plugins.UI
{
    /// <summary>
    /// A menu that can be rebuilt and reopened at a given item.
    /// </summary>
    public interface IMenu
    {
        /// <summary>
        /// Rebuilds the menu.
        /// </summary>
        /// <param name="openItem">If openItem is not empty then ExpandMenu(openItem) is called after rebuilding.</param>
        public void Rebuild(string openItem = "");
    }
}
