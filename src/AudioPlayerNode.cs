/*
 * Exposes an audio clip player as a graph node with Play, Stop and Set Position flow inputs, a
 * Position float, and an Object input naming the scene object that carries the audio components.
 * Both constructors funnel into MakeIO, which builds the ports in a fixed order and settles which
 * asset guid to play. A Play pulse looks up the object's AudioData, assigns the stored asset,
 * starts it and then continues the flow. The Is Playing output polls the object's AudioSource.
 * Every lookup goes through ObjectManager with the id currently supplied to the Object input, so
 * rewiring that input retargets the node without rebuilding it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

public partial class AudioPlayerNode : NodeBase, INodeBase
{
	/// <summary>
	/// Port type lists built once in the static constructor; their order must match the order
	/// MakeIO adds ports, since the load constructor reads Inputs[0..4] and Outputs[0..1] by
	/// position.
	/// </summary>
	private static List<NodeFactory.VarType> m_InputTypes;
	private static List<NodeFactory.VarType> m_OutputTypes;

	private InputBase			m_PlayFlowIn;
	private InputBase			m_StopFlowIn;
	private InputBase			m_SetPositionFlowIn;
	private InputBase			m_PositionFloatIn;
	private InputBase			m_GameObjectIn;

	private BoolOutput          m_IsPlayingOutput;

	/// <summary>
	/// Asset guid kept as text; Play parses it with Guid.Parse, which throws on text that is not a
	/// guid.
	/// </summary>
	private string m_AssetGuidString;

	/// <summary>
	/// While set, IsPlaying reports true even when the source is idle; the first poll that sees
	/// real playback clears it.
	/// </summary>
	private bool m_DelayedPlay = false;
	
	// INodeBase
	public static string NODE_GUID => "44393e6e-9b5e-4919-9537-74de5d79e5a9";
	public static string NODE_CLASS_NAME => "Audio Player";
	public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
	public override string NodeClassName => NODE_CLASS_NAME;
	public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
	public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;
	
	static AudioPlayerNode()
	{
		List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();

		inputTypes.Add(NodeFactory.VarType.Flow);
		inputTypes.Add(NodeFactory.VarType.Flow);
		inputTypes.Add(NodeFactory.VarType.Flow);
		inputTypes.Add(NodeFactory.VarType.Float);
		inputTypes.Add(NodeFactory.VarType.GameObject);

		m_InputTypes = inputTypes;

		List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();

		outputTypes.Add(NodeFactory.VarType.Flow);
		outputTypes.Add(NodeFactory.VarType.Bool);

		m_OutputTypes = outputTypes;
	}

	public AudioPlayerNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
	{
		VariableMode = VarMode.getter;

		// Fresh port ids for a new node: every connection reference starts as
		// NodeTree.INVALID_GUID, and the clip guid starts as Guid.Empty, which makes MakeIO try to
		// read the asset from the connected object.
		Guid ownerId = nodeInstanceGuid;
		Guid flowPlayInputId	= Guid.NewGuid();
		Guid flowPlayInpufRef	= NodeTree.INVALID_GUID;
		Guid flowStopInputId	= Guid.NewGuid();
		Guid flowStopInpufRef	= NodeTree.INVALID_GUID;
		Guid flowPosInputId		= Guid.NewGuid();
		Guid flowPosInpufRef	= NodeTree.INVALID_GUID;
		Guid posInputId			= Guid.NewGuid();
		Guid posInpufRef		= NodeTree.INVALID_GUID;
		Guid goInputId			= Guid.NewGuid();
		Guid goInputRef			= NodeTree.INVALID_GUID;
		Guid flowOutId			= Guid.NewGuid();
		Guid flowOutRef			= NodeTree.INVALID_GUID;
		Guid isPlayingOutId		= Guid.NewGuid();
		Guid isPlayingOutRef	= NodeTree.INVALID_GUID;
		Guid clipGuid			= Guid.Empty;

		MakeIO(ownerId, flowPlayInputId, flowPlayInpufRef, flowStopInputId, flowStopInpufRef, 
			flowPosInputId, flowPosInpufRef, posInputId, posInpufRef, goInputId, goInputRef,
			flowOutId, flowOutRef, isPlayingOutId, isPlayingOutRef, clipGuid.ToString());
	}

	public AudioPlayerNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
	{
		// ExtraDataStringId indexes the file's shared string list, where the asset guid text was
		// saved; with no entry, the text form of NodeTree.INVALID_GUID is used instead.
		var assetGuidString = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID.ToString();
		VariableMode = VarMode.getter;

		// Saved inputs and outputs are matched to ports purely by index, in the order MakeIO adds
		// them: Play, Stop, Set Position, Position, Object, then the Start flow and Is Playing.
		MakeIO(nodeFileEntry.Identity, 
			nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
			nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
			nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
			nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid,
			nodeFileEntry.Inputs[4].Identity, nodeFileEntry.Inputs[4].ConnectionGuid,
			nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
			nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid, assetGuidString);
		
		GroupGuid = nodeFileEntry.GroupGuid;
	}

	private void MakeIO(Guid ownerId, 
		Guid flowPlayInputId,	Guid flowPlayInpufRef, 
		Guid flowStopInputId,	Guid flowStopInpufRef, 
		Guid flowPosInputId,	Guid flowPosInpufRef, 
		Guid posInputId,		Guid posInpufRef, 
		Guid goInputId,			Guid goInputRef, 
		Guid flowOutId,			Guid flowOutRef, 
		Guid isPlayingOutId,	Guid isPlayingOutRef, 
		string assetGuidString)
	{
		m_PlayFlowIn = new InputBase(NodeTree, ownerId, flowPlayInputId, "Play", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		m_PlayFlowIn.OutputReference = flowPlayInpufRef;
		// Binding RunAction makes a pulse arriving on this port call Play; the Position and Object
		// inputs get no action because they are only read as values.
		m_PlayFlowIn.RunAction = Play;
		Inputs.Add(m_PlayFlowIn);

		m_StopFlowIn = new InputBase(NodeTree, ownerId, flowStopInputId, "Stop", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		m_StopFlowIn.OutputReference = flowStopInpufRef;
		m_StopFlowIn.RunAction = Stop;
		Inputs.Add(m_StopFlowIn);

		m_SetPositionFlowIn = new InputBase(NodeTree, ownerId, flowPosInputId, "Set Position", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		m_SetPositionFlowIn.OutputReference = flowPosInpufRef;
		m_SetPositionFlowIn.RunAction = SetPosition;
		Inputs.Add(m_SetPositionFlowIn);
		
		m_PositionFloatIn = new InputBase(NodeTree, ownerId, posInputId, "Position", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
		m_PositionFloatIn.OutputReference = posInpufRef;
		Inputs.Add(m_PositionFloatIn);
		
		m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId, "Object", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
		m_GameObjectIn.OutputReference = goInputRef;
		Inputs.Add(m_GameObjectIn);

		// Labelled Start and not kept in a field; it is the node's only flow output, and Play
		// calls Run once the clip is started or skipped.
		OutputBase flowOut = new OutputBase(NodeTree, ownerId, flowOutId, "Start", NodeFactory.VarType.Flow, SYMBOL_FLOW);
		flowOut.InputReference = flowOutRef;
		Outputs.Add(flowOut);

		// IsPlaying is handed to the output as the function that produces its value.
		m_IsPlayingOutput = new BoolOutput(NodeTree, ownerId, isPlayingOutId, IsPlaying, false, "Is Playing");
		m_IsPlayingOutput.InputReference = isPlayingOutRef;
		Outputs.Add(m_IsPlayingOutput);

		// An empty guid means no asset was chosen: the node adopts the AssetGuid of the AudioData
		// on the object wired to Object, and keeps the empty guid when no such component is found.
		// Any other value is kept as saved.
		if (Guid.Parse(assetGuidString) == Guid.Empty)
		{
			var audio = GetAudioData();

			if (audio != null)
				m_AssetGuidString = audio.AssetGuid;
			else
				m_AssetGuidString = assetGuidString;
		}
		else
			m_AssetGuidString = assetGuidString;
	}

	private bool IsPlaying()
    {
		// A missing object, AudioSource or clip all read as not playing.
		var player = GetAudioSource();

		if (player == null || player.clip == null)
			return false;

		// A clip still loading counts as playing. Example: isPlaying false with loadState Loading
		// gives true, so a just-started clip does not read as stopped.
		var playing = player.isPlaying || player.clip.loadState == AudioDataLoadState.Loading;

		if (!playing && m_DelayedPlay)
			return true;

		if (playing)
			m_DelayedPlay = false;

		return playing;
    }

	private void Play()
    {
		var clip = GetAudioData();

		// Without AudioData on the object nothing plays, but Run still fires so the flow continues
		// past this node.
		if (clip == null)
		{
			Run();
			return;
		}
		// The asset is assigned right before every Play, so a guid changed since the last pulse
		// takes effect on the next one.
		clip.SetAsset(Guid.Parse(m_AssetGuidString));
		clip.Play();

		Run();
	}

	private void Stop()
    {
		// Stop only halts the audio; unlike Play it does not call Run, so no flow leaves the node
		// here.
		GetAudioData()?.Stop();
    }

	private AudioData GetAudioData()
    {
		// Resolves the id supplied to the Object input through ObjectManager; an unknown id or a
		// missing component yields null, which every caller checks.
		var go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject;

		return go != null ? go.GetComponent<AudioData>() : null;
    }

	private AudioSource GetAudioSource()
    {
		// Same lookup as GetAudioData, but for the Unity AudioSource that IsPlaying polls.
		var go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject;

		return go != null ? go.GetComponent<AudioSource>() : null;
    }
}
