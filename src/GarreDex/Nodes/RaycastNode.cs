/*
 * Casts a physics ray and exposes what it hits as three lazily read outputs: the hit object's
 * identifier Guid, a validity flag and the object's name. The ray's position and direction come
 * from the connected inputs, or from the main camera when an input is unconnected. All three
 * outputs share a cache keyed by Time.frameCount. Whichever output is read first in a frame
 * performs the cast, and the other outputs reuse its stored results. An OnlyTopLevel flag, read as
 * JSON extra data, makes the search for an ObjectIdentifierData start at the root of the hit
 * object's hierarchy.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using UnityEngine;

namespace GarreDex.Nodes
{
    public class RaycastNode : NodeBase, INodeBase
    {
        #region static
        public static string NODE_GUID { get { return "12345678-1234-1234-1234-123456789abc"; } }
        public static string NODE_CLASS_NAME { get { return "Raycast Object"; } }

        /// <summary>
        /// Parsed from NODE_GUID on every read, so that string has to stay in a valid Guid format.
        /// </summary>
        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        /// <summary>
        /// The order of these lists fixes the slot indexes that MakeIO reads. Inputs 0 and 1 are
        /// position and direction. Outputs 0 to 2 are the object, the validity flag and the name.
        /// </summary>
        static RaycastNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Vector3,
                NodeFactory.VarType.Vector3,
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.GameObject,
                NodeFactory.VarType.Bool,
                NodeFactory.VarType.String,
            };
        }

        #endregion

        #region variables

        private GameObjectOutput m_GameObjectOutput;
        private BoolOutput m_DetectedOutput;
        private StringOutput m_ObjectNameOutput;

        private InputBase m_RaycastPosition;
        private InputBase m_RaycastDirection;

        /// <summary>
        /// Starts empty and is set to "none" after any cast that finds no identified object.
        /// </summary>
        private string m_LastObjectName = "";

        /// <summary>
        /// The cached identifier is read only while m_LastValid is true, so its stale value after a
        /// miss is never returned.
        /// </summary>
        private ObjectIdentifierData m_LastIdentified;
        private bool m_LastValid;
        /// <summary>
        /// Frame number of the last cast, compared against Time.frameCount by all three output
        /// getters.
        /// </summary>
        private int m_LastFrameCast;

        private ExtraData m_ExtraData;

        /// <summary>
        /// Shape of the JSON extra data. OnlyTopLevel is false when the field is absent or when
        /// defaults are used.
        /// </summary>
        private class ExtraData
        {
            public bool OnlyTopLevel { get; set; }
        }

        #endregion

        #region constructors and functions
        public RaycastNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_ExtraData = new ExtraData();
        }

        public RaycastNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // The extra data string is looked up in the file's shared string list only when the
            // entry carries a real string id. Otherwise it stays null and falls through to the
            // defaults below.
            var extraDataString = nodeFileEntry.ExtraDataStringId != (NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : null;

            if (string.IsNullOrEmpty(extraDataString))
            {
                m_ExtraData = new ExtraData();
                return;
            }

            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraDataString);
        }

        /// <summary>
        /// Relies on the base having already built Inputs and Outputs from the static type lists.
        /// The `as` casts expect those exact output types in those slots.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_RaycastPosition = Inputs[0];
            m_RaycastPosition.DisplayName = "position";
            m_RaycastDirection = Inputs[1];
            m_RaycastDirection.DisplayName = "direction";

            m_GameObjectOutput = Outputs[0] as GameObjectOutput;
            m_GameObjectOutput.DisplayName = "scene object";
            // The object output's getter is PerformRaycast itself, so reading this output can
            // trigger the cast.
            m_GameObjectOutput.SetGetValueFunc(PerformRaycast);

            m_DetectedOutput = Outputs[1] as BoolOutput;
            m_DetectedOutput.DisplayName = "is valid";
            m_DetectedOutput.SetGetValueFunc(IsValidCast);

            m_ObjectNameOutput = Outputs[2] as StringOutput;
            m_ObjectNameOutput.DisplayName = "name";
            m_ObjectNameOutput.SetGetValueFunc(ObjectName);
        }

        /// <summary>
        /// Returns the cached name if a cast already ran this frame. Otherwise it casts first, so
        /// reading only the name output still refreshes the result.
        /// </summary>
        private string ObjectName()
        {
            if (Time.frameCount == m_LastFrameCast)
            {
                return m_LastObjectName;
            }
            else
            {
                PerformRaycast();
                return m_LastObjectName;
            }
        }

        private bool IsValidCast()
        {
            if (Time.frameCount == m_LastFrameCast)
            {
                return m_LastValid;
            }
            else
            {
                PerformRaycast();
                return m_LastValid;
            }
        }

        private System.Guid PerformRaycast()
        {
            // Cached path: it returns the identifier's Guid only if that frame's cast was valid,
            // and Guid.Empty otherwise.
            if (Time.frameCount == m_LastFrameCast)
            {
                if (m_LastValid == true)
                {
                    return m_LastIdentified.Guid;
                }
                else
                {
                    return System.Guid.Empty;
                }
            }

            // Stamped before casting, so later reads in the same frame hit the cache even when
            // nothing is hit.
            m_LastFrameCast = Time.frameCount;

            // Unconnected inputs fall back to the main camera's view ray, so Camera.main must
            // exist in that case.
            Vector3 pos;
            Vector3 dir;

            if (m_RaycastPosition.HasValidConnection())
            {
                pos = m_RaycastPosition.GetVector3();
            }
            else
            {
                pos = Camera.main.transform.position;
            }

            if (m_RaycastDirection.HasValidConnection())
            {
                dir = m_RaycastDirection.GetVector3();
            }
            else
            {
                dir = Camera.main.transform.forward;
            }


            // With no distance or layer mask given, Unity casts an unbounded ray against the
            // default raycast layers.
            if (Physics.Raycast(new Ray(pos, dir), out RaycastHit hitResult))
            {
                var go = hitResult.collider.gameObject;

                // Example: a hit on child C of B under root A moves go to A. The upward search
                // below then checks only A, because A has no parent.
                if (m_ExtraData.OnlyTopLevel == true)
                {
                    while(go.transform.parent != null)
                    {
                        go = go.transform.parent.gameObject;
                    }
                }

                ObjectIdentifierData info = null;
                // Walks up from the hit object until one carries ObjectIdentifierData. Example: C
                // is hit and B holds the identifier, so the result is B's identifier.
                while (!go.TryGetComponent(out info) && go.transform.parent != null)
                {
                    go = go.transform.parent.gameObject;
                }

                // Checked again because the loop also stops at a root that has no identifier.
                if (go.TryGetComponent(out info))
                {
                    m_LastObjectName = info.Name;
                    m_LastValid = true;
                    m_LastIdentified = info;
                    // Stores the Guid on the output as well as returning it.
                    m_GameObjectOutput.GameObjectValue = info.Guid;
                    return info.Guid;
                    
                }
            }

            // Reached on a miss or when no ancestor is identified. m_LastIdentified is left as it
            // was, which is harmless because m_LastValid is false.
            m_LastObjectName = "none";
            m_LastValid = false;
            return System.Guid.Empty;
               
        }

        /// <summary>
        /// Replaces the settings wholesale, so fields missing from the new JSON fall back to their
        /// defaults.
        /// </summary>
        public override void SetExtraDataAfterCompileIO(string extraData)
        {
            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraData);
        }

        #endregion
    }
}
