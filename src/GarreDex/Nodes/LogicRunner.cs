/*
 * Loads a location's node logic from a JSON file and drives a world tree and a location tree while
 * running. LoadLogicFileLocal stores the reference provider, builds the location tree and rewires
 * group connectors through PatchGroups. SetRunTree raises OnIsRunningChanged, to which Awake
 * subscribes StartRun, so switching on runs every StartNode in both trees once. After that, each
 * Update runs every UpdateNode in both trees every frame until the flag is cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using GarreDex.Core.Misc;
using GarreDex.Core.Nodes;
using GarreDex.Core.Plugins;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
	public class LogicRunner : MonoBehaviour, ILogicRunner
	{

		private const string TEMP_FILE_NAME = "currentLocationLogicTempFile.wbl";

		[SerializeField]
		private GameObject m_ReferenceProviderGO = null;

		private NodeTree m_WorldNodeTree;
		private NodeFile m_WorldNodeFile;

		private NodeTree m_LocationNodeTree;
		private NodeFile m_LocationNodeFile;

		/// <summary>
		/// Read by Update and IsRunning. Only SetRunTree changes it and notifies listeners.
		/// </summary>
		private bool m_RunTree;

		private IReferenceProvider m_ReferenceProvider;
		private NodeFactory m_NodeFactory;
		public event Action<bool> OnIsRunningChanged;

		public NodeTree WorldNodeTree => m_WorldNodeTree;
		public NodeFile WorldNodeFile => m_WorldNodeFile;
		public string WorldNodeFilePath => "";
		public NodeTree LocationNodeTree => m_LocationNodeTree;
		public NodeFile LocationNodeFile => m_LocationNodeFile;
		/// <summary>
		/// Reads m_ReferenceProvider, which is only set by LoadLogicFileLocal, so call that first.
		/// </summary>
		public string LocationNodeFilePath => m_ReferenceProvider.LoadedLocation.LogicPath;
		public bool IsRunning => m_RunTree;

		private void Awake()
		{
			m_NodeFactory = new NodeFactory();
			// Because of this subscription, SetRunTree(true) fires the start nodes. OnDestroy
			// removes it.
			OnIsRunningChanged += StartRun;
		}

		private void OnDestroy()
		{
			OnIsRunningChanged -= StartRun;
		}

		private void Update()
		{
			if (!m_RunTree)
			{
				return;
			}

			// The world tree runs before the location tree on every frame.
			RunNodeTree(m_WorldNodeTree);
			RunNodeTree(m_LocationNodeTree);
		}

		public void RefreshNodeFactory()
		{
			m_NodeFactory?.Refresh(m_ReferenceProvider);
		}

		/// <summary>
		/// Refreshes the factory with the new provider before loading, so nodes built from the file
		/// resolve through it. If the file cannot be read, the caller gets an empty tree and
		/// fileContent "{}". CompileIO, the runner back-reference and group patching follow in that
		/// order.
		/// </summary>
		public void LoadLogicFileLocal(string path, IReferenceProvider referenceProvider, out string fileContent)
		{
			m_ReferenceProvider = referenceProvider;
			m_NodeFactory?.Refresh(referenceProvider);
			m_LocationNodeFile = LoadNodeTree(path, out m_LocationNodeTree, out fileContent);
			if (m_LocationNodeTree == null)
			{
				m_LocationNodeTree = new NodeTree(m_ReferenceProvider, m_NodeFactory);
			}
			m_LocationNodeTree.CompileIO();
			m_LocationNodeTree.LogicRunner = this;
			PatchGroups();
		}

		public void SetRunTree(bool runTree)
		{
			m_RunTree = runTree;
			// The event is raised even when the value is unchanged, so calling SetRunTree(true)
			// twice runs every StartNode twice.
			OnIsRunningChanged?.Invoke(m_RunTree);
		}
		/// <summary>
		/// Scans the location tree first, then the world tree, for a GameObjectNode whose ObjectId
		/// matches. Guid.Empty never matches.
		/// </summary>
		public bool NodeTreesContainObject(Guid objectGuid)
		{
			if (objectGuid == Guid.Empty)
			{
				return false;
			}

			if (m_LocationNodeTree?.NodeList != null)
			{
				foreach (KeyValuePair<Guid, NodeBase> pair in m_LocationNodeTree.NodeList)
				{
					if (pair.Value is GameObjectNode node && node.ObjectId == objectGuid)
					{
						return true;
					}
				}
			}

			if (m_WorldNodeTree?.NodeList != null)
			{
				foreach (KeyValuePair<Guid, NodeBase> pair in m_WorldNodeTree.NodeList)
				{
					if (pair.Value is GameObjectNode node && node.ObjectId == objectGuid)
					{
						return true;
					}
				}
			}

			return false;
		}

		private NodeFile LoadNodeTree(string path, out NodeTree nodeTree, out string fileContent)
		{
			// The run flag is captured here and written back on both the failure path and the
			// success path.
			bool runningState = m_RunTree;
			var fileString = "{}";
			// The tree is created before the try so the out parameter is always assigned, even
			// when reading fails.
			nodeTree = new NodeTree(m_ReferenceProvider, m_NodeFactory);
			nodeTree.CurrentGroupGuid = NodeTree.INVALID_GUID;
			try
			{
				StreamReader reader = File.OpenText(path);
				fileString = reader.ReadToEnd();
				fileContent = fileString;
				reader.Close();
			}
			catch (Exception)
			{
				m_RunTree = runningState;
				fileContent = "{}";
				return new NodeFile();
			}

			// Parsing and BuildTree sit outside the try, so malformed JSON throws to the caller
			// instead of yielding an empty file.
			var nodeFile = NodeFile.LoadFromJsonString(fileString);
			nodeFile.BuildTree(nodeTree, m_ReferenceProvider);
			Debug.Log("successfully loaded NodeTree file from " + path);
			m_RunTree = runningState;
			return nodeFile;
		}

		private void StartRun(bool isRunning)
		{
			// Start nodes run only when the flag switches on.
			if (!isRunning)
			{
				return;
			}

			StartRunNodeTree(m_WorldNodeTree);
			StartRunNodeTree(m_LocationNodeTree);
		}

		private void RunNodeTree(NodeTree nodeTree)
		{
			if (nodeTree == null)
			{
				return;
			}

			foreach (KeyValuePair<Guid, NodeBase> pair in nodeTree.NodeList)
			{
				if (pair.Value is UpdateNode updateNode)
				{
					updateNode.Run();
				}
			}
		}

		private void StartRunNodeTree(NodeTree nodeTree)
		{
			if (nodeTree == null)
			{
				return;
			}

			foreach (KeyValuePair<Guid, NodeBase> pair in nodeTree.NodeList)
			{
				if (pair.Value is StartNode startNode)
				{
					startNode.Run();
				}
			}
		}

		/// <summary>
		/// Collects every GroupNode in the location tree before patching any of them, so each patch
		/// set can resolve connectors that belong to other groups.
		/// </summary>
		private void PatchGroups()
		{
			var groupNodes = new List<GroupNode>();
			foreach (KeyValuePair<Guid, NodeBase> nodePair in m_LocationNodeTree.NodeList)
			{
				if (nodePair.Value is GroupNode groupNode)
				{
					groupNodes.Add(groupNode);
				}
			}

			foreach (GroupNode groupNode in groupNodes)
			{
				PatchGroupIOReferences(m_LocationNodeTree, groupNode.GroupPatchSet, groupNodes);
			}
		}

		/// <summary>
		/// For each pair of external and internal connectors, it links an internal input to the
		/// output behind the external guid. If there is no direct output, the guid is treated as
		/// another group's connector and expanded to that group's internal outputs. Every found
		/// output points to the input, and the input keeps only the last one. Example: external
		/// resolves to outputs A and B, so both point to the input and the input references B.
		/// Outward patches mirror this with inputs and outputs swapped.
		/// </summary>
		private void PatchGroupIOReferences(NodeTree nodeTree, GroupNode.PatchSet patchSet, List<GroupNode> groupNodes)
		{
			foreach (GroupNode.Patch inwardsPatch in patchSet.InwardsPatches)
			{
				foreach (Guid externalConnectorGuid in inwardsPatch.ExternalConnectors)
				{
					foreach (Guid internalConnectorGuid in inwardsPatch.InternalConnectors)
					{
						InputBase nodeInput = nodeTree.FindInput(internalConnectorGuid);
						if (nodeInput == null)
						{
							continue;
						}

						var nodeOutputList = new List<OutputBase>();
						OutputBase nodeOutput = nodeTree.FindOutput(externalConnectorGuid);
						if (nodeOutput != null)
						{
							nodeOutputList.Add(nodeOutput);
						}

						// The fallback is used only when no direct output carries the guid.
						if (nodeOutputList.Count == 0)
						{
							nodeOutputList.AddRange(FindOutputsInsideGroups(nodeTree, groupNodes, externalConnectorGuid));
						}

						if (nodeOutputList.Count != 0)
						{
							foreach (OutputBase output in nodeOutputList)
							{
								output.InputReference = nodeInput.InputGuid;
							}
							nodeInput.OutputReference = nodeOutputList.Last().OutputGuid;
						}
					}
				}
			}

			// Links an internal output to the input or inputs behind each external connector.
			foreach (GroupNode.Patch outwardsPatch in patchSet.OutwardsPatches)
			{
				foreach (Guid externalConnectorGuid in outwardsPatch.ExternalConnectors)
				{
					foreach (Guid internalConnectorGuid in outwardsPatch.InternalConnectors)
					{
						OutputBase nodeOutput = nodeTree.FindOutput(internalConnectorGuid);
						if (nodeOutput == null)
						{
							continue;
						}

						var nodeInputList = new List<InputBase>();
						InputBase nodeInput = nodeTree.FindInput(externalConnectorGuid);
						if (nodeInput != null)
						{
							nodeInputList.Add(nodeInput);
						}

						if (nodeInputList.Count == 0)
						{
							nodeInputList.AddRange(FindInputInsideGroups(nodeTree, groupNodes, externalConnectorGuid));
						}

						if (nodeInputList.Count != 0)
						{
							foreach (InputBase input in nodeInputList)
							{
								input.OutputReference = nodeOutput.OutputGuid;
							}
							nodeOutput.InputReference = nodeInputList.Last().InputGuid;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns at the first outward patch whose GroupConnector matches, with the internal
		/// outputs found for it. Internal guids that are not outputs are skipped. The result is
		/// empty when no patch matches or the matching patch has no internal connectors. This looks
		/// one level deep only.
		/// </summary>
		private List<OutputBase> FindOutputsInsideGroups(NodeTree nodeTree, List<GroupNode> groupNodes, Guid groupOutputGuid)
		{
			var internalNodesOutputs = new List<OutputBase>();
			foreach (GroupNode groupNode in groupNodes)
			{
				foreach (GroupNode.Patch outwardsPatch in groupNode.GroupPatchSet.OutwardsPatches)
				{
					if (groupOutputGuid != outwardsPatch.GroupConnector)
					{
						continue;
					}

					if (outwardsPatch.InternalConnectors.Count == 0)
					{
						return internalNodesOutputs;
					}

					foreach (Guid internalConnectorGuid in outwardsPatch.InternalConnectors)
					{
						OutputBase nodeOutput = nodeTree.FindOutput(internalConnectorGuid);
						if (nodeOutput != null)
						{
							internalNodesOutputs.Add(nodeOutput);
						}
					}

					return internalNodesOutputs;
				}
			}

			return internalNodesOutputs;
		}

		/// <summary>
		/// Mirrors FindOutputsInsideGroups for inward patches, collecting internal inputs. The
		/// first matching patch decides the result.
		/// </summary>
		private List<InputBase> FindInputInsideGroups(NodeTree nodeTree, List<GroupNode> groupNodes, Guid groupInputGuid)
		{
			var internalNodesInputs = new List<InputBase>();
			foreach (GroupNode groupNode in groupNodes)
			{
				foreach (GroupNode.Patch inwardsPatch in groupNode.GroupPatchSet.InwardsPatches)
				{
					if (groupInputGuid != inwardsPatch.GroupConnector)
					{
						continue;
					}

					if (inwardsPatch.InternalConnectors.Count == 0)
					{
						return internalNodesInputs;
					}

					foreach (Guid internalConnectorGuid in inwardsPatch.InternalConnectors)
					{
						InputBase nodeInput = nodeTree.FindInput(internalConnectorGuid);
						if (nodeInput != null)
						{
							internalNodesInputs.Add(nodeInput);
						}
					}

					return internalNodesInputs;
				}
			}

			return internalNodesInputs;
		}
	}
}
