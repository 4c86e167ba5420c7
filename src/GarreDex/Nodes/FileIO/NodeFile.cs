/*
 * Holds a node graph in a form Json.NET can read and write: comments, one entry per node, node
 * positions, and dictionaries of output values grouped by value type and keyed by output guid.
 * LoadFromJsonString turns JSON text into an instance. BuildTree then passes each entry, together
 * with this file, to the tree's NodeFactory, and destroys the nodes that come out invalid.
 * SaveOutputs, SaveOutputValue and SaveInputs copy live nodes back into entries and value
 * dictionaries. The value dictionaries start as null and are created only when the first value of
 * their type is saved.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes.FileIO
{
    [Serializable]
    public class NodeFile
    {
        /// <summary>
        /// Keeps x and y as plain float fields so Json.NET writes them directly. The implicit
        /// operators in both directions let Unity Vector2 values be assigned to this type, and read
        /// from it, with no cast. No precision is lost, because the fields are floats.
        /// </summary>
        [Serializable]
        public class Vector2Short
        {
            public float x;

            public float y;

            public Vector2Short(float x, float y)
            {
                this.x = x;
                this.y = y;
            }

            public static implicit operator UnityEngine.Vector2(Vector2Short shortV2)
            {
                return new UnityEngine.Vector2(shortV2.x, shortV2.y);
            }

            public static implicit operator Vector2Short(UnityEngine.Vector2 v2)
            {
                return new Vector2Short(v2.x, v2.y);
            }
        }

        [Serializable]
        public class Vector3Short
        {
            public float x;

            public float y;

            public float z;

            public Vector3Short(float x, float y, float z)
            {
                this.x = x;
                this.y = y;
                this.z = z;
            }

            public static implicit operator UnityEngine.Vector3(Vector3Short shortV3)
            {
                return new UnityEngine.Vector3(shortV3.x, shortV3.y, shortV3.z);
            }

            public static implicit operator Vector3Short(UnityEngine.Vector3 v3)
            {
                return new Vector3Short(v3.x, v3.y, v3.z);
            }
        }

        /// <summary>
        /// Also converts to and from UnityEngine.Color, with r, g, b, a mapped to x, y, z, w. For
        /// example, Color(1, 0.5, 0, 1) becomes x=1, y=0.5, z=0, w=1. This mapping lets colors be
        /// stored beside Vector4 values.
        /// </summary>
        [Serializable]
        public class Vector4Short
        {
            public float x;

            public float y;

            public float z;

            public float w;

            public Vector4Short(float x, float y, float z, float w)
            {
                this.x = x;
                this.y = y;
                this.z = z;
                this.w = w;
            }

            public static implicit operator UnityEngine.Vector4(Vector4Short shortV4)
            {
                return new UnityEngine.Vector4(shortV4.x, shortV4.y, shortV4.z, shortV4.w);
            }

            public static implicit operator Vector4Short(UnityEngine.Vector4 v4)
            {
                return new Vector4Short(v4.x, v4.y, v4.z, v4.w);
            }
        
            public static implicit operator UnityEngine.Color(Vector4Short shortV4)
            {
                return new UnityEngine.Color(shortV4.x, shortV4.y, shortV4.z, shortV4.w);
            }

            public static implicit operator Vector4Short(UnityEngine.Color c)
            {
                return new Vector4Short(c.r, c.g, c.b, c.a);
            }
        }

        /// <summary>
        /// Entries are replayed in list order by BuildTree, so this order is the order in which
        /// nodes are created.
        /// </summary>
        public List<Comment> Comments = new List<Comment>();
        public List<NodeFileEntry> NodeFileEntries = new List<NodeFileEntry>();

        /// <summary>
        /// Each dictionary is keyed by the same guid as the OutputFileEntry it belongs to. They
        /// stay null until a value of that type is saved, and a loaded file leaves them null when
        /// its JSON omits them, so readers must handle null. NodePosition, by contrast, is created
        /// up front.
        /// </summary>
        public Dictionary<Guid, string> StringList;
        public Dictionary<Guid, int> IntList;
        public Dictionary<Guid, float> FloatList;
        public Dictionary<Guid, Vector2Short> Vector2List;
        public Dictionary<Guid, Vector3Short> Vector3List;
        public Dictionary<Guid, Vector4Short> Vector4List;
        public Dictionary<Guid, bool> BoolList;
        public Dictionary<Guid, Guid> GameObjectReferenceList;
        public Dictionary<Guid, Vector2Short> NodePosition = new Dictionary<Guid, Vector2Short>();

        /// <summary>
        /// Returns exactly what Json.NET produces. JSON text that is the literal null gives a null
        /// result, and malformed text throws instead of returning.
        /// </summary>
        public static NodeFile LoadFromJsonString(string jsonString)
        {
            var nodeFile = JsonConvert.DeserializeObject<NodeFile>(jsonString);
            return nodeFile;
        }

        /// <summary>
        /// Appends the saved comments first, then creates the nodes. A node that fails to build is
        /// logged and skipped, and the loop continues. Invalid nodes are only collected here and
        /// destroyed after every entry has been created, so no node is torn down while later
        /// entries may still be connecting to it.
        /// </summary>
        public void BuildTree(NodeTree nodeTree, IReferenceProvider referenceProvider)
        {
            nodeTree.Comments.AddRange(Comments);

            var invalidNodes = new List<NodeBase>(); // some nodes might have become invalid due to changes by other nodes.
            foreach (var nodeFileEntry in NodeFileEntries)
            {
                var createdNode = nodeTree.NodeFactory.CreateNode(nodeTree, referenceProvider, this, nodeFileEntry);
                if (createdNode == null)
                {
                    UnityEngine.Debug.LogError(
                        $"Couldn't create node with guid = {nodeFileEntry.Identity} during building of tree");
                }
                else if (!createdNode.IsValid)
                {
                    UnityEngine.Debug.LogWarning(
                        $"Found invalid node while building Tree, guid = {nodeFileEntry.Identity} ");
                    invalidNodes.Add(createdNode);
                }
            }

            // validate and remove nodes that became invalid
            foreach (var node in invalidNodes)
            {
                // Only nodes that were invalid at the moment they were created are destroyed here.
                node.DestroyNode();
            }
        }

        /// <summary>
        /// Writes one OutputFileEntry per output, holding the output's guid, the guid of the input
        /// it feeds, and its type. The value itself goes to a typed dictionary under the same guid,
        /// and that shared key is what links a value to its entry. The entry's Outputs list must
        /// already exist.
        /// </summary>
        private void SaveOutputs(NodeBase node, NodeFileEntry nodeFileEntry)
        {
            foreach (var outputBase in node.Outputs)
            {
                var outputFileEntry = new OutputFileEntry
                {
                    Identity = outputBase.OutputGuid, ConnectionGuid = outputBase.InputReference, Type = outputBase.Type
                };

                // Dictionary.Add throws on a duplicate key, so saving the same output twice into
                // one NodeFile fails.
                SaveOutputValue(outputBase);

                nodeFileEntry.Outputs.Add(outputFileEntry);
            }
        }
        
        private void SaveOutputValue(OutputBase output)
        {
            // ExportOutput is checked before the type switch, so its value is never stored,
            // whatever its Type says.
            switch (output)
            {
                case ExportOutput:
                    return;
            }
            
            // Each case casts to the concrete output class for that type. If an output's Type does
            // not match its class, the cast throws InvalidCastException.
            switch (output.Type)
            {
                case NodeFactory.VarType.Bool:
                    BoolList ??= new Dictionary<Guid, bool>();
                    BoolList.Add(output.OutputGuid, ((BoolOutput) output).BoolValue);
                    break;
                case NodeFactory.VarType.Int:
                    IntList ??= new Dictionary<Guid, int>();
                    IntList.Add(output.OutputGuid, ((IntOutput) output).IntValue);
                    break;
                case NodeFactory.VarType.Float:
                    FloatList ??= new Dictionary<Guid, float>();
                    FloatList.Add(output.OutputGuid, ((FloatOutput) output).FloatValue);
                    break;
                case NodeFactory.VarType.Vector2:
                    Vector2List ??= new Dictionary<Guid, Vector2Short>();
                    Vector2List.Add(output.OutputGuid, ((Vector2Output) output).Vector2Value);
                    break;
                case NodeFactory.VarType.Vector3:
                    Vector3List ??= new Dictionary<Guid, Vector3Short>();
                    Vector3List.Add(output.OutputGuid, ((Vector3Output) output).Vector3Value);
                    break;
                case NodeFactory.VarType.Vector4:
                    Vector4List ??= new Dictionary<Guid, Vector4Short>();
                    Vector4List.Add(output.OutputGuid, ((Vector4Output) output).Vector4Value);
                    break;
                // Colors share Vector4List with Vector4 values. Only the Type recorded in the
                // output's entry tells the two apart.
                case NodeFactory.VarType.Color:
                    Vector4List ??= new Dictionary<Guid, Vector4Short>();
                    Vector4List.Add(output.OutputGuid, ((ColorOutput) output).GetColorValue);
                    break;
                case NodeFactory.VarType.String:
                    StringList ??= new Dictionary<Guid, string>();
                    StringList.Add(output.OutputGuid, ((StringOutput) output).StringValue);
                    break;
                case NodeFactory.VarType.GameObject:
                    GameObjectReferenceList ??= new Dictionary<Guid, Guid>();
                    GameObjectReferenceList.Add(output.OutputGuid, ((GameObjectOutput) output).GameObjectValue);
                    break;
                // These types store no value, only their entry. Any type not listed in this switch
                // also falls through without storing a value.
                case NodeFactory.VarType.Image2D:
                case NodeFactory.VarType.Image360:
                case NodeFactory.VarType.Audio:
                case NodeFactory.VarType.Model:
                case NodeFactory.VarType.TaskDescription:
                    break;
            }
        }

        /// <summary>
        /// Records each input's guid, the guid of the output it connects to, and its type. Inputs
        /// carry no stored value, so nothing is written to the value dictionaries.
        /// </summary>
        private static void SaveInputs(NodeBase node, NodeFileEntry nodeFileEntry)
        {
            foreach (var inputBase in node.Inputs)
            {
                var inputFileEntry = new InputFileEntry
                {
                    Identity = inputBase.InputGuid,
                    ConnectionGuid = inputBase.OutputReference,
                    Type = inputBase.Type
                };
                nodeFileEntry.Inputs.Add(inputFileEntry);
            }
        }
    }
}
