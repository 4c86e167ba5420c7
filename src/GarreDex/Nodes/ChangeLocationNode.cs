/*
 * Ends a flow path by stopping the node tree's logic runner and asking the hopper reference to
 * change location to a stored path. The node has one flow input and no outputs, so nothing runs
 * after it. The path is read from the file's string list when a node is loaded and is an empty
 * string for a new node. Both constructors use MakeIO, which wires ChangeLocation as the flow
 * input's handler.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
    /// <summary>
    /// This node makes it easy to change to a new scene location, 
    /// similar to using a <HopperRef><ChangeLocation("location") statement>
    /// </summary>
    public class ChangeLocationNode: NodeBase, INodeBase
    {
        public static string NODE_GUID
        {
            get
            {
                return "30718e87-bb96-49fb-b66f-98a3b8d07e5b";
            }
        }

        public static string NODE_CLASS_NAME
        {
            get
            {
                return "Change Location";
            }
        }

        public override Guid NodeClassGuid
        {
            get
            {
                return Guid.Parse(NODE_GUID);
            }
        }

        public override string NodeClassName
        {
            get
            {
                return NODE_CLASS_NAME;
            }
        }

        static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
			(NodeFactory.VarType.Flow)
        };

        /// <summary>
        /// Empty on purpose in the sense that the node exposes no outputs, so flow cannot continue
        /// past it.
        /// </summary>
        static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
        };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        InputBase m_FlowIn;
        
        /// <summary>
        /// The location passed to ChangeLocation. Within this class it is set only by the
        /// constructors.
        /// </summary>
        string m_LocationPath;

        public ChangeLocationNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            // New instances are put in getter variable mode. The file constructor leaves
            // VariableMode as the base sets it.
            VariableMode = VarMode.getter;
            m_LocationPath = "";
            MakeIO(nodeInstanceGuid, System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public ChangeLocationNode(NodeTree nodeTree, Nodes.FileIO.NodeFile nodeFile, Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // Unlike the branch node, no INVALID_GUID check guards this lookup, so a saved entry
            // is expected to carry a location string id.
            m_LocationPath = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid);
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Builds the only input and adds it to Inputs. The file constructor reads the same slot
        /// back as Inputs[0] when a node is loaded.
        /// </summary>
        private void MakeIO(Guid ownerId, Guid flowInId, Guid flowInRef)
        {
            m_FlowIn = new InputBase(NodeTree, ownerId, flowInId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowIn.OutputReference = flowInRef;
            m_FlowIn.RunAction = ChangeLocation;
            Inputs.Add(m_FlowIn);
        }

        private void ChangeLocation()
        {
            // Turns the run tree off first, so the location change is requested only after the
            // logic runner has stopped.
            NodeTree.LogicRunner.SetRunTree(false);
            NodeTree.ReferenceProvider.HopperReference.ChangeLocation(m_LocationPath);
        }
    }

}
