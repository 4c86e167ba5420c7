public interface IUIObjectSelectionDropdownField
{
}
