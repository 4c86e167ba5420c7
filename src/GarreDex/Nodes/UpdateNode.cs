/*
 * Supplies a per-frame entry with no inputs, a flow output at index 0 and a float output at index
 * 1 that gives the frame's delta time. Both constructors pass the static type lists to the base
 * class, and MakeIO configures only the float output.
 */
using System; 
using System.Collections.Generic; 

using UnityEngine;

using GarreDex.Nodes.FileIO; 

using GarreDex.Nodes.IO; 
using GarreDex.Nodes.Utils; 
using GarreDex.Nodes;

namespace GarreDex.Nodes
{
    public class UpdateNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "c2215f54-749a-4216-836b-b2307e5a89ad"; }
        public static string NODE_CLASS_NAME { get => "Update"; }

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // statics
        private static List<NodeFactory.VarType> m_InputTypes;//arguments after input identifier
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        #region
        private FloatOutput m_DeltaSecondsOutput;
        #endregion

        static UpdateNode()
        {
            // An empty input list, rather than a null one, states that the node takes no inputs.
            m_InputTypes = new List<NodeFactory.VarType>();
            List<NodeFactory.VarType> outputVars = new List<NodeFactory.VarType>();
            outputVars.Add(NodeFactory.VarType.Flow);
            outputVars.Add(NodeFactory.VarType.Float);
            m_OutputTypes = outputVars;
        }

        public UpdateNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public UpdateNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Index 1 is the Float entry of the output type list; index 0 is the flow output.
            m_DeltaSecondsOutput = (FloatOutput)Outputs[1];
            m_DeltaSecondsOutput.DisplayName = "delta time";
            // The lambda reads Time.deltaTime whenever the value is requested, so it gives the
            // seconds of the frame in which the read happens rather than a stored value.
            m_DeltaSecondsOutput.SetGetValueFunc(() => Time.deltaTime);
        }
    }

}
