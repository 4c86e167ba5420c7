/*
 * Represents one scene object in the node graph. The object is identified by a Guid that
 * ObjectManager resolves to a GameObject. Value outputs report the object's world and local
 * transform and its visibility. In setter mode the node also builds a flow input and value inputs,
 * and a flow arriving calls RunAction. RunAction may first switch to the object delivered by a
 * connected object input, then writes each connected value onto the object and calls Run. The file
 * constructor rebuilds pins from a saved entry and accepts entries with fewer pins, while the
 * other constructors create fresh pin identities.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class GameObjectNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "3d7601b1-cbbb-4c39-bfc1-f069abc5af10";
        public static string NODE_CLASS_NAME => "Object";
        
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// Id of the represented object; set in MakeOutputs, possibly replaced in RunAction, and
        /// exposed through ObjectId and the object output.
        /// </summary>
        private Guid m_GameObjectId;
        
        /// <summary>
        /// Nine entries, in the same order MakeInputs adds the pins; set fly back has no matching
        /// output.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        { 
            NodeFactory.VarType.Flow, // flow in
            NodeFactory.VarType.GameObject, // gameObject
            NodeFactory.VarType.Vector3, // position
            NodeFactory.VarType.Vector4, // rotation
            NodeFactory.VarType.Vector3, // scale
            
            NodeFactory.VarType.Vector3, // local position
            NodeFactory.VarType.Vector4, // local rotation
            
            NodeFactory.VarType.Bool, // visibility
            NodeFactory.VarType.Bool, // set fly back
        };
        
        /// <summary>
        /// Eight entries, in the same order MakeOutputs adds the pins.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        { 
            NodeFactory.VarType.Flow, // flow out 
            NodeFactory.VarType.GameObject, // gameObject
            NodeFactory.VarType.Vector3, // position
            NodeFactory.VarType.Vector4, // rotation
            NodeFactory.VarType.Vector3, // scale
            
            NodeFactory.VarType.Vector3, // local position
            NodeFactory.VarType.Vector4, // local rotation
            
            NodeFactory.VarType.Bool, // visibility
        };
        
        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;
        
        public static bool IsSearchable => false;

        //output vars
        private OutputBase m_FlowOutput;
        private GameObjectOutput m_GameObjectOutput;
        private Vector3Output m_PositionOutput;
        private Vector4Output m_RotationOutput;
        private Vector3Output m_ScaleOutput;
        private Vector3Output m_LocalPositionOutput;
        private Vector4Output m_LocalRotationOutput;
        private BoolOutput m_VisibilityOutput;

        //input vars
        private InputBase m_FlowInput;
        private InputBase m_GameObjectInput;
        private InputBase m_PositionInput;
        private InputBase m_RotationInput;
        private InputBase m_ScaleInput;
        private InputBase m_LocalPositionInput;
        private InputBase m_LocalRotationInput;
        private InputBase m_VisibilityInput;
        private InputBase m_SetFlyBackInput;
        
        
        /// <summary>
        /// Rebuilds the node from a saved entry, reusing each pin's identity and connection Guid by
        /// position. VariableMode is assigned before MakeInputs, which builds input pins only when
        /// IsSetter holds.
        /// </summary>
        public GameObjectNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = nodeFileEntry.VarMode;
            Title = nodeFileEntry.Title;
            // Input entries 7 and 8 may be absent. For example, an entry with 7 inputs makes both
            // Count checks true, so visibility and set fly back get new Guids and INVALID_GUID
            // connections instead of indexing past the list.
            MakeInputs(nodeFileEntry.Identity, //nodeInstanceGuid
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, //input
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, //input
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, //input
                nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid, //input
                nodeFileEntry.Inputs[4].Identity, nodeFileEntry.Inputs[4].ConnectionGuid,  //input
                nodeFileEntry.Inputs[5].Identity, nodeFileEntry.Inputs[5].ConnectionGuid,  //input
                nodeFileEntry.Inputs[6].Identity, nodeFileEntry.Inputs[6].ConnectionGuid,  //input
                nodeFileEntry.Inputs.Count < 8 ? Guid.NewGuid() : nodeFileEntry.Inputs[7].Identity, //input
                nodeFileEntry.Inputs.Count < 8 ? NodeTree.INVALID_GUID : nodeFileEntry.Inputs[7].ConnectionGuid,  //input
                nodeFileEntry.Inputs.Count < 9 ? Guid.NewGuid() : nodeFileEntry.Inputs[8].Identity, //input
                nodeFileEntry.Inputs.Count < 9 ? NodeTree.INVALID_GUID : nodeFileEntry.Inputs[8].ConnectionGuid  //input
                );
            
            // The object id is taken from the file's GameObjectReferenceList, keyed by the
            // identity of output 1, the object output. Output 7 (visibility) falls back to a new
            // Guid and no connection when the entry has fewer than 8 outputs.
            MakeOutputs(nodeFileEntry.Identity, //nodeInstanceGuid
                nodeFile.GameObjectReferenceList[nodeFileEntry.Outputs[1].Identity], //GameObject Reference
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, //output
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid, //output
                nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid, //output
                nodeFileEntry.Outputs[3].Identity, nodeFileEntry.Outputs[3].ConnectionGuid, //output
                nodeFileEntry.Outputs[4].Identity, nodeFileEntry.Outputs[4].ConnectionGuid,  //output
                nodeFileEntry.Outputs[5].Identity, nodeFileEntry.Outputs[5].ConnectionGuid,  //output
                nodeFileEntry.Outputs[6].Identity, nodeFileEntry.Outputs[6].ConnectionGuid,  //output
                nodeFileEntry.Outputs.Count < 8 ? Guid.NewGuid() : nodeFileEntry.Outputs[7].Identity, //output
                nodeFileEntry.Outputs.Count < 8 ? NodeTree.INVALID_GUID : nodeFileEntry.Outputs[7].ConnectionGuid  //output
                );

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// makes the input and outputs when the node class is first instantiated.
        /// </summary>
        public GameObjectNode(NodeTree nodeTree,  Guid nodeInstanceGuid) : 
            this(nodeTree, nodeInstanceGuid, NodeTree.INVALID_GUID)
        {
            
        }
        
        /// <summary>
        /// Builds a fresh node with new Guids for every pin and INVALID_GUID for every connection,
        /// so nothing is wired yet; varMode defaults to getter.
        /// </summary>
        public GameObjectNode(NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId, VarMode varMode = VarMode.getter) : 
            base(nodeTree, nodeInstanceGuid)
        {
            this.VariableMode = varMode;

            MakeInputs(
                nodeInstanceGuid, //nodeInstanceGuid 
                Guid.NewGuid(), NodeTree.INVALID_GUID, //input 
                Guid.NewGuid(), NodeTree.INVALID_GUID, //input 
                Guid.NewGuid(), NodeTree.INVALID_GUID, //input
                Guid.NewGuid(), NodeTree.INVALID_GUID, //input 
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //input
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //input
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //input
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //input
                Guid.NewGuid(), NodeTree.INVALID_GUID  //input
                );

            MakeOutputs(
                nodeInstanceGuid,//nodeInstanceGuid
                gameObjectId, //GameObject Reference
                Guid.NewGuid(), NodeTree.INVALID_GUID, //output
                Guid.NewGuid(), NodeTree.INVALID_GUID, //output
                Guid.NewGuid(), NodeTree.INVALID_GUID, //output
                Guid.NewGuid(), NodeTree.INVALID_GUID, //output
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //output
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //output
                Guid.NewGuid(), NodeTree.INVALID_GUID,  //output
                Guid.NewGuid(), NodeTree.INVALID_GUID  //output
                ); 
        }

        /// <summary>
        /// Creates the eight output pins and appends them to Outputs. The transform and
        /// VisibilityData are resolved once here and captured by the value lambdas. A later change
        /// of m_GameObjectId in RunAction therefore reaches only the object output, which reads the
        /// id through GetGameObjectId.
        /// </summary>
        private void MakeOutputs(Guid nodeInstanceGuid, 
            Guid gameObjectId,
            Guid flowOutId, Guid flowOutRef, 
            Guid goOutId, Guid goOutRef, 
            Guid posOutId, Guid posOutRef, 
            Guid rotOutId, Guid rotOutRef, 
            Guid scaleOutId, Guid scaleOutRef,
            Guid localPosId, Guid localPosRef, 
            Guid localRotId, Guid localRotRef,
            Guid visibilityId, Guid visibilityRef)
        {
            this.m_GameObjectId = gameObjectId;
            
            var objectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(gameObjectId);
            // An unknown id marks the node invalid, but the pins are still built, and they return
            // zero vectors or false.
            if (objectIdentifierData == null)
            {
                m_IsValid = false;
            }
            var gameObject = objectIdentifierData != null ? objectIdentifierData.gameObject : null;
            var transform = gameObject != null ? gameObject.transform : null;
            var visibilityData = gameObject != null ? gameObject.GetComponent<VisibilityData>() : null;
                
            // Keeps the existing Title when the object cannot be resolved.
            Title = objectIdentifierData != null ? objectIdentifierData.Name : Title;
            
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutId,
                "",
                NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutRef;
            
            // Reads the id through a delegate, so it reports the current m_GameObjectId rather
            // than the value at construction.
            m_GameObjectOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, goOutId, 
                ()=> GetGameObjectId(),
                "Object");
            m_GameObjectOutput.InputReference = goOutRef;
            
            m_PositionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, posOutId, () =>
                {
                    if (transform != null)
                        return transform.position;
                    else
                        return UnityEngine.Vector3.zero;
                },  false,"Vector 3");
            m_PositionOutput.InputReference = posOutRef;
            
            m_RotationOutput = new Vector4Output(NodeTree, nodeInstanceGuid, rotOutId, 
                ()  => {
                    if (transform != null)
                        return new UnityEngine.Vector4(transform.rotation.x, transform.rotation.y, 
                            transform.rotation.z, transform.rotation.w);
                    else
                        return UnityEngine.Vector4.zero;
            },  false,"Vector 4");
            m_RotationOutput.InputReference = rotOutRef;
            
            m_ScaleOutput = new Vector3Output(NodeTree, nodeInstanceGuid, scaleOutId, 
                () =>  {
                    if (transform != null)
                        return transform.localScale;
                    else
                        return UnityEngine.Vector3.zero;
               },  false,"Vector 3");
            m_ScaleOutput.InputReference = scaleOutRef;
            
            m_LocalPositionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, localPosId, 
                () =>  {
                    if (transform != null)
                        return transform.localPosition;
                    else
                        return UnityEngine.Vector3.zero;
                },  false,"Vector 3");
            m_LocalPositionOutput.InputReference = localPosRef;
            
            m_LocalRotationOutput = new Vector4Output(NodeTree, nodeInstanceGuid, localRotId, 
                () => {
                    if (transform != null)
                        return new UnityEngine.Vector4(transform.localRotation.x, transform.localRotation.y, 
                            transform.localRotation.z, transform.localRotation.w);
                    else
                        return UnityEngine.Vector4.zero;
              },  false,"Vector 4");
            m_LocalRotationOutput.InputReference = localRotRef;
            
            // Reports false both when the object has no VisibilityData and when it is hidden.
            m_VisibilityOutput = new BoolOutput(NodeTree, nodeInstanceGuid, visibilityId, () => visibilityData != null && visibilityData.IsVisible, false,"Boolean");
            m_VisibilityOutput.InputReference = visibilityRef;
            
            m_GameObjectOutput.DisplayName = "object";
            
            m_PositionOutput.DisplayName = "position";
            m_RotationOutput.DisplayName = "rotation";
            m_ScaleOutput.DisplayName = "scale";
            
            m_LocalPositionOutput.DisplayName = "relative position";
            m_LocalRotationOutput.DisplayName = "relative rotation";

            m_VisibilityOutput.DisplayName = "visibility";
            
            // The add order matches m_OutputTypes and the positions the file constructor reads
            // from a saved entry, where index 1 carries the object reference.
            Outputs.Add(m_FlowOutput);
            Outputs.Add(m_GameObjectOutput);
            Outputs.Add(m_PositionOutput);
            Outputs.Add(m_RotationOutput);
            Outputs.Add(m_ScaleOutput);
            
            Outputs.Add(m_LocalPositionOutput);
            Outputs.Add(m_LocalRotationOutput);
            
            Outputs.Add(m_VisibilityOutput);
        }

        private Guid GetGameObjectId()
        {
            return m_GameObjectId;
        }

        public Guid ObjectId => m_GameObjectId;

        /// <summary>
        /// Builds the nine input pins only in setter mode; a getter node returns at once and keeps
        /// only outputs. Labels are blank when IsGetter holds, and set fly back always keeps its
        /// label.
        /// </summary>
        private void MakeInputs(Guid nodeInstanceGuid, 
            Guid flowId, Guid flowRef, 
            Guid goId, Guid goRef, 
            Guid posId, Guid posRef, 
            Guid rotId, Guid rotRef, 
            Guid scaleId, Guid scaleRef,
            Guid localPosId, Guid localPosRef, 
            Guid localRotId, Guid localRotRef,
            Guid visibilityId, Guid visibilityRef,
            Guid setFlyBackId, Guid setFlyBackRef)
        {
            if (!IsSetter)
                return;
            
            m_FlowInput = new InputBase(NodeTree, nodeInstanceGuid, flowId,
                "",
                NodeFactory.VarType.Flow, SYMBOL_FLOW);
            // A flow arriving on this input calls RunAction.
            m_FlowInput.RunAction = RunAction;
            m_FlowInput.OutputReference = flowRef;
            
            m_GameObjectInput = new InputBase(NodeTree, nodeInstanceGuid, goId, IsGetter ? "" : "object",
                NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
            m_GameObjectInput.OutputReference = goRef;
  
            m_PositionInput = new InputBase(NodeTree, nodeInstanceGuid, posId, 
                IsGetter ? "" : "position",
                NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_PositionInput.OutputReference = posRef;
            
            m_RotationInput = new InputBase(NodeTree, nodeInstanceGuid, rotId, 
                IsGetter ? "" : "rotation",
                NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
            m_RotationInput.OutputReference = rotRef;
            
            m_ScaleInput = new InputBase(NodeTree, nodeInstanceGuid, scaleId, 
                IsGetter ? "" : "scale",
                NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_ScaleInput.OutputReference = scaleRef;
            
            m_LocalPositionInput = new InputBase(NodeTree, nodeInstanceGuid, localPosId, 
                IsGetter ? "" : "relative position",
                NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_LocalPositionInput.OutputReference = localPosRef;
            
            m_LocalRotationInput = new InputBase(NodeTree, nodeInstanceGuid, localRotId, 
                IsGetter ? "" : "relative rotation",
                NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
            m_LocalRotationInput.OutputReference = localRotRef;
            
            m_VisibilityInput = new InputBase(NodeTree, nodeInstanceGuid, visibilityId, 
                IsGetter ? "" : "visibility",
                NodeFactory.VarType.Bool, SYMBOL_CIRCLE_FILLED);
            m_VisibilityInput.OutputReference = visibilityRef;
            
            m_SetFlyBackInput = new InputBase(NodeTree, nodeInstanceGuid, setFlyBackId, 
                "set fly back",
                NodeFactory.VarType.Bool, SYMBOL_CIRCLE_FILLED);
            m_SetFlyBackInput.OutputReference = setFlyBackRef;
            
            // The add order matches m_InputTypes and the input positions the file constructor
            // reads.
            Inputs.Add(m_FlowInput);
            Inputs.Add(m_GameObjectInput);
            Inputs.Add(m_PositionInput);
            Inputs.Add(m_RotationInput);
            Inputs.Add(m_ScaleInput);
            
            Inputs.Add(m_LocalPositionInput);
            Inputs.Add(m_LocalRotationInput);
            
            Inputs.Add(m_VisibilityInput);
            
            Inputs.Add(m_SetFlyBackInput);
            
        }

        /// <summary>
        /// Checks that the id resolves to identifier data, a GameObject and a transform. Each
        /// failed check clears m_IsValid, but nothing here sets it back to true, so when all three
        /// resolve the method returns whatever value m_IsValid already held.
        /// </summary>
        public override bool Validate()
        {
            var objectIdentifierData = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId);
            if (objectIdentifierData == null)
            {
                m_IsValid = false;
            }
            var gameObject = objectIdentifierData != null ? objectIdentifierData.gameObject : null;
            if (gameObject == null)
            {
                m_IsValid = false;
            }
            if ((gameObject != null ? gameObject.transform : null) == null)
            {
                m_IsValid = false;
            }

            return m_IsValid;
        }

        public void RunAction()
        {
            // In getter mode the writes are skipped and only Run is called.
            if (IsSetter)
            {
                if (m_GameObjectInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_GameObjectInput.OutputReference) is GameObjectOutput outGameObject)
                    {
                        // A connected object input switches this node to the object it delivers
                        // and retitles the node. The change persists in m_GameObjectId for later
                        // runs and for the object output.
                        m_GameObjectId = outGameObject.GameObjectValue;
                        
                        var objIdentifier = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId);
                        this.Title = objIdentifier.name;
                    }
                }

                // gameObject is resolved after a connected object input has set the id.
                var gameObject = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId).gameObject;
                
                if (m_PositionInput.HasValidConnection())
                {
                    var input = NodeTree.FindOutput(m_PositionInput.OutputReference);
                    
                    // Position accepts either a Vector3Output or a JsonOutput value. Each write is
                    // followed by an update on TransformData when that component is present.
                    if (input is Vector3Output inputVec3Out)
                    {
                        // World position is written before local position further down. When both
                        // inputs are connected, the local value is applied last and decides where
                        // the object ends up.
                        gameObject.transform.position = inputVec3Out.Vector3Value;
                        gameObject.GetComponent<TransformData>()?.UpdatePositionSignalConnector();
                    }
                    else if (input is JsonOutput inputJsonOut)
                    {
                        gameObject.transform.position = inputJsonOut.Vector3Value;
                        gameObject.GetComponent<TransformData>()?.UpdatePositionSignalConnector();
                    }
                }
                
                if (m_RotationInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_RotationInput.OutputReference) is Vector4Output inputVec4Out)
                    {
                        // The Vector4 is used directly as quaternion components x, y, z, w; it is
                        // not treated as Euler angles.
                        gameObject.transform.rotation = new UnityEngine.Quaternion(
                            inputVec4Out.Vector4Value.x, inputVec4Out.Vector4Value.y,
                            inputVec4Out.Vector4Value.z, inputVec4Out.Vector4Value.w);
                        
                        gameObject.GetComponent<TransformData>()?.UpdateRotationSignalConnector();
                    }
                }
                
                if (m_ScaleInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_ScaleInput.OutputReference) is Vector3Output inputVec3Out)
                    {
                        // The scale input sets localScale, the same property the scale output
                        // reports.
                        gameObject.transform.localScale = inputVec3Out.Vector3Value;
                        
                        gameObject.GetComponent<TransformData>()?.UpdateScaleSignalConnector();
                    }
                }
                
                if (m_LocalPositionInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_LocalPositionInput.OutputReference) is Vector3Output inputVec3Out)
                    {
                        gameObject.transform.localPosition = inputVec3Out.Vector3Value;
                        
                        gameObject.GetComponent<TransformData>()?.UpdatePositionSignalConnector();
                    }
                }
                
                if (m_LocalRotationInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_LocalRotationInput.OutputReference) is Vector4Output inputVec4Out)
                    {
                        // Local rotation is applied after world rotation, so with both connected
                        // the local value wins.
                        gameObject.transform.localRotation = new UnityEngine.Quaternion(
                            inputVec4Out.Vector4Value.x, inputVec4Out.Vector4Value.y,
                            inputVec4Out.Vector4Value.z, inputVec4Out.Vector4Value.w);
                        
                        gameObject.GetComponent<TransformData>()?.UpdateRotationSignalConnector();
                    }
                }
                 
                if (m_VisibilityInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_VisibilityInput.OutputReference) is BoolOutput inputBoolOut)
                    {
                        // Visibility goes through VisibilityData.ChangeVisibility rather than the
                        // transform.
                        gameObject.GetComponent<VisibilityData>().ChangeVisibility(inputBoolOut.BoolValue);
                    }
                }
                 
                if (m_SetFlyBackInput.HasValidConnection())
                {
                    if (NodeTree.FindOutput(m_SetFlyBackInput.OutputReference) is BoolOutput inputBoolOut)
                    {
                        // Fly back is set on the object's VisualObjectData component.
                        gameObject.GetComponent<VisualObjectData>().SetFlyBack(inputBoolOut.BoolValue);
                    }
                }
            }

            // Called in both modes after any writes, so nodes run by Run see the updated object.
            Run();
        }
    }
}
