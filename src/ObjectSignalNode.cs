/*
 * Sets an object signal from graph flow and exposes the signal's current value. Both constructors
 * set m_VarGuid before MakeIO, because MakeIO resolves the ObjectSignal through it and throws when
 * SignalsManager has none under that guid. MakeIO builds a flow input and a Value input, then a
 * flow output and a Value output. When flow arrives, RunAction reads the object id wired into
 * Value, turns it into object data, hands it to the signal's ChangeValue and continues flow
 * through Run. The Value output reports the guid held by the signal through GetValue.
 */
using System;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

public class ObjectSignalNode : NodeBase
{
	public static string NODE_GUID { get { return "638c6d36-4061-441d-a401-c8ef7bd13329"; } }
	public static string NODE_CLASS_NAME { get { return "Object Signal"; } }
	public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
	public override string NodeClassName { get { return NODE_CLASS_NAME; } }
	public static bool IsSearchable { get { return false; } }

	private OutputBase m_FlowOutput;
	private GameObjectOutput m_ObjectOutput;
	private InputBase m_ObjectInput;

	private Guid m_VarGuid = new Guid();

	private ObjectSignal m_ObjectSignal;

	public ObjectSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
	{
		// This assignment must come before MakeIO, which reads m_VarGuid to find the signal.
		m_VarGuid = varGuid;

		MakeIO(NodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
	}

	public ObjectSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
	{
		string varGUID = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? Guid.Empty.ToString() : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

		m_VarGuid = Guid.Parse(varGUID);

		// Ports are taken by position in the order MakeIO adds them: input 0 is flow, input 1 is
		// the value, output 0 is flow and output 1 is the value.
		MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);

		GroupGuid = nodeFileEntry.GroupGuid;
	}

	private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid objectInputId, Guid objectInputRef, Guid flowOutputId, Guid flowOutputRef, Guid objectOutputId, Guid objectOutputRef)
	{
		InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		flowInput.OutputReference = flowInputRef;
		flowInput.RunAction = RunAction;
		Inputs.Add(flowInput);

		m_ObjectInput = new InputBase(NodeTree, nodeInstanceGuid, objectInputId, "Value", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
		m_ObjectInput.OutputReference = objectInputRef;
		Inputs.Add(m_ObjectInput);

		m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		m_FlowOutput.InputReference = flowOutputRef;
		Outputs.Add(m_FlowOutput);

		m_ObjectOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, objectOutputId, () => { return m_ObjectInput.GetGameObjectId(); }, "Object");
		m_ObjectOutput.InputReference = objectOutputRef;
		m_ObjectOutput.DisplayName = "Value";
		m_ObjectOutput.SetGetValueFunc(GetValue);
		Outputs.Add(m_ObjectOutput);

		m_ObjectSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ObjectSignal;

		if (m_ObjectSignal == null)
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

	private void RunAction()
	{
		// The input id is resolved through ObjectManager when flow arrives, so the signal receives
		// whatever object is wired in at that moment.
		ObjectIdentifierData go = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectInput.GetGameObjectId());
		m_ObjectSignal?.ChangeValue(go);
		Run();
	}

	private Guid GetValue()
	{
		// Returns NodeTree.INVALID_GUID when the signal is no longer registered, when none was
		// cached, or when it holds no object. Otherwise it returns the held object's guid.
		ObjectSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ObjectSignal;

		if (signal == null)
		{
			return NodeTree.INVALID_GUID;
		}

		if (m_ObjectSignal == null || m_ObjectSignal.Value == null)
		{
			return NodeTree.INVALID_GUID;
		}

		return m_ObjectSignal.Value.Guid;
	}
}
