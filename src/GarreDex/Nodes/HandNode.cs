/*
 * Exposes the tracked rig's left or right hand as a graph node with no inputs and three Vector3
 * outputs: position, rotation and point direction. Each output holds a getter delegate, so the
 * value is read from the rig only when the output is evaluated. One constructor builds a fresh
 * node with new output GUIDs and no connections. The other rebuilds a saved node from a NodeFile
 * entry, restoring the hand choice from its extra-data string. When the rig is absent, every
 * getter returns Vector3.zero instead of failing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
	public class HandNode : NodeBase, INodeBase
	{
		/// <summary>
		/// Chooses which rig getters the outputs call. Any value other than LeftHand, including an
		/// out-of-range parsed number, reads the right hand.
		/// </summary>
		private enum HandType
		{
			LeftHand,
			RightHand
		}

		/// <summary>
		/// Static signature lists exposed through InputTypes and OutputTypes and filled in the
		/// static constructor. The three Vector3 entries line up with the three outputs that
		/// Initialize adds.
		/// </summary>
		private static List<NodeFactory.VarType> m_InputTypes;

		private static List<NodeFactory.VarType> m_OutputTypes;

		private Vector3Output m_PositionOutput;

		private Vector3Output m_RotationOutput;

		private Vector3Output m_GazeDirectionOutput;

		private HandType m_HandType;

		/// <summary>
		/// Raw text the hand type came from. On fallback it is overwritten with the enum name, so
		/// the kept string always names a parsable member.
		/// </summary>
		private string m_HandTypeData;

		private const string LEFT_HAND = "Left Hand";

		private const string RIGHT_HAND = "Right Hand";

		public static string NODE_GUID
		{
			get
			{
				return "ccff5603-5899-4fa5-b2ba-a1dd31da3097";
			}
		}

		public static string NODE_CLASS_NAME
		{
			get
			{
				return "Hand";
			}
		}

		public override Guid NodeClassGuid
		{
			get
			{
				return Guid.Parse(NODE_GUID);
			}
		}

		public override string NodeClassName
		{
			get
			{
				return NODE_CLASS_NAME;
			}
		}

		public static List<NodeFactory.VarType> InputTypes
		{
			get
			{
				return m_InputTypes;
			}
		}

		public static List<NodeFactory.VarType> OutputTypes
		{
			get
			{
				return m_OutputTypes;
			}
		}

		/// <summary>
		/// Creates a brand-new node: each output gets a fresh GUID and an INVALID_GUID connection,
		/// so it starts unconnected on the right hand.
		/// </summary>
		public HandNode(NodeTree nodeTree, Guid nodeInstanceGuid)
			: base(nodeTree, nodeInstanceGuid)
		{
			base.VariableMode = VarMode.getter;
			m_HandTypeData = HandType.RightHand.ToString();
			m_HandType = HandType.RightHand;
			Initialize(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
		}

		/// <summary>
		/// Assumes the entry holds at least three outputs, in the same position, rotation,
		/// point-direction order that Initialize adds them.
		/// </summary>
		public HandNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
			: base(nodeTree, nodeFileEntry.Identity)
		{
			base.VariableMode = VarMode.getter;
			m_HandTypeData = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
			// Enum.TryParse is case-sensitive and accepts member names such as "RightHand" as well
			// as numeric strings ("0" gives LeftHand). Anything else falls back to the right hand.
			if (!Enum.TryParse<HandType>(m_HandTypeData, out m_HandType))
			{
				m_HandTypeData = HandType.RightHand.ToString();
				m_HandType = HandType.RightHand;
			}
			Initialize(nodeFileEntry.Identity, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid, nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);
			// Set after Initialize because the base constructor defaults GroupGuid to
			// INVALID_GUID.
			base.GroupGuid = nodeFileEntry.GroupGuid;
		}

		/// <summary>
		/// The order of the Outputs.Add calls fixes each output's index, and the loading
		/// constructor reads Outputs[0..2] in that same order. Display names are set after
		/// creation, replacing the shared "Vector 3" label.
		/// </summary>
		private void Initialize(Guid nodeInstanceGuid, Guid positionOutputId, Guid positionOutputRef, Guid rotationOutputId, Guid rotationOutputRef, Guid gazeDirectionOutputId, Guid gazeDirectionOutputRef)
		{
			m_PositionOutput = new Vector3Output(base.NodeTree, nodeInstanceGuid, positionOutputId, GetPosition, false, "Vector 3");
			m_PositionOutput.InputReference = positionOutputRef;
			Outputs.Add(m_PositionOutput);
			m_RotationOutput = new Vector3Output(base.NodeTree, nodeInstanceGuid, rotationOutputId, GetRotation, false, "Vector 3");
			m_RotationOutput.InputReference = rotationOutputRef;
			Outputs.Add(m_RotationOutput);
			m_GazeDirectionOutput = new Vector3Output(base.NodeTree, nodeInstanceGuid, gazeDirectionOutputId, GetPointDirection, false, "Vector 3");
			m_GazeDirectionOutput.InputReference = gazeDirectionOutputRef;
			Outputs.Add(m_GazeDirectionOutput);
			m_PositionOutput.DisplayName = "position";
			m_RotationOutput.DisplayName = "rotation";
			m_GazeDirectionOutput.DisplayName = "point direction";
		}

		/// <summary>
		/// A null Rig yields Vector3.zero so downstream nodes still get a value. Otherwise
		/// m_HandType picks the left or right rig call.
		/// </summary>
		private Vector3 GetPosition()
		{
			if (base.NodeTree.ReferenceProvider.HopperReference.Rig == null)
			{
				return Vector3.zero;
			}
			if (m_HandType == HandType.LeftHand)
			{
				return base.NodeTree.ReferenceProvider.HopperReference.Rig.GetLeftHandPosition();
			}
			return base.NodeTree.ReferenceProvider.HopperReference.Rig.GetRightHandPosition();
		}

		/// <summary>
		/// Same null-rig fallback and hand selection as GetPosition, reading the rig's hand
		/// rotation as a Vector3.
		/// </summary>
		private Vector3 GetRotation()
		{
			if (base.NodeTree.ReferenceProvider.HopperReference.Rig == null)
			{
				return Vector3.zero;
			}
			if (m_HandType == HandType.LeftHand)
			{
				return base.NodeTree.ReferenceProvider.HopperReference.Rig.GetLeftHandRotation();
			}
			return base.NodeTree.ReferenceProvider.HopperReference.Rig.GetRightHandRotation();
		}

		private Vector3 GetPointDirection()
		{
			if (base.NodeTree.ReferenceProvider.HopperReference.Rig == null)
			{
				return Vector3.zero;
			}
			if (m_HandType == HandType.LeftHand)
			{
				return base.NodeTree.ReferenceProvider.HopperReference.Rig.GetLeftHandDirection();
			}
			return base.NodeTree.ReferenceProvider.HopperReference.Rig.GetRightHandDirection();
		}

		static HandNode()
		{
			m_InputTypes = new List<NodeFactory.VarType>();
			m_OutputTypes = new List<NodeFactory.VarType>
			{
				NodeFactory.VarType.Vector3,
				NodeFactory.VarType.Vector3,
				NodeFactory.VarType.Vector3
			};
		}
	}
}
