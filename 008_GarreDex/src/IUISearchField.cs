public interface IUISearchField
{
}
