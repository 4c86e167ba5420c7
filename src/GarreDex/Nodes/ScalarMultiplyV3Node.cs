/*
 * Multiplies a three-component vector by a scalar and exposes the product on a Vector3 output.
 * Nothing is stored: Calc, registered in MakeIO, reads both inputs again and recomputes the
 * product each time the output is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class ScalarMultiplyV3Node : NodeBase, INodeBase
  {
#region static
    public static string NODE_GUID
    {
      get { return "3211df23-0dca-437a-92a6-ca6824456c72"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "x*(x,y,z)"; }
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
      , NodeFactory.VarType.Vector3
    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Vector3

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
    InputBase m_Vector3;
    Vector3Output m_Vector3Output;

    public ScalarMultiplyV3Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes) {}

    public ScalarMultiplyV3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes) {}

    /// <summary>
    /// Inputs are taken by position, matching m_InputTypes: the scalar comes first and the vector
    /// second; the cast leaves the output null if Outputs[0] is not a Vector3Output.
    /// </summary>
    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_ScalarFloat = Inputs[0];
      // Allows an Int source to feed the scalar slot; Calc still reads that slot with GetFloat.
      m_ScalarFloat.CompatibleTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Int };
      m_ScalarFloat.DisplayName = "x";
      m_Vector3 = Inputs[1];
      m_Vector3.DisplayName = "(x,y,z)";
      m_Vector3Output = Outputs[0] as Vector3Output;
      m_Vector3Output.DisplayName = "result";
      m_Vector3Output.SetGetValueFunc(Calc);
    }

    Vector3 Calc()
    {
      float x = m_ScalarFloat.GetFloat();
      Vector3 v = m_Vector3.GetVector3();

      // Each of x, y and z is scaled by the same factor: x = -1 and (1, 2, 3) give (-1, -2, -3),
      // which flips the direction.
      return  x * v;
    }
  }
}
