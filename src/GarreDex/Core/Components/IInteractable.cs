/*
 * Declares an interface with no members for implementers to supply.
 */
namespace GarreDex.Core.Components
{
    public interface IInteractable
    {
    }
}
