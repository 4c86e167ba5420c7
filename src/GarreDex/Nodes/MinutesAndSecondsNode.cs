/*
 * Splits a number of seconds into whole minutes and leftover whole seconds as a step in the
 * graph's flow. The static constructor sets the ports to Flow and Float in, and Flow plus two Int
 * outputs out. MakeIO binds and names those ports and hooks RunAction to the flow input. Unlike
 * getter-based nodes, this one writes its results into the Int outputs when flow arrives and then
 * calls Run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes {

	public class MinutesAndSecondsNode : NodeBase, INodeBase {

		public static string NODE_GUID { get { return "c95c4e8a-391b-482f-a814-4c5a4ba38b3c"; } }
		public static string NODE_CLASS_NAME { get { return "Minutes & Seconds"; } }

		public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
		public override string NodeClassName { get { return NODE_CLASS_NAME; } }

		private static List<NodeFactory.VarType> m_InputTypes;
		public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }

		private static List<NodeFactory.VarType> m_OutputTypes;
		public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

		private InputBase m_FlowInput;
		private InputBase m_SecondsInput;
		private OutputBase m_FlowOutput;
		private IntOutput m_MinutesOutput;
		private IntOutput m_SecondsOutput;

		public MinutesAndSecondsNode (NodeTree nodeTree, System.Guid nodeInstanceGuid) : base (nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}
		public MinutesAndSecondsNode (NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base (nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable) {}

		/// <summary>
		/// Runs before any instance exists, so the type lists are set when the constructors pass
		/// them to the base.
		/// </summary>
		static MinutesAndSecondsNode() {
			m_InputTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Flow, NodeFactory.VarType.Float };
			m_OutputTypes = new List<NodeFactory.VarType>{ NodeFactory.VarType.Flow, NodeFactory.VarType.Int, NodeFactory.VarType.Int };
		}

		protected override void MakeIO (FileIO.NodeFileEntry nodeFileEntry) {
			m_FlowInput = Inputs [0];
			m_FlowInput.DisplayName = "";
			m_FlowInput.RunAction = RunAction;
			m_SecondsInput = Inputs [1];
			m_SecondsInput.DisplayName = "seconds";

			m_FlowOutput = Outputs [0];
			m_FlowOutput.DisplayName = "";
			m_MinutesOutput = Outputs [1] as IntOutput;
			m_MinutesOutput.DisplayName = "minutes";
			m_SecondsOutput = Outputs [2] as IntOutput;
			m_SecondsOutput.DisplayName = "seconds";
		}

		public void RunAction(){
			// When the seconds input is unconnected, the outputs are left untouched and keep their
			// earlier values. Run is still called on both paths.
			if (m_SecondsInput.HasValidConnection()) {
				var seconds = m_SecondsInput.GetFloat ();
				int minutes;
				int remainingSeconds;
				ConvertSecondsToMinutesSeconds(seconds, out minutes, out remainingSeconds );
				m_MinutesOutput.IntValue = minutes;
				m_SecondsOutput.IntValue = remainingSeconds;
			}
			Run ();
		}

		/// <summary>
		/// Both parts truncate toward zero. For 125.7, 125.7 / 60 = 2.095 gives 2 minutes, and
		/// 125.7 % 60 = 5.7 gives 5 seconds. A negative total keeps its sign in both parts, so -75
		/// gives -1 and -15.
		/// </summary>
		private void ConvertSecondsToMinutesSeconds(float totalSeconds, out int minutes, out int seconds ){
			minutes = (int)(totalSeconds / 60);
			seconds = (int)(totalSeconds % 60);
		}
	}
}
