using GarreDex.Core.Commands;

namespace GarreDex.Core.Commands
{
    /// <summary>
    /// Maps log command labels to typed execution delegates.
    /// </summary>
    public interface ICommandMapper
    {
        /// <summary>
        /// By default an entry is not meant to replace an existing mapping; pass overrideExisting
        /// to replace it.
        /// </summary>
        void Register(CommandMapEntry entry, bool overrideExisting = false);
    }
}
