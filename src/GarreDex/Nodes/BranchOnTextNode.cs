/*
 * Routes execution to one of several named flow outputs according to a text value read at run
 * time. When the text is empty or matches no branch name, it falls back to the inherited Run().
 * The node owns a flow input, a string key input and a default flow output, plus one extra flow
 * output per branch, and each BranchEntry ties a branch name to the GUID of its output. When a
 * node is loaded from a file, outputs after the first are rebuilt as branch outputs and the branch
 * list is restored from JSON, so entries and output identities must stay in step. RunAction is the
 * handler wired to the flow input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
    public class BranchOnTextNode : NodeBase, INodeBase
    {
        public static string NODE_GUID
        {
            get
            {
                return "493d95c8-89e1-4508-8945-288cbb938934";
            }
        }

        public static string NODE_CLASS_NAME
        {
            get
            {
                return "Branch On Text";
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

        /// <summary>
        /// Declared slot types in constructor order: index 0 is the flow input and index 1 the text
        /// key. The list is static and InputTypes returns this same instance, so edits through it
        /// affect every instance.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
			(NodeFactory.VarType.Flow), (NodeFactory.VarType.String)
			};

        static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
         (NodeFactory.VarType.Flow)
            };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        private Dictionary<Guid, string> m_ConnectorList = new Dictionary<Guid, string>();
        /// <summary>
        /// Each entry maps a branch name to the GUID of the output it fires. The file constructor
        /// and SetExtraData replace the whole list by deserialization.
        /// </summary>
        public List<BranchEntry> m_BranchList = new List<BranchEntry>();

        InputBase m_FlowInput;
        InputBase m_KeyInput;
        OutputBase m_DefaultFlowOutput;

        TextField m_TextField;
        VisualElement m_TextBackground;
        Button m_PlusButton;
        StyleColor m_TextBackgroundDefaultColor;
        string m_TaskNameInInputField;

        /// <summary>
        /// Serialized to and from JSON as the node's extra data. OutputGuid must equal the Identity
        /// of one of this node's outputs, or RunAction cannot find the branch output.
        /// </summary>
        [Serializable]
        public class BranchEntry
        {
            public Guid OutputGuid;
            public string BranchName;
        }

        /// <summary>
        /// Builds a fresh node with new GUIDs for all three slots. The key input and the default
        /// output start unconnected (INVALID_GUID), and the branch list starts empty.
        /// </summary>
        public BranchOnTextNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            m_FlowInput = new InputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_KeyInput = new InputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "text", NodeFactory.VarType.String, SYMBOL_CIRCLE);
            m_KeyInput.OutputReference = NodeTree.INVALID_GUID;
            Inputs.Add(m_KeyInput);

            m_DefaultFlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "default", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_DefaultFlowOutput.InputReference = NodeTree.INVALID_GUID;
            Outputs.Add(m_DefaultFlowOutput);
        }

        /// <summary>
        /// Rebuilds a saved node. Indices are read without checks, so the entry must have at least
        /// two inputs and one output, in the order flow, key, default.
        /// </summary>
        public BranchOnTextNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            m_FlowInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowInput.OutputReference = nodeFileEntry.Inputs[0].ConnectionGuid;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_KeyInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[1].Identity, "text", NodeFactory.VarType.String, SYMBOL_CIRCLE);
            m_KeyInput.OutputReference = nodeFileEntry.Inputs[1].ConnectionGuid;
            Inputs.Add(m_KeyInput);

            m_DefaultFlowOutput = new OutputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Outputs[0].Identity, "default", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_DefaultFlowOutput.InputReference = nodeFileEntry.Outputs[0].ConnectionGuid;
            Outputs.Add(m_DefaultFlowOutput);

            Title = nodeFileEntry.Title;

            // Every output past index 0 becomes an unlabelled branch output that keeps its saved
            // identity and connection. For example, an entry with three outputs yields the default
            // plus two branch outputs.
            for (int i = 1; i < nodeFileEntry.Outputs.Count; i++)
            {
                OutputBase outp = new OutputBase(NodeTree, NodeInstanceGuid, nodeFileEntry.Outputs[i].Identity, "", NodeFactory.VarType.Flow, SYMBOL_CIRCLE_FILLED);
                outp.InputReference = nodeFileEntry.Outputs[i].ConnectionGuid;
                Outputs.Add(outp);
            }

            // Extra data is optional. With INVALID_GUID as the id the branch list stays empty, so
            // every run that gets past the key check falls back to Run().
            if (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
            {
                string branchNamesString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
                m_BranchList = JsonConvert.DeserializeObject<List<BranchEntry>>(branchNamesString);
            }

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Replaces the whole branch list from a JSON array of BranchEntry objects. No outputs are
        /// added or removed here.
        /// </summary>
        public override void SetExtraData(string extraData)
        {
            m_BranchList = JsonConvert.DeserializeObject<List<BranchEntry>>(extraData);
        }

        /// <summary>
        /// Compares ignoring case and returns the first list index whose name matches. Failing
        /// that, "next" gives -2 and anything else gives -1. With branches ["left", "right"],
        /// "Right" gives 1, "NEXT" gives -2 and "up" gives -1. A branch actually named "next"
        /// returns its own index, because the list is searched first.
        /// </summary>
        private int BranchNameToIndex(string name)
        {
            name = name.ToLower();
            for (int i = 0; i < m_BranchList.Count; i++)
            {
                if (name == m_BranchList[i].BranchName.ToLower())
                {
                    return i;
                }
            }
            if (name == "next")
            {
                return -2;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison and returns the first match in list order, or
        /// null. A key of "Left" does not match a branch named "left" here.
        /// </summary>
        private BranchEntry FindBranch(string keyString)
        {
            foreach (BranchEntry entry in m_BranchList)
            {
                if (entry.BranchName == keyString)
                {
                    return entry;
                }
            }
            return null;
        }

        public void RunAction()
        {
            // Without a connected key source nothing runs at all, not even the fallback.
            if (!m_KeyInput.HasValidConnection())
                return;

            string keyString = m_KeyInput.GetString();

            // A null or empty key goes straight to the inherited Run() without searching the
            // branches.
            if (string.IsNullOrEmpty(keyString))
            {
                Run();
                return;
            }

            BranchEntry branchEntry = FindBranch(keyString);
            if (branchEntry == null)
            {
                Run();
                return;
            }

            // Follows the chosen output's InputReference to the connected input in the tree and
            // runs it. Because of the null-conditional call, nothing runs when no input is found.
            OutputBase outp = FindOutput(branchEntry.OutputGuid);
            InputBase input = NodeTree.FindInput(outp.InputReference);
            input?.RunAction();
        }

    }

}
