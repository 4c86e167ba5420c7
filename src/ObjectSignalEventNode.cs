/*
 * Turns value changes of one object signal into graph flow. Either constructor, fresh or from a
 * saved file entry, builds three outputs and subscribes OnValueChanged to the ObjectSignal that
 * SignalsManager holds under the variable guid. It throws if no ObjectSignal is registered there.
 * On a change, the handler stores the old and new object data and then runs the flow output, so
 * nodes wired to Old Value and New Value read that pair through GetOldValue and GetNewValue.
 * DestroyNode removes the subscription again.
 */
using System;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

public class ObjectSignalEventNode : NodeBase
{
	public static string NODE_GUID { get { return "ba1602b1-1741-4f05-8852-cc6a7281f220"; } }
	public static string NODE_CLASS_NAME { get { return "Object Signal Event"; } }
	public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
	public override string NodeClassName { get { return NODE_CLASS_NAME; } }
	public static bool IsSearchable { get { return false; } }

	private OutputBase m_FlowOutput;
	private GameObjectOutput m_OldValueOutput;
	private GameObjectOutput m_NewValueOutput;

	private Guid m_VarGuid = new Guid();

	private ObjectIdentifierData m_OldValue;
	private ObjectIdentifierData m_NewValue;

	public ObjectSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
	{
		m_VarGuid = varGuid;

		MakeIO(NodeInstanceGuid, varGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
	}

	public ObjectSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
	{
		// When the entry carries no extra string, the text of Guid.Empty is used so Guid.Parse
		// still succeeds, and the lookup in MakeIO then decides whether the node can be built.
		string varGUID = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? Guid.Empty.ToString() : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

		m_VarGuid = Guid.Parse(varGUID);

		// Outputs are read by position in the same order MakeIO adds them: flow at 0, old value at
		// 1, new value at 2.
		MakeIO(nodeFileEntry.Identity, m_VarGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid, nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);

		GroupGuid = nodeFileEntry.GroupGuid;
	}

	private void MakeIO(Guid nodeInstanceGuid, Guid varGuid, Guid flowOutputId, Guid flowOutputRef, Guid oldValueOutputId, Guid oldValueOutputRef, Guid newValueOutputId, Guid newValueOutputRef)
	{
		m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		m_FlowOutput.InputReference = flowOutputRef;
		Outputs.Add(m_FlowOutput);

		m_OldValueOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, "Object");
		m_OldValueOutput.InputReference = oldValueOutputRef;
		m_OldValueOutput.DisplayName = "Old Value";
		Outputs.Add(m_OldValueOutput);

		m_NewValueOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, "Object");
		m_NewValueOutput.InputReference = newValueOutputRef;
		m_NewValueOutput.DisplayName = "New Value";
		Outputs.Add(m_NewValueOutput);

		// The handler is attached only when the signal is found, so a node that throws here holds
		// no handler on any signal.
		ObjectSignal signal = SignalsManager.Instance.GetValueByGuid(varGuid) as ObjectSignal;

		if (signal != null)
		{
			signal.OnValueChanged += OnValueChanged;
		}
		else
		{
			m_IsValid = false;
			throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
		}
	}

	public override bool Validate()
	{
		ObjectSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ObjectSignal;
		m_IsValid = (signal != null);
		return m_IsValid;
	}

	public override void DestroyNode()
	{
		// The signal is looked up again by guid, and if it is no longer registered no handler is
		// removed.
		var signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ObjectSignal;
		if (signal != null)
		{
			signal.OnValueChanged -= OnValueChanged;
		}
		base.DestroyNode();
	}

	public void RunAction()
	{
		Run();
	}

	private Guid GetOldValue()
	{
		// Before the first change, and whenever the signal passes null, this output reads
		// Guid.Empty.
		if (m_OldValue == null)
			return Guid.Empty;

		return m_OldValue.Guid;
	}

	private Guid GetNewValue()
	{
		if (m_NewValue == null)
			return Guid.Empty;

		return m_NewValue.Guid;
	}

	private void OnValueChanged(ObjectIdentifierData oldValue, ObjectIdentifierData newValue)
	{
		// Both values are stored before RunAction so that downstream nodes pulling Old Value or
		// New Value during the run see this change and not the previous one.
		m_OldValue = oldValue;
		m_NewValue = newValue;

		RunAction();
	}
}
