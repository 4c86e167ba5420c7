/*
 * Reads a typed value from any output without the caller knowing its concrete class. Each getter
 * tests the output against the classes that can supply that type, in order, and falls back to
 * DefaultReturn when none match. A mismatched or null output therefore yields zero, false or an
 * empty string instead of an exception. JsonOutput is accepted by every getter because it answers
 * any requested type.
 */
namespace GarreDex.Nodes.IO
{
    using UnityEngine;

    using static NodeFactory;

    public static class OutputUtility
    {
        public static float GetFloat(OutputBase output)
        {
            if (output is FloatOutput floatOutput)
                return floatOutput.FloatValue;
            // An IntOutput also satisfies a float request; its int widens to float, so 7 becomes
            // 7f.
            if (output is IntOutput intOutput)
                return intOutput.IntValue;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.FloatValue;
            else
                return (float)OutputUtility.DefaultReturn(VarType.Float);
        }

        public static string GetString(OutputBase output)
        {
            // Vector2Output, Vector3Output, Vector4Output and TaskDescriptionOutput derive from
            // StringOutput, so they match here too and give their StringValue.
            if (output is StringOutput stringOutput)
                return stringOutput.StringValue;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.StringValue;
            else
                return (string)OutputUtility.DefaultReturn(VarType.String);
        }

        public static bool GetBool(OutputBase output)
        {
            if (output is BoolOutput boolOutput)
                return boolOutput.BoolValue;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.BoolValue;
            else
                return (bool)OutputUtility.DefaultReturn(VarType.Bool);
        }

        /// <summary>
        /// Only IntOutput and JsonOutput qualify here; a FloatOutput is not narrowed to int and
        /// gets the default 0.
        /// </summary>
        public static int GetInt(OutputBase output)
        {
            if (output is IntOutput intOutput)
                return intOutput.IntValue;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.IntValue;
            else
                return (int)OutputUtility.DefaultReturn(VarType.Int);
        }

        public static Vector2 GetVector2(OutputBase output)
        {
            if (output is Vector2Output vector2Output)
                return vector2Output.Vector2Value;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.Vector2Value;
            else 
                return (Vector2)OutputUtility.DefaultReturn(VarType.Vector2);
        }

        public static Vector3 GetVector3(OutputBase output)
        {
            if (output is Vector3Output vector3Output)
                return vector3Output.Vector3Value;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.Vector3Value;
            else
                return (Vector3)OutputUtility.DefaultReturn(VarType.Vector3);
        }

        public static Vector4 GetVector4(OutputBase output)
        {
            if (output is Vector4Output vector4Output)
                return vector4Output.Vector4Value;
            if (output is JsonOutput jsonOutput)
                return jsonOutput.Vector4Value;
            else
                return (Vector4)OutputUtility.DefaultReturn(VarType.Vector4);
        }

        /// <summary>
        /// Returns a boxed default that callers unbox with a direct cast, so each case boxes the
        /// exact type: 0f for Float rather than 0, because unboxing a boxed int as float throws.
        /// Unlisted types, such as JsonValue, get an empty string, which only a string cast
        /// accepts.
        /// </summary>
        public static object DefaultReturn(VarType varType)
        {
            object returnValue;
            switch (varType)
            {
                case VarType.String:
                    returnValue = "";
                    break;
                case VarType.Bool:
                    returnValue = false;
                    break;
                case VarType.Float:
                    returnValue = 0f;
                    break;
                case VarType.Int:
                    returnValue = 0;
                    break;
                case VarType.Vector2:
                    returnValue = Vector2.zero;
                    break;
                case VarType.Vector3:
                    returnValue = Vector3.zero;
                    break;
                case VarType.Vector4:
                    returnValue = Vector4.zero;
                    break;
                default:
                    returnValue = "";
                    break;
            }

            return returnValue;
        }
    }
}
