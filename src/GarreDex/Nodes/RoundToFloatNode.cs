/*
 * Rounds a Float input to a number of decimal places taken from an Int input and exposes the
 * result as a Float. Both inputs are read afresh every time the output is evaluated, through the
 * lambda registered in MakeIO.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class RoundToFloatNode : NodeBase
  {
#region static
    public static string NODE_GUID
    {
      get { return "14602896-9506-4c7d-a5d0-5acb1889bd69"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "Round To Float"; }
    }

    public override Guid NodeClassGuid
    {
      get { return Guid.Parse(NODE_GUID); }
    }

    public override string NodeClassName
    {
      get { return NODE_CLASS_NAME; }
    }

    static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Float
      , NodeFactory.VarType.Int
    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Float
    };

    public static List<NodeFactory.VarType> InputTypes
    {
      get { return m_InputTypes; }
    }

    public static List<NodeFactory.VarType> OutputTypes
    {
      get { return m_OutputTypes; }
    }
#endregion

    InputBase m_ValueInput;
    InputBase m_NrOfDecimalsInput;
    FloatOutput m_ResultOutput;

    public RoundToFloatNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes){ }

    public RoundToFloatNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes){}

    /// <summary>
    /// Input positions follow m_InputTypes: the value sits at index 0 and the Int place count at
    /// index 1.
    /// </summary>
    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_ValueInput = Inputs[0];
      m_ValueInput.DisplayName = "Value";

      m_NrOfDecimalsInput = Inputs[1];
      m_NrOfDecimalsInput.DisplayName = "Decimal places";

      m_ResultOutput = Outputs[0] as FloatOutput;
      m_ResultOutput.DisplayName = "Rounded Value";
      // The place count is fetched on every evaluation, so changing its source changes later
      // results without rebuilding the node.
      m_ResultOutput.SetGetValueFunc(() => RoundWithDecimalPlaces(m_NrOfDecimalsInput.GetInt()));
    }

    /// <summary>
    /// Math.Round accepts 0 to 15 places; the count is clamped to that range. Midpoints round to even,
    /// and the float to double to float conversions can leave results like 2.675 at 2 places giving
    /// 2.67.
    /// </summary>
    float RoundWithDecimalPlaces(int nrOfDecimalPlaces)
    {
      // Example: 3.14159 with 2 places gives 3.14, while -1 places is treated as 0 and gives 3.
      return((float)Math.Round((double)m_ValueInput.GetFloat(), Math.Max(0, Math.Min(15, nrOfDecimalPlaces))));
    }
  }
}
