/*
 * Provides a string-valued output whose value comes from a swappable getter. The getter is either
 * a function supplied by the owning node or an internal one that follows a linked input and
 * otherwise returns the last value assigned. The vector and task description outputs derive from
 * it and reuse its text field, colors and linked-input pattern for their own types.
 */
namespace GarreDex.Nodes.IO
{
    using System;

    using UnityEngine;
    using UnityEngine.UIElements;

    public class StringOutput : OutputBase
    {
        private const string CLASS_OUTPUTCONNECTOR_TEXT = "outputconnector-text-field";

        protected TextField m_TextField;
        string m_StringValue;
        private System.Func<string> GetStringValue;
        protected StyleColor m_TextDefaultColor;
        protected VisualElement m_TextBackground;
        protected bool m_CanEditValue;

        /// <summary>
        /// The getter and setter are not symmetric: a value written here is returned only while the
        /// internal getter is installed and no linked input has a valid connection.
        /// </summary>
        public string StringValue
        {
            get
            {
                return GetStringValue();
            }
            set
            {
                m_StringValue = value;
            }
        }

        protected StyleColor TextWarningColor
        {
            get { return new StyleColor(new Color(0.98046875f, 0.6875f, 0.6875f)); }
        }

        public virtual TextField TextField
        {
            get { return m_TextField; }
        }

        public StringOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, System.Func<string> getValue,
            bool canEditValue = false, string displayName = "Text")
            : base(nodeTree, ownerGuid, outputGuid, displayName, NodeFactory.VarType.String, "connector_symbol_filled_circle")
        {
            if (getValue is not null)
                GetStringValue = getValue;
            else
                GetStringValue = InternalGetStringValue;
            m_CanEditValue = canEditValue;
        }

        // this function allows the setting of variable outputs from
        // linked outputs.
        public void SetGetValueFunc(System.Func<string> getValue = null)
        {
            if (getValue is not null)
                GetStringValue = getValue;
            else
                GetStringValue = InternalGetStringValue;
        }

        /// <summary>
        /// Looks the linked input up in the tree on every read, so a link made or removed later
        /// takes effect without installing a new getter.
        /// </summary>
        private string InternalGetStringValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                InputBase linkedInput = NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                    return linkedInput.GetString();
            }

            return m_StringValue;
        }
    }
}
