/*
 * Provides a Vector3 output on top of StringOutput, keeping a stored vector beside the inherited
 * text field. Reads go through a swappable getter: a node-supplied function, or one that follows a
 * linked input before falling back to the stored vector. Writes update the stored vector and
 * mirror it into the text field. ParseValue turns text of the form (x, y, z) back into the stored
 * vector, and the constructor seeds that vector from whichever getter it installs.
 */
namespace GarreDex.Nodes.IO
{
    using System;
    using System.Globalization;

    using UnityEngine;

    public class Vector3Output : StringOutput
    {
        Vector3 m_Vector3Value;

        Func<Vector3> GetVector3Value;

        public Vector3 Vector3Value
        {
            get
            {
                return GetVector3Value();
            }
            set
            {
                // The mirrored text uses Vector3.ToString, the bracketed, comma-separated form
                // ParseValue strips and splits.
                m_Vector3Value = value;
                if (m_TextField is not null)
                {
                    m_TextField.value = m_Vector3Value.ToString();
                }
            }
        }

        private Vector3 InternalGetVector3Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                InputBase linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                    return linkedInput.GetVector3();
            }

            return m_Vector3Value;
        }

        public Vector3Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Vector3> getValue = null,
            bool canEdit = false, string displayName = "Vector 3")
            : base(nodeTree, ownerGuid, outputGuid, null, canEdit, displayName)
        {
            if (getValue is not null)
                GetVector3Value = getValue;
            else
                GetVector3Value = InternalGetVector3Value;
            // Reads the getter once during construction. With the internal getter the linked
            // reference is still unset, so this keeps the zero vector; with a supplied function,
            // its current result becomes the stored vector.
            m_Vector3Value = GetVector3Value();
            Type = NodeFactory.VarType.Vector3;
        }

        public void SetGetValueFunc(Func<Vector3> getValue = null)
        {
            if (getValue is not null)
                GetVector3Value = getValue;
            else
                GetVector3Value = InternalGetVector3Value;
        }

        /// <summary>
        /// Parses the text from the textfield, if its a Vector3 it assigns a new Vector3
        /// if not it returns false.
        /// </summary>
        private bool ParseValue(string valueString)
        {
            // Only outer brackets are trimmed, and the stripped text is read back through
            // StringValue for splitting. "(1, 2.5, -3)" yields three parts that the loop below
            // trims to "1", "2.5" and "-3".
            StringValue = valueString.Trim('(', ')');
            string[] splitString = StringValue.Split(',');

            if (splitString.Length != 3)//valueString is not Vector3
                return false;

            //trim the array to ensure no errors trying to parse values.
            for (int i = 0; i < splitString.Length; i++)
                splitString[i] = splitString[i].Trim(' ');
            var currentCulture = CultureInfo.CurrentCulture;
            // Invariant culture fixes '.' as the decimal separator; each failure path restores the
            // previous culture before returning.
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
            success = float.TryParse(splitString[2], out float z);
            if (!success)
            {
                CultureInfo.CurrentCulture = currentCulture;
                return false;
            }
            CultureInfo.CurrentCulture = currentCulture;
            m_Vector3Value = new Vector3(x, y, z);

            return true; // if got through squiggly hell, then it's valid.
        }
    }
}
