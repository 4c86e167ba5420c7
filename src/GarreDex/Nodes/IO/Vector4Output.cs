/*
 * Provides a Vector4 output on top of StringOutput, keeping a stored vector beside the inherited
 * text field. Reads go through a swappable getter: a node-supplied function, or one that follows a
 * linked input before falling back to the stored vector. Writes update the stored vector and
 * mirror it into the text field when one exists. ParseValue turns text of the form (x, y, z, w)
 * back into the stored vector, and the constructor seeds that vector from whichever getter it
 * installs.
 */
namespace GarreDex.Nodes.IO
{
    using System;
    using System.Globalization;

    using UnityEngine;

    public class Vector4Output : StringOutput
    {
        /// <summary>
        /// Stored vector returned by the internal getter when no linked input supplies one; a
        /// supplied getter function does not read it.
        /// </summary>
        Vector4 m_Vector4Value;

        Func<Vector4> GetVector4Value;

        public Vector4 Vector4Value
        {
            get
            {
                return GetVector4Value();
            }
            set
            {
                m_Vector4Value = value;
                if (m_TextField is not null)
                {
                    // The mirrored text uses Vector4.ToString, the bracketed, comma-separated form
                    // ParseValue strips and splits.
                    m_TextField.value = m_Vector4Value.ToString();
                }
            }
        }

        private Vector4 InternalGetVector4Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                InputBase linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                    return linkedInput.GetVector4();
            }

            return m_Vector4Value;
        }

        public Vector4Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Vector4> getValue = null,
            bool canEdit = false, string displayName = "Vector 4")
            : base(nodeTree, ownerGuid, outputGuid, null, canEdit, displayName)
        {
            if (getValue is not null)
                GetVector4Value = getValue;
            else
                GetVector4Value = InternalGetVector4Value;
            // Reads the getter once during construction. With the internal getter the linked
            // reference is still unset, so the zero vector is kept; with a supplied function, its
            // current result is stored.
            m_Vector4Value = GetVector4Value();
            Type = NodeFactory.VarType.Vector4;
        }

        /// <summary>
        /// Null reinstates the internal getter, which resumes following LinkedInputReference.
        /// </summary>
        public void SetGetValueFunc(Func<Vector4> getValue = null)
        {
            if (getValue is not null)
                GetVector4Value = getValue;
            else
                GetVector4Value = InternalGetVector4Value;
        }

        /// <summary>
        /// Parses the text from the textfield, if its a Vector4 it assigns a new Vector4
        /// if not it returns false.
        /// </summary>
        private bool ParseValue(string valueString)
        {
            // Only outer brackets are trimmed, and the stripped text is read back through
            // StringValue for splitting. "(0, 0.5, 1, 1)" yields four parts that the loop below
            // trims to "0", "0.5", "1" and "1".
            StringValue = valueString.Trim('(', ')');
            string[] splitString = StringValue.Split(',');

            if (splitString.Length != 4)//valueString is not Vector4
                return false;

            //trim the array to ensure no errors trying to parse values.
            for (int i = 0; i < splitString.Length; i++)
                splitString[i] = splitString[i].Trim(' ');
            var currentCulture = CultureInfo.CurrentCulture;
            // Invariant culture fixes '.' as the decimal separator; each failure path restores the
            // previous culture before returning false.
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
            success = float.TryParse(splitString[3], out float w);
            if (!success)
            {
                CultureInfo.CurrentCulture = currentCulture;
                return false;
            }
            CultureInfo.CurrentCulture = currentCulture;

            m_Vector4Value = new Vector4(x, y, z, w);

            return true; // if got through squiggly hell, then it's valid.
        }
    }
}
