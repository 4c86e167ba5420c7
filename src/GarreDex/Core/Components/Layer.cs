namespace GarreDex.Core.Components
{
    /// <summary>
    /// The project's Unity layers by number.
    /// </summary>
    public enum Layer
    {
        Default = 0,
        Visualizer = 8,
    }
}
