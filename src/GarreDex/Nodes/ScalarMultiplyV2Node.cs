/*
 * Multiplies a two-component vector by a scalar and exposes the product on a Vector2 output. The
 * product is recomputed from both inputs each time the output is read, through Calc as registered
 * in MakeIO.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class ScalarMultiplyV2Node : NodeBase, INodeBase
  {
#region static
    public static string NODE_GUID
    {
      get { return "27e275e5-d043-4d6f-b82a-b6800bffb0a8"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "x*(x,y)"; }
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
      , NodeFactory.VarType.Vector2
    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Vector2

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

    InputBase m_ScalarFloat;
    InputBase m_Vector2;
    Vector2Output m_Vector2Output;

    public ScalarMultiplyV2Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes) {}

    public ScalarMultiplyV2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes) {}

    /// <summary>
    /// Inputs are taken by position, matching m_InputTypes: the scalar comes first and the vector
    /// second; the cast leaves the output null if Outputs[0] is not a Vector2Output.
    /// </summary>
    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_ScalarFloat = Inputs[0];
      // Allows an Int source to feed the scalar slot; Calc still reads that slot with GetFloat.
      m_ScalarFloat.CompatibleTypes = new List<NodeFactory.VarType>{NodeFactory.VarType.Int};
      m_ScalarFloat.DisplayName = "x";
      m_Vector2 = Inputs[1];
      m_Vector2.DisplayName = "(x,y)";
      m_Vector2Output = Outputs[0] as Vector2Output;
      m_Vector2Output.DisplayName = "result";
      m_Vector2Output.SetGetValueFunc(Calc);
    }

    Vector2 Calc()
    {
      float x = m_ScalarFloat.GetFloat();
      Vector2 v = m_Vector2.GetVector2();

      // Every component is scaled by the same factor: x = 2 and (1, 3) give (2, 6), and x = 0
      // gives the zero vector.
      return  x * v;
    }
  }
}
