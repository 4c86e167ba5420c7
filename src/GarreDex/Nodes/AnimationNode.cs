/*
 * Drives an Animator on a scene object when the flow input fires, either by writing a named
 * parameter or by firing a named trigger. Per-instance settings, the parameter name and the mode,
 * live in a small JSON object. New nodes start from defaults, loaded nodes read the string from
 * the file's string table, and both go through SetExtraData. RunAction looks up the object and its
 * Animator; in SetValue mode it picks the setter from the declared type of whatever output feeds
 * input 2. Every return path in RunAction ends by running the flow output.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using UnityEngine;

using Newtonsoft.Json;
using GarreDex.Core.Components;

namespace GarreDex.Nodes
{
    public class AnimationNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "e2b1c7a1-9f4d-4e2a-8c2b-7e2b1a7c2f4a"; }
        public static string NODE_CLASS_NAME { get => "NPC Animation"; }
        public override Guid NodeClassGuid { get => Guid.Parse(NODE_GUID); }
        public override string NodeClassName { get => NODE_CLASS_NAME; }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        static AnimationNode()
        {
            List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();
            inputTypes.Add(NodeFactory.VarType.Flow);
            inputTypes.Add(NodeFactory.VarType.GameObject); // target object
            inputTypes.Add(NodeFactory.VarType.Bool); // data value

            m_InputTypes = inputTypes;

            List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();
            outputTypes.Add(NodeFactory.VarType.Flow);

            m_OutputTypes = outputTypes;
        }

        /// <summary>
        /// Stored in the JSON. SetValue is the first member, so a fresh ExtraData, or one whose
        /// JSON omits Mode, defaults to it.
        /// </summary>
        private enum ActionMode
        {
            SetValue,
            Trigger
        }

        private ExtraData m_ExtraData;

        private class ExtraData
        {
            /// <summary>
            /// Starts empty rather than null when the JSON omits it.
            /// </summary>
            public string ParameterName { get; set; } = "";
            public ActionMode Mode { get; set; }
        }

        public AnimationNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            SetExtraData(null);
        }

        public AnimationNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // The file stores extra data as an index into its shared string list rather than
            // inline.
            var extraData = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            SetExtraData(extraData);
        }

        // Make the connectors
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            Inputs[0].RunAction = RunAction;
            var valueInput = Inputs[2];
            // Widens input 2 beyond the Bool declared in the static constructor, so Int and Float
            // outputs can connect too. RunAction then branches on the type of the output actually
            // connected.
            valueInput.CompatibleTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Int,
                NodeFactory.VarType.Float,
                NodeFactory.VarType.Bool
            };
        }

        private void RunAction()
        {
            // The value input has to be connected only in SetValue mode; Trigger mode never reads it.
            var gObj = ObjectManager.Instance.GetObjectIdentifierData(Inputs[1].GetGameObjectId())?.gameObject;
            if (gObj == null || (m_ExtraData.Mode == ActionMode.SetValue && !Inputs[2].HasValidConnection()))
            {
                Debug.LogError("AnimationNode: all inputs must be connected");
                RunFlowOutput(Outputs[0]);
                return;
            }


            var animator = gObj.GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogError("AnimationNode: Animator component is missing.");
                RunFlowOutput(Outputs[0]);
                return;
            }

            switch (m_ExtraData.Mode)
            {
                case ActionMode.SetValue:
                    // The connected output's type, not input 2's declared Bool, chooses the
                    // setter. For example, an Int output leads to SetInteger with GetInt, and a
                    // Float output leads to SetFloat.
                    var valueInputOutput = NodeTree.FindOutput(Inputs[2].OutputReference);
                    if (valueInputOutput == null)
                    {
                        Debug.LogError("AnimationNode: To set a value, you need to connect a value to the corresponding input.");
                        RunFlowOutput(Outputs[0]);
                        return;
                    }
                    switch (valueInputOutput.Type)
                    {
                        case NodeFactory.VarType.Float:
                            animator.SetFloat(m_ExtraData.ParameterName, Inputs[2].GetFloat());
                            break;
                        case NodeFactory.VarType.Bool:
                            animator.SetBool(m_ExtraData.ParameterName, Inputs[2].GetBool());
                            break;
                        case NodeFactory.VarType.Int:
                            animator.SetInteger(m_ExtraData.ParameterName, Inputs[2].GetInt());
                            break;
                        // Any other source type is logged and skipped, and the flow still
                        // continues below.
                        default:
                            Debug.LogError("AnimationNode: Unsupported variable type (" + valueInputOutput.Type.ToString() + ") for SetValue. Use Boolean, Float or Int");
                            break;
                    }
                    break;
                case ActionMode.Trigger:
                    animator.SetTrigger(m_ExtraData.ParameterName);
                    break;
            }

            RunFlowOutput(Outputs[0]);
        }

        public override void SetExtraData(string extraData)
        {
            if (!string.IsNullOrEmpty(extraData))
            {
                // Example: {"ParameterName":"Jump","Mode":1} gives Trigger mode, because Json.NET
                // reads a plain number as the enum's underlying value.
                m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraData);
            }
            else
            {
                m_ExtraData = new ExtraData();
            }
        }

        /// <summary>
        /// A list of clip pairs that can be searched by the name of the key clip. The getter
        /// returns the value paired with the first matching key, or null when none matches, because
        /// Find then yields a default pair. The setter replaces only the first match and does
        /// nothing when no key has that name, so it never grows the list.
        /// </summary>
        public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
        {
            public AnimationClipOverrides(int capacity) : base(capacity) { }

            public AnimationClip this[string name]
            {
                get { return this.Find(x => x.Key.name.Equals(name)).Value; }
                set
                {
                    int index = this.FindIndex(x => x.Key.name.Equals(name));
                    if (index != -1)
                        this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
                }
            }
        }
    }
}
