/// <summary>
/// Two states, Execute and CaptureMultiLines; Execute is the default value.
/// </summary>
public enum ReplMode
{
    Execute,
    CaptureMultiLines
}
