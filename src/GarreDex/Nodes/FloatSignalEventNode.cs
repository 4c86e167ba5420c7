/*
 * Turns changes of one FloatSignal into graph flow: the node subscribes to the signal's
 * OnValueChanged, records the old and new values, and calls Run. It has three outputs: an On Value
 * Changed flow pin, plus Old Value and New Value float pins that return the recorded values on
 * demand. Both values are 0 until the first change. The signal is found in SignalsManager by a
 * guid that is passed in or read from the file's StringList. Construction throws when that guid
 * does not give a FloatSignal, and DestroyNode detaches the handler.
 */
using System;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;
using NodeFactory = GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
  public class FloatSignalEventNode : NodeBase, INodeBase
  {
    private OutputBase m_FlowOutput;
    private FloatOutput m_OldValueOutput;
    private FloatOutput m_NewValueOutput;
    private Guid m_VarGuid = Guid.Empty;

    public static string NODE_GUID { get { return "1664cfc9-0c43-4d45-99f1-9aef1c46a61a"; } }
    public static string NODE_CLASS_NAME { get { return "Float Signal Event"; } }

    public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
    public override string NodeClassName => NODE_CLASS_NAME;

    public static bool IsSearchable { get { return false; } }

    private float m_OldValue = 0;
    private float m_NewValue = 0;

    public FloatSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
    {
      m_VarGuid = varGuid;

      MakeIO(NodeInstanceGuid, varGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }


    public FloatSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
    {
      var refId = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
      m_VarGuid = Guid.Parse(refId);

      // Outputs[0], [1] and [2] are read as flow, old value and new value, which is the same order
      // in which MakeIO adds them.
      MakeIO(nodeFileEntry.Identity, m_VarGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid, nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);
      this.GroupGuid = nodeFileEntry.GroupGuid;
    }

    /// <summary>
    /// All three outputs are added before the signal lookup, so when the lookup fails they already
    /// sit in Outputs as the exception leaves the constructor.
    /// </summary>
    private void MakeIO(Guid nodeInstanceGuid, Guid varGuid, Guid flowOutputId, Guid flowOutputRef, Guid oldValueOutputId, Guid oldValueOutputRef, Guid newValueOutputId, Guid newValueOutputRef)
    {
      m_FlowOutput = new OutputBase(this.NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
      m_FlowOutput.InputReference = flowOutputRef;
      Outputs.Add(m_FlowOutput);

      m_OldValueOutput = new FloatOutput(this.NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, false, "Decimal Number");
      m_OldValueOutput.InputReference = oldValueOutputRef;
      m_OldValueOutput.DisplayName = "Old Value";
      Outputs.Add(m_OldValueOutput);

      m_NewValueOutput = new FloatOutput(this.NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, false, "Decimal Number");
      m_NewValueOutput.InputReference = newValueOutputRef;
      m_NewValueOutput.DisplayName = "New Value";
      Outputs.Add(m_NewValueOutput);

      var floatSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as FloatSignal;
      if (floatSignal != null)
      {
        // DestroyNode unsubscribes again.
        floatSignal.OnValueChanged += OnValueChanged;
      }
      else
      {
        m_IsValid = false;
        throw new Exception(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
      }
    }

    public override bool Validate()
    {
      var floatSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as FloatSignal;
      m_IsValid = floatSignal != null;
      return m_IsValid;
    }

    /// <summary>
    /// Looks the signal up again by m_VarGuid; the handler is removed only if the manager still
    /// returns a FloatSignal for that guid.
    /// </summary>
    public override void DestroyNode()
    {
      var signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as FloatSignal;
      if (signal != null)
      {
        signal.OnValueChanged -= OnValueChanged;
      }
      base.DestroyNode();
    }

    public void RunAction()
    {
      this.Run();
    }

    private float GetOldValue()
    {
      return m_OldValue;
    }

    private float GetNewValue()
    {
      return m_NewValue;
    }

    /// <summary>
    /// Both values are stored before Run, so nodes that read Old Value or New Value during the run
    /// see this change. For example, a change from 2 to 5 makes Old Value 2 and New Value 5.
    /// </summary>
    private void OnValueChanged(float oldValue, float newValue)
    {
      m_OldValue = oldValue;
      m_NewValue = newValue;
      RunAction();
    }
  }
}
