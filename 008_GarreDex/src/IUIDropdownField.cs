public interface IUIDropdownField
{
}
