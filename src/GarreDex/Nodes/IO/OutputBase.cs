/*
 * Holds the state shared by every node output: its identity GUIDs, its declared VarType, the
 * owning NodeTree, the GUID of the input it connects to, and the UI elements drawn for its
 * connector. Subclasses add typed value getters on top of this. HasValidConnection checks the
 * stored input reference against the tree, so a reference to an input the tree no longer finds
 * counts as unconnected.
 */
namespace GarreDex.Nodes.IO
{
    using System;

    using UnityEngine.UIElements;

    public class OutputBase
    {
        public const string CLASS_OUTPUTCONNECTOR = "outputconnector";
        public const string CLASS_OUTPUTCONNECTOR_LABEL = "outputconnector_label";
        public const string CLASS_OUTPUTCONNECTOR_SYMBOL = "outputconnector_symbol";

        protected string m_DisplayName;

        protected NodeTree m_NodeTree = null;

        /// <summary>
        /// Backing field for InputReference, kept private so every change goes through the setter
        /// that raises OnInputRefChanged.
        /// </summary>
        Guid m_InputReference;

        public Guid OutputGuid
        {
            get; protected set;
        }

        public Guid OwnerGuid
        {
            get; protected set;
        }

        public Action<Guid> OnInputRefChanged
        {
            get; set;
        }

        public Guid InputReference
        {
            get { return m_InputReference; }
            // Assigning the same GUID again is ignored, so listeners are notified only when the
            // reference really changes.
            set
            {
                if (value != m_InputReference)
                {
                    m_InputReference = value;
                    OnInputRefChanged?.Invoke(value);
                }
            }
        }

        // Used to tell variable outputs which output they are connected to.
        // Setting this value will let the output, when linked to something, 
        // pull the value from the linked node rather than its own UI element.
        public Guid LinkedInputReference
        {
            get; set;
        }

        public NodeFactory.VarType Type
        {
            get; protected set;
        }

        public NodeTree NodeTree
        {
            get { return m_NodeTree; }
        }

        public VisualElement ConnectorSymbol
        {
            get; set;
        }

        public VisualElement OutputConnectorBox
        {
            get; set;
        }

        public virtual string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }

        public OutputBase(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName, NodeFactory.VarType varType, string symbolClass = "connector_symbol_filled_circle")
        {
            OwnerGuid = ownerGuid;
            OutputGuid = outputGuid;
            // No handler can be attached yet during construction, so this initial reset raises no
            // callback.
            InputReference = NodeTree.INVALID_GUID;
            Type = varType;
            LinkedInputReference = NodeTree.INVALID_GUID;
            m_NodeTree = nodeTree;
            m_DisplayName = displayName;
        }

        /// <summary>
        /// Returns false when no input GUID is stored or when the tree lookup for that GUID returns
        /// null.
        /// </summary>
        public bool HasValidConnection()
        {
            if (InputReference == NodeTree.INVALID_GUID)
                return false;

            InputBase iNP = m_NodeTree.FindInput(InputReference);

            if (iNP is not null)
                return true;
            else
                return false;
        }
    }
}
