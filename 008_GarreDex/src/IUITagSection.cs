public interface IUITagSection
{
}
