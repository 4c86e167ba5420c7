/*
 * Exposes the main camera's pose as three pull-based outputs: position, rotation packed into a
 * Vector4, and forward (gaze) direction. The node is getter-only and has no inputs. Each output
 * holds a delegate that reads Camera.main's transform at the moment the value is requested, so
 * nothing is cached. Both constructors go through Initialize, which adds the outputs in the same
 * order as OutputTypes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class HeadNode : NodeBase
    {
        public static string NODE_GUID { get => "66ee6931-a74e-483e-9d96-e77b79a8632f"; }
        public static string NODE_CLASS_NAME { get => "Head"; }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>();
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        /// <summary>
        /// The order is position, rotation, direction, matching the Outputs list that Initialize
        /// builds and the Outputs[0..2] indices read from a saved entry.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Vector3,
            NodeFactory.VarType.Vector4,
            NodeFactory.VarType.Vector3
        };
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }



        private Vector3Output m_PositionOutput = null;
        private Vector4Output m_RotationOutput = null;
        private Vector3Output m_DirectionOutput = null;

        public HeadNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = NodeBase.VarMode.getter;
            Initialize(
                nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public HeadNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry):
            base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = NodeBase.VarMode.getter;
            // Outputs[0], [1] and [2] of the saved entry map to position, rotation and gaze
            // direction, in that order.
            Initialize(
               nodeFileEntry.Identity,
               nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
               nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
               nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private void Initialize(System.Guid nodeInstanceGuid,
            System.Guid positionOutputId, System.Guid positionOutputRef,
            System.Guid rotationOutputId, System.Guid rotationOutputRef,
            System.Guid directionOutputId, System.Guid directionOutputRef)
        {
            // Passing GetPosition rather than a value makes the output call it each time it is
            // read.
            m_PositionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, positionOutputId, GetPosition, false);
            m_PositionOutput.InputReference = positionOutputRef;
            Outputs.Add(m_PositionOutput);

            m_RotationOutput = new Vector4Output(NodeTree, nodeInstanceGuid, rotationOutputId, GetRotation, false);
            m_RotationOutput.InputReference = rotationOutputRef;
            Outputs.Add(m_RotationOutput);

            m_DirectionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, directionOutputId, GetGazeDirection, false);
            m_DirectionOutput.InputReference = directionOutputRef;
            Outputs.Add(m_DirectionOutput);

            // Debug names.
            m_PositionOutput.DisplayName = "position";
            m_RotationOutput.DisplayName = "rotation";
            m_DirectionOutput.DisplayName = "gaze direction";
        }

        private Vector3 GetPosition() 
        {
            // Needs a camera tagged MainCamera in the scene, since Camera.main is null otherwise.
            return Camera.main.transform.position;
        }

        private Vector4 GetRotation()
        {
            Quaternion rot = Camera.main.transform.rotation;
            // Copies the quaternion components in x, y, z, w order; for example, the identity
            // rotation becomes (0, 0, 0, 1).
            return new Vector4(rot.x, rot.y, rot.z, rot.w);
        }

        private Vector3 GetGazeDirection()
        {
            // transform.forward is the camera's local +Z axis in world space, as a unit vector.
            return Camera.main.transform.forward;
        }
    }
}
