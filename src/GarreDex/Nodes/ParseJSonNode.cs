/*
 * Evaluates a JSONPath-style query against a JSON text when the result is read, and converts the
 * matched value to the type the reader of the result output asks for. Nothing is computed when the
 * node runs: MakeIO installs getter lambdas on the two outputs, so each read of the result calls
 * ExtractValue. The pattern is kept in m_PatternString. It is loaded from the saved extra-data
 * string and replaced whenever a connected pattern input is read. A missing input, an empty
 * string, a parse error or a conversion failure returns the neutral value from DefaultReturn
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class ParseJSonNode : NodeBase
    {
        public static string NODE_GUID => "fda49b44-6df0-4465-ba3d-6db91198af43";
        public static string NODE_CLASS_NAME => "Parse JSON";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// The order of this list fixes the input slots: slot 0 is the pattern and slot 1 is the
        /// JSON text, as MakeIO wires them.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new() { NodeFactory.VarType.String, NodeFactory.VarType.String };
        /// <summary>
        /// Output 0 echoes the JSON text, and output 1 carries the extracted value, whose type is
        /// chosen at read time.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new() { NodeFactory.VarType.String, NodeFactory.VarType.JsonValue };
        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        private InputBase m_JsonFileInput;
        private InputBase m_JsonPatternInput;
        private StringOutput m_JsonFileOutput;
        private JsonOutput m_JsonResultOutput;

        /// <summary>
        /// Kept between evaluations, so an unconnected pattern input leaves the last pattern that
        /// was read or loaded in use.
        /// </summary>
        private string m_PatternString = "";

        public ParseJSonNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }
        public ParseJSonNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Only the saved pattern is restored here; ExtraDataStringId indexes the file's shared
            // string table.
            m_PatternString = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_JsonPatternInput = Inputs[0];
            m_JsonPatternInput.DisplayName = "Pattern";

            m_JsonFileInput = Inputs[1];
            m_JsonFileInput.DisplayName = "JSON file";

            m_JsonFileOutput = Outputs[0] as StringOutput;
            m_JsonFileOutput.DisplayName = "JSON file";
            // Pass-through: each read of this output reads the JSON input again, without parsing
            // it.
            m_JsonFileOutput.SetGetValueFunc(() => m_JsonFileInput.GetString());

            m_JsonResultOutput = Outputs[1] as JsonOutput;
            m_JsonResultOutput.DisplayName = "Result";
            m_JsonResultOutput.SetGetValueFunction((varType) => ExtractValue(varType));
        }

        private object ExtractValue(NodeFactory.VarType varType)
        {
            // Check if we have a valid JSON file connection
            if (!m_JsonFileInput.HasValidConnection())
            {
                return DefaultReturn(varType);
            }

            string jsonFile = m_JsonFileInput.GetString();

            // Refresh pattern if connection exists
            if (m_JsonPatternInput.HasValidConnection())
            {
                m_PatternString = m_JsonPatternInput.GetString();
            }

            // Check for empty inputs
            if (string.IsNullOrEmpty(m_PatternString) || string.IsNullOrEmpty(jsonFile))
            {
                return DefaultReturn(varType);
            }

            try
            {
                // Parse and extract
                JObject json = JObject.Parse(jsonFile);
                // SelectToken returns null when nothing matches, so the conversion below throws
                // and the catch returns the default. JObject.Parse also throws when the JSON is
                // malformed or its top level is not an object.
                JToken token = json.SelectToken(m_PatternString);

                switch (varType)
                {
                    case NodeFactory.VarType.String:
                        return token.ToObject<string>();
                    case NodeFactory.VarType.Bool:
                        return token.ToObject<bool>();
                    case NodeFactory.VarType.Float:
                        return token.ToObject<float>();
                    case NodeFactory.VarType.Int:
                        return token.ToObject<int>();
                    case NodeFactory.VarType.Vector2:
                        return token.ToObject<Vector2>();
                    case NodeFactory.VarType.Vector3:
                        // Vector3 goes through ToVector3, so arrays of numeric strings are
                        // converted element by element.
                        return ToVector3(token);
                    case NodeFactory.VarType.Vector4:
                        return token.ToObject<Vector4>();
                    default:
                        // Any type outside the seven handled here, such as JsonValue, falls to
                        // DefaultReturn, which returns an empty string for it.
                        return DefaultReturn(varType);
                }
            }
            catch
            {
                return DefaultReturn(varType);
            }
        }

        /// <summary>
        /// Manual conversion to handle JSON arrays like ["1","2","-0.5"].
        /// </summary>
        private Vector3 ToVector3(JToken token)
        {
            // A token that is not an array, such as an object with x/y/z keys, falls through to
            // Vector3.zero. For ["1","2","-0.5"], each element's ToObject<float> gives (1, 2,
            // -0.5). Elements past index 2 are ignored, and an array with fewer than three
            // elements throws, which the catch in ExtractValue turns into Vector3.zero.
            if (token.Type == JTokenType.Array)
            {
                var arr = (JArray)token;
                return new Vector3(
                    arr[0].ToObject<float>(),
                    arr[1].ToObject<float>(),
                    arr[2].ToObject<float>()
                );
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Supplies the neutral value for each handled type, so a failed extraction still returns
        /// an object of the requested kind; unknown types get an empty string.
        /// </summary>
        private static object DefaultReturn(NodeFactory.VarType varType)
        {
            switch (varType)
            {
                case NodeFactory.VarType.String: return "";
                case NodeFactory.VarType.Bool: return false;
                case NodeFactory.VarType.Float: return 0f;
                case NodeFactory.VarType.Int: return 0;
                case NodeFactory.VarType.Vector2: return Vector2.zero;
                case NodeFactory.VarType.Vector3: return Vector3.zero;
                case NodeFactory.VarType.Vector4: return Vector4.zero;
                default: return "";
            }
        }
    }
}
