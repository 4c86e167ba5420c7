/*
 * Declares a static class that holds no members.
 */
namespace GarreDex.Core.UI
{
    public static class UIElementUtilities
    {
    }
}
