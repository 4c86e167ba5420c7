/*
 * Lists popup button kinds; Secondary is the only value and equals zero.
 */
namespace GarreDex.UI
{
    public enum PopupButtonType
    {
        Secondary,
    }
}
