/*
 * Provides a Color constant as a node with no inputs and one editable Color output, which holds
 * the value itself. A new node starts at yellow with a fresh output id and no connection. A loaded
 * node takes its color, output id, connection and group from the file entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using NodeFactory = GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
  public class ColorNode : NodeBase, INodeBase
  {
    private static List<NodeFactory.VarType> m_InputTypes;
    private static List<NodeFactory.VarType> m_OutputTypes;

    private ColorOutput m_ColorOutput;

    private InputBase m_Vector4Input;

    public static string NODE_GUID { get { return "4cf07da6-a511-43bc-b685-f1b95792909e"; } }
    public static string NODE_CLASS_NAME { get { return "Color"; } }

    public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
    public override string NodeClassName => NODE_CLASS_NAME;

    public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
    public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

    static ColorNode()
    {
      m_InputTypes = new List<NodeFactory.VarType>() { };
      m_OutputTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Color };
    }

    public ColorNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
    {
      VariableMode = VarMode.editable;

      Initialize(nodeInstanceGuid, Color.yellow, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public ColorNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity)
    {
      VariableMode = VarMode.editable;

      // The stored color is read from the file's Vector4List, keyed by the output's identity, and
      // becomes a Color through Unity's implicit Vector4-to-Color conversion.
      Initialize(nodeFileEntry.Identity, nodeFile.Vector4List[nodeFileEntry.Outputs[0].Identity], nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid);
      this.GroupGuid = nodeFileEntry.GroupGuid;
    }


    /// <summary>
    /// Builds the single output, sets its color and its connection reference, and adds it to
    /// Outputs. The new-node path passes INVALID_GUID as that reference.
    /// </summary>
    private void Initialize(Guid nodeInstanceGuid, Color colorValue, Guid outputId, Guid outputRef)
    {
      m_ColorOutput = new ColorOutput(this.NodeTree, nodeInstanceGuid, outputId, "Color", null, true);
      m_ColorOutput.GetColorValue = colorValue;
      m_ColorOutput.InputReference = outputRef;
      Outputs.Add(m_ColorOutput);
    }
  }
}
