/*
 * Outputs the unit-length direction of a Vector3 input. The static constructor declares one
 * Vector3 input and one Vector3 output. MakeIO binds them and registers Normalize as the output's
 * getter, so the result is recomputed from the current input each time the output is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes {

    public class NormalizeV3Node : NodeBase, INodeBase {

		public static string NODE_GUID { get { return "ca691b24-3af5-441d-b0e4-9f1b0eff4b99"; } }
		public static string NODE_CLASS_NAME { get { return "Normalize (x,y,z)"; } }

		public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
		public override string NodeClassName { get { return NODE_CLASS_NAME; } }

		private static List<NodeFactory.VarType> m_InputTypes;
		public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }

		private static List<NodeFactory.VarType> m_OutputTypes;
		public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

		private InputBase m_ValueInput;
		private Vector3Output m_ResultOutput;

		public NormalizeV3Node (NodeTree nodeTree, System.Guid nodeInstanceGuid) : base (nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}
		public NormalizeV3Node (NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}

		static NormalizeV3Node() {
			m_InputTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Vector3 };
			m_OutputTypes = new List<NodeFactory.VarType>{ NodeFactory.VarType.Vector3 };
		}

		protected override void MakeIO (FileIO.NodeFileEntry nodeFileEntry) {
			m_ValueInput = Inputs [0];
			m_ValueInput.DisplayName = "value";

			// The as cast depends on the base creating a Vector3Output at index 0 from
			// m_OutputTypes.
			m_ResultOutput = Outputs [0] as Vector3Output;
			m_ResultOutput.DisplayName = "result";
			m_ResultOutput.SetGetValueFunc (Normalize);
		}

		/// <summary>
		/// Uses Unity's normalized property, which returns a zero vector when the input is too
		/// short to normalize. For example, (0, 3, 4) has length 5 and becomes (0, 0.6, 0.8).
		/// </summary>
		private Vector3 Normalize() {
			return m_ValueInput.GetVector3().normalized;
		}

	}
}
