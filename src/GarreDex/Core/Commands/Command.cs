/*
 * Base command whose Execute hands itself to the current command system and does nothing when none
 * exists.
 */
using GarreDex.Core.Plugins;

namespace GarreDex.Core.Commands
{
    public abstract class Command 
    {
        public void Execute()
        {
            CommandSystemBase.Instance?.ExecuteCommand(this);
        }

        public abstract bool Do(IReferenceProvider referenceProvider);
    }
}
