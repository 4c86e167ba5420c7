/*
 * Exposes one output whose value is produced on demand by a single function that is told which
 * type the caller wants. Each typed property passes its own VarType to that function and unboxes
 * the returned object to that type. Until SetGetValueFunction supplies the function, every
 * property returns the matching default from OutputUtility.DefaultReturn. OutputUtility routes
 * each of its typed getters here whenever an output is a JsonOutput, so one connection can feed
 * string, bool, number or vector inputs.
 */
namespace GarreDex.Nodes.IO
{
    using System;

    using static NodeFactory;

    public class JsonOutput : OutputBase
    {
        /// <summary>
        /// Callback that receives the requested VarType and must return a boxed value of exactly
        /// that type, because each property unboxes with a direct cast; for example, returning a
        /// boxed int for VarType.Float throws InvalidCastException.
        /// </summary>
        Func<VarType, object> m_GetValue = null;

        public JsonOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName = "Value") :
            base(nodeTree, ownerGuid, outputGuid, displayName, VarType.JsonValue, "connector_symbol_filled_circle")
        {
            m_DisplayName = displayName;
        }

        /// <summary>
        /// Replaces the callback; passing null sends every property back to the defaults.
        /// </summary>
        public void SetGetValueFunction(Func<VarType, object> getValue)
        {
            m_GetValue = getValue;
        }

        public string StringValue
        {
            get
            {
                if (m_GetValue == null)
                    return (string)OutputUtility.DefaultReturn(VarType.String);
                return (string)m_GetValue(VarType.String);
            }
        }

        public bool BoolValue
        {
            get
            {
                if (m_GetValue == null)
                    return (bool)OutputUtility.DefaultReturn(VarType.Bool);
                return (bool)m_GetValue(VarType.Bool);
            }
        }

        public float FloatValue
        {
            get
            {
                if (m_GetValue == null)
                    return (float)OutputUtility.DefaultReturn(VarType.Float);
                return (float)m_GetValue(VarType.Float);
            }
        }

        public int IntValue
        {
            get
            {
                if (m_GetValue == null)
                    return (int)OutputUtility.DefaultReturn(VarType.Int);
                return (int)m_GetValue(VarType.Int);
            }
        }

        public UnityEngine.Vector2 Vector2Value
        {
            get
            {
                if (m_GetValue == null)
                    return (UnityEngine.Vector2)OutputUtility.DefaultReturn(VarType.Vector2);
                return (UnityEngine.Vector2)m_GetValue(VarType.Vector2);
            }
        }

        public UnityEngine.Vector3 Vector3Value
        {
            get
            {
                if (m_GetValue == null)
                    return (UnityEngine.Vector3)OutputUtility.DefaultReturn(VarType.Vector3);
                return (UnityEngine.Vector3)m_GetValue(VarType.Vector3);
            }
        }

        public UnityEngine.Vector4 Vector4Value
        {
            get
            {
                if (m_GetValue == null)
                    return (UnityEngine.Vector4)OutputUtility.DefaultReturn(VarType.Vector4);
                return (UnityEngine.Vector4)m_GetValue(VarType.Vector4);
            }
        }
    }
}
