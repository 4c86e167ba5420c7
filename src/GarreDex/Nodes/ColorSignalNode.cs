/*
 * Exposes one ColorSignal, found in SignalsManager by a stored guid, as a node with a Set flow
 * input, a color input, a flow output and a Value color output. Both constructors store the guid
 * and call FindSignal, which throws when the lookup does not give a ColorSignal, so no node is
 * built for a missing signal. When flow reaches Set, RunAction writes the input color into the
 * signal and calls Run. The Value output reads the signal's current color on demand through
 * GetValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;
using NodeFactory = GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
  public class ColorSignalNode : NodeBase, INodeBase
  {
    private static List<NodeFactory.VarType> m_InputTypes;
    private static List<NodeFactory.VarType> m_OutputTypes;
    private InputBase m_FlowInput;
    private InputBase m_ColorInput;
    private OutputBase m_FlowOutput;
    private ColorOutput m_ColorOutput;
    private Guid m_VarGuid = Guid.Empty;

    private ColorSignal m_ColorSignal;

    public static string NODE_GUID { get { return "8a43dbdb-8238-4fb6-bb75-daca9e2cea69"; } }
    public static string NODE_CLASS_NAME { get { return "Color Signal"; } }

    public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
    public override string NodeClassName => NODE_CLASS_NAME;

    public static bool IsSearchable { get { return false; } }
    public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
    public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

    /// <summary>
    /// Runs before any instance constructor, so both lists are ready when they are passed to the
    /// base constructor.
    /// </summary>
    static ColorSignalNode()
    {
      m_InputTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Flow, NodeFactory.VarType.Color };
      m_OutputTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Flow, NodeFactory.VarType.Color };
    }

    public ColorSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid(), null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
    {
      m_VarGuid = varGuid;
      FindSignal();
    }

    public ColorSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
    {
      // The signal guid is saved as a string in the file's StringList. With no entry, the
      // Guid.Empty text is used instead, so Guid.Parse does not throw here and the lookup result
      // is left to FindSignal.
      var refId = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
      m_VarGuid = Guid.Parse(refId);
      FindSignal();
    }


    /// <summary>
    /// Takes the pins at the first two input and output slots, names them, hooks Set to RunAction
    /// and makes the Value output read through GetValue.
    /// </summary>
    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_FlowInput = this.Inputs[(int)IOIndex.input1];
      m_FlowInput.DisplayName = "Set";
      m_FlowInput.RunAction = this.RunAction;

      m_ColorInput = this.Inputs[(int)IOIndex.input2];
      m_ColorInput.DisplayName = "value";

      m_FlowOutput = this.Outputs[(int)IOIndex.output1];

      m_ColorOutput = this.Outputs[(int)IOIndex.output2] as ColorOutput;
      m_ColorOutput.DisplayName = "Value";
      m_ColorOutput.SetGetValueFunc(this.GetValue);
    }

    private void FindSignal()
    {
      m_ColorSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ColorSignal;
      if (m_ColorSignal == null)
      {
        m_IsValid = false;
        throw new Exception(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
      }
    }


    /// <summary>
    /// Rechecks the manager for the guid and updates only m_IsValid; the m_ColorSignal cached at
    /// construction is not replaced.
    /// </summary>
    public override bool Validate()
    {
      var colorSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ColorSignal;
      m_IsValid = colorSignal != null;
      return m_IsValid;
    }


    /// <summary>
    /// The signal is changed before Run, so anything Run triggers already reads the new color.
    /// </summary>
    private void RunAction()
    {
      m_ColorSignal?.ChangeValue(m_ColorInput.GetColor());
      this.Run();
    }


    /// <summary>
    /// When no signal is held, this logs an error and returns white instead of throwing.
    /// </summary>
    private Color GetValue()
    {
      if (m_ColorSignal == null)
      {
        UnityEngine.Debug.LogError(string.Format("m_ColorSignal is null."));
        return Color.white;
      }

      return m_ColorSignal.Value;
    }
  }
}
