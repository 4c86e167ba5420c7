/*
 * Plays a video file as the scene skybox from a flow graph. Play resolves the stored asset GUID to
 * a file path, lazily creates one VideoPlayer on a new GameObject and starts preparing it.
 * OnPrepareCompleted then builds a RenderTexture, wraps it in a Skybox/Panoramic material set for
 * the chosen layout, assigns RenderSettings.skybox and starts playback. Stop and Set Time act on
 * that same player, and the bool and float outputs report its state, returning false or 0 until
 * the player exists. Settings come from SkyBoxNodeData, filled from JSON extra data.
 */
namespace GarreDex.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;

    using UnityEngine;
    using UnityEngine.Video;

    using GarreDex.Nodes.FileIO;
    using GarreDex.Nodes.IO;

    using static GarreDex.Nodes.NodeFactory;

    public class SkyboxNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "3d9f3235-f567-4052-bb89-2149c2bb17bf";
        public static string NODE_CLASS_NAME => "Skybox Video";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        public static List<VarType> InputTypes => m_InputTypes;
        public static List<VarType> OutputTypes => m_OutputTypes;
        /// <summary>
        /// Port order is fixed: inputs 0 to 2 are the Play, Stop and Set Time flows and input 3 is
        /// the time value. MakeIO binds by these indices.
        /// </summary>
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Flow,
            VarType.Flow,
            VarType.Flow,
            VarType.Float
        };
        /// <summary>
        /// Output 0 is the shared flow out that Play, Stop and Set Time all continue through.
        /// Outputs 1 to 3 are pulled values bound to IsPlaying, GetLength and GetCurrentTime.
        /// </summary>
        private static List<VarType> m_OutputTypes = new List<VarType>()
        {
            VarType.Flow,
            VarType.Bool,
            VarType.Float,
            VarType.Float
        };

        private InputBase m_PlayFlowIn;
        private InputBase m_StopFlowIn;
        private InputBase m_SetTimeFlowIn;
        private InputBase m_TimeFloatIn;
        private BoolOutput m_IsPlayingOutput;
        private FloatOutput m_TotalTimeOutput;
        private FloatOutput m_CurrentTimeOutput;

        /// <summary>
        /// Created on each completed prepare in CreateRenderTexture; the previous one is released
        /// before being replaced.
        /// </summary>
        private RenderTexture m_RenderTexture;
        /// <summary>
        /// Null until the first Play with a resolvable path. Every output getter, Stop and Set Time
        /// check for null so they work before that.
        /// </summary>
        private VideoPlayer m_VideoPlayer;

        private SkyBoxNodeData m_SkyBoxNodeData = new ();

        public SkyboxNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes)
        {
        }

        public SkyboxNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes)
        {
            // Without extra data the field initializer's defaults stay: no video asset, stereo 360
            // side-by-side, time in seconds.
            var hasExtraStringData = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID;

            if (hasExtraStringData)
            {
                SetExtraData(nodeFile.StringList[nodeFileEntry.ExtraDataStringId]);
            }
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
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

            // Index 1 matches the Bool entry of m_OutputTypes; the as-cast depends on that order,
            // as do indices 2 and 3 for the Float entries.
            m_IsPlayingOutput = Outputs[1] as BoolOutput;
            m_IsPlayingOutput.DisplayName = "is playing";
            m_IsPlayingOutput.SetGetValueFunc(IsPlaying);

            m_TotalTimeOutput = Outputs[2] as FloatOutput;
            m_TotalTimeOutput.DisplayName = "length";
            m_TotalTimeOutput.SetGetValueFunc(GetLength);

            m_CurrentTimeOutput = Outputs[3] as FloatOutput;
            m_CurrentTimeOutput.DisplayName = "current time";
            m_CurrentTimeOutput.SetGetValueFunc(GetCurrentTime);
        }

        private bool IsPlaying()
        {
            if (m_VideoPlayer == null)
            {
                return false;
            }

            return m_VideoPlayer.isPlaying;
        }

        private float GetCurrentTime()
        {
            if (m_VideoPlayer == null)
            {
                return 0;
            }

            // Normalized time is a fraction of the clip: 30 s into a 120 s video reports 0.25.
            if (m_SkyBoxNodeData.TimeIsNormalized)
            {
                return (float)(m_VideoPlayer.time / m_VideoPlayer.length);
            }

            return (float)m_VideoPlayer.time;
        }

        private float GetLength()
        {
            if (m_VideoPlayer == null)
            {
                return 0;
            }

            return (float)m_VideoPlayer.length;
        }

        private void Play()
        {
            //Check if video asset for this node has been selected
            if (m_SkyBoxNodeData.VideoAssetGuid == Guid.Empty)
            {
                Debug.LogWarning("SkyboxNode: No video asset selected!");
                // Returning here skips RunFlowOutput, so flow stops at this node when no asset is
                // set, unlike the not-found case below, which still continues.
                return;
            }

            //Get video data for node by Guid
            var filePath = Core.Components.DataComponentBase.GetShallowObjectFromAssetGuid<string>(m_SkyBoxNodeData.VideoAssetGuid.ToString());

            //Check if a video exists at this video asset/GUID
            if (string.IsNullOrEmpty(filePath))
            {
                Debug.LogWarning($"SkyboxNode: Video asset with GUID {m_SkyBoxNodeData.VideoAssetGuid} not found.");
                RunFlowOutput(Outputs[0]);
                return;
            }

            //Create VideoPlayer if it doesn't exist
            if (m_VideoPlayer == null)
            {
                // The player lives on its own new GameObject, created once and reused by later
                // Play calls.
                var rendererContainer = new GameObject("SkyboxVideoPlayer");
                m_VideoPlayer = rendererContainer.AddComponent<VideoPlayer>();
                // RenderTexture mode is needed because OnPrepareCompleted routes the frames into
                // the skybox material through targetTexture.
                m_VideoPlayer.renderMode = VideoRenderMode.RenderTexture;
            }

            //If this video player is already prepared or playing, don't let another play command run
            if (m_VideoPlayer.isPrepared || m_VideoPlayer.isPlaying)
            {
                // A prepared or playing player is left as is, so a repeated Play signal neither
                // restarts the clip nor adds another prepareCompleted handler; flow still
                // continues.
                RunFlowOutput(Outputs[0]);
                return;
            }

            //Prepare video
            m_VideoPlayer.url = filePath;
            // Playback starts only in OnPrepareCompleted, after preparation finishes
            // asynchronously. The flow below continues at once, before the video is visible.
            m_VideoPlayer.prepareCompleted += OnPrepareCompleted;
            m_VideoPlayer.Prepare();

            //Run next flow
            RunFlowOutput(Outputs[0]);
        }

        /// <summary>
        /// Runs when Prepare finishes. At that point the player reports the video's real width,
        /// height and length, which the texture and log use.
        /// </summary>
        private void OnPrepareCompleted(VideoPlayer source)
        {
            //Unsubscribe from the event
            m_VideoPlayer.prepareCompleted -= OnPrepareCompleted;

            //Log
            Debug.Log($"SkyboxNode: Video asset load completed, length={m_VideoPlayer.length}.");

            //Create a RenderTexture for the video
            CreateRenderTexture();
            // CreateRenderTexture runs first, so the target already has the prepared video's width
            // and height.
            m_VideoPlayer.targetTexture = m_RenderTexture;

            //Create new material for Skybox
            var skyboxMaterial = new Material(Shader.Find("Skybox/Panoramic"));
            // Each completed prepare builds a new material. The switch below only sets the
            // panoramic shader's projection (_ImageType) and frame packing (_Layout), and a mode
            // outside the listed cases keeps the shader's defaults.
            skyboxMaterial.SetTexture("_MainTex", m_RenderTexture);

            //Determine Image type & Layout
            switch (m_SkyBoxNodeData.VideoMode)
            {
                //360 | over-under 2:1
                case SkyBoxNodeDisplayModes.Stereo360_OverUnder:
                    skyboxMaterial.SetFloat("_ImageType", 0);
                    skyboxMaterial.SetFloat("_Layout", 2);
                    break;

                //360 | side by side 2:1
                case SkyBoxNodeDisplayModes.Stereo360_SideBySide:
                    skyboxMaterial.SetFloat("_ImageType", 0);
                    skyboxMaterial.SetFloat("_Layout", 1);
                    break;

                //180 | over-under 1:1
                case SkyBoxNodeDisplayModes.Stereo180_OverUnder:
                    skyboxMaterial.SetFloat("_ImageType", 1);
                    skyboxMaterial.SetFloat("_Layout", 2);
                    break;

                //180 | side by sid 1:1
                case SkyBoxNodeDisplayModes.Stereo180_SideBySide:
                    skyboxMaterial.SetFloat("_ImageType", 1);
                    skyboxMaterial.SetFloat("_Layout", 1);
                    break;

                //360 | Mono
                case SkyBoxNodeDisplayModes.Mono360:
                    skyboxMaterial.SetFloat("_ImageType", 0);
                    skyboxMaterial.SetFloat("_Layout", 0);
                    break;

                //180 | Mono
                case SkyBoxNodeDisplayModes.Mono180:
                    skyboxMaterial.SetFloat("_ImageType", 1);
                    skyboxMaterial.SetFloat("_Layout", 0);
                    break;
            }

            //Set Skybox
            RenderSettings.skybox = skyboxMaterial;

            //Play
            m_VideoPlayer.Play();
        }

        private void Stop()
        {
            if (m_VideoPlayer != null)
            {
                m_VideoPlayer.Stop();
            }

            // Flow continues even when no player exists yet.
            RunFlowOutput(Outputs[0]);
        }

        private void ChangeTime()
        {
            // An unconnected time input leaves the position unchanged but still passes flow on.
            if (m_VideoPlayer != null && m_TimeFloatIn.HasValidConnection())
            {
                if (m_SkyBoxNodeData.TimeIsNormalized)
                {
                    // Normalized input is scaled by clip length: 0.5 on a 120 s video seeks to 60
                    // s.
                    m_VideoPlayer.time = m_TimeFloatIn.GetFloat() * m_VideoPlayer.length;
                }
                else
                {
                    m_VideoPlayer.time = m_TimeFloatIn.GetFloat();
                }
            }

            RunFlowOutput(Outputs[0]);
        }

        private void CreateRenderTexture()
        {
            if (m_RenderTexture != null)
            {
                // Frees the texture from an earlier prepare before a new one replaces the field.
                m_RenderTexture.Release();
            }

            var width = 1920;
            var height = 1080;

            // A prepared player supplies the video's own pixel size; otherwise the mode-based
            // sizes below apply. A mode without a case there, Stereo180_OverUnder, keeps 1920 by
            // 1080.
            if (m_VideoPlayer.isPrepared)
            {
                width = (int)m_VideoPlayer.width;
                height = (int)m_VideoPlayer.height;
            }
            else
            {
                switch (m_SkyBoxNodeData.VideoMode)
                {
                    case SkyBoxNodeDisplayModes.Mono180:
                    case SkyBoxNodeDisplayModes.Stereo180_SideBySide:
                        width = 1920;
                        height = 960;
                        break;
                    case SkyBoxNodeDisplayModes.Mono360:
                        width = 1920;
                        height = 960;
                        break;
                    case SkyBoxNodeDisplayModes.Stereo360_SideBySide:
                        width = 3840;
                        height = 960;
                        break;
                    case SkyBoxNodeDisplayModes.Stereo360_OverUnder:
                        width = 1920;
                        height = 3840;
                        break;
                }
            }

            m_RenderTexture = new RenderTexture(width, height, 24)
            {
                dimension = UnityEngine.Rendering.TextureDimension.Tex2D,
                wrapMode = TextureWrapMode.Clamp,
                filterMode = FilterMode.Bilinear
            };
        }

        public override void SetExtraData(string extraData)
        {
            // Replaces all settings at once; properties missing from the JSON keep the
            // SkyBoxNodeData initializer values.
            m_SkyBoxNodeData = JsonConvert.DeserializeObject<SkyBoxNodeData>(extraData);
        }

        /// <summary>
        /// If saved JSON stores VideoMode as a number, that number maps by declaration order here,
        /// so reordering or inserting members changes what existing nodes load.
        /// </summary>
        private enum SkyBoxNodeDisplayModes
        {
            Mono180,
            Mono360,
            Stereo180_SideBySide,
            Stereo360_SideBySide,
            Stereo180_OverUnder,
            Stereo360_OverUnder
        }

        private class SkyBoxNodeData
        {
            /// <summary>
            /// With the default Guid.Empty, Play logs a warning and returns without starting
            /// anything.
            /// </summary>
            public Guid VideoAssetGuid = Guid.Empty;
            public SkyBoxNodeDisplayModes VideoMode = SkyBoxNodeDisplayModes.Stereo360_SideBySide;
            /// <summary>
            /// False means the time input and the current-time output use seconds; true means a 0
            /// to 1 fraction of the clip length.
            /// </summary>
            public bool TimeIsNormalized;
        }
    }
}
