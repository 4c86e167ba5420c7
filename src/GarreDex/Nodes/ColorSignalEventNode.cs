/*
 * Turns changes of one ColorSignal into graph flow: the node subscribes to the signal's
 * OnValueChanged, records the old and new colors, and calls Run. It has three outputs: an On Value
 * Changed flow pin, plus Old Value and New Value color pins that return the recorded colors on
 * demand. Both colors are white until the first change. The signal is found in SignalsManager by a
 * guid that is passed in or read from the file's StringList. Construction throws when that guid
 * does not give a ColorSignal, and DestroyNode detaches the handler.
 */
using System;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
  public class ColorSignalEventNode : NodeBase, INodeBase
  {
    private OutputBase m_FlowOutput;
    private ColorOutput m_OldValueOutput;
    private ColorOutput m_NewValueOutput;
    private Guid m_VarGuid = Guid.Empty;

    public static string NODE_GUID { get { return "c70feb60-65b3-4ab1-91fc-d06e9c8fe8a2"; } }
    public static string NODE_CLASS_NAME { get { return "Color Signal Event"; } }

    public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
    public override string NodeClassName => NODE_CLASS_NAME;

    public static bool IsSearchable { get { return false; } }

    private Color m_OldValue = Color.white;
    private Color m_NewValue = Color.white;

    public ColorSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
    {
      m_VarGuid = varGuid;

      MakeIO(NodeInstanceGuid, varGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public ColorSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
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

      m_OldValueOutput = new ColorOutput(this.NodeTree, nodeInstanceGuid, oldValueOutputId, "Color", GetOldValue, false);
      m_OldValueOutput.InputReference = oldValueOutputRef;
      m_OldValueOutput.DisplayName = "Old Value";
      Outputs.Add(m_OldValueOutput);

      m_NewValueOutput = new ColorOutput(this.NodeTree, nodeInstanceGuid, newValueOutputId, "Color", GetNewValue, false);
      m_NewValueOutput.InputReference = newValueOutputRef;
      m_NewValueOutput.DisplayName = "New Value";
      Outputs.Add(m_NewValueOutput);

      var colorSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as ColorSignal;
      if (colorSignal != null)
      {
        // DestroyNode unsubscribes again.
        colorSignal.OnValueChanged += OnValueChanged;
      } else
      {
        m_IsValid = false;
        throw new Exception(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.",m_VarGuid));
      }
    }

    public override bool Validate()
    {
      var colorSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ColorSignal;
      m_IsValid = colorSignal != null;
      return m_IsValid;
    }

    /// <summary>
    /// Looks the signal up again by m_VarGuid; the handler is removed only if the manager still
    /// returns a ColorSignal for that guid.
    /// </summary>
    public override void DestroyNode()
    {
      var signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ColorSignal;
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

    private Color GetOldValue()
    {
      return m_OldValue;
    }

    private Color GetNewValue()
    {
      return m_NewValue;
    }

    /// <summary>
    /// Both colors are stored before Run, so nodes that read Old Value or New Value during the run
    /// see this change. For example, a change from red to blue makes Old Value red and New Value
    /// blue.
    /// </summary>
    private void OnValueChanged(Color oldValue, Color newValue)
    {
      m_OldValue = oldValue;
      m_NewValue = newValue;
      RunAction();
    }
  }
}
