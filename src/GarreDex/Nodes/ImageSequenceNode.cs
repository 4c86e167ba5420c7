/*
 * Drives an image-collection component on a scene object from a node graph. Four flow inputs
 * start, pause, step forward and step back the sequence on whatever object is wired to the Object
 * input. A Bool output reports whether that component is auto-playing. Every action looks the
 * component up again through ObjectManager, so rewiring the Object input takes effect on the next
 * call. When no object or component is found, Pause, Next and Previous do nothing and Play only
 * passes the flow on; of the four actions, only Play continues the flow at all.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    // subclass of NodeBase
    public class ImageSequenceNode : NodeBase
    {
        /// <summary>
        /// NodeClassGuid parses this text on each read, so it must stay a well-formed GUID string
        /// or that getter throws.
        /// </summary>
        public static string NODE_GUID
        {
            get { return "5ba1ce14-9339-4499-bcbd-008464af44c3"; }
        }

        public static string NODE_CLASS_NAME
        {
            get { return "Image Sequence"; }
        }

        public override Guid NodeClassGuid
        {
            get { return Guid.Parse(NODE_GUID); }
        }

        public override string NodeClassName
        {
            get { return NODE_CLASS_NAME; }
        }

        /// <summary>
        /// Port types in the order MakeIO adds the ports: the four flow triggers Play, Stop, Next
        /// Image and Previous Image, then the object. InputTypes hands out this one static list as
        /// it is, and every instance shares it, so editing it through that property changes it for
        /// all nodes.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.Flow
            , NodeFactory.VarType.Flow
            , NodeFactory.VarType.Flow
            , NodeFactory.VarType.GameObject
        };

        /// <summary>
        /// Output layout in MakeIO order: the plain flow output, then the Is Playing bool.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.Bool
        };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        InputBase m_PlayFlowIn;
        InputBase m_StopFlowIn;
        InputBase m_NextImageFlowIn;
        InputBase m_PreviousImageFlowIn;
        /// <summary>
        /// Read by every action to find the target object; it is the only input that carries data
        /// rather than flow.
        /// </summary>
        InputBase m_GameObjectIn;

        BoolOutput m_IsPlayingOutput;

        /// <summary>
        /// GUID text of the image asset that Play loads. It is fixed once in MakeIO and parsed
        /// again on each Play.
        /// </summary>
        string m_AssetGuidString;

        /// <summary>
        /// Builds a fresh node: each port gets a new identity and NodeTree.INVALID_GUID as its
        /// link. The asset is passed as the empty GUID, so MakeIO falls back to the component
        /// lookup.
        /// </summary>
        public ImageSequenceNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = VarMode.getter;
            MakeIO(nodeInstanceGuid
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                , Guid.Empty.ToString());
        }

        /// <summary>
        /// Rebuilds a saved node. Saved inputs are read by index and must match the order MakeIO
        /// adds ports: 0 to 4 are Play, Stop, Next Image, Previous Image and Object, and outputs 0
        /// and 1 are flow and Is Playing. An entry with fewer ports makes the indexing throw.
        /// </summary>
        public ImageSequenceNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The extra data, if present, is the asset GUID string. Without it the text of
            // NodeTree.INVALID_GUID is used, and MakeIO only falls back to the component lookup if
            // that text parses to the empty GUID.
            string extraData = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID.ToString();

            VariableMode = VarMode.getter;
            MakeIO(nodeFileEntry.Identity
                , nodeFileEntry.Inputs[0].Identity
                , nodeFileEntry.Inputs[0].ConnectionGuid
                , nodeFileEntry.Inputs[1].Identity
                , nodeFileEntry.Inputs[1].ConnectionGuid
                , nodeFileEntry.Inputs[2].Identity
                , nodeFileEntry.Inputs[2].ConnectionGuid
                , nodeFileEntry.Inputs[3].Identity
                , nodeFileEntry.Inputs[3].ConnectionGuid
                , nodeFileEntry.Inputs[4].Identity
                , nodeFileEntry.Inputs[4].ConnectionGuid
                , nodeFileEntry.Outputs[0].Identity
                , nodeFileEntry.Outputs[0].ConnectionGuid
                , nodeFileEntry.Outputs[1].Identity
                , nodeFileEntry.Outputs[1].ConnectionGuid, 
                extraData);

            // Restores group membership; the fresh-node constructor leaves GroupGuid untouched.
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Each ...Id argument is the port's own identity and each ...Ref the identity of the port
        /// it links to. Handlers are bound here, so every flow input works as soon as construction
        /// ends.
        /// </summary>
        private void MakeIO(Guid ownerId,
            Guid playFlowInputId, Guid playFlowInputRef,
            Guid stopFlowInputId, Guid stopFlowInputRef,
            Guid nextImageFlowInputId, Guid nextImageFlowInputRef,
            Guid previousImageFlowInputId, Guid previousImageFlowInputRef,
            Guid goInputId, Guid goInputRef,
            Guid flowOutId, Guid flowOutRef,
            Guid isPlayingOutId, Guid isPlayingOutRef,
            string assetGuidString)
        {
            m_PlayFlowIn = new InputBase(NodeTree, ownerId, playFlowInputId
                , "Play"
                , NodeFactory.VarType.Flow
                , SYMBOL_FLOW);

            m_PlayFlowIn.OutputReference = playFlowInputRef;
            m_PlayFlowIn.RunAction = Play;

            Inputs.Add(m_PlayFlowIn);

            m_StopFlowIn = new InputBase(NodeTree, ownerId, stopFlowInputId
                , "Stop"
                , NodeFactory.VarType.Flow
                , SYMBOL_FLOW);

            m_StopFlowIn.OutputReference = stopFlowInputRef;
            // The Stop input is bound to Pause, which only calls SetAutoPlay(false) on the
            // component.
            m_StopFlowIn.RunAction = Pause;
            
            Inputs.Add(m_StopFlowIn);

            m_NextImageFlowIn = new InputBase(NodeTree, ownerId, nextImageFlowInputId
                , "Next Image"
                , NodeFactory.VarType.Flow
                , SYMBOL_FLOW);

            m_NextImageFlowIn.OutputReference = nextImageFlowInputRef;
            m_NextImageFlowIn.RunAction = NextImage;
            
            Inputs.Add(m_NextImageFlowIn);

            m_PreviousImageFlowIn = new InputBase(NodeTree, ownerId, previousImageFlowInputId
                , "Previous Image"
                , NodeFactory.VarType.Flow
                , SYMBOL_FLOW);

            m_PreviousImageFlowIn.OutputReference = previousImageFlowInputRef;
            m_PreviousImageFlowIn.RunAction = PreviousImage;
            Inputs.Add(m_PreviousImageFlowIn);

            m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId
                , "Object"
                , NodeFactory.VarType.GameObject
                , SYMBOL_CIRCLE_FILLED);

            m_GameObjectIn.OutputReference = goInputRef;

            Inputs.Add(m_GameObjectIn);

            var flowOut = new OutputBase(NodeTree, ownerId, flowOutId
                , ""
                , NodeFactory.VarType.Flow
                , SYMBOL_FLOW);

            flowOut.InputReference = flowOutRef;

            Outputs.Add(flowOut);

            // The Bool output calls IsPlaying each time it is read, so it reports the component's
            // current state rather than a stored flag.
            m_IsPlayingOutput = new BoolOutput(NodeTree, ownerId, isPlayingOutId
                , IsPlaying
                , false
                , "Is Playing");

            m_IsPlayingOutput.InputReference = isPlayingOutRef;

            Outputs.Add(m_IsPlayingOutput);
            
            // A non-empty GUID in assetGuidString wins. An empty one is replaced by the AssetGuid
            // of the component on the object currently wired to Object, and if none is found the
            // empty GUID text is kept. Guid.Parse throws on text that is not a GUID, so malformed
            // saved data fails here at construction.
            if (Guid.Parse(assetGuidString) == Guid.Empty)
            {
                var imageCollectionScreenData = GetImageCollectionScreenData();
                if (imageCollectionScreenData != null)
                {
                    m_AssetGuidString = imageCollectionScreenData.AssetGuid.ToString();
                }
                else
                {
                    m_AssetGuidString = assetGuidString;
                }
            }
            else
            {
                m_AssetGuidString = assetGuidString;
            }
        }

        /// <summary>
        /// Loads the chosen asset into the component, turns auto-play on, then continues the flow.
        /// With no component it skips the loading but still continues.
        /// </summary>
        private void Play()
        {
            var assetPlayer = GetImageCollectionScreenData();
            if (assetPlayer == null)
            {
                // Still run the next action
                Run();
                return;
            }

            // Load asset
            assetPlayer.SetAsset(Guid.Parse(m_AssetGuidString));
            assetPlayer.SetAutoPlay(true);
            Run();
        }

        /// <summary>
        /// Turns auto-play off without continuing the flow; when no component is found it returns
        /// without doing anything.
        /// </summary>
        private void Pause()
        {
            var assetPlayer = GetImageCollectionScreenData();
            if (assetPlayer == null)
            {
                return;
            }
            
            assetPlayer.SetAutoPlay(false);
        }

        /// <summary>
        /// Steps the component one image forward. Like Pause, it does not check whether the
        /// sequence is playing and does not continue the flow.
        /// </summary>
        private void NextImage()
        {
            var assetPlayer = GetImageCollectionScreenData();
            if (assetPlayer == null)
            {
                return;
            }
            
            assetPlayer.NextImage();
        }

        /// <summary>
        /// Mirror of NextImage, stepping one image back.
        /// </summary>
        private void PreviousImage()
        {
            var assetPlayer = GetImageCollectionScreenData();
            if (assetPlayer == null)
            {
                return;
            }
            
            assetPlayer.PreviousImage();
        }
        
        /// <summary>
        /// Getter for the Is Playing output: false when the object or component is missing,
        /// otherwise the component's AutoPlay flag.
        /// </summary>
        private bool IsPlaying()
        {
            var assetPlayer = GetImageCollectionScreenData();
            return assetPlayer != null && assetPlayer.AutoPlay;
        }

        /// <summary>
        /// The Object input yields an id, ObjectManager maps that id to identifier data, and the
        /// component is taken from its gameObject. A missing link at any step gives null, which
        /// every caller treats as nothing to act on.
        /// </summary>
        private Core.Components.ImageCollectionScreenData GetImageCollectionScreenData()
        {
            var go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject;
            if (go != null)
            {
                return go.GetComponent<Core.Components.ImageCollectionScreenData>();
            }

            return null;
        }
    }
}
