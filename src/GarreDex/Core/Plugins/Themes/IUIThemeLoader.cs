/*
 * Theme loader contract with one call that disables theme selection.
 */
namespace GarreDex.Core.Plugins.Themes
{
    public interface IUIThemeLoader
    {
        public void DontAllowThemeSelection();
    }
}
