/*
 * Provides a Vector2 output on top of StringOutput, keeping a stored vector beside the inherited
 * text field. Reads go through a swappable getter: a node-supplied function, or one that follows a
 * linked input before falling back to the stored vector. Writes update the stored vector and
 * mirror it into the text field. ParseValue turns text of the form (x, y) back into the stored
 * vector.
 */
namespace GarreDex.Nodes.IO
{
    using System;
    using System.Globalization;

    using UnityEngine;

    public class Vector2Output : StringOutput
    {
        Vector2 m_Vector2Value;

        Func<Vector2> GetVector2Value;

        public Vector2 Vector2Value
        {
            get
            {
                return GetVector2Value();
            }
            // Writing mirrors Vector2.ToString into the field when one exists, which is the
            // bracketed, comma-separated form ParseValue strips and splits.
            set
            {
                m_Vector2Value = value;
                if (m_TextField is not null)
                {
                    m_TextField.value = m_Vector2Value.ToString();
                }
            }
        }

        private Vector2 InternalGetVector2Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                InputBase linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                    return linkedInput.GetVector2();
            }

            return m_Vector2Value;
        }

        public Vector2Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Vector2> getValue,
            bool canEdit = false, string displayName = "Vector 2")
            : base(nodeTree, ownerGuid, outputGuid, null, canEdit, displayName)
        {
            if (getValue is not null)
                GetVector2Value = getValue;
            else
                GetVector2Value = InternalGetVector2Value;
            Type = NodeFactory.VarType.Vector2;
        }

        public void SetGetValueFunc(Func<Vector2> getValue = null)
        {
            if (getValue is not null)
                GetVector2Value = getValue;
            else
                GetVector2Value = InternalGetVector2Value;
         }

        /// <summary>
        /// Parses the text from the textfield, if its a Vector2 it assigns a new Vector2
        /// if not it returns false.
        /// </summary>
        private bool ParseValue(string valueString)
        {
            // Trim removes only leading and trailing brackets; the stripped text is stored through
            // StringValue and read back for splitting. For "(1.5, 2)" this gives "1.5" and " 2",
            // which are trimmed below and parsed to x = 1.5 and y = 2.
            StringValue = valueString.Trim('(', ')');
            string[] splitString = StringValue.Split(',');

            if (splitString.Length != 2)//valueString is not Vector2
                return false;

            //trim the array to ensure no errors trying to parse values.
            for (int i = 0; i < splitString.Length; i++)
                splitString[i] = splitString[i].Trim(' ');

            var currentCulture = CultureInfo.CurrentCulture;
            // Parsing runs under the invariant culture so that '.' is always the decimal
            // separator; every exit below restores the previous culture first.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            bool success = float.TryParse(splitString[0], out float x);
            if (!success)
            {
                CultureInfo.CurrentCulture = currentCulture;
                return false;
            }
            success = float.TryParse(splitString[1], out float y);
            if (!success)
            {
                CultureInfo.CurrentCulture = currentCulture;
                return false;
            }
            CultureInfo.CurrentCulture = currentCulture;

            m_Vector2Value = new Vector2(x, y);

            m_TextBackground.style.backgroundColor = m_TextDefaultColor;

            return true; // if got through squiggly hell, then it's valid.
        }
    }
}
