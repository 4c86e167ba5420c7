using GarreDex.Core.Plugins;

namespace GarreDex.Core.Commands
{
    /// <summary>
    /// Command whose changes can be reverted through Undo.
    /// </summary>
    public abstract class UndoableCommand : Command
    {
        /// <summary>
        /// Undoes the command, reverting all related changes.
        /// </summary>
        /// <param name="referenceProvider">The cross cutting system reference hub.</param>
        /// <returns>Undo success flag.</returns>
        public abstract bool Undo(IReferenceProvider referenceProvider);
    }
}
