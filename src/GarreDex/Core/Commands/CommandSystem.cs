using System.Collections.Generic;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.Commands
{
    /// <summary>
    /// Runs each command with the reference provider on the same object, and keeps the undoable
    /// ones that succeeded as undo steps.
    /// </summary>
    public class CommandSystem : CommandSystemBase
    {
        private readonly Stack<UndoableCommand> m_UndoSteps = new Stack<UndoableCommand>();

        public override void ExecuteCommand(Command command)
        {
            IReferenceProvider referenceProvider = GetComponent<IReferenceProvider>();
            if (!command.Do(referenceProvider) || command is not UndoableCommand undoable)
                return;

            // An aggregate that is not complete yet absorbs the next one into its undo step.
            if (undoable is AggregateCommand aggregate && m_UndoSteps.TryPeek(out UndoableCommand last)
                && last is AggregateCommand open && !open.IsComplete && open.TryCombine(referenceProvider, aggregate))
                return;

            m_UndoSteps.Push(undoable);
        }

        /// <summary>
        /// Undoes the last undo step; false when there is none or its undo failed.
        /// </summary>
        public bool Undo()
        {
            return m_UndoSteps.TryPop(out UndoableCommand command) && command.Undo(GetComponent<IReferenceProvider>());
        }
    }
}
