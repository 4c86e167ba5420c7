using UnityEngine.UIElements;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Lets a plugin export a location as a template.
    /// </summary>
    public interface ILocationTemplateExporter
    {
        /// <summary>
        /// Injects an export button into the given created location toolbar.
        /// </summary>
        Button CreateExportButton(VisualElement parent, ILocation location);
    }
}
