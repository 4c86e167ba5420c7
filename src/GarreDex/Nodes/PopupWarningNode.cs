/*
 * Shows a warning popup with a single Ok button when flow arrives, taking title and message from
 * two string inputs. The base constructor creates three inputs and two flow outputs from the
 * static lists, and MakeIO binds them by index. RunAction requests the popup and continues through
 * Run. The Ok callback later fires the separate "Ok pressed" output.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using InputReference = System.Guid;
using OutputReference = System.Guid;

namespace GarreDex.Nodes
{
    public class PopupWarningNode : NodeBase
    {
        public static string NODE_GUID { get { return "c0435aba-11cd-4df5-b49f-cdc5b99195ee"; } }
        public static string NODE_CLASS_NAME { get { return "Popup (Warning)"; } }

        public override Guid NodeClassGuid { get { return Guid.Parse( NODE_GUID ); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        // INPUTS
        private static List<NodeFactory.VarType> m_InputTypes =
            new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,       // Show Warning

                NodeFactory.VarType.String,     // Title
                NodeFactory.VarType.String,     // Message
            };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        // OUTPUTS
        private static List<NodeFactory.VarType> m_OutputTypes =
        new List<NodeFactory.VarType>()
        {
                NodeFactory.VarType.Flow,   // Flow action

                NodeFactory.VarType.Flow,   // Ok           
        };
        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        private InputBase m_ShowPopup;
        private InputBase m_TitleInput;
        private InputBase m_MessageInput;

        /// <summary>
        /// Only the Ok output gets a field; output 0, the plain flow output, is not stored.
        /// </summary>
        private OutputBase m_OkFlowOut;


        // Constructor for dropdown
        public PopupWarningNode( NodeTree nodeTree, Guid nodeInstanceGuid
                   ) : base( nodeTree, nodeInstanceGuid
                             , (NodeFileEntry)null
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        // Constructor for deserialization
        public PopupWarningNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry
                   ) : base( nodeTree, nodeFileEntry.Identity
                             , nodeFileEntry
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        /// <summary>
        /// Input 0 triggers RunAction, and inputs 1 and 2 supply title and message. Output 1 is the
        /// Ok branch, matching its position in m_OutputTypes.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_ShowPopup = Inputs[0];
            m_ShowPopup.DisplayName = "Show";
            m_ShowPopup.RunAction = RunAction;

            m_TitleInput = Inputs[1];
            m_TitleInput.DisplayName = "title";
            m_MessageInput = Inputs[2];
            m_MessageInput.DisplayName = "message";


            m_OkFlowOut = Outputs[1];
            m_OkFlowOut.DisplayName = "Ok pressed";
        }

        /// <summary>
        /// ShowPopup runs before Run, so the popup request is made before downstream flow
        /// continues.
        /// </summary>
        private void RunAction()
        {
            ShowPopup();
            Run();
        }

        /// <summary>
        /// Title and message are read at the moment the popup is requested. The tuple pairs the Ok
        /// label with OnClickOK.
        /// </summary>
        private void ShowPopup()
        {
            NodeTree.ReferenceProvider.HopperReference.ShowWarningPopup(
                m_TitleInput.GetString(),
                m_MessageInput.GetString(),
                ("Ok", OnClickOK)
            );
        }

        /// <summary>
        /// Fires only the Ok branch, apart from the flow RunAction already continued.
        /// </summary>
        private void OnClickOK()
        {
            RunFlowOutput(m_OkFlowOut);
        }
    }
}
