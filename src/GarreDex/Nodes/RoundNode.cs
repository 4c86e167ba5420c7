/*
 * Converts a Float input to an Int by rounding to the nearest whole number. The result is computed
 * on demand whenever the output is read, through the Round function registered in MakeIO.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class RoundNode : NodeBase
  {
#region static
    public static string NODE_GUID
    {
      get { return "32ddd854-f024-4269-b8e8-1e06d70ba35a"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "Round"; }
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
    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Int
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
    IntOutput m_ResultOutput;

    public RoundNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes) { }

    public RoundNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes) {}

    /// <summary>
    /// Inputs[0] and Outputs[0] are expected to match the Float and Int entries of the static type
    /// lists given to the base constructor; the cast yields null if Outputs[0] is not an IntOutput.
    /// </summary>
    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_ValueInput = Inputs[0];
      m_ValueInput.DisplayName = "Value";

      m_ResultOutput = Outputs[0] as IntOutput;
      m_ResultOutput.DisplayName = "Rounded Value";
      m_ResultOutput.SetGetValueFunc(Round);
    }

    int Round()
    {
      // Mathf.Round sends halves to the even neighbour: 2.5 gives 2, 3.5 gives 4, and -1.5 gives
      // -2.
      return (int)Mathf.Round(m_ValueInput.GetFloat());
    }
  }
}
