public interface IUIColorPicker
{
}
