public interface IUIPathsElement
{
}
