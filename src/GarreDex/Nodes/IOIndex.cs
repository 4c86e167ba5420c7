namespace GarreDex.Nodes
{
    /// <summary>
    /// Position of a connector in a node's Inputs or Outputs list, in the order of its type lists.
    /// </summary>
    public enum IOIndex
    {
        input1 = 0,
        input2 = 1,
        output1 = 0,
        output2 = 1,
    }
}
