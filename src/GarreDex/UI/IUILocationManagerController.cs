/*
 * Declares an interface with no members for implementers to supply.
 */
namespace GarreDex.UI
{
    public interface IUILocationManagerController
    {
    }
}
