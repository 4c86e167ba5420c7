/*
 * Base for undoable commands that a subclass can merge with another AggregateCommand through
 * TryCombine, plus a completion flag that is never cleared once set.
 */
using GarreDex.Core.Plugins;

namespace GarreDex.Core.Commands
{
    public abstract class AggregateCommand : UndoableCommand
    {
        public bool IsComplete => m_IsComplete;

        public abstract bool TryCombine(IReferenceProvider referenceProvider, AggregateCommand command);

        public void MarkAsCompleted()
        {
            m_IsComplete = true;
        }

        private bool m_IsComplete;
    }
}
