/// <summary>
/// Declares an interface holding only a nested Selectability enum, whose None value is zero.
/// </summary>
public interface IUITable
{
    enum Selectability
    {
        None,
    }
}
