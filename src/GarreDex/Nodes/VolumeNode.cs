/*
 * Sets the playback volume of a scene object when its flow input fires, then continues the flow.
 * The target is found by passing the game-object input's id to ObjectManager. The volume input is
 * clamped to 0–1 and applied to a VideoPlayer's direct-audio track 0 and to an AudioSource,
 * whichever of the two are present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class VolumeNode : NodeBase
    {
        public static string NODE_GUID => "e2b7c1a2-4b6e-4e2a-9c1a-1f2e3d4c5b6a";
        public static string NODE_CLASS_NAME => "Volume";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes = new() { NodeFactory.VarType.Flow, NodeFactory.VarType.GameObject, NodeFactory.VarType.Float };
        private static List<NodeFactory.VarType> m_OutputTypes = new() { NodeFactory.VarType.Flow };
        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        private InputBase m_FlowInput;
        private InputBase m_VolumeInput;
        private InputBase m_GameObjectIn;

        public VolumeNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }
        public VolumeNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            m_FlowInput.RunAction = RunAction;

            m_GameObjectIn = Inputs[1];
            m_GameObjectIn.DisplayName = "scene object";

            m_VolumeInput = Inputs[2];
            m_VolumeInput.DisplayName = "volume";
        }

        private void RunAction()
        {
            // Without a valid flow connection, nothing is changed and Run is called directly.
            if (!m_FlowInput.HasValidConnection())
            {
                Run();
                return;
            }

            Guid go_id = m_GameObjectIn.GetGameObjectId();
            // An id unknown to ObjectManager yields null through the null-conditional, and the
            // node just continues.
            GameObject go = ObjectManager.Instance.GetObjectIdentifierData(go_id)?.gameObject;
            if (go == null)
            {
                Run();
                return;
            }

            float volume = m_VolumeInput.GetFloat();
            // For example, 1.5 becomes 1 and -0.2 becomes 0.
            volume = Mathf.Clamp01(volume);

            // Try VideoPlayer first
            var videoPlayer = go.GetComponent<UnityEngine.Video.VideoPlayer>();
            if (videoPlayer != null)
            {
                // Only audio track 0 of the video is adjusted.
                videoPlayer.SetDirectAudioVolume(0, volume);
            }

            // Try AudioSource
            var audioSource = go.GetComponent<AudioSource>();
            // This check is separate from the VideoPlayer one, so an object with both components
            // gets both set.
            if (audioSource != null)
            {
                audioSource.volume = volume;
            }

            // Every path ends in Run, so the flow continues whether or not a volume was set.
            Run();
        }
    }
}
