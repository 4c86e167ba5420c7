public interface IUISelectionGroup
{
}
