/// <summary>
/// An assembly scripts may compile against: a name loaded from the running process, or a file
/// path when IsFile is set.
/// </summary>
public class AllowedReference
{
    public string ReferenceName { get; }
    public bool IsFile { get; }

    public AllowedReference(string referenceName, bool isFile)
    {
        ReferenceName = referenceName;
        IsFile = isFile;
    }
}
