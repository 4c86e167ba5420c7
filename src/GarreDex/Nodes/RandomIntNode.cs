/*
 * Produces random ints for the graph, either in a range or as 0 or 1. The static constructor sets
 * three Int inputs (seed, min, max) and two Int outputs, and also creates a Random shared by all
 * instances of this class. MakeIO registers GetRandom and GetRandom01 as getters, so each read of
 * an output draws a new value from the m_Random they share.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes {

	public class RandomIntNode : NodeBase, INodeBase {

		public static string NODE_GUID { get { return "a5c13296-8154-4399-bc4b-be74050ec4f1"; } }
		public static string NODE_CLASS_NAME { get { return "Random Number/Boolean"; } }

		public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
		public override string NodeClassName { get { return NODE_CLASS_NAME; } }

		private static List<NodeFactory.VarType> m_InputTypes;
		public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }

		private static List<NodeFactory.VarType> m_OutputTypes;
		public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

		private InputBase m_SeedInput;
		private InputBase m_MinInput;
		private InputBase m_MaxInput;
		private IntOutput m_RandomResult;
		private IntOutput m_RandomBoolResult;
		private static System.Random m_StaticRandom;
		private System.Random m_Random;

		public RandomIntNode (NodeTree nodeTree, System.Guid nodeInstanceGuid) : base (nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}
		public RandomIntNode (NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}

		static RandomIntNode() {
			m_InputTypes = new List<NodeFactory.VarType> {NodeFactory.VarType.Int, NodeFactory.VarType.Int, NodeFactory.VarType.Int };
			m_OutputTypes = new List<NodeFactory.VarType>{NodeFactory.VarType.Int, NodeFactory.VarType.Int};
			m_StaticRandom = new System.Random ();
		}

		protected override void MakeIO (FileIO.NodeFileEntry nodeFileEntry) {
			m_SeedInput = Inputs [0];
			m_SeedInput.DisplayName = "seed";
			m_MinInput = Inputs [1];
			m_MinInput.DisplayName = "min";
			m_MaxInput = Inputs [2];
			m_MaxInput.DisplayName = "max";
			m_RandomResult = Outputs [0] as IntOutput;
			m_RandomResult.DisplayName = "random";
			m_RandomResult.SetGetValueFunc (GetRandom);
			m_RandomBoolResult = Outputs [1] as IntOutput;
			m_RandomBoolResult.DisplayName = "random bool";
			m_RandomBoolResult.SetGetValueFunc (GetRandom01);
		}

		private int GetRandom(){

			// Whichever getter runs first chooses this source once, so later changes to the seed
			// are ignored.
			if( m_Random == null ) {
				m_Random = m_SeedInput.HasValidConnection() ? new System.Random (m_SeedInput.GetInt ()) : m_StaticRandom;
			}

			if( m_MinInput.HasValidConnection() && m_MaxInput.HasValidConnection() ){
				// Max is exclusive, so min 1 and max 7 give 1 to 6. Equal bounds return min, and a
				// min above max makes Random.Next throw ArgumentOutOfRangeException.
				return m_Random.Next( m_MinInput.GetInt(), m_MaxInput.GetInt() );
			}
			else if ( m_MaxInput.HasValidConnection() ){
				// Returns 0 up to max − 1. A max of 0 gives 0, and a negative max throws
				// ArgumentOutOfRangeException.
				return m_Random.Next( m_MaxInput.GetInt() );
			}
			return m_Random.Next ();
		}

		private int GetRandom01(){
			if( m_Random == null ) {
				// When unseeded, this path creates its own new Random rather than using
				// m_StaticRandom. GetRandom then reuses that Random if it runs later.
				m_Random = m_SeedInput.HasValidConnection() ? new System.Random (m_SeedInput.GetInt ()) : new System.Random();
			}
			// The upper bound 2 is exclusive, so the result is only ever 0 or 1.
			return m_Random.Next ( 0, 2 );
		}

	}
}
