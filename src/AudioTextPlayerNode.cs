/*
 * Plays an audio asset on one scene object and writes a text string to another when its single
 * flow input fires, then continues the flow. The asset, the audio object, the text object and the
 * text are all held in an AudioTextData record loaded from the node's saved JSON extra string
 * rather than taken from ports. The Bool output polls the audio object's AudioSource to report
 * whether it is playing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

public class AudioTextPlayerNode : NodeBase, INodeBase
{
	private static List<NodeFactory.VarType> m_InputTypes;
	private static List<NodeFactory.VarType> m_OutputTypes;

	/// <summary>
	/// Configuration record; its fields stay null for a new node or when no JSON was saved.
	/// </summary>
	private AudioTextData m_Data;
	private BoolOutput m_BoolOutput;

	/// <summary>
	/// Set on the first Play that finds AudioData, so the audio starts at most once per node
	/// instance while later pulses still set the text and run the flow.
	/// </summary>
	private bool m_WasPlayed = false;
	private bool m_DelayedPlay = false;
	
	// INodeBase
	public static string NODE_GUID => "743bd275-6dcb-471e-9540-b132c2c6c6e3";
	public static string NODE_CLASS_NAME => "Audio Text Player";
	public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
	public override string NodeClassName => NODE_CLASS_NAME;
	public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
	public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

	static AudioTextPlayerNode()
	{
		List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();

		inputTypes.Add(NodeFactory.VarType.Flow);

		m_InputTypes = inputTypes;

		List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();

		outputTypes.Add(NodeFactory.VarType.Flow);
		outputTypes.Add(NodeFactory.VarType.Bool);

		m_OutputTypes = outputTypes;
	}

	public AudioTextPlayerNode(NodeTree nodeTree, Guid nodeInstanceGuid) :
		base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
	{
		m_Data = new AudioTextData();
	}

	public AudioTextPlayerNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
		base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
	{
		// The extra string is the JSON form of AudioTextData, kept in the file's shared string
		// list.
		string json = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : null;

		if (string.IsNullOrEmpty(json))
			m_Data = new AudioTextData();
		else
			m_Data = JsonConvert.DeserializeObject<AudioTextData>(json);
	}

	protected override void MakeIO(NodeFileEntry nodeFileEntry)
	{
		// Indexes follow m_InputTypes and m_OutputTypes: Inputs[0] is the only flow input,
		// Outputs[0] the flow out and Outputs[1] the Bool output.
		var flowInput = Inputs[0];
		flowInput.DisplayName = "Play";
		flowInput.RunAction = Play;

		m_BoolOutput = Outputs[1] as BoolOutput;
		m_BoolOutput.DisplayName = "is playing";
		m_BoolOutput.SetGetValueFunc(IsPlaying);
	}

	private void Play()
	{
		// Audio first, then text, then Run, so downstream nodes fire after both have been started.
		PlayAudio();
		SetText();
		Run();
	}

	private void PlayAudio()
	{
		var audioData = GetAudioData();

		if (audioData == null || m_WasPlayed)
			return;
		m_WasPlayed = true;

		// A null or non-guid AudioAssetId skips playback; m_WasPlayed is already set, so later
		// pulses do not retry.
		if (Guid.TryParse(m_Data.AudioAssetId, out var audioAssetId))
		{
			audioData.SetAsset(Guid.Parse(m_Data.AudioAssetId));
			audioData.Play();
		}
	}

	private AudioData GetAudioData()
	{
		var go = ObjectManager.Instance.GetObjectIdentifierData(m_Data.AudioSourceId)?.gameObject;

		return go != null ? go.GetComponent<AudioData>() : null;
	}

	private AudioSource GetAudioSource()
	{
		var go = ObjectManager.Instance.GetObjectIdentifierData(m_Data.AudioSourceId)?.gameObject;

		return go != null ? go.GetComponent<AudioSource>() : null;
	}
	
	private void OnAssetLoadedPlay(Asset asset)
    {
		var audio = GetAudioData();
		audio?.SetAsset(asset.MetaData.Id);
		GetAudioSource().loop = false;
		audio?.Play();
		asset.OnAssetLoaded -= OnAssetLoaded;
    }

	private void OnAssetLoaded(Asset asset)
	{
		GetAudioData()?.SetAsset(asset.MetaData.Id);
		asset.OnAssetLoaded -= OnAssetLoaded;
	}
	
	private void SetText()
	{
		var textData = GetTextData();
		if (textData == null)
			return;

		// A null Text leaves the display unchanged; an empty string still overwrites it.
		if (m_Data.Text == null)
			return;

		textData.SetText(m_Data.Text);
	}

	private TextObjectData GetTextData()
	{
		var go = ObjectManager.Instance.GetObjectIdentifierData(m_Data.TextDisplayId)?.gameObject;

		return go != null ? go.GetComponent<TextObjectData>() : null;
	}
	
	private bool IsPlaying()
	{
		var player = GetAudioSource();

		if (player == null || player.clip == null)
			return false;

		// Same rule as the audio player node: a clip still loading counts as playing.
		var playing = player.isPlaying || player.clip.loadState == AudioDataLoadState.Loading;

		if (!playing && m_DelayedPlay)
			return true;

		if (playing)
			m_DelayedPlay = false;

		return playing;
	}

	/// <summary>
	/// JSON keys come from the field names through nameof, so renaming a field changes its key and
	/// JSON written under the old name loads that field as null.
	/// </summary>
	[Serializable]
	private class AudioTextData
	{
		[JsonProperty(nameof(AudioAssetId))]
		public string AudioAssetId;
		[JsonProperty(nameof(AudioSourceId))]
		public string AudioSourceId;
		[JsonProperty(nameof(TextDisplayId))]
		public string TextDisplayId;
		[JsonProperty(nameof(Text))]
		public string Text;
	}
}
