using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Plugins;
using GarreDex.Nodes.IO;
using GarreDex.Core.UI;

namespace GarreDex.Nodes
{
    /// <summary>
    /// Holds the nodes, comments and shared variables of one graph, plus id lookups for every input
    /// and output.
    /// </summary>
    public class NodeTree
    {
        /// <summary>
        /// The all-zero Guid marks an unconnected socket or missing reference throughout the nodes.
        /// </summary>
        public static Guid INVALID_GUID = new Guid("00000000-0000-0000-0000-000000000000");
        public const string INVALID_GUID_STRING = "00000000-0000-0000-0000-000000000000";

        private List<Comment> m_Comments = new List<Comment>();
        public List<Comment> Comments { get => m_Comments; }

        private IReferenceProvider m_ReferenceProvider = null;
        public IReferenceProvider ReferenceProvider { get => m_ReferenceProvider; }

        private Dictionary<Guid, NodeBase> m_NodeList = new Dictionary<Guid, NodeBase>();
        public Dictionary<Guid, NodeBase> NodeList { get => m_NodeList; }

        private Dictionary<Guid, InputBase> m_Inputs = new Dictionary<Guid, InputBase>();
        public Dictionary<Guid, InputBase> Inputs { get => m_Inputs; }

        private Dictionary<Guid, OutputBase> m_Outputs = new Dictionary<Guid, OutputBase>();
        public Dictionary<Guid, OutputBase> Outputs { get => m_Outputs; }

        private NodeFactory m_NodeFactory = null;
        public NodeFactory NodeFactory { get => m_NodeFactory; }
        /// <summary>
        /// Store all variables such as bool, int, float, gameobject...
        /// </summary>
        private Dictionary<Guid, VariableEntry> m_GlobalVariables = new Dictionary<Guid, VariableEntry>();
        public Dictionary<Guid, VariableEntry> GlobalVariables { get => m_GlobalVariables; }

        /// <summary>
        /// A shared variable whose type is fixed by the first value it is given.
        /// </summary>
        public class VariableEntry
        {
            /// <summary>
            /// Delegate that is called when the entry's value change.
            /// </summary>
            public Action<VariableEntry> onValueChanged;

            /// <summary>
            /// Value's type.
            /// </summary>
            public Type varType;

            /// <summary>
            /// The variable's stored value.
            /// </summary>
            private object value;

            /// <summary>
            /// Constructor of the class.
            /// </summary>
            /// <param name="initialValue">Initial object data stored on this entry.</param>
            public VariableEntry(object initialValue)
            {
                // initialValue must not be null, because GetType on null throws.
                this.varType = initialValue.GetType();
                this.value = initialValue;
            }

            /// <summary>
            /// Returns a value. If the <c>T</c> type is different than the stored type, it'll return the <c>defaultValue</c> object instead.
            /// </summary>
            /// <typeparam name="T">Type of the object the user wants to return.</typeparam>
            /// <param name="defaultValue">Value that the function will return on error.</param>
            /// <returns>Stored value.</returns>
            public T GetValueOrDefault<T>(T defaultValue)
            {
                // The match is exact: a stored int is not returned when T is long or object, and
                // defaultValue comes back instead.
                if (typeof(T) != this.varType)
                    return defaultValue;
                else
                    return (T)(this.value);
            }

            /// <summary>
            /// Sets the value to a new one. If <c>T</c> is different from the stored type, the value is not updated.
            /// Additionally, <c>onValueChanged</c> is only called when the old and new value are different an the <c>T</c> type matches the old stored type.
            /// </summary>
            /// <typeparam name="T">Type of the object the user wants to set.</typeparam>
            /// <param name="newValue">New value the user wants to set.</param>
            public void SetValue<T>(T newValue)
            {
                if (typeof(T) != this.varType)
                    return;

                // The new value is different from the stored one.
                if (!Equals(this.value, newValue))
                {
                    this.value = newValue;
                    this.onValueChanged?.Invoke(this);
                }
            }
        }

        public LogicRunner LogicRunner { get; set; }

        public NodeTree(IReferenceProvider refProvider, NodeFactory nodeFactory)
        {
            this.m_ReferenceProvider = refProvider;
            this.m_NodeFactory = nodeFactory;
        }

        /// <summary>
        /// Rebuilds the id lookups from scratch; run it after adding nodes or loading, or FindInput
        /// and FindOutput miss the new sockets.
        /// </summary>
        public void CompileIO()
        {
            m_Inputs.Clear();
            m_Outputs.Clear();

            foreach (KeyValuePair<Guid, NodeBase> pair in m_NodeList)
            {
                pair.Value.CompileIO(m_Inputs, m_Outputs);
            }
        }

        public Guid CurrentGroupGuid
        {
            get;
            set;
        }

        public static Color VarTypeColor(NodeFactory.VarType type)
        {
            // Flow and any type without a case stay white.
            Color c = Color.white;

            switch (type)
            {
                // Colours come from style classes through UIStyleColorProvider, so a missing class
                // gives whatever that provider returns.
                case NodeFactory.VarType.String:       c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--string-color"); break;
                case NodeFactory.VarType.Bool:         c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--bool-color"); break;
                case NodeFactory.VarType.Vector2:      c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--vector2-color"); break;
                case NodeFactory.VarType.Vector3:      c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--vector3-color"); break;
                case NodeFactory.VarType.Vector4:      c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--vector4-color"); break;
                case NodeFactory.VarType.Color:        c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--color-color"); break;
                case NodeFactory.VarType.Float:        c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--float-color"); break;
                case NodeFactory.VarType.Int:          c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--int-color"); break;
                case NodeFactory.VarType.GameObject:   c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--object-color"); break;
                case NodeFactory.VarType.Model:        c = Color.cyan;  break;
                case NodeFactory.VarType.Image2D:
                case NodeFactory.VarType.Image360:     c = Color.black; break;
                case NodeFactory.VarType.JsonValue:    c = UIStyleColorProvider.Instance.GetColorFromStyleClass("--json-color"); break;
                case NodeFactory.VarType.TaskDescription: c = Color.gray; break;
                case NodeFactory.VarType.Flow:
                    break;
                default:
                    break;
            }

            return c;
        }

        public InputBase FindInput(Guid inputId)
        {
            if (m_Inputs.TryGetValue(inputId, out InputBase output))
                return output;

            return null;
        }

        public OutputBase FindOutput(Guid outputGuid)
        {
            if (m_Outputs.TryGetValue(outputGuid, out OutputBase output))
                return output;

            return null;
        }

        public NodeBase FindNode(Guid nodeGuid)
        {
            if (m_NodeList.TryGetValue(nodeGuid, out NodeBase node))
                return node;

            return null;
        }

        public void AddNode(NodeBase node)
        {
            if (node != null)
                m_NodeList.Add(node.NodeInstanceGuid, node);
        }

        public void AddComment(Comment comment)
        {
            if (comment != null)
                m_Comments.Add(comment);
        }

        /// <summary>
        /// Follows flow connections from output to see whether they lead back to the node
        /// firstNodeGuid.
        /// </summary>
        public bool IsConnectionLooping(Guid firstNodeGuid, OutputBase output)
        {
            // Value outputs and unconnected outputs never form a loop.
            if (output.InputReference == NodeTree.INVALID_GUID || output.Type != NodeFactory.VarType.Flow)
                return false;

            InputBase input = this.FindInput(output.InputReference);

            foreach(OutputBase recOutput in this.FindNode(input.OwnerGuid).Outputs)
            {
                if(recOutput.OwnerGuid == firstNodeGuid)
                    return true;
                else if(this.IsConnectionLooping(firstNodeGuid, recOutput))
                    return true;
            }

            return false;
        }
    } // NodeTree class.
} // GarreDex.Nodes namespace.
