/*
 * Defines typed output connectors and the input connector that reads them in a node graph. Each
 * typed output returns its value through a delegate that can be swapped. That delegate is either a
 * caller-supplied getter or an internal one, which prefers a connected linked input and otherwise
 * returns a locally stored value. InputBase holds the GUID of one output and looks that output up
 * through the NodeTree on every read. It converts the output's type into the requested one and
 * falls back to a default when it is unconnected or cannot convert. Links are made through
 * TryConnectTo, which writes references on both ends, and ResetOutput clears both ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using GarreDex.Core.Components;
using GarreDex.Nodes.IO;
using Debug = UnityEngine.Debug;

namespace GarreDex.Nodes.IO
{
    /// <summary>
    /// A Boolean output whose reads go through GetBoolValue. The base receives the fixed name
    /// "Boolean", and the constructor then overwrites m_DisplayName with its own displayName
    /// argument.
    /// </summary>
    public class BoolOutput : OutputBase
    {
        public const string CLASS_OUTPUTCONNECTOR_ENUM = "outputconnector_enum";

        private DropdownField m_Enum;

        private bool m_CanEditValue;
        private bool m_BoolValue;

        private List<string> m_Labels;

        /// <summary>
        /// This delegate is never null: the constructor and the setter fall back to the internal
        /// getter when given null.
        /// </summary>
        private Func<bool> GetBoolValue;

        /// <summary>
        /// Reading goes through GetBoolValue, so after BoolValue = true a read can still return
        /// false when a custom getter or a connected linked input supplies the value.
        /// </summary>
        public bool BoolValue
        {
            get => GetBoolValue();
            set
            {
                // The setter only changes the local value; it has no effect while a custom getter
                // is set or while a linked input is connected.
                m_BoolValue = value;
            }
        }

        bool InternalGetBoolValue()
        {
            // A linked input that has a live connection overrides the locally set value; with no
            // link or a broken one the local value is returned.
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                // LinkedInputReference must name an input that exists in the tree, because the
                // lookup result is used directly.
                var input = m_NodeTree.FindInput(LinkedInputReference);
                if(input.HasValidConnection())
                {
                    return input.GetBool();
                }
            }

            return m_BoolValue;
        }
        /// <summary>
        /// A call with displayName "Ready" leaves m_DisplayName as "Ready", even though the base
        /// was given "Boolean". The edit flag is only stored here.
        /// </summary>
        public BoolOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<bool> getValue, bool candEditValue = false, string displayName = "Boolean")
            : base(nodeTree, ownerGuid, outputGuid, "Boolean", NodeFactory.VarType.Bool, "connector_symbol_filled_circle")
        {
            m_Labels = new List<string> { "False", "True" };

            if (getValue != null)
                GetBoolValue = getValue;
            else
                GetBoolValue = InternalGetBoolValue;

            m_CanEditValue = candEditValue;
            m_DisplayName = displayName;
        }

        /// <summary>
        /// Calling this with no argument restores the internal getter and drops an earlier custom
        /// one. From then on, reads return the value last stored by the setter, unless a linked
        /// input is connected.
        /// </summary>
        public void SetGetValueFunc(Func<bool> getValue = null)
        {
            if (getValue != null)
                GetBoolValue = getValue;
            else
                GetBoolValue = InternalGetBoolValue;
        }
    }

    /// <summary>
    /// Unlike the Boolean, number and object outputs, the internal colour getter does not consult a
    /// linked input. It returns only the stored colour.
    /// </summary>
    public class ColorOutput : OutputBase
    {
        public enum BoolEnum
        {
            False,
            True
        }

        public const string CLASS_OUTPUTCONNECTOR_ENUM = "outputconnector_enum";
        
        private Color m_ColorValue;
        private Func<Color> m_GetColorValue;
        private bool m_HasColorField;
        
        /// <summary>
        /// Reads go through m_GetColorValue, while writes only update m_ColorValue. A written
        /// colour therefore shows up only while the internal getter is active.
        /// </summary>
        public Color GetColorValue
        {
            get => m_GetColorValue();
            set
            {
                m_ColorValue = value;
            }
        }
        
        /// <summary>
        /// The display name goes straight to the base here, and the colour-field flag defaults to
        /// true.
        /// </summary>
        public ColorOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName = "Color", Func<Color> getValue = null, bool hasColorField = true)
            : base(nodeTree, ownerGuid, outputGuid, displayName, NodeFactory.VarType.Color, "connector_symbol_filled_circle")
        {
            if (getValue != null)
                m_GetColorValue = getValue;
            else
                m_GetColorValue = InternalGetColorValue;

            m_HasColorField = hasColorField;
        }

        public void SetGetValueFunc(Func<Color> getValue = null)
        {
            if (getValue != null)
                m_GetColorValue = getValue;
            else
                m_GetColorValue = InternalGetColorValue;
        }

        /// <summary>
        /// m_ColorValue starts as default(Color), with all four components zero, until the setter
        /// assigns it.
        /// </summary>
        Color InternalGetColorValue()
        {
            return m_ColorValue;
        }
    }

    /// <summary>
    /// Passes every argument straight to OutputBase and adds no value getter of its own.
    /// </summary>
    public class ExportOutput : OutputBase
    {
        public ExportOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName, NodeFactory.VarType varType, string symbolClass = "connector_symbol_filled_circle") : base(nodeTree, ownerGuid, outputGuid, displayName, varType, symbolClass) { }
    }

    /// <summary>
    /// Float, int and object outputs derive from the string output, so input conversions that test
    /// for StringOutput also match these types; their own Type is set after the base constructor
    /// runs.
    /// </summary>
    public class FloatOutput : StringOutput
    {
        private float m_FloatValue;

        private Func<float> GetFloatValue;

        /// <summary>
        /// As with BoolValue, a value written here is only what reads return when the internal
        /// getter is active and no linked input is connected.
        /// </summary>
        public float FloatValue
        {
            get => GetFloatValue();
            set
            {
                m_FloatValue = value;
            }
        }

        /// <summary>
        /// The linked input's GetFloat does the conversion, so a linked Int 3 reads as 3.0 and a
        /// linked String "2.5" reads as 2.5.
        /// </summary>
        float InternalGetFloatValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var input = m_NodeTree.FindInput(LinkedInputReference);
                if(input.HasValidConnection())
                {
                    return input.GetFloat();
                }
            }

            return m_FloatValue;
        }

        public FloatOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid,  Func<float> getValue = null, bool canEdit = false, string displayName = "Decimal Number")
            : base(nodeTree, ownerGuid, outputGuid, null, canEdit, displayName)
        {
            if (getValue != null)
                GetFloatValue = getValue;
            else
                GetFloatValue = InternalGetFloatValue;

            // Type is overwritten after the base constructor, which set the string type.
            Type = NodeFactory.VarType.Float;
        }

        /// <summary>
        /// Follows the same null fallback as the constructor, so passing nothing switches back to
        /// InternalGetFloatValue.
        /// </summary>
        public void SetGetValueFunc(Func<float> getValue = null)
        {
            if (getValue != null)
                GetFloatValue = getValue;
            else
                GetFloatValue = InternalGetFloatValue;
        }
    }

    /// <summary>
    /// Its value is a Guid identifying an object rather than the object itself. InputBase.GetString
    /// resolves that Guid to a name through ObjectManager.
    /// </summary>
    public class GameObjectOutput : StringOutput
    {
        private Guid m_GameObjectId;

        private Func<Guid> GetGameObject;

        public Guid GameObjectValue
        {
            get => GetGameObject();
            set
            {
                m_GameObjectId = value;
            }
        }

        /// <summary>
        /// The linked input's GetGameObjectId returns INVALID_GUID unless its own source is a
        /// GameObjectOutput. A connected link to any other type therefore yields INVALID_GUID
        /// instead of the stored id.
        /// </summary>
        Guid InternalGetGameObjectValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var input = m_NodeTree.FindInput(LinkedInputReference);
                if(input.HasValidConnection())
                {
                    return input.GetGameObjectId();
                }
            }

            return m_GameObjectId;
        }

        /// <summary>
        /// getValue has no default and must be passed, though null is accepted and selects the
        /// internal getter. Object outputs always pass false for editing.
        /// </summary>
        public GameObjectOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Guid> getValue, string displayName = "Object")
            : base(nodeTree, ownerGuid, outputGuid, null, false, displayName)
        {
            if (getValue != null)
                GetGameObject = getValue;
            else
                GetGameObject = InternalGetGameObjectValue;

            // The type is set after the base constructor so that it replaces the string type the
            // base assigned.
            Type = NodeFactory.VarType.GameObject;
        }

        /// <summary>
        /// Same fallback rule as the constructor.
        /// </summary>
        public void SetGetValueFunc(Func<Guid> getValue = null)
        {
            if (getValue != null)
                GetGameObject = getValue;
            else
                GetGameObject = InternalGetGameObjectValue;
        }
    }

    /// <summary>
    /// An input refers to at most one output by GUID, which every getter looks up again through the
    /// tree. An output that has been removed from the tree therefore reads as unconnected without
    /// the reference being cleared. Each getter switches on the output's type or class to convert
    /// its value.
    /// </summary>
    public class InputBase
    {
        public const string CLASS_INPUTCONNECTOR = "inputconnector";
        public const string CLASS_INPUTCONNECTOR_LABEL = "inputconnector_label";
        public const string CLASS_INPUTCONNECTOR_SYMBOL = "inputconnector_symbol";

        protected NodeTree m_NodeTree;

        /// <summary>
        /// Changed only through OutputReference so that OnOutputRefChanged fires.
        /// </summary>
        Guid m_OutputReference;

        protected string m_DisplayName;

        /// <summary>
        /// Invoked with the new GUID only when the reference actually changes. Assigning the same
        /// GUID again fires nothing, and clearing the reference fires with INVALID_GUID.
        /// </summary>
        public Action<Guid> OnOutputRefChanged { get; set; }
        /// <summary>
        /// May stay null, in which case ExcuteRunAction looks up the owner node each time.
        /// </summary>
        public Action RunAction { get; set; }

        public virtual string DisplayName
        {
            get => m_DisplayName;
            set => m_DisplayName = value;
        }

        public Guid OwnerGuid { get; protected set; }

        public Guid InputGuid { get; protected set; }

        public Guid OutputReference
        {
            get => m_OutputReference;
            set
            {
                if (value != m_OutputReference)
                {
                    m_OutputReference = value;
                    OnOutputRefChanged?.Invoke(value);
                }
            }
        }

        public NodeFactory.VarType Type { get; protected set; }

        /// <summary>
        /// Null unless set. IsCompatible only consults it after the exact-match and JSON rules have
        /// failed.
        /// </summary>
        public virtual List<NodeFactory.VarType> CompatibleTypes { get; set; }

        public InputBase(NodeTree nodeTree, Guid ownerGuid, Guid inputGuid, string displayName, NodeFactory.VarType varType, string symbolClass = "connector_symbol_filled_circle")
        {
            OwnerGuid = ownerGuid;
            InputGuid = inputGuid;
            // Setting through the property raises OnOutputRefChanged only if the value differs,
            // and no handler can be attached yet during construction.
            OutputReference = NodeTree.INVALID_GUID;
            Type = varType;

            m_NodeTree = nodeTree;

            m_DisplayName = displayName;

            // Only flow inputs bind a run action, and only when the owner node already exists in
            // the tree; otherwise ExcuteRunAction looks the owner up on each call.
            if (nodeTree != null && varType == NodeFactory.VarType.Flow)
            {
                var ownerNode = nodeTree.FindNode(ownerGuid);
                if(ownerNode != null)
                {
                    RunAction = ownerNode.Run;
                }
            }
        }

        /// <summary>
        /// Both conditions are needed: the reference must be set, and the output must still be
        /// found in the tree. A reference to a deleted output returns false.
        /// </summary>
        public bool HasValidConnection()
        {
            if (OutputReference == NodeTree.INVALID_GUID)
            {
                return false;
            }
            else
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if(output == null)
                {
                    return false; // no valid connection!
                }
            }

            return true;
        }

        /// <summary>
        /// Examples: Int 5 gives true and Int 0 gives false. String "True" or "true" gives true,
        /// while "yes" fails to parse and gives false. A connected Float 1.0 has no case and gives
        /// false.
        /// </summary>
        public virtual bool GetBool()
        {
            if (!HasValidConnection())
                return (bool) OutputUtility.DefaultReturn(NodeFactory.VarType.Bool);

            var output = m_NodeTree.FindOutput(OutputReference);

            // An int reads as true when it is non-zero; types with no conversion give false rather
            // than failing.
            return output.Type switch
            {
                NodeFactory.VarType.Bool => OutputUtility.GetBool(output),
                NodeFactory.VarType.Int => OutputUtility.GetInt(output) != 0,
                NodeFactory.VarType.JsonValue => ((JsonOutput)output).BoolValue,
                NodeFactory.VarType.String => bool.TryParse(OutputUtility.GetString(output), out bool b) && b,
                _ => false,
            };
        }

        /// <summary>
        /// Unconnected or unconvertible sources give 0. Strings are parsed with the invariant
        /// culture and NumberStyles.Float, so "1.5" gives 1.5, but "1,5" fails because thousands
        /// separators are not allowed, and gives 0. Bool sources also give 0.
        /// </summary>
        public virtual float GetFloat()
        {
            if (!HasValidConnection())
                return 0.0f;

            var output = m_NodeTree.FindOutput(OutputReference);

            return output.Type switch
            {
                NodeFactory.VarType.Float => OutputUtility.GetFloat(output),
                NodeFactory.VarType.Int => OutputUtility.GetInt(output),
                NodeFactory.VarType.JsonValue => ((JsonOutput)output).FloatValue,
                NodeFactory.VarType.String => float.TryParse(OutputUtility.GetString(output), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0.0f,
                _ => 0.0f,
            };
        }

        /// <summary>
        /// A float source is cast, which truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
        /// Strings are parsed as whole numbers with the current culture, so "2.5" fails and gives
        /// 0.
        /// </summary>
        public virtual int GetInt()
        {
            if (!HasValidConnection())
                return 0;

            var output = m_NodeTree.FindOutput(OutputReference);

            return output.Type switch
            {
                NodeFactory.VarType.JsonValue => ((JsonOutput)output).IntValue,
                NodeFactory.VarType.Float => (int)OutputUtility.GetFloat(output),
                NodeFactory.VarType.Int => OutputUtility.GetInt(output),
                NodeFactory.VarType.String => int.TryParse(OutputUtility.GetString(output), out int i) ? i : 0,
                _ => 0,
            };
        }

        /// <summary>
        /// Unconnected inputs give an empty string, as do output types with no case, such as Color
        /// and Flow. Bool sources become "True" or "False".
        /// </summary>
        public virtual string GetString()
        {
            if (!HasValidConnection())
                return "";

            var output = m_NodeTree.FindOutput(OutputReference);

            // Numbers are written with the invariant culture so the vector parsers, which also use
            // the invariant culture, can read them back whatever the locale.
            return output.Type switch
            {
                NodeFactory.VarType.JsonValue => ((JsonOutput)output).StringValue,
                NodeFactory.VarType.String => OutputUtility.GetString(output),
                NodeFactory.VarType.Float => OutputUtility.GetFloat(output).ToString(CultureInfo.InvariantCulture),
                NodeFactory.VarType.Int => OutputUtility.GetInt(output).ToString(CultureInfo.InvariantCulture),
                NodeFactory.VarType.Bool => OutputUtility.GetBool(output).ToString(),
                NodeFactory.VarType.Vector2 => OutputUtility.GetVector2(output).ToString(),
                NodeFactory.VarType.Vector3 => OutputUtility.GetVector3(output).ToString(),
                NodeFactory.VarType.Vector4 => OutputUtility.GetVector4(output).ToString(),
                NodeFactory.VarType.GameObject => ObjectManager.Instance.GetObjectIdentifierData((output as GameObjectOutput).GameObjectValue).gameObject.name,
                _ => "",
            };
        }

        /// <summary>
        /// FloatOutput, IntOutput and GameObjectOutput derive from StringOutput, so they are not
        /// matched by the typed cases and reach the string branch, where they are read from their
        /// StringValue. The string branch is tested last for this reason.
        /// </summary>
        public virtual Vector2 GetVector2()
        {
            if (!HasValidConnection())
                return Vector2.zero;

            var output = m_NodeTree.FindOutput(OutputReference);

            if (output == null)
                return Vector2.zero;

            if (output is Vector2Output v2Output)
            {
                return v2Output.Vector2Value;
            }
            
            // A longer vector is narrowed to its leading components, so (1,2,3) read as Vector2
            // gives (1,2).
            if (output is Vector3Output v3output)
            {
                return v3output.Vector3Value;
            }
            
            if (output is Vector4Output v4out)
            {
                return v4out.Vector4Value;
            }

            if (output is JsonOutput jsonOutput)
            {
                return jsonOutput.Vector2Value;
            }
            
            // Text is read as "(x, y)" or "x,y"; any other count of parts, or a part that fails to
            // parse, gives zero.
            if (output is StringOutput strOut)
            {
                if (!string.IsNullOrEmpty(strOut.StringValue))
                {
                    // Only the outer brackets are trimmed; spaces around parts are accepted by
                    // float parsing, so "(1.5, 2)" gives (1.5, 2).
                    var xy = strOut.StringValue.Trim('(', ')').Split(',');

                    if (xy.Length == 2)
                    {
                        if (float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                        {
                            return new UnityEngine.Vector2(x, y);
                        }
                    }
                }
            }

            return Vector2.zero;
        }

        /// <summary>
        /// A Vector4 source is narrowed by dropping w, so (1, 2, 3, 4) gives (1, 2, 3).
        /// </summary>
        public virtual Vector3 GetVector3()
        {
            if (!HasValidConnection())
                return Vector3.zero;

            var output = m_NodeTree.FindOutput(OutputReference);

            if (output == null)
                return Vector3.zero;

            if (output is Vector3Output v3output)
            {
                return v3output.Vector3Value;
            }

            if (output is Vector4Output v4output)
            {
                return v4output.Vector4Value;
            }

            // A colour read as Vector3 drops alpha, so (0.2, 0.4, 0.6, 1) gives (0.2, 0.4, 0.6).
            if (output is ColorOutput colorOutput)
            {
                var colorValue = colorOutput.GetColorValue;
                return new Vector3(colorValue.r, colorValue.g, colorValue.b);
            }

            if (output is JsonOutput jsonOutput)
            {
                return jsonOutput.Vector3Value;
            }
            
            if (output is StringOutput strOut)
            {
                if (!string.IsNullOrEmpty(strOut.StringValue))
                {
                    var xyz = strOut.StringValue.Trim('(', ')').Split(',');

                    // Exactly three parts are required, so "(1, 2, 3)" gives (1, 2, 3), while
                    // "1,2" gives zero.
                    if (xyz.Length == 3)
                    {
                        if (float.TryParse(xyz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                            && float.TryParse(xyz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)
                            && float.TryParse(xyz[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
                        {
                            return new UnityEngine.Vector3(x, y, z);
                        }
                    }
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// A colour maps r, g, b and a to x, y, z and w with no scaling, so (0.2, 0.4, 0.6, 1)
        /// gives the same four numbers.
        /// </summary>
        public virtual Vector4 GetVector4()
        {
            if (!HasValidConnection())
                return UnityEngine.Vector4.zero;

            var output = m_NodeTree.FindOutput(OutputReference);

            if (output == null)
                return Vector4.zero;

            if (output is Vector4Output v4output)
            {
                return v4output.Vector4Value;
            }

            if (output is ColorOutput colorOutput)
            {
                var colorValue = colorOutput.GetColorValue;
                return new Vector4(colorValue.r, colorValue.g, colorValue.b, colorValue.a);
            }

            if (output is JsonOutput jsonOutput)
            {
                return jsonOutput.Vector4Value;
            }
            
            if (output is StringOutput strOut)
            {
                if (!string.IsNullOrEmpty(strOut.StringValue))
                {
                    var xyzw = strOut.StringValue.Trim('(', ')').Split(',');

                    // Exactly four parts are required. With three, such as "1,2,3", the result is
                    // zero.
                    if (xyzw.Length == 4)
                    {
                        if (float.TryParse(xyzw[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                            && float.TryParse(xyzw[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)
                            && float.TryParse(xyzw[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float z)
                            && float.TryParse(xyzw[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float w))
                        {
                            return new UnityEngine.Vector4(x, y, z, w);
                        }
                    }
                }
            }

            return Vector4.zero;
        }

        /// <summary>
        /// Only GameObjectOutput sources give an id. Any other connected type yields INVALID_GUID,
        /// the same result as an unconnected input.
        /// </summary>
        public virtual Guid GetGameObjectId()
        {
            if (!HasValidConnection())
                return NodeTree.INVALID_GUID;

            var output = m_NodeTree.FindOutput(OutputReference);

            if (output != null)
            {
                if (output is GameObjectOutput gameObjectOutput)
                {
                    return gameObjectOutput.GameObjectValue;
                }
            }

            return NodeTree.INVALID_GUID;
        }

        public virtual UnityEngine.Color GetColor()
        {
            // Unconnected colour inputs default to white, unlike the vector getters, which default
            // to zero.
            if (!HasValidConnection())
                return Color.white;

            var output = m_NodeTree.FindOutput(OutputReference);

            if (output != null)
            {
                if (output is ColorOutput colorOutput)
                {
                    return colorOutput.GetColorValue;
                }

                if (output is Vector4Output v4Output)
                {
                    var color = v4Output.Vector4Value;
                    // Vector components are read as the 0 to 1 range and scaled to bytes, so 0.5
                    // gives 127 and alpha 1 gives 255.
                    return new UnityEngine.Color32(ScaleToByte(color.x), ScaleToByte(color.y), ScaleToByte(color.z), ScaleToByte(color.w));
                }

                if (output is Vector3Output v3Output)
                {
                    var color = v3Output.Vector3Value;
                    // A Vector3 gives an opaque colour, with alpha fixed at 255.
                    return new UnityEngine.Color32(ScaleToByte(color.x), ScaleToByte(color.y), ScaleToByte(color.z), 255);
                }

                // JSON values are read as a Vector4 and scaled like one, so (1, 0, 0, 1) becomes
                // Color32(255, 0, 0, 255). Converting back to Color divides by 255, so a 0.5
                // component returns as about 0.498.
                if (output is JsonOutput jsonOutput)
                {
                    var color = jsonOutput.Vector4Value;
                    return new UnityEngine.Color32(ScaleToByte(color.x), ScaleToByte(color.y), ScaleToByte(color.z), ScaleToByte(color.w));
                }
            }

            return Color.white;
        }

        byte ScaleToByte(float colorValue)
        {
            // The cast truncates and values outside 0 to 1 are not clamped first, so only in-range
            // components map as intended.
            return (byte)(colorValue * 255);
        }

        /// <summary>
        /// Returns null both when unconnected and when the source is not a TaskDescriptionOutput,
        /// so callers must handle null.
        /// </summary>
        public virtual TaskNode.TaskDescription GetTaskDescription()
        {
            if (!HasValidConnection())
                return null;

            var output = m_NodeTree.FindOutput(OutputReference);

            if (output != null && output is TaskDescriptionOutput)
            {
                return (output as TaskDescriptionOutput).TaskDescriptionValue;
            }

            return null;
        }

        /// <summary>
        /// On a same-owner or type-mismatch refusal, neither end is changed. On success, the
        /// output's single InputReference points at this input and this input's OutputReference
        /// points at the output.
        /// </summary>
        public bool TryConnectTo(OutputBase output, bool testLoop = true)
        {
            // Connecting two connectors on the same node is refused, whatever their types.
            if (output.OwnerGuid == OwnerGuid)
            {
                Debug.Log($"trying to connect to yourself is not allowed");
                return false;
            }
            
            if (!IsCompatible(output))
            {
                Debug.Log($"trying to connect output type {output.Type} to input type {Type} is not allowed");
                return false;
            }

            // Flow links are made first and then checked for a loop; if one is found both ends are
            // restored to their earlier links.
            if (Type == NodeFactory.VarType.Flow)
            {
                Guid inputRef = output.InputReference;
                Guid outputRef = OutputReference;

                output.InputReference = InputGuid;
                OutputReference = output.OutputGuid;
                if (testLoop)
                {
                    // The loop check runs after both references are written so that the search
                    // sees the new link. With testLoop false, the link is kept whatever shape the
                    // graph takes.
                    if (m_NodeTree.IsConnectionLooping(output.OwnerGuid, output))
                    {
                        Debug.LogWarning($"looping flow is invalid!");
                        output.InputReference = inputRef;
                        // Restoring through the property raises OnOutputRefChanged again, so
                        // handlers see the new GUID and then the old one.
                        OutputReference = outputRef;
                        return false;
                    }
                }
            }
            else
            {
                output.InputReference = InputGuid;
                OutputReference = output.OutputGuid;
            }
            return true;
        }

        /// <summary>
        /// Called with this input's type. For example, a JSON output feeding a Color input is
        /// accepted, but one feeding a GameObject or Flow input is refused.
        /// </summary>
        private bool IsJsonCompatible(NodeFactory.VarType outputType)
        {
            var compatibleTypes = new List<NodeFactory.VarType>
            {
                 NodeFactory.VarType.String, NodeFactory.VarType.Bool, NodeFactory.VarType.Int, NodeFactory.VarType.Float, NodeFactory.VarType.Vector2, NodeFactory.VarType.Vector3, NodeFactory.VarType.Vector4, NodeFactory.VarType.Color
            };
            
            return compatibleTypes.Contains(outputType);
        }

        protected bool IsCompatible(OutputBase output)
        {
            // Matching types always connect; a JSON output connects to any input whose type it can
            // convert to; otherwise only the listed compatible types are accepted.
            if (Type == output.Type)
                return true;
            
            if (output.Type == NodeFactory.VarType.JsonValue)
                return IsJsonCompatible(Type);

            // With no compatible list set, only exact type matches and JSON sources are accepted.
            if (CompatibleTypes == null)
                return false;
            
            // For example, a Float input whose CompatibleTypes holds Int accepts an Int output but
            // refuses a String output.
            return CompatibleTypes.Contains(output.Type);
        }

        public void ResetOutput()
        {
            // The output's back link is cleared before this input's reference, so neither end
            // keeps pointing at the other.
            var output = m_NodeTree.FindOutput(OutputReference);
            
            // When nothing is connected, or the output can no longer be found, only this input's
            // own reference is cleared. OnOutputRefChanged fires only if the reference was set.
            if(output != null)
                output.InputReference = NodeTree.INVALID_GUID;

            OutputReference = NodeTree.INVALID_GUID;
        }
        
        public void ExcuteRunAction()
        {
            if (RunAction == null)
            {
                var owner = m_NodeTree.FindNode(OwnerGuid);
                // If the owner node cannot be found, nothing runs and no error is raised.
                owner?.Run();
            }
            else
            {
                RunAction();
            }
        }
        
        public bool CanHaveMultipleConnections()
        {
            // Only flow inputs may take several connections; every value input holds at most one
            // link.
            return Type == NodeFactory.VarType.Flow;
        }
    }

    /// <summary>
    /// Reads go through GetIntValue. When the output is linked to an input fed by a Float 3.7,
    /// InputBase.GetInt truncates that to 3.
    /// </summary>
    public class IntOutput : StringOutput
    {
        private int m_IntValue;

        private Func<int> GetIntValue;

        public int IntValue
        {
            get => GetIntValue();
            set
            {
                m_IntValue = value;
            }
        }

        int InternalGetIntValue()
        {
            // A linked input that has a live connection overrides the stored number; otherwise the
            // locally set value is used.
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                // The linked input must exist in the tree, because the lookup result is used
                // directly.
                var input = this.NodeTree.FindInput(LinkedInputReference);
                if(input.HasValidConnection())
                    return input.GetInt();
            }

            return m_IntValue;
        }

        public IntOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<int> getValue, bool canEdit = false, string displayName = "Number")
            : base(nodeTree, ownerGuid, outputGuid, null, canEdit, displayName)
        {
            if (getValue != null)
                GetIntValue = getValue;
            else
                GetIntValue = InternalGetIntValue;

            // Replaces the string type set by the base constructor, so type checks see Int.
            Type = NodeFactory.VarType.Int;
        }

        /// <summary>
        /// Passing nothing restores InternalGetIntValue, so reads return the linked input or the
        /// stored number again.
        /// </summary>
        public void SetGetValueFunc(Func<int> getValue = null)
        {
            if (getValue != null)
                GetIntValue = getValue;
            else
                GetIntValue = InternalGetIntValue;
        }
    }
}
