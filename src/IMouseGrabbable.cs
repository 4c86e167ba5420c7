/// <summary>
/// Contract for an object held by the mouse that can be told to release.
/// </summary>
public interface IMouseGrabbable
{
    void Release();
}
