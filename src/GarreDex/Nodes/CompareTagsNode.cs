/*
 * Exposes two outputs computed from the tags of the scene object on its single input: whether any
 * object tag matches the node's configured tag set, and which object tag matched. Both outputs
 * share one cached result per frame and per object, so reading both in the same frame runs the
 * comparison once. Matching ignores case. It is either whole-tag equality or substring
 * containment, chosen by JSON loaded through SetExtraData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using static GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
    public class CompareTagsNode : NodeBase
    {
        private static List<VarType> m_InputTypes;
        private static List<VarType> m_OutputTypes;

        private InputBase m_SceneObjectInput;
        private BoolOutput m_BoolOutput;
        private StringOutput m_StringOutput;

        public static string NODE_GUID { get { return "e2b1a7c2-1f4e-4b8a-9c2a-7e2b1a7c2f4e"; } }
        public static string NODE_CLASS_NAME { get { return "Compare Tags"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }
        public static List<VarType> InputTypes { get { return m_InputTypes; } }
        public static List<VarType> OutputTypes { get { return m_OutputTypes; } }

        /// <summary>
        /// Configured tags. Duplicates collapse only under exact string equality, even though
        /// matching lowercases both sides. The set is empty until SetExtraData supplies a list.
        /// </summary>
        private HashSet<string> m_InternalTags = new HashSet<string>();
        /// <summary>
        /// True compares whole tags; false accepts any object tag that contains a configured tag.
        /// It stays true when no extra data is loaded.
        /// </summary>
        private bool m_NeedExactMatch = true;

        /// <summary>
        /// Result of the last CompareTags run. Both getters reuse it while the frame number and the
        /// resolved object data are unchanged.
        /// </summary>
        private bool m_LastTagIsEqual;

        private string m_LastTagString = "";

        private ObjectIdentifierData m_LastObjectIdentifierData;

        private int m_LastFrameCompare;


        /// <summary>
        /// Shape of the JSON read by SetExtraData through Unity's JsonUtility, which fills public
        /// fields of a serializable class.
        /// </summary>
        [Serializable]
        class CompareTagsNodeData
        {
            public List<string> Tags;
            public bool ExactMatch;
        }


        public CompareTagsNode(NodeTree nodeTree,  Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public CompareTagsNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Extra data is applied only when the file entry references a string; otherwise the
            // field defaults stay.
            if (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
            {
                SetExtraData(nodeFile.StringList[nodeFileEntry.ExtraDataStringId]);
            }
        }

        /// <summary>
        /// Runs before the first instance is built, so the lists passed to the base constructor are
        /// already filled. Their order fixes the indexes MakeIO reads: input 0 is the GameObject,
        /// output 0 the bool, output 1 the string.
        /// </summary>
        static CompareTagsNode()
        {
            m_InputTypes = new List<VarType>();
            m_OutputTypes = new List<VarType>();

            // Inputs
            m_InputTypes.Add(VarType.GameObject);

            // Outputs
            m_OutputTypes.Add(VarType.Bool);
            m_OutputTypes.Add(VarType.String);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_SceneObjectInput = Inputs[0];
            m_SceneObjectInput.DisplayName = "scene object";
            m_BoolOutput = Outputs[0] as BoolOutput;
            m_BoolOutput.DisplayName = "has tag";
            // Each output pulls its value lazily through its getter when read.
            m_BoolOutput.SetGetValueFunc(IsTagEqual);

            m_StringOutput = Outputs[1] as StringOutput;
            m_StringOutput.DisplayName = "equal tag";
            m_StringOutput.SetGetValueFunc(GetTagString);
        }

        private string GetTagString()
        {
            // Reuses the cached tag only when it was computed in this frame for the same object
            // data. A different connected object in the same frame forces a new comparison.
            if (Time.frameCount == m_LastFrameCompare && m_LastObjectIdentifierData == GetObjectIdentifierData())
            {
                return m_LastTagString;
            }

            CompareTags();
            return m_LastTagString;
        }

        private bool IsTagEqual()
        {
            // Same cache test as GetTagString, so whichever output is read first does the work for
            // both.
            if (Time.frameCount == m_LastFrameCompare && m_LastObjectIdentifierData == GetObjectIdentifierData())
            {
                return m_LastTagIsEqual;
            }

            CompareTags();
            return m_LastTagIsEqual;
        }

        private ObjectIdentifierData GetObjectIdentifierData()
        {
            // Used only for the cache test in the two getters.
            var guid = m_SceneObjectInput.GetGameObjectId();
            return ObjectManager.Instance.GetObjectIdentifierData(guid);
        }

        /// <summary>
        /// Resets the cache before any early return. A missing connection, an unknown object or an
        /// object without tags therefore yields false and an empty string for the current frame.
        /// </summary>
        private void CompareTags()
        {
            m_LastFrameCompare = Time.frameCount;
            m_LastTagString = "";
            m_LastTagIsEqual = false;
            m_LastObjectIdentifierData = null;

            // check incoming connection
            if (!m_SceneObjectInput.HasValidConnection())
                return;

            // get scene object Guid
            var guid = m_SceneObjectInput.GetGameObjectId();

            // get object identifier data
            m_LastObjectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(guid);
            if (m_LastObjectIdentifierData == null)
                return;

            // get tags
            var tags = m_LastObjectIdentifierData.gameObject.GetComponent<ObjectIdentifierData>();

            // no tags in object
            if (tags == null || tags.Tags == null || tags.Tags.Count == 0)
                return;

            // The outer loop runs over the object's tags, so the reported tag keeps the object's
            // own spelling and the first matching object tag wins. Example: object tags "Red Door"
            // and "Blue" with configured "door" give true and "Red Door" here, but false and ""
            // with exact matching. An empty configured tag matches every tag in this mode.
            if (!m_NeedExactMatch)
            {
                foreach (var tag in tags.Tags)
                {
                    foreach (var internalTag in m_InternalTags)
                    {
                        if (tag.ToLower().Contains(internalTag.ToLower()))
                        {
                            m_LastTagString = tag;
                            m_LastTagIsEqual = true;
                            return;
                        }
                    }
                }
            }
            else
            {
                foreach (var tag in tags.Tags)
                {
                    foreach (var internalTag in m_InternalTags)
                    {
                        if (tag.ToLower() == internalTag.ToLower())
                        {
                            m_LastTagString = tag;
                            m_LastTagIsEqual = true;
                            return;
                        }
                    }
                }
            }
        }

        public override void SetExtraData(string extraData)
        {
            // Null or empty input leaves the current settings untouched.
            if (string.IsNullOrEmpty(extraData))
            {
                return;
            }

            var nodeData = JsonUtility.FromJson<CompareTagsNodeData>(extraData);

            // A missing Tags list becomes an empty set, which makes both outputs false.
            if (nodeData.Tags == null)
                nodeData.Tags = new List<string>();
            m_InternalTags = new HashSet<string>(nodeData.Tags);
            m_NeedExactMatch = nodeData.ExactMatch;
        }
    }
}
