/*
 * Outputs the unit-length direction of a Vector4 input. The static constructor declares one
 * Vector4 input and one Vector4 output. MakeIO binds them and registers Normalize as the output's
 * getter, so the result is recomputed from the current input each time the output is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes {

    public class NormalizeV4Node : NodeBase, INodeBase {

		public static string NODE_GUID { get { return "fd1da3da-18b5-4b6f-875b-298ac7ce0e59"; } }
		public static string NODE_CLASS_NAME { get { return "Normalize (x,y,z,w)"; } }

		public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
		public override string NodeClassName { get { return NODE_CLASS_NAME; } }

		private static List<NodeFactory.VarType> m_InputTypes;
		public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }

		private static List<NodeFactory.VarType> m_OutputTypes;
		public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

		private InputBase m_ValueInput;
		private Vector4Output m_ResultOutput;

		public NormalizeV4Node (NodeTree nodeTree, System.Guid nodeInstanceGuid) : base (nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}
		public NormalizeV4Node (NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}

		static NormalizeV4Node() {
			m_InputTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Vector4 };
			m_OutputTypes = new List<NodeFactory.VarType>{ NodeFactory.VarType.Vector4 };
		}

		protected override void MakeIO (FileIO.NodeFileEntry nodeFileEntry) {
			m_ValueInput = Inputs [0];
			m_ValueInput.DisplayName = "value";

			// The as cast depends on the base creating a Vector4Output at index 0 from
			// m_OutputTypes.
			m_ResultOutput = Outputs [0] as Vector4Output;
			m_ResultOutput.DisplayName = "result";
			m_ResultOutput.SetGetValueFunc (Normalize);
		}

		/// <summary>
		/// Uses Unity's normalized property, which returns a zero vector when the input is too
		/// short to normalize. For example, (1, 1, 1, 1) has length 2 and becomes (0.5, 0.5, 0.5,
		/// 0.5).
		/// </summary>
		private Vector4 Normalize() {
			return m_ValueInput.GetVector4().normalized;
		}

	}
}
