/// <summary>
/// Contract for switching the cursor between the interaction modes listed in Modes.
/// </summary>
public interface ICursorController
{
    public enum Modes
    {
        Default,
        Grab,
        Apply,
        Press,
        Drag,
        Teleport,
        MoveHorizontally,
        MoveVertically
    }
    void SetCursor(Modes mode);
}
