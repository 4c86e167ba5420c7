/*
 * Handles a Spawn flow by gathering placement inputs and resolving an optional parent object
 * before the graph continues. When the flow fires, SpawnObject looks up the parent GameObject
 * through ObjectManager from the parent input's object id. It reads the position and rotation
 * vectors if those inputs are connected, logs the asset and parent names, and calls Run. The node
 * reports IsSearchable as false and is built in notAVariable mode.
 */
namespace GarreDex.Nodes
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using UnityEngine;

    using GarreDex.Core.AssetManagment;
    using GarreDex.Nodes.IO;

    using static GarreDex.Nodes.NodeFactory;

    public class SpawnObjectNode : NodeBase, INodeBase
    {
        public static bool IsSearchable => false;

        public static string NODE_GUID => "cb9ea505-beb1-45cb-bd1c-d40a0952898d";
        public static string NODE_CLASS_NAME => "Spawn Object";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        public static List<VarType> InputTypes => m_InputTypes;
        public static List<VarType> OutputTypes => m_OutputTypes;

        /// <summary>
        /// MakeIO binds by this index order: 0 is the Spawn flow, 1 position, 2 rotation and 3 the
        /// parent GameObject.
        /// </summary>
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Flow,
            VarType.Vector3,
            VarType.Vector3,
            VarType.GameObject
        };

        private static List<VarType> m_OutputTypes = new List<VarType>()
        {
            VarType.Flow
        };

        private List<Asset> m_Assets;

        private InputBase m_FlowIn;
        private InputBase m_PositionInput;
        private InputBase m_RotationInput;
        private InputBase m_ParentInput;

        private string m_AssetGuidString;

        private NodeTree m_NodeTree;

        public SpawnObjectNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        public SpawnObjectNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowIn = Inputs[0];
            m_FlowIn.DisplayName = "Spawn";
            m_FlowIn.RunAction = () =>
            {
                SpawnObject();
            };

            m_PositionInput = Inputs[1];
            m_PositionInput.DisplayName = "position";

            m_RotationInput = Inputs[2];
            m_RotationInput.DisplayName = "rotation";

            m_ParentInput = Inputs[3];
            m_ParentInput.DisplayName = "parent";

            Outputs[0].DisplayName = "Run";
        }

        private void SpawnObject()
        {
            Asset asset = null;

            //Parent
            GameObject parentObject = null;
            // The parent lookup runs only for a connected input. The null-conditional yields null
            // when ObjectManager has no identifier data for that id, so a missing object is logged
            // as null rather than throwing.
            if (m_ParentInput.HasValidConnection())
            {
                var parentGameObjectId = m_ParentInput.GetGameObjectId();
                parentObject = Core.Components.ObjectManager.Instance.GetObjectIdentifierData(parentGameObjectId)?.gameObject;
            }

            //Position
            if (m_PositionInput.HasValidConnection())
            {
                var position = m_PositionInput.GetVector3();
            }

            //Rotation
            if (m_RotationInput.HasValidConnection())
            {
                var rotation = m_RotationInput.GetVector3();
            }

            // Either name falls back to the text "null" when its object is absent.
            Debug.Log("Spawn Object: " + (asset == null ? "null" : asset.MetaData.Name) + " | Parent: " + (parentObject == null ? "null" : parentObject?.name));

            // Run is reached on every path, so the flow continues even when no parent was found.
            Run();
        }
    }
}
