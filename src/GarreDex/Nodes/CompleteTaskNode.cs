/*
 * Implements a flow node that changes which task is current on a task node, then lets flow
 * continue. The node is connected to that task node through its task-description input. Ports are
 * built by hand in the constructors. A new node gets fresh GUIDs and unconnected references. A
 * loaded node reads its port identities and connections from a NodeFileEntry by position, plus
 * optional JSON settings. RunAction follows the chain from the connected output to its owner
 * TaskNode. It then calls SetNextTask or SetCurrentTask, depending on m_GoNextIsChecked, before
 * calling Run.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class CompleteTaskNode : NodeBase, INodeBase
    {
        /// <summary>
        /// Per-instance settings, stored as a JSON string in the node file's string list.
        /// Newtonsoft maps the JSON by field name, so renaming a field stops saved values from
        /// loading.
        /// </summary>
        [Serializable]
        private class TaskExtraData
        {
            public bool NextIsChecked;
            public int SelectedIndex;
        }

        /// <summary>
        /// NodeClassGuid parses this string on every access, so it must remain a valid GUID string.
        /// </summary>
        public static string NODE_GUID { get { return "2ff75ea5-7493-4c1d-91cf-bda27c408c6e"; } }
        public static string NODE_CLASS_NAME { get { return "Complete Task"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        /// <summary>
        /// Filled once by the static constructor and shared by every instance. The constructors add
        /// the ports in the same order: flow then task description as inputs, and flow as the
        /// output.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        private InputBase m_FlowInput;
        private InputBase m_TaskDescriptionInput;
        private OutputBase m_FlowOutput;

        /// <summary>
        /// When true, RunAction advances to the next task. When false, it jumps to m_SelectedIndex.
        /// Both a new node and a loaded node without extra data default to true and index 0.
        /// </summary>
        private bool m_GoNextIsChecked;
        private int m_SelectedIndex;


        private UnityEngine.UIElements.DropdownField m_NextStateDropDown;
        private IUIToggleSwitch m_GoNextToggle;

        static CompleteTaskNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>
            { 
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.TaskDescription
            };
            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
            };
        }

        public CompleteTaskNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            // A new node's ports get fresh identities and INVALID_GUID references, meaning they
            // start unconnected.
            m_FlowInput = new InputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowInput.OutputReference = NodeTree.INVALID_GUID;
            // Binding RunAction here is what makes a trigger on the flow input execute this node.
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_TaskDescriptionInput = new InputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "Task Entry List", NodeFactory.VarType.TaskDescription, SYMBOL_CIRCLE_FILLED);
            m_TaskDescriptionInput.OutputReference = NodeTree.INVALID_GUID;
            Inputs.Add(m_TaskDescriptionInput);

            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "Task", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = NodeTree.INVALID_GUID;
            Outputs.Add(m_FlowOutput);

            m_GoNextIsChecked = true;
        }

        public CompleteTaskNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // Ports are read by position: Inputs[0] is flow, Inputs[1] is the task description,
            // Outputs[0] is flow. An entry with fewer ports throws here.
            m_FlowInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowInput.OutputReference = nodeFileEntry.Inputs[0].ConnectionGuid;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_TaskDescriptionInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[1].Identity, "Task", NodeFactory.VarType.TaskDescription, SYMBOL_CIRCLE_FILLED);
            m_TaskDescriptionInput.OutputReference = nodeFileEntry.Inputs[1].ConnectionGuid;
            Inputs.Add(m_TaskDescriptionInput);

            m_FlowOutput = new OutputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Outputs[0].Identity, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = nodeFileEntry.Outputs[0].ConnectionGuid;
            Outputs.Add(m_FlowOutput);

            // ExtraDataStringId is a Guid key into nodeFile.StringList. INVALID_GUID marks a node
            // saved without settings.
            if (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
            {
                TaskExtraData tmpData = JsonConvert.DeserializeObject<TaskExtraData>(nodeFile.StringList[nodeFileEntry.ExtraDataStringId]);
                m_GoNextIsChecked = tmpData.NextIsChecked;
                m_SelectedIndex = tmpData.SelectedIndex;
            }
            else
            {
                m_SelectedIndex = 0;
                m_GoNextIsChecked = true;
            }

            // GroupGuid is restored only on the load path; a new node keeps whatever the base
            // constructor set.
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        public void RunAction()
        {
            // With nothing connected to the task input, the node only passes flow through via Run.
            if (!m_TaskDescriptionInput.HasValidConnection())
            {
                Run();
                return;
            }

            // If the connected output is not a TaskDescriptionOutput, or its owner is not a
            // TaskNode, the method returns without calling Run, so flow stops at this node.
            TaskDescriptionOutput lookUpOutput = NodeTree.FindOutput(m_TaskDescriptionInput.OutputReference) as TaskDescriptionOutput;
            if (lookUpOutput == null)
                return;

            TaskNode lookUpTask = NodeTree.FindNode(lookUpOutput.OwnerGuid) as TaskNode;
            if (lookUpTask == null)
                return;

            if (m_GoNextIsChecked)
                lookUpTask.SetNextTask();
            else
                lookUpTask.SetCurrentTask(m_SelectedIndex);

            Run();
        }
    }
}
