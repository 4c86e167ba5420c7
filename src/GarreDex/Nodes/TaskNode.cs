/*
 * Holds an ordered list of named tasks, tracks which one is current, and on each incoming flow
 * pulse runs the flow output linked to the current task. Unlike the other nodes, it builds its
 * inputs and outputs itself: one flow input, a task-description output that returns the node's
 * TaskDescription object, and, when loaded, one extra flow output for each saved output after the
 * first. Loading deserializes the task list from JSON, clears every Done flag and selects the
 * first task. SetNextTask and SetCurrentTask then move the current task, using Done flags and
 * case-insensitive lookups through FindTask.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.Utils;

namespace GarreDex.Nodes
{
    public class TaskNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "3835b89e-fb77-4bb7-b2d8-37bd97e380ff"; }
        public static string NODE_CLASS_NAME { get => "Tasks"; }

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // statics
        private static List<NodeFactory.VarType> m_InputTypes;//arguments after input identifier
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        private InputBase m_FlowInput;
        private OutputBase m_TaskEntryListOutput;

        //private IO
        private Dictionary<Guid, string> m_ConnectorList = new Dictionary<Guid, string>();

        UnityEngine.UIElements.TextField m_TextField;
        UnityEngine.UIElements.VisualElement m_TextBackground;
        UnityEngine.UIElements.Button m_PlusButton;
        UnityEngine.UIElements.StyleColor m_TextBackgroundDefaultColor;
        string m_TaskNameInInputField = "";


        static TaskNode()
        {
            List<NodeFactory.VarType> inputVars = new List<NodeFactory.VarType>();
            inputVars.Add(NodeFactory.VarType.Flow);
            m_InputTypes = inputVars;
            List<NodeFactory.VarType> outputVars = new List<NodeFactory.VarType>();
            outputVars.Add(NodeFactory.VarType.TaskDescription);
            m_OutputTypes = outputVars;
        }

        /// <summary>
        /// Each entry names a task and holds the OutputGuid of the flow output that RunAction fires
        /// while that task is current; Done marks tasks already passed by SetNextTask or
        /// SetCurrentTask.
        /// </summary>
        [Serializable]
        public class TaskEntry
        {
            public Guid OutputGuid;
            public string TaskName;
            public bool Done;
        }

        /// <summary>
        /// There is one instance per node, and the output lambdas return this same object through
        /// GetTaskDescription; loading replaces its TaskList.
        /// </summary>
        private TaskDescription m_TaskDescription = new TaskDescription();
        public class TaskDescription
        {
            public List<TaskEntry> TaskList = new List<TaskEntry>();
            public string CurrentTask = "";
            public List<string> StringList()
            {
                List<string> list = new List<string>();
                foreach (TaskNode.TaskEntry t in TaskList)
                {
                    list.Add(t.TaskName);
                }
                return list;
            }
        }

        public TaskDescription GetTaskDescription { get => m_TaskDescription; }

        public TaskNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid) 
        {
            m_FlowInput = new InputBase(NodeTree, nodeInstanceGuid, System.Guid.NewGuid(), "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowInput.RunAction = RunAction;
            this.Inputs.Add(m_FlowInput);

            // The output's value function returns the node's TaskDescription, so a reader sees the
            // task state as it is at the time of the read.
            m_TaskEntryListOutput = new TaskDescriptionOutput(NodeTree, nodeInstanceGuid, Guid.NewGuid(), () => { return GetTaskDescription; }, "Task Description");
            m_TaskEntryListOutput.DisplayName = "Task List";
            Outputs.Add(m_TaskEntryListOutput);
        }

        public TaskNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            //Inputs
            // currently only flow input - no parameters
            m_FlowInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, displayName: "", NodeFactory.VarType.Flow, symbolClass: SYMBOL_FLOW);
            // The saved connection ids are restored onto the recreated input and outputs so links
            // to other nodes survive loading; saved output 0 is always the task-description
            // output.
            m_FlowInput.OutputReference = nodeFileEntry.Inputs[0].ConnectionGuid;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_TaskEntryListOutput = new TaskDescriptionOutput(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Outputs[0].Identity, 
                () => 
                { 
                    return GetTaskDescription;
                }, "Task Description");
            m_TaskEntryListOutput.InputReference = nodeFileEntry.Outputs[0].ConnectionGuid;
            m_TaskEntryListOutput.DisplayName = "Task List";
            Outputs.Add(m_TaskEntryListOutput);
            Title = nodeFileEntry.Title;
            //Outputs
            for (int j = 1; j < nodeFileEntry.Outputs.Count; j++)
            {
                OutputBase output = new OutputBase(NodeTree, this.NodeInstanceGuid, nodeFileEntry.Outputs[j].Identity, "", NodeFactory.VarType.Flow, SYMBOL_CIRCLE_FILLED);
                output.InputReference = nodeFileEntry.Outputs[j].ConnectionGuid;
                Outputs.Add(output);
            }

            #region private IO
            // task
            if (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
            {
                // get the JsonList
                string taskList = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

                // convert to task list
                this.GetTaskDescription.TaskList = JsonConvert.DeserializeObject<List<TaskEntry>>(taskList);
                // set all Done to false 
                foreach (TaskEntry t in GetTaskDescription.TaskList)
                {
                    // Done flags are cleared after loading, so every task starts unfinished
                    // whatever was serialized.
                    t.Done = false;
                }
                this.GetTaskDescription.CurrentTask = GetTaskDescription.TaskList.Count > 0 ? GetTaskDescription.TaskList[0].TaskName : "";
                // With a non-empty list, this call marks the first task done and then clears it
                // again, leaving it current and unfinished; with an empty list, CurrentTask stays
                // an empty string.
                SetCurrentTask(this.GetTaskDescription.CurrentTask);
            }
            this.GroupGuid = nodeFileEntry.GroupGuid;

            #endregion
        }


        /// <summary>
        /// takes the first task in the list that is not done
        /// this will mark the current task as done
        /// </summary>
        public void SetNextTask()
        {
            // With no tasks there is nothing to advance to, so the current name is cleared.
            if (GetTaskDescription.TaskList.Count == 0)
            {
                GetTaskDescription.CurrentTask = "";
                return;
            }
            // mark current task done
            TaskEntry currentTask = FindTask(GetTaskDescription.CurrentTask);
            if (currentTask != null) currentTask.Done = true;

            //find next that is not completed
            foreach (TaskEntry t in GetTaskDescription.TaskList)
            {
                if (t.Done == false)
                {
                    GetTaskDescription.CurrentTask = t.TaskName;
                    return;
                }
            }
            //start at the beginning
            foreach (TaskEntry t in GetTaskDescription.TaskList)
            {
                t.Done = false;
            }

            GetTaskDescription.CurrentTask = GetTaskDescription.TaskList[0].TaskName;
        }
        /// <summary>
        /// sets the index to the task 
        /// </summary>
        /// <param name="index">in TaskEntryList</param>
        public void SetCurrentTask(int index)
        {
            // An index outside 0 to Count - 1 is ignored and nothing changes.
            if (index >= 0 && GetTaskDescription.TaskList.Count > index)
            {
                SetCurrentTask(this.GetTaskDescription.TaskList[index].TaskName);
            }

        }
        public void SetCurrentTask(string taskName)
        {
            // With an empty list the name is stored without any check, since there are no entries
            // to mark.
            if (GetTaskDescription.TaskList.Count == 0)
            {
                GetTaskDescription.CurrentTask = taskName;
                return;
            }
            // mark current task done
            TaskEntry currentTask = FindTask(GetTaskDescription.CurrentTask);
            if (currentTask != null) currentTask.Done = true;
            TaskEntry task = FindTask(taskName);
            if (task != null)
            {
                task.Done = false;
                GetTaskDescription.CurrentTask = taskName;
            }
        }

        TaskEntry FindTask(string taskName)
        {
            // An empty or null name selects the first entry when one exists, which is how an unset
            // CurrentTask still maps to a task.
            if (string.IsNullOrEmpty(taskName) && GetTaskDescription.TaskList.Count > 0)
            { 
                return GetTaskDescription.TaskList[0];
            }
            // Names are compared case-insensitively through ToLower and the first match wins, so a
            // later entry with the same name is never returned.
            string name = taskName.ToLower();
            foreach (TaskEntry t in GetTaskDescription.TaskList)
            {
                if (t.TaskName.ToLower() == name)
                {
                    return t;
                }
            }
            return null;
        }
        private int TaskNameToIndex(string name)
        {
            name = name.ToLower();
            for (int i = 0; i < GetTaskDescription.TaskList.Count; i++)
            {
                if (name == GetTaskDescription.TaskList[i].TaskName.ToLower())
                {
                    return i;
                }
            }
            // The "next" check follows the loop, so -2 is returned only when no task is named
            // "next"; -1 means no match.
            if (name == "next")
            {
                return -2;
            }
            return -1;
        }

        public void RunAction()
        {
            // A current name with no matching entry stops the pulse here.
            TaskEntry taskEntry = FindTask(GetTaskDescription.CurrentTask);
            if (taskEntry == null) { return; }
            OutputBase output = FindOutput(taskEntry.OutputGuid);

            // The pulse goes to the input connected to the task's output; when FindInput returns
            // null for that reference, the null-conditional skips the call.
            NodeTree.FindInput(output.InputReference)?.RunAction();

        }
    }

}
