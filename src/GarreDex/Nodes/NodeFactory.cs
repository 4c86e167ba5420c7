/*
 * Builds a catalog of block descriptions and creates block instances from it.
 * GetNodeDescriptionList scans the loaded assemblies for concrete NodeBase subclasses. It reads
 * their static name, guid, searchability and port-type properties by reflection, and wraps their
 * two constructors in create and load delegates. When a reference provider is given, runtime
 * script types from its scripting manager are added afterwards under the same checks. The
 * resulting list is the shared state that CreateNode, CreateSignalNode, FilterTitles and
 * GetNodeDescription search by linear scan, so newly available types are found only after another
 * Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarreDex.Core.Misc;
using GarreDex.Core.Plugins;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
	/// <summary>
	/// Catalog of block types, built from compiled NodeBase subclasses and, when a reference
	/// provider is given, from runtime script types.
	/// </summary>
	public class NodeFactory
	{
		/// <summary>
		/// Value kinds a block's input and output ports carry; the static InputTypes and
		/// OutputTypes properties of block types are read as lists of these.
		/// </summary>
		[GenerateRuntimeBindings]
		public enum VarType
		{
			Flow,
			String,
			Bool,
			Vector2,
			Vector3,
			Vector4,
			Float,
			Int,
			GameObject,
			Color,
			Image2D,
			Image360,
			Audio,
			Model,
			TaskDescription,
			JsonValue,
		}

		/// <summary>
		/// Every description, including runtime script ones, is tagged with this context.
		/// </summary>
		public const string STD_CONTEXT = "NURO";

		/// <summary>
		/// Refresh replaces this list with a new one instead of changing it, so a list taken
		/// earlier through NodeDescriptons keeps its old entries.
		/// </summary>
		private List<NodeDescription> m_NodeDescriptons;
		public List<NodeDescription> NodeDescriptons => m_NodeDescriptons;

		public class ListData
		{
			public string Name;
			public string Context = NodeFactory.STD_CONTEXT;
			public VarType VarType;
			public Func<NodeTree, Guid, NodeBase> create;
		}

		/// <summary>
		/// One catalog entry, keyed by classGuid: create makes a fresh block from a tree and an id,
		/// and load rebuilds one from a saved file entry.
		/// </summary>
		public class NodeDescription
		{
			public string name;
			public string context;
			public bool isSearchable;
			public Func<NodeTree, Guid, NodeBase> create;
			public Func<NodeTree, NodeFile, NodeFileEntry, NodeBase> load;
			public Guid classGuid;

			public List<VarType> inputVarTypes;
			public List<VarType> outputVarTypes;

			/// <summary>
			/// classId must be a guid string that new Guid can parse, or this throws;
			/// GetNodeDescriptionList then logs the type and skips it, though the id is already in
			/// the shared set by then.
			/// </summary>
			public NodeDescription(string name, string context, string classId, bool isSearchable, List<VarType> inputVarTypes, List<VarType> outputVarTypes, Func<NodeTree, Guid, NodeBase> create, Func<NodeTree, NodeFile, NodeFileEntry, NodeBase> load)
			{
				this.name = name;
				this.context = context;
				this.isSearchable = isSearchable;
				this.create = create;
				this.load = load;
				this.classGuid = new Guid(classId);
				this.inputVarTypes = inputVarTypes;
				this.outputVarTypes = outputVarTypes;
			}
		}

		public NodeFactory()
		{
			// The constructor has no provider yet, so only compiled types are listed.
			// Refresh(provider) adds the runtime ones.
			Refresh(null);
		}

		/// <summary>
		/// With the default null only compiled types are listed; pass a provider to add runtime
		/// script types. Each call rescans every loaded assembly and rebuilds all descriptions.
		/// </summary>
		public void Refresh(IReferenceProvider referenceProvider = null)
		{
			m_NodeDescriptons = GetNodeDescriptionList(referenceProvider);
		}

		/// <summary>
		/// create is normally a NodeDescription.create delegate; a null delegate gives null and
		/// leaves the tree untouched.
		/// </summary>
		public NodeBase CreateNode(NodeTree nodeTree, Func<NodeTree, Guid, NodeBase> create)
		{
			NodeBase result = null;
			try
			{
				// Every new block gets a fresh guid. A throwing constructor is logged and gives
				// null, and nothing is added to the tree.
				result = create?.Invoke(nodeTree, Guid.NewGuid());
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
				
			if (result != null)
			{
				nodeTree.AddNode(result);
			}
			return result;
		}

		/// <summary>
		/// Finds the description whose classGuid equals the saved entry's ClassGuid and runs its
		/// load delegate, which adds the block to the tree; returns null when no description has
		/// that guid.
		/// </summary>
		public NodeBase CreateNode(NodeTree nodeTree, IReferenceProvider referenceProvider, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
		{
			foreach (NodeDescription nodeDesc in m_NodeDescriptons)
			{
				if (nodeDesc.classGuid != nodeFileEntry.ClassGuid)
				{
					continue;
				}

				try
				{
					// If loading throws, the search goes on to later descriptions. Guids are kept
					// unique, so in practice this returns null.
					NodeBase result = nodeDesc.load?.Invoke(nodeTree, nodeFile, nodeFileEntry);
					nodeTree.AddNode(result);
					return result;
				}
				catch (Exception e)
				{
					// The warning carries the class guid and the exception, which for a
					// reflection-invoked constructor wraps the one the block threw.
					UnityEngine.Debug.LogWarning(string.Format("cannot create node of class {0}, Exception: {1}", nodeFileEntry.ClassGuid, e));
				}
			}
			return null;
		}

		/// <summary>
		/// Looks up nodeClassGuid the same way as loading does, but calls create instead of load;
		/// returns null when the guid is not catalogued or create throws.
		/// </summary>
		public NodeBase CreateSignalNode(NodeTree nodeTree, Guid varGuidId, Guid nodeClassGuid)
		{
			NodeBase result = null;
			foreach (NodeDescription nodeDesc in m_NodeDescriptons)
			{
				if (nodeDesc.classGuid != nodeClassGuid)
				{
					continue;
				}

				try
				{
					// The variable guid passed here becomes the block's own id, so signal blocks
					// can share their variable's guid.
					result = nodeDesc.create?.Invoke(nodeTree, varGuidId);
					nodeTree.AddNode(result);
					return result;
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a new list in catalog order, so compiled blocks come before runtime script ones.
		/// Blocks with isSearchable false never appear, even for an empty query. title must not be
		/// null, since it is lowercased first. For example, "vec" matches a block named "Make
		/// Vector3", because both sides are lowercased.
		/// </summary>
		public List<NodeDescription> FilterTitles(string title)
		{
			var result = new List<NodeDescription>();
			title = title.ToLower();
			foreach (NodeDescription node in m_NodeDescriptons)
			{
				if (!node.isSearchable)
				{
					continue;
				}

				// An empty query or "flow" lists every searchable block. Any other query matches
				// names without regard to case.
				if (title == "" || title == "flow" || node.name.ToLower().Contains(title))
				{
					result.Add(node);
				}
			}

			return result;
		}

		/// <summary>
		/// Linear search over the current catalog; returns null for a guid it does not hold, such
		/// as a runtime script type before Refresh(provider) has run.
		/// </summary>
		public NodeDescription GetNodeDescription(Guid classGuid)
		{
			foreach (NodeDescription nodeDesc in m_NodeDescriptons)
			{
				if (nodeDesc.classGuid == classGuid)
				{
					return nodeDesc;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares against the NODE_GUID strings of five signal block types, parsing them on each
		/// call; it does not consult the catalog, so it needs no factory instance.
		/// </summary>
		public static bool IsSignalNode(Guid nodeClassGuid)
		{
			if (nodeClassGuid == Guid.Parse(BoolSignalNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(FloatSignalNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(IntSignalNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(StringSignalNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(ObjectSignalNode.NODE_GUID)) return true;
			return false;
		}

		/// <summary>
		/// Same shape as IsSignalNode, checked against the five signal event block types.
		/// </summary>
		public static bool IsSignalEventNode(Guid nodeClassGuid)
		{
			if (nodeClassGuid == Guid.Parse(BoolSignalEventNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(IntSignalEventNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(FloatSignalEventNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(StringSignalEventNode.NODE_GUID)) return true;
			if (nodeClassGuid == Guid.Parse(ObjectSignalEventNode.NODE_GUID)) return true;
			return false;
		}

		/// <summary>
		/// Compiled types are listed first and runtime script types after them, and every lookup by
		/// guid scans in that order.
		/// </summary>
		private static List<NodeDescription> GetNodeDescriptionList(IReferenceProvider referenceProvider)
		{
			// Shared across both passes, so a runtime script type cannot reuse a compiled type's
			// guid. Compiled types are registered first and keep their guid.
			var nodeIdSet = new HashSet<string>();
			var nodeDescList = new List<NodeDescription>();
			foreach (Type type in GetAllNodeTypes())
			{
				// A type that fails validation is logged and skipped, and the rest still load.
				try
				{
					NodeDescription nodeDesc = CreateNodeDescriptionFromType(type, nodeIdSet);
					if (nodeDesc == null)
					{
						continue;
					}
					nodeDescList.Add(nodeDesc);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e);
				}
			}

			// Without a provider the runtime script pass is skipped entirely.
			if (referenceProvider != null)
			{
				foreach (KeyValuePair<string, Type> type in GetInterpretedNodeTypes(referenceProvider))
				{
					try
					{
						NodeDescription nodeDesc = CreateNodeDescriptionFromCLRType(type, nodeIdSet, referenceProvider);
						if (nodeDesc == null)
						{
							continue;
						}
						nodeDescList.Add(nodeDesc);
					}
					catch (Exception e)
					{
						UnityEngine.Debug.LogError(e);
					}
				}
			}
			return nodeDescList;
		}

		/// <summary>
		/// Pairs each concrete runtime NodeBase type with the asset id the scripting manager
		/// reports for it; that id later becomes the block's origin asset.
		/// </summary>
		private static List<KeyValuePair<string, Type>> GetInterpretedNodeTypes(IReferenceProvider referenceProvider)
		{
			var result = new List<KeyValuePair<string, Type>>();
			Type nodeBaseType = typeof(NodeBase);
			Dictionary<string, Type> runtimeTypes = referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypesDictionary(nodeBaseType);

			foreach (KeyValuePair<string, Type> type in runtimeTypes)
			{
				Type t = type.Value;
				// An abstract script type cannot be instantiated, so it gets no description.
				if (type.Value.IsAbstract)
				{
					continue;
				}

				result.Add(new KeyValuePair<string, Type>(referenceProvider.RuntimeScriptingManager.GetAssetIdFromType(t), t));
			}

			return result;
		}

		/// <summary>
		/// Only assemblies loaded in the current domain at call time are seen, so those loaded
		/// later need another Refresh. IsSubclassOf leaves NodeBase itself out.
		/// </summary>
		private static List<Type> GetAllNodeTypes()
		{
			var result = new List<Type>();
			Type nodeBaseType = typeof(NodeBase);

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					// The proxy binding class is excluded by name so it never appears as a block
					// type. Assemblies whose types cannot be loaded are logged and skipped.
					result.AddRange(assembly.GetTypes().Where((myType) => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(nodeBaseType) && myType.Name != "NodeBase_ProxyBinding"));
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}

			return result;
		}

		/// <summary>
		/// Same filter as GetAllNodeTypes, minus the proxy binding name check and the per-assembly
		/// catch.
		/// </summary>
		private static List<Type> GetAllInterpretedNodeTypes()
		{
			var result = new List<Type>();
			Type nodeBaseType = typeof(NodeBase);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				result.AddRange(assembly.GetTypes().Where((myType) => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(nodeBaseType)));
			}

			return result;
		}

		/// <summary>
		/// A type needs static NODE_CLASS_NAME and NODE_GUID properties and both constructors, or
		/// it throws. IsSearchable defaults to true, and the input and output type lists default to
		/// null.
		/// </summary>
		private static NodeDescription CreateNodeDescriptionFromType(Type type, HashSet<string> guids)
		{
			// FlattenHierarchy lets a public static property declared on a base class satisfy the
			// lookup. A property whose value is not a string gives a null name rather than an
			// exception.
			PropertyInfo nameProperty = type.GetProperty("NODE_CLASS_NAME", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			if (nameProperty == null)
			{
				throw new NotImplementedException("Node " + type.Name + " has no property of type string and name \"NODE_CLASS_NAME\"");
			}
			string name = nameProperty.GetValue(null) as string;

			PropertyInfo guidProperty = type.GetProperty("NODE_GUID", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			if (guidProperty == null)
			{
				throw new NotImplementedException("Node " + type.Name + " has no property of type string and name \"NODE_GUID\"");
			}
			string id = guidProperty.GetValue(null) as string;
			// A repeated guid throws before it is added, so the first type found keeps the guid.
			if (guids.Contains(id))
			{
				throw new Exception("A node with the same node guid already exists! guid: " + id);
			}
			_ = guids.Add(id);

			PropertyInfo isSearchableProperty = type.GetProperty("IsSearchable", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			bool isSearchable = true;
			if (isSearchableProperty != null)
			{
				// The value must be a bool; anything else makes the unboxing cast throw, and the
				// whole type is skipped.
				isSearchable = (bool)isSearchableProperty.GetValue(null);
			}

			PropertyInfo inputTypesProperty = type.GetProperty("InputTypes", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			List<VarType> inputVarTypes = null;
			if (inputTypesProperty != null)
			{
				// The description keeps the list the getter returned without copying it, so
				// changes to that list show through the description.
				inputVarTypes = (List<VarType>)inputTypesProperty.GetValue(null);
			}

			PropertyInfo outputTypesProperty = type.GetProperty("OutputTypes", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			List<VarType> outputVarTypes = null;
			if (outputTypesProperty != null)
			{
				outputVarTypes = (List<VarType>)outputTypesProperty.GetValue(null);
			}

			// GetConstructor with only a type array finds public instance constructors, so a
			// non-public constructor counts as missing and the type throws.
			ConstructorInfo createConstructorInfo = type.GetConstructor(new Type[] { typeof(NodeTree), typeof(Guid) });
			if (createConstructorInfo == null)
			{
				throw new NotImplementedException("Node " + type.Name + " has no constructor with types: NodeTree, Guid");
			}

			// Reflection wraps an exception thrown inside the constructor in
			// TargetInvocationException; the catch blocks in CreateNode and CreateSignalNode log
			// it.
			Func<NodeTree, Guid, NodeBase> create = (NodeTree nodeTree, Guid guid) => createConstructorInfo.Invoke(new object[] { nodeTree, guid }) as NodeBase;


			ConstructorInfo loadConstructorInfo = type.GetConstructor(new Type[] { typeof(NodeTree), typeof(NodeFile), typeof(NodeFileEntry) });
			if (loadConstructorInfo == null)
			{
				throw new NotImplementedException("Node " + type.Name + " has no constructor with types: NodeTree, NodeFile, NodeFileEntry");
			}

			Func<NodeTree, NodeFile, NodeFileEntry, NodeBase> load = (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => loadConstructorInfo.Invoke(new object[] { nodeTree, nodeFile, nodeFileEntry }) as NodeBase;

			// Compiled types always get STD_CONTEXT, whatever properties they declare.
			return new NodeDescription(name, STD_CONTEXT, id, isSearchable, inputVarTypes, outputVarTypes, create, load);
		}

		/// <summary>
		/// Same rules as for compiled types, but instances come from the runtime scripting manager,
		/// are marked as custom, and record the asset id they came from.
		/// </summary>
		private static NodeDescription CreateNodeDescriptionFromCLRType(KeyValuePair<string, Type> type, HashSet<string> guids, IReferenceProvider referenceProvider)
		{
			// Validation is the same as for compiled types, step for step. Because this pass runs
			// second, a script type that reuses a built-in guid is rejected here.
			PropertyInfo nameProperty = type.Value.GetProperty("NODE_CLASS_NAME", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			if (nameProperty == null)
			{
				throw new NotImplementedException("Node " + type.Value.Name + " has no property of type string and name \"NODE_CLASS_NAME\"");
			}

			string name = nameProperty.GetValue(null) as string;

			PropertyInfo guidProperty = type.Value.GetProperty("NODE_GUID", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			if (guidProperty == null)
			{
				throw new NotImplementedException("Node " + type.Value.Name + " has no property of type string and name \"NODE_GUID\"");
			}

			string id = guidProperty.GetValue(null) as string;
			if (guids.Contains(id))
			{
				throw new Exception("A node with the same node guid already exists! guid: " + id);
			}
			_ = guids.Add(id);

			PropertyInfo isSearchableProperty = type.Value.GetProperty("IsSearchable", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			bool isSearchable = true;
			if (isSearchableProperty != null)
			{
				isSearchable = (bool)isSearchableProperty.GetValue(null);
			}

			PropertyInfo inputTypesProperty = type.Value.GetProperty("InputTypes", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			List<VarType> inputVarTypes = null;
			if (inputTypesProperty != null)
			{
				inputVarTypes = (List<VarType>)inputTypesProperty.GetValue(null);
			}

			PropertyInfo outputTypesProperty = type.Value.GetProperty("OutputTypes", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			List<VarType> outputVarTypes = null;
			if (outputTypesProperty != null)
			{
				outputVarTypes = (List<VarType>)outputTypesProperty.GetValue(null);
			}

			// The delegate captures referenceProvider, so the description depends on that
			// provider's scripting manager for as long as it is used, not only during Refresh.
			Func<NodeTree, Guid, NodeBase> create = (NodeTree nodeTree, Guid guid) =>
				{
					object[] constructArgs = new object[] { nodeTree, guid };
					// The manager creates the instance and unwraps it to NodeBase. If the
					// unwrapped object is not a NodeBase, the delegate returns null and no flags
					// are set.
					var result = referenceProvider.RuntimeScriptingManager.UnwrapRuntimeInstance(referenceProvider.RuntimeScriptingManager.CreateRuntimeInstance(type.Value, constructArgs), typeof(NodeBase));
					(result as NodeBase)?.SetIsCustomNode(true);
					(result as NodeBase)?.SetOriginAsset(type.Key);
					return result as NodeBase;
				};

			// Mirrors create but passes the saved file and entry to the three-argument
			// constructor; type.Key is the asset id from GetInterpretedNodeTypes.
			Func<NodeTree, NodeFile, NodeFileEntry, NodeBase> load = (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) =>
				{
					object[] constructArgs = new object[] { nodeTree, nodeFile, nodeFileEntry };
					var result = referenceProvider.RuntimeScriptingManager.UnwrapRuntimeInstance(referenceProvider.RuntimeScriptingManager.CreateRuntimeInstance(type.Value, constructArgs), typeof(NodeBase));
					(result as NodeBase)?.SetIsCustomNode(true);
					(result as NodeBase)?.SetOriginAsset(type.Key);
					return result as NodeBase;
				};

			// Script blocks share STD_CONTEXT with compiled ones, so only the custom flag and
			// origin asset set on their instances tell them apart.
			return new NodeDescription(name, STD_CONTEXT, id, isSearchable, inputVarTypes, outputVarTypes, create, load);
		}
	}
}
