/*
 * Declares selecting given GameObjects and clearing the selection.
 */
namespace GarreDex.Editor
{
    public interface IWorldEditor
    {
        void SelectObjects(UnityEngine.GameObject[] objects);

        void DeselectAll(bool invokeChangedCallback = true);
    }
}
