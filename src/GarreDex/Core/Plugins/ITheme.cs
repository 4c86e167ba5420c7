/*
 * Plugin contract exposing only a theme name string.
 */
namespace GarreDex.Core.Plugins
{
    public interface ITheme
    {
        public string ThemeName { get; }
    }
}
