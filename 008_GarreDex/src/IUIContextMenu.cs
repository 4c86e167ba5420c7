public interface IUIContextMenu
{
}
