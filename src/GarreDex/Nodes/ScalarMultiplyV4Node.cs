/*
 * Multiplies a four-component vector by a scalar and exposes the product on a Vector4 output. Calc
 * is registered in MakeIO as the output's value function, so both inputs are read again and the
 * product is recomputed each time the output is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class ScalarMultiplyV4Node : NodeBase, INodeBase
  {
#region static
    public static string NODE_GUID
    {
      get { return "ca2e9e9e-62e2-4776-a515-02760171df87"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "x*(x,y,z,w)"; }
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
      , NodeFactory.VarType.Vector4
    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Vector4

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
    InputBase m_Vector4;
    Vector4Output m_Vector4Output;

    public ScalarMultiplyV4Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes) {}

    public ScalarMultiplyV4Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes) {}

    /// <summary>
    /// Inputs are taken by position, matching m_InputTypes: the scalar comes first and the vector
    /// second; the cast leaves the output null if Outputs[0] is not a Vector4Output.
    /// </summary>
    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_ScalarFloat = Inputs[0];
      // Allows an Int source to feed the scalar slot; Calc still reads that slot with GetFloat.
      m_ScalarFloat.CompatibleTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Int };
      m_ScalarFloat.DisplayName = "x";
      m_Vector4 = Inputs[1];
      m_Vector4.DisplayName = "(x,y,z,w)";
      m_Vector4Output = Outputs[0] as Vector4Output;
      m_Vector4Output.DisplayName = "result";
      m_Vector4Output.SetGetValueFunc(Calc);
    }

    Vector4 Calc()
    {
      float x = m_ScalarFloat.GetFloat();
      Vector4 v = m_Vector4.GetVector4();

      // The w component is scaled along with the other three: x = 0.5 and (2, 4, 6, 8) give (1, 2,
      // 3, 4).
      return x * v;
    }
  }
}
