/*
 * Turns a rotation, supplied as a Vector4 holding quaternion components, into six direction
 * vectors: right, forward, up, left, back and down. MakeIO gives each output a function that
 * rotates the matching Unity axis by the current input rotation whenever the output is read.
 * Nothing is cached between reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

public class RotationToDirectionNode : NodeBase, INodeBase
{
	/// <summary>
	/// One Vector4 input and six Vector3 outputs; their indexes decide which port each saved
	/// connection lands on in MakeIO.
	/// </summary>
	private static List<NodeFactory.VarType> m_InputTypes;
	private static List<NodeFactory.VarType> m_OutputTypes;

	private InputBase			m_RotationInput;
	private Vector3Output		m_LeftOutput;
	private Vector3Output		m_ForwardOutput;
	private Vector3Output		m_UpOutput;
	private Vector3Output		m_RightOutput;
	private Vector3Output		m_BackOutput;
	private Vector3Output		m_DownOutput;

	// INodeBase
	public static string NODE_GUID => "dd29f922-d842-442e-bf49-9964553191ae";
	public static string NODE_CLASS_NAME => "Rotation To Direction";
	public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
	public override string NodeClassName => NODE_CLASS_NAME;
	public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
	public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

	static RotationToDirectionNode()
	{
		List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();

		inputTypes.Add(NodeFactory.VarType.Vector4);

		m_InputTypes = inputTypes;

		List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();

		outputTypes.Add(NodeFactory.VarType.Vector3);
		outputTypes.Add(NodeFactory.VarType.Vector3);
		outputTypes.Add(NodeFactory.VarType.Vector3);
		outputTypes.Add(NodeFactory.VarType.Vector3);
		outputTypes.Add(NodeFactory.VarType.Vector3);
		outputTypes.Add(NodeFactory.VarType.Vector3);

		m_OutputTypes = outputTypes;
	}

	public RotationToDirectionNode(NodeTree nodeTree, Guid nodeInstanceGuid) :
		base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
	{
	}

	public RotationToDirectionNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
		base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
	{
	}

	protected override void MakeIO(NodeFileEntry nodeFileEntry)
	{
		m_RotationInput = Inputs[0];
		m_RotationInput.DisplayName = "rotation";

		// Output order is right, forward, up, left, back, down, not the order of the fields; saved
		// connections follow these indexes.
		m_RightOutput = Outputs[0] as Vector3Output;
		m_RightOutput.DisplayName = "right";
		m_RightOutput.SetGetValueFunc(() => { return GetDirection(Vector3.right); });

		m_ForwardOutput = Outputs[1] as Vector3Output;
		m_ForwardOutput.DisplayName = "forward";
		m_ForwardOutput.SetGetValueFunc(() => { return GetDirection(Vector3.forward); });

		m_UpOutput = Outputs[2] as Vector3Output;
		m_UpOutput.DisplayName = "up";
		m_UpOutput.SetGetValueFunc(() => { return GetDirection(Vector3.up); });

		m_LeftOutput = Outputs[3] as Vector3Output;
		m_LeftOutput.DisplayName = "left";
		m_LeftOutput.SetGetValueFunc(() => { return GetDirection(Vector3.left); });

		m_BackOutput = Outputs[4] as Vector3Output;
		m_BackOutput.DisplayName = "back";
		m_BackOutput.SetGetValueFunc(() => { return GetDirection(Vector3.back); });

		m_DownOutput = Outputs[5] as Vector3Output;
		m_DownOutput.DisplayName = "down";
		m_DownOutput.SetGetValueFunc(() => { return GetDirection(Vector3.down); });
	}

	private Vector3 GetDirection(Vector3 localDirection)
	{
		Quaternion rotation = Quaternion.identity;

		// Without a valid connection the rotation stays identity, so each output returns its own
		// axis, for example forward gives (0, 0, 1).
		if (m_RotationInput.HasValidConnection())
		{
			Vector4 quat = m_RotationInput.GetVector4();
			// Components are used as given, in x, y, z, w order, with no normalizing.
			rotation = new Quaternion(quat.x, quat.y, quat.z, quat.w);
		}

		// Example: a 90 degree turn about y, (0, 0.7071, 0, 0.7071), maps forward (0, 0, 1) to
		// about (1, 0, 0).
		return  rotation * localDirection;
	}
}
