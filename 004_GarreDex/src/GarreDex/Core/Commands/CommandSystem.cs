using GarreDex.Core.Plugins;

namespace GarreDex.Core.Commands
{
    /// <summary>
    /// Runs each command with the reference provider on the same object.
    /// </summary>
    public class CommandSystem : CommandSystemBase
    {
        public override void ExecuteCommand(Command command)
        {
            command.Do(GetComponent<IReferenceProvider>());
        }
    }
}
