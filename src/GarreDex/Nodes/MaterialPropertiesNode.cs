/*
 * Applies material settings to a scene object when a flow signal arrives: stored textures once,
 * then shadow reception and color on every run, before passing the flow on. The base constructor
 * receives the static type lists. MakeIO binds the input slots by index (flow, scene object,
 * color, receive shadows) and the single flow output. Texture ids come from JSON in the node
 * file's string list and live in m_ImageAssetData. RunAction resolves the connected object through
 * ObjectManager on each call and hands it to the helper methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using InputReference = System.Guid;
using OutputReference = System.Guid;

namespace GarreDex.Nodes
{
    public class MaterialPropertiesNode : NodeBase
    {
        /// <summary>
        /// JSON-deserialized record of the three texture ids; any field missing from the JSON keeps
        /// its initializer.
        /// </summary>
        [Serializable]
        private class ImageAssetData
        {
            public Guid BaseMap = Guid.Empty;
            public Guid MetalMap = Guid.Empty;
            public Guid NormalMap = Guid.Empty;
        }
        public static string NODE_GUID { get { return "1d7d1a9c-804f-4335-95e6-f44c21f0f5aa"; } }
        public static string NODE_CLASS_NAME { get { return "Set Material Properties"; } }

        public override Guid NodeClassGuid { get { return Guid.Parse( NODE_GUID ); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes =
            new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.GameObject,
                NodeFactory.VarType.Color,
                NodeFactory.VarType.Bool,
            };
        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        private static List<NodeFactory.VarType> m_OutputTypes =
        new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow,
        };
        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        private OutputBase m_FlowOutput;

        private InputBase m_FlowInput;
        private InputBase m_GameObjectInput;
        private InputBase m_ColorInput;
        private InputBase m_ReceiveShadowsInput;

        private ImageAssetData m_ImageAssetData = new ImageAssetData();
        /// <summary>
        /// Set to false only after textures were applied to a connected, found object. Textures are
        /// therefore applied at most once per node instance, and a missing object leaves this true
        /// so a later run retries.
        /// </summary>
        private bool m_NeedsToInitialize = true;
        private Guid m_GameObjectId;


        public MaterialPropertiesNode( NodeTree nodeTree, Guid nodeInstanceGuid
                   ) : base( nodeTree, nodeInstanceGuid
                             , (NodeFileEntry)null
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        public MaterialPropertiesNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry
                   ) : base( nodeTree, nodeFileEntry.Identity
                             , nodeFileEntry
                             , m_InputTypes
                             , m_OutputTypes )
        {
            // With no extra-data string id, a sentinel string stands in, and the check below then
            // keeps the default ImageAssetData instead of deserializing.
            string jsonString = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
            if (jsonString!=Guid.Empty.ToString())
            {
                m_ImageAssetData = Newtonsoft.Json.JsonConvert.DeserializeObject<ImageAssetData>(jsonString);
            }
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = this.Inputs[0];
            m_FlowInput.RunAction = RunAction;

            m_GameObjectInput = Inputs[1];
            m_GameObjectInput.DisplayName = "scene object";

            m_ColorInput = Inputs[2];
            m_ColorInput.DisplayName = "color";
            // Lists Vector4 as a type the color input may be linked from.
            m_ColorInput.CompatibleTypes = new List<NodeFactory.VarType>() { NodeFactory.VarType.Vector4 };

            m_ReceiveShadowsInput = Inputs[3];
            m_ReceiveShadowsInput.DisplayName = "receive shadows";


            m_FlowOutput = Outputs[0];
        }

        public void RunAction()
        {
            // The id and lookup are refreshed on every run, so relinking the scene-object input
            // takes effect on the next flow signal.
            m_GameObjectId = m_GameObjectInput.GetGameObjectId();
            ObjectIdentifierData objIdData = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId);

            if( m_NeedsToInitialize )
            {
                if( m_GameObjectInput.HasValidConnection()  && objIdData != null)
                {
                    GameObject go = objIdData.gameObject;

                    // Apply textures
                    ApplyTexture( go, m_ImageAssetData.BaseMap, new string[2] { "_BaseMap", "baseColorTexture" } );
                    ApplyTexture( go, m_ImageAssetData.MetalMap, new string[2] { "_MetallicGlossMap", "metallicRoughnessTexture" } );
                    ApplyTexture( go, m_ImageAssetData.NormalMap, new string[2] { "_BumpMap", "normalTexture" } );
                   

                    m_NeedsToInitialize = false;
                }  
            }
           
            // Shadow and color updates run on every call, independent of the one-time texture
            // step. Each update is skipped when its own input is unconnected.
            if (objIdData != null )
            {
                GameObject go = objIdData.gameObject;
                // Toggle Shadow Reception
                if ( m_ReceiveShadowsInput.HasValidConnection() )
                {
                    bool isOn = m_ReceiveShadowsInput.GetBool();
                    SetReceiveShadow( go, isOn );
                }

                // Change Color
                if ( m_ColorInput.HasValidConnection() )
                {
                    Color newColor = m_ColorInput.GetColor();
                    SetMaterialColor(go, newColor);
                }
            }

            // Flow continues through Run whether or not an object was found.
            Run();
        }

        /// <summary>
        /// Prefers the renderer held by VisualObjectData and falls back to the object's own
        /// Renderer. In both branches every material is recolored and then pushed through
        /// ApplyMaterialRecursively on the object.
        /// </summary>
        private void SetMaterialColor(GameObject go, Color color)
        {
            VisualObjectData visObjData = go.GetComponent<VisualObjectData>();
            if(visObjData != null )
            {
                foreach (Material material in visObjData.Renderer.materials)
                {
                    MaterialHelper.ChangeColor(material, color);
                    MaterialHelper.ApplyMaterialRecursively(material, go);
                }             
            }
            else
            {
                foreach (Material material in go.GetComponent<Renderer>().materials)
                {
                    MaterialHelper.ChangeColor(material, color);
                    MaterialHelper.ApplyMaterialRecursively(material, go);
                }              
            }
        }

        private void SetReceiveShadow( GameObject go, bool isOn )
        {
            VisualObjectData visObjData = go.GetComponent<VisualObjectData>();
            if (visObjData == null) return;

            // Collects renderers from the VisualObjectData renderer and its children, so nested
            // meshes get the same setting; objects without VisualObjectData are left untouched.
            Renderer[] renderers = visObjData.Renderer.GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in renderers)
            {
                if (renderer != null)
                {
                    // Toggle auto for recognition
                    renderer.receiveShadows = !isOn;
                    // The flag ends at isOn; for isOn false the writes are true then false.
                    renderer.receiveShadows = isOn;

                    // Toggle shader property to update shader variants
                    renderer.material.SetFloat( "_ReceiveShadows", isOn ? 0 : 1 );
                    // As with the flag, the shader float ends at 1 for on and 0 for off; isOn true
                    // writes 0 then 1.
                    renderer.material.SetFloat( "_ReceiveShadows", isOn ? 1 : 0 );
                }
            }
        }

        /// <summary>
        /// Skips an unset texture id or an object without VisualObjectData. Otherwise it passes the
        /// id and the two candidate property names to VisualObjectData.ApplyTexture.
        /// </summary>
        private void ApplyTexture( GameObject go, Guid textureGuid, string[] textureProperty )
        {
            if (textureGuid == NodeTree.INVALID_GUID) return;

            VisualObjectData visObjData = go.GetComponent<VisualObjectData>();
            if( visObjData == null ) return;

            visObjData.ApplyTexture( textureGuid, textureProperty );

        }
    }
}
