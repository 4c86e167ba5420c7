/*
 * Drives a video screen object from graph flow. The static constructor fixes the port types, and
 * MakeIO picks the ports by the same positions: Play, Stop and Set Time flow inputs, a time float
 * and the target object, then a Run flow output and an Is Playing bool. The saved entry's extra
 * string holds JSON with the asset guid or video URL. Play applies these to the object's
 * VideoScreenData and then starts it. Play also sets m_DelayedPlay, so IsPlaying reports true
 * until the object's VideoPlayer itself reports playing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

public class VideoPlayerNode : NodeBase
{
	public static string NODE_GUID { get { return "6dc4525b-0661-461c-9246-dc4a99ee8274"; } }
	public static string NODE_CLASS_NAME { get { return "Video Player"; } }
	public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
	public override string NodeClassName { get { return NODE_CLASS_NAME; } }

	public class VideoSourceData
	{
		public string AssetGuidString;
		public string VideoUrl;
	}

	private static List<NodeFactory.VarType> m_InputTypes;
	private static List<NodeFactory.VarType> m_OutputTypes;

	public static List<NodeFactory.VarType> InputTypes
	{
		get
		{
			return m_InputTypes;
		}
	}

	public static List<NodeFactory.VarType> OutputTypes
	{
		get
		{
			return m_OutputTypes;
		}
	}

	private InputBase m_PlayFlowIn;
	private InputBase m_StopFlowIn;
	private InputBase m_SetTimeFlowIn;
	private InputBase m_TimeFloatIn;
	private InputBase m_GameObjectIn;
	private BoolOutput m_IsPlayingOutput;
	private bool m_DelayedPlay;
	private List<Asset> m_Assets;

	private VideoSourceData m_VideoSourceData = new VideoSourceData();

	static VideoPlayerNode()
	{
		// The order here defines the port indices MakeIO reads, and changing it shifts every
		// Inputs[n] and Outputs[n] lookup.
		m_InputTypes = new List<NodeFactory.VarType>()
		{
			NodeFactory.VarType.Flow,
			NodeFactory.VarType.Flow,
			NodeFactory.VarType.Flow,
			NodeFactory.VarType.Float,
			NodeFactory.VarType.GameObject
		};

		m_OutputTypes = new List<NodeFactory.VarType>()
		{
			NodeFactory.VarType.Flow,
			NodeFactory.VarType.Bool
		};
	}

	public VideoPlayerNode(NodeTree nodeTree, Guid nodeInstanceGuid) :
		base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
	{
		VariableMode = VarMode.getter;
	}

	public VideoPlayerNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
		base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
	{
		// This replaces the default empty VideoSourceData, so the sources Play applies come only
		// from this JSON.
		string jsonDataString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
		m_VideoSourceData = JsonConvert.DeserializeObject<VideoSourceData>(jsonDataString);

		VariableMode = VarMode.getter;
	}

	protected override void MakeIO(NodeFileEntry nodeFileEntry)
	{
		m_PlayFlowIn = Inputs[0];
		m_PlayFlowIn.DisplayName = "Play";
		m_PlayFlowIn.RunAction = () =>
		{
			Play();
		};

		m_StopFlowIn = Inputs[1];
		m_StopFlowIn.DisplayName = "Stop";
		m_StopFlowIn.RunAction = () =>
		{
			Stop();
		};

		m_SetTimeFlowIn = Inputs[2];
		m_SetTimeFlowIn.DisplayName = "Set Time";
		m_SetTimeFlowIn.RunAction = () =>
		{
			ChangeTime();
		};

		m_TimeFloatIn = Inputs[3];
		m_TimeFloatIn.DisplayName = "time";

		m_GameObjectIn = Inputs[4];
		m_GameObjectIn.DisplayName = "object";

		Outputs[0].DisplayName = "Run";

		m_IsPlayingOutput = Outputs[1] as BoolOutput;
		m_IsPlayingOutput.DisplayName = "Is Playing";
		m_IsPlayingOutput.SetGetValueFunc(IsPlaying);
	}

	private bool IsPlaying()
	{
		VideoPlayer videoPlayer = GetVideoPlayer();

		// A player with neither a clip nor a URL counts as not playing, whatever the pending flag
		// says.
		if (videoPlayer == null ||
			(videoPlayer.clip == null && string.IsNullOrEmpty(videoPlayer.url)))
		{
			return false;
		}

		bool isPlaying = videoPlayer.isPlaying;

		// For example, right after Play the player may still report false while m_DelayedPlay is
		// true, so this returns true. Once a poll sees it playing, the flag is cleared, and a
		// later stop reads false.
		if (!isPlaying && m_DelayedPlay)
		{
			return true;
		}

		if (isPlaying)
		{
			m_DelayedPlay = false;
		}

		return isPlaying;
	}

	private void Play()
	{
		VideoScreenData videoScreenData = GetVideoData();
		if (videoScreenData == null)
		{
			// Flow continues even when the object has no VideoScreenData.
			Run();
			return;
		}

		if (videoScreenData.VideoScreenType == VideoScreenData.VideoScreenTypes.Asset)
		{
			// A missing or malformed asset guid falls back to Guid.Empty rather than throwing.
			if (!Guid.TryParse(m_VideoSourceData.AssetGuidString, out Guid guid))
			{
				guid = Guid.Empty;
			}

			videoScreenData.SetAsset(guid);
		}
		else if (videoScreenData.VideoScreenType == VideoScreenData.VideoScreenTypes.Url)
		{
			videoScreenData.ChangeVideoUrl(m_VideoSourceData.VideoUrl);
		}

		// Screen types other than Asset and Url get no new source. The flag is set before Play so
		// that IsPlaying covers the time before the player starts.
		m_DelayedPlay = true;
		videoScreenData.Play();

		Run();
	}

	private void Stop()
	{
		VideoScreenData videoScreenData = GetVideoData();
		// Clearing the flag makes IsPlaying follow the player's own state right away.
		m_DelayedPlay = false;
		videoScreenData?.Stop();
	}

	private void ChangeTime()
	{
		VideoScreenData videoScreenData = GetVideoData();
		videoScreenData?.ChangeTime(m_TimeFloatIn.GetFloat());
	}

	private VideoScreenData GetVideoData()
	{
		if (m_GameObjectIn == null)
		{
			return null;
		}

		// The ?. yields null for ids that ObjectManager does not resolve, which ends in a null
		// result.
		GameObject go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject;

		if (go != null)
		{
			return go.GetComponent<VideoScreenData>();
		}

		return null;
	}

	private VideoPlayer GetVideoPlayer()
	{
		GameObject go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject;

		if (go == null)
		{
			return null;
		}

		return go.GetComponent<VideoPlayer>();
	}
}
