/*
 * Contract reporting whether the mouse is over the location view or its workspace.
 */
namespace GarreDex.Core {
    public interface IMouseHandler {
        bool IsInLocationViewWorkSpace { get; }
        bool IsInLocationView { get; }
    }
}
