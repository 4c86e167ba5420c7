/*
 * Exposes one BoolSignal, found in SignalsManager by a stored guid, as a node with a Set flow
 * input, a Value bool input, a flow output and a Value output. Both constructors store the guid
 * and call FindSignal, which throws when the lookup does not give a BoolSignal, so no node is
 * built for a missing signal. When flow reaches Set, RunAction writes the input value into the
 * signal and calls Run. The Value output reads the signal's current value on demand through
 * GetValue.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;
using NodeFactory = GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
  public class BoolSignalNode : NodeBase, INodeBase
  {
    private static List<NodeFactory.VarType> m_InputTypes;
    private static List<NodeFactory.VarType> m_OutputTypes;
    private InputBase m_FlowInput;
    private InputBase m_BoolInput;
    private OutputBase m_FlowOutput;
    private BoolOutput m_BoolOutput;
    private Guid m_VarGuid = Guid.Empty;

    private BoolSignal m_BoolSignal;

    public static string NODE_GUID { get { return "95cc31a3-f076-4af5-a8d9-b7b9cdb0fca4"; } }
    public static string NODE_CLASS_NAME { get { return "Bool Signal"; } }

    public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
    public override string NodeClassName => NODE_CLASS_NAME;

    public static bool IsSearchable { get { return false; } }
    public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
    public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

    /// <summary>
    /// Runs before any instance constructor, so both lists are ready when they are passed to the
    /// base constructor.
    /// </summary>
    static BoolSignalNode()
    {
      m_InputTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Flow, NodeFactory.VarType.Bool };
      m_OutputTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Flow, NodeFactory.VarType.Bool };
    }

    public BoolSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid(), null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
    {
      m_VarGuid = varGuid;
      FindSignal();
    }

    public BoolSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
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

      m_BoolInput = this.Inputs[(int)IOIndex.input2];
      m_BoolInput.DisplayName = "Value";

      m_FlowOutput = this.Outputs[(int)IOIndex.output1];

      m_BoolOutput = this.Outputs[(int)IOIndex.output2] as BoolOutput;
      m_BoolOutput.DisplayName = "Value";
      m_BoolOutput.SetGetValueFunc(this.GetValue);
    }

    private void FindSignal()
    {
      m_BoolSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as BoolSignal;
      if (m_BoolSignal == null)
      {
        m_IsValid = false;
        throw new Exception(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
      }
    }


    /// <summary>
    /// Rechecks the manager for the guid and updates only m_IsValid; the m_BoolSignal cached at
    /// construction is not replaced.
    /// </summary>
    public override bool Validate()
    {
      var boolSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as BoolSignal;
      m_IsValid = boolSignal != null;
      return m_IsValid;
    }


    /// <summary>
    /// The signal is changed before Run, so anything Run triggers already reads the new value.
    /// </summary>
    private void RunAction()
    {
      m_BoolSignal?.ChangeValue(m_BoolInput.GetBool());
      this.Run();
    }


    private bool GetValue()
    {
      if (m_BoolSignal == null)
      {
        UnityEngine.Debug.LogError(string.Format("m_BoolSignal is null."));
        return false;
      }

      return m_BoolSignal.Value;
    }
  }
}
