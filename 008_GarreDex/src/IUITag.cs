public interface IUITag
{
}
