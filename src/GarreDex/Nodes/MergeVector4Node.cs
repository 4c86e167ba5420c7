/*
 * Builds a Vector4 from four float inputs in the node graph. The static constructor sets the ports
 * to four Float inputs and one Vector4 output, and both instance constructors pass that layout to
 * the base. MakeIO binds those ports to fields, names them and registers CreateVector as the
 * output's getter. The vector is therefore assembled from the current inputs each time the output
 * is read, not stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes {

    public class MergeVector4Node : NodeBase, INodeBase {

		public static string NODE_GUID { get { return "a6d2b48b-0c50-41a2-b716-1ced43c6eaa8"; } }
		public static string NODE_CLASS_NAME { get { return "Merge (x,y,z,w)"; } }

		/// <summary>
		/// Parses NODE_GUID on every access, so the returned Guid always matches the string
		/// constant.
		/// </summary>
		public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
		public override string NodeClassName { get { return NODE_CLASS_NAME; } }

		private static List<NodeFactory.VarType> m_InputTypes;
		public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }

		private static List<NodeFactory.VarType> m_OutputTypes;
		public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

		private InputBase m_XValueInput;
		private InputBase m_YValueInput;
		private InputBase m_ZValueInput;
		private InputBase m_WValueInput;
		private Vector4Output m_Result;

		public MergeVector4Node (NodeTree nodeTree, System.Guid nodeInstanceGuid) : base (nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}
		public MergeVector4Node (NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}

		/// <summary>
		/// Runs before the first instance is built, so m_InputTypes and m_OutputTypes are already
		/// set when the constructors hand them to the base.
		/// </summary>
		static MergeVector4Node() {
			m_InputTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Float, NodeFactory.VarType.Float, NodeFactory.VarType.Float, NodeFactory.VarType.Float };
			m_OutputTypes = new List<NodeFactory.VarType>{ NodeFactory.VarType.Vector4 };
		}

		protected override void MakeIO (FileIO.NodeFileEntry nodeFileEntry) {
			m_XValueInput = Inputs [0];
			m_XValueInput.DisplayName = "x";
			m_YValueInput = Inputs [1];
			m_YValueInput.DisplayName = "y";
			m_ZValueInput = Inputs [2];
			m_ZValueInput.DisplayName = "z";
			m_WValueInput = Inputs [3];
			m_WValueInput.DisplayName = "w";

			// Relies on the base having created a Vector4Output at index 0 from m_OutputTypes,
			// since the as cast yields null for any other type.
			m_Result = Outputs [0] as Vector4Output;
			m_Result.DisplayName = "result";
			m_Result.SetGetValueFunc (CreateVector);

			// Each of the four float inputs also accepts String connections.
			SetInputCompatibleTypes (m_XValueInput, NodeFactory.VarType.String);
			SetInputCompatibleTypes (m_YValueInput, NodeFactory.VarType.String);
			SetInputCompatibleTypes (m_ZValueInput, NodeFactory.VarType.String);
			SetInputCompatibleTypes (m_WValueInput, NodeFactory.VarType.String);
		}

		private Vector4 CreateVector() {
			return new Vector4( m_XValueInput.GetFloat(), m_YValueInput.GetFloat(), m_ZValueInput.GetFloat(), m_WValueInput.GetFloat() );
		}

	}

}
