/*
 * Shared base for graph nodes: identity, group, input and output connector lists, a variable-mode
 * bit field and an editable title tied to a UI Toolkit text field. The long constructor decides
 * whether a file entry can be reused and then builds typed connectors, taking GUIDs and
 * connections from the entry or generating new ones. Connections are stored as GUID references on
 * both ends and resolved through the owning NodeTree's lookup tables. Those references are used
 * when running flow (Run, RunFlowOutput), when registering connectors (CompileIO) and when tearing
 * down (DestroyNode clears the partner references before removing the node).
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using GarreDex.Core.Misc;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
	[GenerateRuntimeBindings]
	public abstract class NodeBase : INodeBase
	{
		public const string SYMBOL_FLOW = "connector_symbol_flow";

		public const string SYMBOL_CIRCLE = "connector_symbol_circle";

		public const string SYMBOL_CIRCLE_FILLED = "connector_symbol_filled_circle";

		public const string CLASS_NODE = "node";

		public const string CLASS_TITLE = "node-title-text-field";

		public const string TITLE_NAME = "Title";

		public const string TITLE_TEXT = "Titletext";

		public const string CLASS_CONTENT_BOX = "contentbox";

		public const string CLASS_INPUTS = "inputs";

		public const string CLASS_CENTER = "center";

		public const string CLASS_OUTPUTS = "outputs";

		public const string CLASS_INPUTCONNECTOR = "inputconnector";

		public const string CLASS_INPUTCONNECTOR_LABEL = "inputconnector_label";

		public const string CLASS_INPUTCONNECTOR_SYMBOL = "inputconnector_symbol";

		public const string CLASS_NODE_SELECTED = "node_selected";

		public Guid GroupGuid { get; set; }

		public Guid NodeInstanceGuid { get; protected set; }

		public abstract Guid NodeClassGuid { get; }

		public abstract string NodeClassName { get; }

		public string Description => m_Description;

		public List<InputBase> Inputs { get; protected set; }

		public List<OutputBase> Outputs { get; protected set; }

		public bool IsValid => m_IsValid;

		public VarMode VariableMode { get; set; }

		/// <summary>
		/// Each Is* property tests one bit. For literal (0xA): 0xA &amp; getter(0x8) = 0x8, so
		/// IsGetter is true; 0xA &amp; setter(0x4) = 0, so IsSetter is false.
		/// </summary>
		public bool IsSetter => (VariableMode & VarMode.setter) != 0;

		public bool IsGetter => (VariableMode & VarMode.getter) != 0;

		public bool IsEditable => (VariableMode & VarMode.editable) != 0;

		public NodeTree NodeTree => m_NodeTree;

		/// <summary>
		/// The getter fills a null title lazily with NodeClassName and pushes it into the text
		/// field if one exists. The setter pushes every new value, null included, into the field
		/// label.
		/// </summary>
		public string Title
		{
			get
			{
				if (m_Title == null)
				{
					m_Title = NodeClassName;
					if (m_TitleTextField != null)
					{
						m_TitleTextField.label = NodeClassName;
					}
				}
				return m_Title;
			}
			set
			{
				m_Title = value;
				if (m_TitleTextField != null)
				{
					m_TitleTextField.label = value;
				}
			}
		}

		public bool IsCustomNode => m_IsCustomNode;

		public string OriginAsset => m_OriginAsset;

		/// <summary>
		/// Composite values combine bits. exportInput 0x1C is getter|setter|0x10, exportOutput 0x2C
		/// is getter|setter|0x20, and literal 0xA is editable|getter.
		/// </summary>
		[Flags]
		public enum VarMode
		{
			notAVariable = 0x0,
			editable = 0x2,
			setter = 0x4,
			getter = 0x8,
			exportInput = 0x1C,
			exportOutput = 0x2C,
			literal = 0xA
		}

		protected string m_Description;

		protected bool m_Selected;

		private NodeTree m_NodeTree;

		protected VisualElement m_NodeBox;

		protected TextField m_TitleTextField;

		protected VisualElement m_ContentBox;

		protected VisualElement m_InputBox;

		protected VisualElement m_OutputBox;

		protected VisualElement m_TitleInputField;

		protected string m_Title;

		protected bool m_IsCustomNode;

		protected bool m_IsValid = true;

		protected string m_OriginAsset = "builtin";

		public void SetIsCustomNode(bool value)
		{
			m_IsCustomNode = value;
		}

		public void SetOriginAsset(string value)
		{
			m_OriginAsset = value;
		}

		/// <summary>
		/// Adds no connectors. Subclasses such as HandNode add their own and may overwrite
		/// GroupGuid afterwards.
		/// </summary>
		public NodeBase(NodeTree nodeTree, Guid nodeInstanceGuid)
		{
			m_NodeTree = nodeTree;
			NodeInstanceGuid = nodeInstanceGuid;
			Inputs = new List<InputBase>();
			Outputs = new List<OutputBase>();
			GroupGuid = NodeTree.INVALID_GUID;
		}

		public NodeBase(NodeTree nodeTree, Guid nodeInstanceGuid, NodeFileEntry nodeFileEntry, List<NodeFactory.VarType> inputTypes, List<NodeFactory.VarType> outputTypes, VarMode varMode = VarMode.notAVariable)
		{
			m_NodeTree = nodeTree;
			NodeInstanceGuid = nodeInstanceGuid;
			Inputs = new List<InputBase>();
			Outputs = new List<OutputBase>();
			VariableMode = varMode;
			// The entry is discarded and the node treated as new when the entry is null or a
			// non-empty type list disagrees with the saved count. For example, 2 input types
			// against 3 saved inputs gives fresh GUIDs, no connections and the tree's current
			// group. An empty type list skips the count check.
			bool flag = nodeFileEntry == null || (inputTypes.Count > 0 && nodeFileEntry.Inputs.Count != inputTypes.Count) || (outputTypes.Count > 0 && nodeFileEntry.Outputs.Count != outputTypes.Count);
			GroupGuid = (flag ? nodeTree.CurrentGroupGuid : nodeFileEntry.GroupGuid);
			AddInputs(inputTypes, flag, nodeFileEntry);
			AddOutputs(outputTypes, flag, nodeFileEntry);
			// Virtual hook called last, after inputs and outputs exist. A derived override runs
			// before the derived constructor body, so it sees only state set by field initializers
			// and by this base constructor.
			MakeIO(nodeFileEntry);
		}

		/// <summary>
		/// Appends one input per type, in order. When displayNames is given it must have at least
		/// as many entries as inputTypes. On load, the entry's input at the same index supplies
		/// identity and connection.
		/// </summary>
		public void AddInputs(List<NodeFactory.VarType> inputTypes, bool isNewNode, NodeFileEntry nodeFileEntry, List<string> displayNames = null)
		{
			for (int num = 0; num < inputTypes.Count; num++)
			{
				// Flow inputs get the flow symbol and all other types the circle symbol. New
				// inputs start connected to INVALID_GUID.
				InputBase item = new InputBase(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Inputs[num].Identity, (displayNames != null) ? displayNames[num] : "", inputTypes[num], (inputTypes[num] == NodeFactory.VarType.Flow) ? "connector_symbol_flow" : "connector_symbol_circle")
				{
					OutputReference = (isNewNode ? NodeTree.INVALID_GUID : nodeFileEntry.Inputs[num].ConnectionGuid)
				};
				SetInputCompatibleTypes(item, inputTypes[num]);
				Inputs.Add(item);
			}
		}

		/// <summary>
		/// Builds a concrete output class per type, or a plain OutputBase for Flow and for unlisted
		/// types. Each starts with no getter delegate. Indices match the entry's outputs on load,
		/// and displayNames must be at least as long as outputTypes.
		/// </summary>
		public void AddOutputs(List<NodeFactory.VarType> outputTypes, bool isNewNode, NodeFileEntry nodeFileEntry, List<string> displayNames = null)
		{
			for (int num = 0; num < outputTypes.Count; num++)
			{
				OutputBase outputBase = null;
				switch (outputTypes[num])
				{
				case NodeFactory.VarType.Flow:
					outputBase = new OutputBase(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, (displayNames != null) ? displayNames[num] : "", NodeFactory.VarType.Flow, "connector_symbol_flow");
					break;
				case NodeFactory.VarType.Bool:
					// The editable bit of VariableMode, which must be set before this call,
					// decides whether the value-typed outputs are editable.
					outputBase = new BoolOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.Color:
					outputBase = new ColorOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, (displayNames != null) ? displayNames[num] : "", null, true);
					break;
				case NodeFactory.VarType.Float:
					outputBase = new FloatOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.GameObject:
					outputBase = new GameObjectOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.Int:
					outputBase = new IntOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.String:
					outputBase = new StringOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.TaskDescription:
					outputBase = new TaskDescriptionOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.Vector2:
					outputBase = new Vector2Output(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.Vector3:
					outputBase = new Vector3Output(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.Vector4:
					outputBase = new Vector4Output(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, null, (VariableMode & VarMode.editable) != 0, (displayNames != null) ? displayNames[num] : "");
					break;
				case NodeFactory.VarType.JsonValue:
					outputBase = new JsonOutput(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, (displayNames != null) ? displayNames[num] : "");
					break;
				default:
					outputBase = new OutputBase(NodeTree, NodeInstanceGuid, isNewNode ? Guid.NewGuid() : nodeFileEntry.Outputs[num].Identity, (displayNames != null) ? displayNames[num] : "", outputTypes[num], "connector_symbol_circle");
					break;
				}
				if (outputBase != null)
				{
					// New outputs start unconnected. Loaded outputs keep their saved
					// ConnectionGuid, which is resolved later through the tree.
					outputBase.InputReference = (isNewNode ? NodeTree.INVALID_GUID : nodeFileEntry.Outputs[num].ConnectionGuid);
					Outputs.Add(outputBase);
				}
			}
		}

		protected virtual void MakeIO(NodeFileEntry nodeFileEntry)
		{
		}

		/// <summary>
		/// Registers every connector in the given GUID-keyed tables. Dictionary.Add throws on a
		/// GUID already present, so a node must be compiled into a table only once.
		/// </summary>
		public void CompileIO(Dictionary<Guid, InputBase> inputList, Dictionary<Guid, OutputBase> outputList)
		{
			foreach (InputBase input in Inputs)
			{
				inputList.Add(input.InputGuid, input);
			}
			foreach (OutputBase output in Outputs)
			{
				outputList.Add(output.OutputGuid, output);
			}
		}

		public virtual bool Validate()
		{
			return m_IsValid;
		}

		/// <summary>
		/// Detaches the UI element, if built, and drops this node from the tree's node table. It is
		/// harmless when either is already gone.
		/// </summary>
		protected void RemoveNode()
		{
			if (m_NodeBox != null)
			{
				m_NodeBox.RemoveFromHierarchy();
			}
			Dictionary<Guid, NodeBase> nodeList = NodeTree.NodeList;
			if (nodeList.ContainsKey(NodeInstanceGuid))
			{
				nodeList.Remove(NodeInstanceGuid);
			}
		}

		/// <summary>
		/// Disconnects before removing so that partner connectors elsewhere in the tree stop
		/// pointing at GUIDs of a node that no longer exists.
		/// </summary>
		public virtual void DestroyNode()
		{
			DisconnectInputs();
			DisconnectOutputs();
			RemoveNode();
		}

		/// <summary>
		/// For each connected input, clears the partner output's InputReference and removes the
		/// input from NodeTree.Inputs. Inputs that are not connected are skipped entirely.
		/// </summary>
		protected void DisconnectInputs()
		{
			foreach (InputBase input in Inputs)
			{
				if (input.OutputReference != NodeTree.INVALID_GUID)
				{
					OutputBase outputBase = NodeTree.FindOutput(input.OutputReference);
					if (outputBase != null)
					{
						outputBase.InputReference = NodeTree.INVALID_GUID;
					}
					NodeTree.Inputs.Remove(input.InputGuid);
				}
			}
		}

		protected void DisconnectOutputs()
		{
			foreach (OutputBase output in Outputs)
			{
				if (output.InputReference != NodeTree.INVALID_GUID)
				{
					InputBase inputBase = NodeTree.FindInput(output.InputReference);
					if (inputBase != null)
					{
						inputBase.OutputReference = NodeTree.INVALID_GUID;
					}
					NodeTree.Outputs.Remove(output.OutputGuid);
				}
			}
		}

		/// <summary>
		/// Does nothing unless a LogicRunner exists and is running. Otherwise it hands execution to
		/// whatever input the first flow output feeds.
		/// </summary>
		public void Run()
		{
			if (!(NodeTree.LogicRunner == null) && NodeTree.LogicRunner.IsRunning)
			{
				InputBase inputBase = FindNextRunInput();
				if (inputBase != null)
				{
					inputBase.ExcuteRunAction();
				}
			}
		}

		/// <summary>
		/// Only the first flow output, in Outputs order, is followed. Null means there is no flow
		/// output, it is unconnected, or the reference is stale.
		/// </summary>
		public InputBase FindNextRunInput()
		{
			List<OutputBase> list = FindOutputsOfType(NodeFactory.VarType.Flow);
			if (list.Count == 0)
			{
				return null;
			}
			OutputBase outputBase = list[0];
			if (outputBase.InputReference != NodeTree.INVALID_GUID)
			{
				// If the lookup of the referenced input throws, the stale reference is cleared, so
				// later runs see the output as unconnected.
				try
				{
					return NodeTree.Inputs[outputBase.InputReference];
				}
				catch
				{
					outputBase.InputReference = NodeTree.INVALID_GUID;
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs the input connected to a specific flow output; null or unconnected outputs do
		/// nothing. Unlike FindNextRunInput, the lookup here is not guarded.
		/// </summary>
		protected void RunFlowOutput(OutputBase flowOutput)
		{
			if (flowOutput != null && !(flowOutput.InputReference == NodeTree.INVALID_GUID))
			{
				InputBase inputBase = NodeTree.Inputs[flowOutput.InputReference];
				if (inputBase != null)
				{
					inputBase.ExcuteRunAction();
				}
			}
		}

		public InputBase FindInput(Guid inputGuid)
		{
			foreach (InputBase input in Inputs)
			{
				if (input.InputGuid == inputGuid)
				{
					return input;
				}
			}
			return null;
		}

		/// <summary>
		/// Like FindInput, but also reports the position in Inputs, or -1 with null when no input
		/// has that GUID.
		/// </summary>
		public InputBase FindInput(Guid inputGuid, out int index)
		{
			for (int i = 0; i < Inputs.Count; i++)
			{
				InputBase inputBase = Inputs[i];
				if (inputBase.InputGuid == inputGuid)
				{
					index = i;
					return inputBase;
				}
			}
			index = -1;
			return null;
		}

		public OutputBase FindOutput(Guid outputGuid)
		{
			foreach (OutputBase output in Outputs)
			{
				if (output.OutputGuid == outputGuid)
				{
					return output;
				}
			}
			return null;
		}

		public OutputBase FindOutput(Guid outputGuid, out int index)
		{
			for (int i = 0; i < Outputs.Count; i++)
			{
				OutputBase outputBase = Outputs[i];
				if (outputBase.OutputGuid == outputGuid)
				{
					index = i;
					return outputBase;
				}
			}
			index = -1;
			return null;
		}

		/// <summary>
		/// Returns a new list, so callers may change it freely. It keeps the Outputs order, which
		/// FindNextRunInput relies on to pick the first flow output.
		/// </summary>
		public List<OutputBase> FindOutputsOfType(NodeFactory.VarType type)
		{
			List<OutputBase> list = new List<OutputBase>();
			foreach (OutputBase output in Outputs)
			{
				if (output.Type == type)
				{
					list.Add(output);
				}
			}
			return list;
		}

		public List<InputBase> FindInputsOfType(NodeFactory.VarType type)
		{
			List<InputBase> list = new List<InputBase>();
			foreach (InputBase input in Inputs)
			{
				if (input.Type == type)
				{
					list.Add(input);
				}
			}
			return list;
		}

		/// <summary>
		/// Widens what an input accepts. A String input takes GameObject, numeric and vector
		/// sources; Float, Bool and Int accept each other; Vector2 accepts Vector2 to Vector4;
		/// Vector3 accepts Vector3 and Vector4. Other types leave CompatibleTypes unchanged.
		/// </summary>
		protected void SetInputCompatibleTypes(InputBase input, NodeFactory.VarType type)
		{
			switch (type)
			{
			case NodeFactory.VarType.String:
				input.CompatibleTypes = new List<NodeFactory.VarType>
				{
					NodeFactory.VarType.GameObject,
					NodeFactory.VarType.Float,
					NodeFactory.VarType.Bool,
					NodeFactory.VarType.Int,
					NodeFactory.VarType.Vector2,
					NodeFactory.VarType.Vector3,
					NodeFactory.VarType.Vector4
				};
				break;
			case NodeFactory.VarType.Float:
			case NodeFactory.VarType.Bool:
			case NodeFactory.VarType.Int:
				input.CompatibleTypes = new List<NodeFactory.VarType>
				{
					NodeFactory.VarType.Float,
					NodeFactory.VarType.Bool,
					NodeFactory.VarType.Int
				};
				break;
			case NodeFactory.VarType.Vector2:
				input.CompatibleTypes = new List<NodeFactory.VarType>
				{
					NodeFactory.VarType.Vector2,
					NodeFactory.VarType.Vector3,
					NodeFactory.VarType.Vector4
				};
				break;
			case NodeFactory.VarType.Vector3:
				input.CompatibleTypes = new List<NodeFactory.VarType>
				{
					NodeFactory.VarType.Vector3,
					NodeFactory.VarType.Vector4
				};
				break;
			}
		}

		/// <summary>
		/// Empty hooks for subclasses that read saved extra data. The second name marks the variant
		/// meant to be called once connectors have been registered by CompileIO.
		/// </summary>
		public virtual void SetExtraData(string extraData)
		{
		}

		public virtual void SetExtraDataAfterCompileIO(string extraData)
		{
		}
	}
}
