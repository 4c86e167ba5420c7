/*
 * Rotates a scene object when flow reaches this node, then passes flow on. The object comes from a
 * GameObject input whose id is looked up through ObjectManager. If the self-axis input is
 * connected, the object turns in its own local space. Otherwise, if an exterior axis and a centre
 * point are both connected, it turns around that world point. The GameObject output re-reads the
 * input's id each time it is asked, so later nodes can chain on the same object. Both constructors
 * go through MakeIO, which fixes the order of the six inputs and two outputs that saved files rely
 * on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class RotateNode : NodeBase, INodeBase
  {
#region static
    /// <summary>
    /// Fixed identity of this node class; NodeClassGuid parses it again on every read.
    /// </summary>
    public static string NODE_GUID
    {
      get { return "c77ae0be-53ca-4785-ac55-6691fa9759a2"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "Rotate Object"; }
    }

    public override Guid NodeClassGuid
    {
      get { return Guid.Parse(NODE_GUID); }
    }

    public override string NodeClassName
    {
      get { return NODE_CLASS_NAME; }
    }

    /// <summary>
    /// Slot types in the same order MakeIO adds the inputs: flow, object, angle, then the three
    /// Vector3 slots for self axis, exterior axis and exterior centre.
    /// </summary>
    static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Flow
      , NodeFactory.VarType.GameObject
      , NodeFactory.VarType.Float
      , NodeFactory.VarType.Vector3
      , NodeFactory.VarType.Vector3
      , NodeFactory.VarType.Vector3

    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Flow
      , NodeFactory.VarType.GameObject
    };

    public static List<NodeFactory.VarType> InputTypes
    {
      get { return m_InputTypes; }
    }

    public static List<NodeFactory.VarType> OutputTypes
    {
      get { return m_OutputTypes; }
    }
#endregion

    /// <summary>
    /// Angle in degrees, passed to either Transform.Rotate or Transform.RotateAround.
    /// </summary>
    InputBase m_AngleFloat;
    InputBase m_AxisInput;
    /// <summary>
    /// The exterior axis and the centre point take effect only together, and only when the self
    /// axis is unconnected.
    /// </summary>
    InputBase m_ExteriorAxisInput;
    InputBase m_ExtCenterPoint;
    InputBase m_GameObjectInput;
    GameObjectOutput m_GameObjectOutput;

    public RotateNode(NodeTree nodeTree, Guid nodeInstanceGuid)
      : base(nodeTree, nodeInstanceGuid)
    {
      // A fresh node gets a new identity for each of its eight slots and INVALID_GUID as every
      // connection, so it starts fully unconnected.
      MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID
                  , Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID
                  , Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID
                  , Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public RotateNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
      : base(nodeTree, nodeFileEntry.Identity)
    {
      // Restores slot identities and connections by position, so the entry needs at least six
      // inputs and two outputs stored in the order MakeIO creates them; fewer makes the indexing
      // throw.
      MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid
             , nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid
             , nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid
             , nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid
             , nodeFileEntry.Inputs[4].Identity, nodeFileEntry.Inputs[4].ConnectionGuid
             , nodeFileEntry.Inputs[5].Identity, nodeFileEntry.Inputs[5].ConnectionGuid
             , nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid
             , nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
      GroupGuid = nodeFileEntry.GroupGuid;
    }

    void MakeIO(Guid nodeInstanceGuid
                , Guid flowInId, Guid flowInRef
                , Guid gameObjectInId, Guid gameObjectInRef
                , Guid angleId, Guid angleRef
                , Guid axisId, Guid axisRef
                , Guid extAxisId, Guid extAxisRef
                , Guid extCenterId, Guid extCenterRef
                , Guid flowOutId, Guid flowOutRef
                , Guid gameObjectOutId, Guid gameObjectOutRef)
    {
      InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
      flowInput.OutputReference = flowInRef;
      // Flow arriving on this input is what triggers RunAction.
      flowInput.RunAction = RunAction;
      Inputs.Add(flowInput);

      m_GameObjectInput = new InputBase(NodeTree, nodeInstanceGuid, gameObjectInId, "object", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
      m_GameObjectInput.OutputReference = gameObjectInRef;
      Inputs.Add(m_GameObjectInput);

      m_AngleFloat = new InputBase(NodeTree, nodeInstanceGuid, angleId, "angle", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
      m_AngleFloat.OutputReference = angleRef;
      // Lets an Int output connect to the angle slot as well as a Float.
      m_AngleFloat.CompatibleTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Int };
      Inputs.Add(m_AngleFloat);

      m_AxisInput = new InputBase(NodeTree, nodeInstanceGuid, axisId, "self Axis(x,y,z,w)", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
      m_AxisInput.OutputReference = axisRef;
      Inputs.Add(m_AxisInput);

      m_ExteriorAxisInput = new InputBase(NodeTree, nodeInstanceGuid, extAxisId, "ext. Axis(x,y,z)", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
      m_ExteriorAxisInput.OutputReference = extAxisRef;
      Inputs.Add(m_ExteriorAxisInput);

      m_ExtCenterPoint = new InputBase(NodeTree, nodeInstanceGuid, extCenterId, "ext. position(x,y,z)", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
      m_ExtCenterPoint.OutputReference = extCenterRef;
      Inputs.Add(m_ExtCenterPoint);

      OutputBase flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
      Outputs.Add(flowOutput);
      flowOutput.InputReference = flowOutRef;

      // The output asks the input for its id on every read, so it forwards whichever object is
      // currently connected, even an invalid id.
      m_GameObjectOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, gameObjectOutId, () => m_GameObjectInput.GetGameObjectId(), "Object");
      m_GameObjectOutput.InputReference = gameObjectOutRef;
      m_GameObjectOutput.DisplayName = "object";
      Outputs.Add(m_GameObjectOutput);
    }

    public void RunAction()
    {
      Guid gameObjectId = m_GameObjectInput.GetGameObjectId();
      // An unresolved id still calls Run, as the other exits do, so flow continues past this node
      // without any rotation.
      if (gameObjectId == NodeTree.INVALID_GUID)
      {
        Debug.LogWarning("RotateNode: invalid GameObject Id");
        Run();
        return;
      }

      // A valid id can still map to no entry in ObjectManager; that case is handled the same way
      // as an invalid id.
      ObjectIdentifierData objectData = ObjectManager.Instance.GetObjectIdentifierData(gameObjectId);
      if (objectData == null)
      {
        Debug.LogWarning("RotateNode: GameObject not found");
        Run();
        return;
      }

      Transform t = objectData.gameObject.transform;
      // All four values are read up front, even though each branch uses only some of them.
      float angle = m_AngleFloat.GetFloat();
      Vector3 axis = m_AxisInput.GetVector3();
      Vector3 extAxis = m_ExteriorAxisInput.GetVector3();
      Vector3 extPos = m_ExtCenterPoint.GetVector3();
      // The self axis wins whenever it is connected, whatever the exterior inputs hold. For
      // example, angle 90 with axis (0,1,0) turns the object a quarter turn about its own up axis.
      // When neither case is met, nothing rotates but Run is still called.
      if (m_AxisInput.HasValidConnection())
      {
        t.Rotate(axis, angle, Space.Self);
        // Runs UpdateRotationSignalConnector only when the object carries a TransformData
        // component, and only after the new rotation has been applied.
        t.GetComponent<TransformData>()?.UpdateRotationSignalConnector();
      }
      else if (m_ExteriorAxisInput.HasValidConnection() && m_ExtCenterPoint.HasValidConnection())
      {
        // Turns the object around the world point extPos, which changes its position as well as
        // its orientation.
        t.RotateAround(extPos, extAxis, angle);
        t.GetComponent<TransformData>()?.UpdateRotationSignalConnector();
      }

      Run();
    }
  }
}
