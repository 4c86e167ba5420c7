/// <summary>
/// Declares an interface with no members for implementers to supply.
/// </summary>
public interface IUITagSection
{
}
