/*
 * Represents a group of nodes in the tree. Member nodes point back to it through their GroupGuid.
 * Its PatchSet records how connectors inside the group link to connectors outside it through the
 * group's own connectors, plus the names and positions of its input and output nodes. Loading
 * rewrites older property names in the stored JSON, then two converters rebuild the PatchSet,
 * accepting both the list form of a patch and a single-GUID form. Destroying the group also
 * destroys every node whose GroupGuid is this group's instance guid.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Scripts.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class GroupNode : NodeBase
    {
        /// <summary>
        /// Both lists are empty, so a group declares no fixed input or output types.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>();
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>();

        /// <summary>
        /// One link across the group boundary for a given value type: the connectors inside the
        /// group, the connectors outside it, and the group connector between them. Lists allow
        /// several connectors on each side; the single-GUID form holds one of each.
        /// </summary>
        [Serializable]
        public class Patch
        {
            public List<Guid> InternalConnectors;
            public List<Guid> ExternalConnectors;
            public Guid GroupConnector;

            public NodeFactory.VarType Type;

            // Constructor to initialize the fields
            public Patch(
                List<Guid> internalConnectors,
                List<Guid> externalConnector,
                Guid groupConnector,
                NodeFactory.VarType type
                )
            {
                InternalConnectors = internalConnectors;
                ExternalConnectors = externalConnector;
                GroupConnector = groupConnector;
                Type = type;
            }
        }

        [Serializable]
        public class PatchSet
        {
            /// <summary>
            /// Every list starts empty. PatchSetConverter also substitutes empty lists for absent
            /// or null properties, so none of them is null after loading through it.
            /// </summary>
            public List<Patch> OutwardsPatches = new List<Patch>();
            public List<Patch> InwardsPatches = new List<Patch>();
            public List<string> InputNames = new List<string>();
            public List<string> OutputNames = new List<string>();

            public List<Vector2> InputNodePositions = new List<Vector2>();
            public List<Vector2> OutputNodePositions = new List<Vector2>();
        }

        private PatchSet m_PatchSet = new PatchSet();

        private NodeTree m_NodeTree;

        public static string NODE_GUID { get { return "049fa8eb-977f-4908-96b3-93f9a3b1ac7d"; } }
        public static string NODE_CLASS_NAME { get { return "Group"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        public static bool IsSearchable { get { return true; } }

        public PatchSet GroupPatchSet { get { return m_PatchSet; } }

        public GroupNode(NodeTree nodeTree, Guid nodeInstanceGuid)
                    : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Keeps the tree for DestroyNode. A new group is placed inside whichever group the
            // tree currently has open, so groups can nest.
            m_NodeTree = nodeTree;
            VariableMode = VarMode.notAVariable;
            GroupGuid = nodeTree.CurrentGroupGuid;
        }

        public GroupNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_NodeTree = nodeTree;
            VariableMode = VarMode.notAVariable;
            var extraDataString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

            // Renames older property names before deserialising. These two replacements apply to
            // every occurrence in the string, values included, unlike the key-only ones below.
            // Data already using the current names passes through unchanged.
            extraDataString = extraDataString.Replace("OutputToInputRefs", "OutwardsPatches");
            extraDataString = extraDataString.Replace("InputToOutputRefs", "InwardsPatches");

            // Only the quoted "From"/"To" property keys followed by a colon are renamed, so stored
            // values containing them are left as they are.
            extraDataString = extraDataString.Replace("\"From\":", "\"InternalConnector\":");
            extraDataString = extraDataString.Replace("\"To\":", "\"ExternalConnector\":");
            // After these renames, a patch in the older form has InternalConnector,
            // ExternalConnector and GroupConnector keys, which is what PatchConverter's fallback
            // branch reads.
            extraDataString = extraDataString.Replace("GroupConnectorGuid", "GroupConnector");
            JsonSerializerSettings settings = JsonSerializationHelper.CreateSettingsWithoutConverters();

            // Register custom converters:
            settings.Converters.Add(new PatchConverter());
            // With PatchSetConverter registered, the whole PatchSet is read by its ReadJson, which
            // builds its own serializer for the patches.
            settings.Converters.Add(new PatchSetConverter());

            m_PatchSet = Newtonsoft.Json.JsonConvert.DeserializeObject<PatchSet>(extraDataString, settings);

            // Restores the title saved in the file entry.
            Title = nodeFileEntry.Title;
        }

        public override void DestroyNode()
        {
            base.DestroyNode();
            // Members are collected into a separate list before any is destroyed, so no
            // DestroyNode call runs while the tree's node collection is being enumerated. Members
            // that are groups destroy their own members in turn.
            List<NodeBase> nodeBases = new List<NodeBase>();

            foreach (KeyValuePair<Guid, NodeBase> node in m_NodeTree.NodeList)
            {
                if (node.Value.GroupGuid == NodeInstanceGuid)
                {
                    nodeBases.Add(node.Value);
                }
            }

            foreach (NodeBase nodeBase in nodeBases)
            {
                nodeBase.DestroyNode();
            }
        }
    }

    /// <summary>
    /// Reads and writes a single Patch; output always uses the list form, which ReadJson's first
    /// branch reads back.
    /// </summary>
    public class PatchConverter : JsonConverter<GroupNode.Patch>
    {
        public override void WriteJson(JsonWriter writer, GroupNode.Patch value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("InternalConnectors");
            serializer.Serialize(writer, value.InternalConnectors);

            writer.WritePropertyName("ExternalConnectors");
            serializer.Serialize(writer, value.ExternalConnectors);

            writer.WritePropertyName("GroupConnector");
            serializer.Serialize(writer, value.GroupConnector);

            writer.WritePropertyName("Type");
            serializer.Serialize(writer, value.Type);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Takes the list form only when both list properties are present. Otherwise it reads
        /// single InternalConnector and ExternalConnector values and wraps each in a one-element
        /// list. Both branches require GroupConnector and Type. Example:
        /// {"InternalConnector":A,"ExternalConnector":B,...} becomes the lists [A] and [B].
        /// </summary>
        public override GroupNode.Patch ReadJson(JsonReader reader, Type objectType, GroupNode.Patch existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);

            // Check if the new list properties exist.
            if (jObject["InternalConnectors"] != null && jObject["ExternalConnectors"] != null)
            {
                var internalConnectors = jObject["InternalConnectors"].ToObject<List<Guid>>(serializer);
                var externalConnectors = jObject["ExternalConnectors"].ToObject<List<Guid>>(serializer);
                return new GroupNode.Patch(
                    internalConnectors,
                    externalConnectors,
                    jObject["GroupConnector"].ToObject<Guid>(serializer),
                    jObject["Type"].ToObject<NodeFactory.VarType>(serializer)
                );
            }
            else
            {
                // Fallback for legacy data: use single GUID properties.
                List<Guid> internalConnectors = new List<Guid>
                {
                    jObject["InternalConnector"].ToObject<Guid>(serializer)
                };

                List<Guid> externalConnectors = new List<Guid>
                {
                    jObject["ExternalConnector"].ToObject<Guid>(serializer)
                };

                return new GroupNode.Patch(
                    internalConnectors,
                    externalConnectors,
                    jObject["GroupConnector"].ToObject<Guid>(serializer),
                    jObject["Type"].ToObject<NodeFactory.VarType>(serializer)
                );
            }
        }
    }

    /// <summary>
    /// Rebuilds a PatchSet property by property. Any absent or null property becomes an empty list,
    /// so data lacking, for example, the position lists still loads.
    /// </summary>
    public class PatchSetConverter : JsonConverter<GroupNode.PatchSet>
    {
        public override GroupNode.PatchSet ReadJson(JsonReader reader, Type objectType, GroupNode.PatchSet existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            // Patch lists are read with a fresh serializer that has only PatchConverter, not the
            // caller's settings. Names and positions use Newtonsoft's default deserialisation.
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Add(new PatchConverter());

            GroupNode.PatchSet patchSet = new GroupNode.PatchSet
            {
                InwardsPatches = jObject["InwardsPatches"]?.ToObject<List<GroupNode.Patch>>(JsonSerializer.Create(settings)) ?? new List<GroupNode.Patch>(),
                OutwardsPatches = jObject["OutwardsPatches"]?.ToObject<List<GroupNode.Patch>>(JsonSerializer.Create(settings)) ?? new List<GroupNode.Patch>(),
                InputNames = jObject["InputNames"]?.ToObject<List<string>>() ?? new List<string>(),
                OutputNames = jObject["OutputNames"]?.ToObject<List<string>>() ?? new List<string>(),
                InputNodePositions = jObject["InputNodePositions"]?.ToObject<List<UnityEngine.Vector2>>() ?? new List<UnityEngine.Vector2>(),
                OutputNodePositions = jObject["OutputNodePositions"]?.ToObject<List<UnityEngine.Vector2>>() ?? new List<UnityEngine.Vector2>()
            };
            return patchSet;
        }

        /// <summary>
        /// Writes the same six property names that ReadJson looks up, serialising the patches
        /// through the caller's serializer.
        /// </summary>
        public override void WriteJson(JsonWriter writer, GroupNode.PatchSet value, JsonSerializer serializer)
        {
            // Write out the PatchSet as a JSON object.
            writer.WriteStartObject();

            writer.WritePropertyName("InwardsPatches");
            serializer.Serialize(writer, value.InwardsPatches);

            writer.WritePropertyName("OutwardsPatches");
            serializer.Serialize(writer, value.OutwardsPatches);

            writer.WritePropertyName("InputNames");
            serializer.Serialize(writer, value.InputNames);

            writer.WritePropertyName("OutputNames");
            serializer.Serialize(writer, value.OutputNames);

            writer.WritePropertyName("InputNodePositions");
            serializer.Serialize(writer, value.InputNodePositions);

            writer.WritePropertyName("OutputNodePositions");
            serializer.Serialize(writer, value.OutputNodePositions);

            writer.WriteEndObject();
        }
    }
}
