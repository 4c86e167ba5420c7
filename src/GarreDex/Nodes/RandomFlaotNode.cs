/*
 * Produces random floats for the graph, either across a min–max range or between 0 and 1. The
 * static constructor sets the ports (an Int seed and Float min and max in, two Float outputs out)
 * and creates one Random shared by all instances of this class. MakeIO registers GetRandom and
 * GetRandom01 as output getters, so each read draws a new number. Both getters draw from the same
 * m_Random.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes {

	public class RandomFlaotNode : NodeBase, INodeBase {

		public static string NODE_GUID { get { return "698f9c44-7349-47d2-a24c-fb0d8415a073"; } }
		public static string NODE_CLASS_NAME { get { return "Random Float"; } }

		public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
		public override string NodeClassName { get { return NODE_CLASS_NAME; } }

		private static List<NodeFactory.VarType> m_InputTypes;
		public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }

		private static List<NodeFactory.VarType> m_OutputTypes;
		public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

		private InputBase m_SeedInput;
		private InputBase m_MinInput;
		private InputBase m_MaxInput;
		private FloatOutput m_RandomResult;
		private FloatOutput m_Random01Result;
		/// <summary>
		/// Shared by every instance that has no seed connected, so their draws interleave in one
		/// sequence.
		/// </summary>
		private static System.Random m_StaticRandom;
		private System.Random m_Random;

		public RandomFlaotNode (NodeTree nodeTree, System.Guid nodeInstanceGuid) : base (nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}
		public RandomFlaotNode (NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}

		static RandomFlaotNode() {
			m_InputTypes = new List<NodeFactory.VarType> {NodeFactory.VarType.Int, NodeFactory.VarType.Float, NodeFactory.VarType.Float };
			m_OutputTypes = new List<NodeFactory.VarType>{NodeFactory.VarType.Float, NodeFactory.VarType.Float};
			m_StaticRandom = new System.Random();
		}

		protected override void MakeIO (FileIO.NodeFileEntry nodeFileEntry) {
			m_SeedInput = Inputs [0];
			m_SeedInput.DisplayName = "seed";
			m_MinInput = Inputs [1];
			m_MinInput.DisplayName = "min";
			m_MaxInput = Inputs [2];
			m_MaxInput.DisplayName = "max";
			m_RandomResult = Outputs [0] as FloatOutput;
			m_RandomResult.DisplayName = "random";
			m_RandomResult.SetGetValueFunc (GetRandom);
			m_Random01Result = Outputs [1] as FloatOutput;
			m_Random01Result.DisplayName = "random 01";
			m_Random01Result.SetGetValueFunc (GetRandom01);
		}

		private float GetRandom(){

			// Whichever getter runs first picks the source once. It uses a new Random seeded from
			// the seed input if that input is connected, and the shared one otherwise. Later
			// changes to the seed are not picked up.
			if( m_Random == null ) {
				m_Random = m_SeedInput.HasValidConnection() ? new System.Random (m_SeedInput.GetInt ()) : m_StaticRandom;
			}

			if( m_MinInput.HasValidConnection() && m_MaxInput.HasValidConnection() ){
				// NextDouble lies in [0, 1). With min 2, max 6 and a draw of 0.25, the result is 2
				// + 4 × 0.25 = 3. If min is above max, values run down from min instead.
				return UnityEngine.Mathf.Lerp( m_MinInput.GetFloat(), m_MaxInput.GetFloat(), (float)m_Random.NextDouble () );
			}
			else if ( m_MaxInput.HasValidConnection() ){
				return UnityEngine.Mathf.Lerp( m_MinInput.GetFloat(), m_MaxInput.GetFloat(), (float)m_Random.NextDouble () );
			}
			// With max unconnected, the result is Next's non-negative int below int.MaxValue,
			// converted to float.
			return (float)m_Random.Next ();
		}

		private float GetRandom01(){
			if( m_Random == null ) {
				m_Random = m_SeedInput.HasValidConnection() ? new System.Random (m_SeedInput.GetInt ()) : m_StaticRandom;
			}
			// Gives a value in [0, 1) and advances the same sequence that GetRandom uses.
			return (float)m_Random.NextDouble ();
		}

	}
}
