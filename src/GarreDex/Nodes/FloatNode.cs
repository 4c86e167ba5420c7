/*
 * Provides a float literal as a node whose pins depend on IsSetter and IsGetter. It gets a Float
 * input when IsSetter holds and a Decimal Number output carrying the value when IsGetter holds. A
 * new node starts at 0 with fresh pin ids and no connections. A loaded node takes its ids,
 * connections, value and group from its file entry.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using NodeFactory = GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
  public class FloatNode : NodeBase, INodeBase
  {
    private static List<NodeFactory.VarType> m_InputTypes;
    private static List<NodeFactory.VarType> m_OutputTypes;
    private FloatOutput m_FloatOutput;
    private InputBase m_FloatInput;

    public static string NODE_GUID { get { return "75e02e6c-1985-41ac-8290-fa7666209b61"; } }
    public static string NODE_CLASS_NAME { get { return "Float"; } }

    public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
    public override string NodeClassName => NODE_CLASS_NAME;

    public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
    public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

    static FloatNode()
    {
      m_InputTypes = new List<NodeFactory.VarType>() { };
      m_OutputTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Float };
    }

    public FloatNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
    {
      // VariableMode is assigned before the IsSetter and IsGetter checks below are evaluated.
      VariableMode = VarMode.literal;

      MakeIO(nodeInstanceGuid, 0.0f, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public FloatNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity)
    {
      VariableMode = VarMode.literal;

      // Each argument is chosen by IsGetter or IsSetter. For example, with IsGetter false the
      // value is 0 and the output ids are INVALID_GUID, and MakeIO then builds no output that
      // would use them. The value comes from the file's FloatList, keyed by the output's identity.
      MakeIO(nodeFileEntry.Identity, IsGetter? nodeFile.FloatList[nodeFileEntry.Outputs[0].Identity] : 0.0f, IsSetter? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID, IsSetter? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID, IsGetter? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID, IsGetter? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID);
      this.GroupGuid = nodeFileEntry.GroupGuid;
    }


    private void MakeIO(Guid nodeInstanceGuid, float v, Guid floatInputId, Guid floatInputRef, Guid floatOutputId, Guid floatOutputRef)
    {
      if (IsSetter)
      {
        m_FloatInput = new InputBase(this.NodeTree, nodeInstanceGuid, floatInputId, "Float", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
        m_FloatInput.OutputReference = floatInputRef;
        Inputs.Add(m_FloatInput);
      }

      if (IsGetter)
      {
        // No getter delegate is passed here; the value is set through FloatValue next, and
        // IsEditable decides whether the output is editable.
        m_FloatOutput = new FloatOutput(this.NodeTree, nodeInstanceGuid, floatOutputId, null, IsEditable, "Decimal Number");
        m_FloatOutput.InputReference = floatOutputRef;
        m_FloatOutput.FloatValue = v;
        Outputs.Add(m_FloatOutput);
      }
    }
  }
}
