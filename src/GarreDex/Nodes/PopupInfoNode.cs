/*
 * Shows an info popup with Ok and Cancel buttons when flow arrives, using title and message from
 * two string inputs. The base constructor creates three inputs and three flow outputs from the
 * static lists, and MakeIO binds them by index. RunAction requests the popup and then fires output
 * 0. Each button callback later fires its own output, giving the graph a pass-through branch plus
 * one branch per button.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using InputReference = System.Guid;
using OutputReference = System.Guid;

namespace GarreDex.Nodes
{
    public class PopupInfoNode : NodeBase
    {
        public static string NODE_GUID { get { return "206b0142-4b30-42ce-9a60-29d74598636e"; } }
        public static string NODE_CLASS_NAME { get { return "Popup (Info)"; } }

        public override Guid NodeClassGuid { get { return Guid.Parse( NODE_GUID ); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        // INPUTS
        private static List<NodeFactory.VarType> m_InputTypes =
            new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,       // Show Info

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

                NodeFactory.VarType.Flow,   // OK
                NodeFactory.VarType.Flow    // CANCEL
        };
        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        private InputBase m_ShowPopup;
        private InputBase m_TitleInput;
        private InputBase m_MessageInput;

        private OutputBase m_OkFlowOut;
        private OutputBase m_CancelFlowOut;

        // Constructor for dropdown
        public PopupInfoNode( NodeTree nodeTree, Guid nodeInstanceGuid
                   ) : base( nodeTree, nodeInstanceGuid
                             , (NodeFileEntry)null
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        // Constructor for deserialization
        public PopupInfoNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry
                   ) : base( nodeTree, nodeFileEntry.Identity
                             , nodeFileEntry
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        /// <summary>
        /// Output 0 is left unlabelled and has no field; RunAction reaches it through Outputs[0]
        /// directly. The trigger input gets an empty display name.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_ShowPopup = Inputs[0];
            m_ShowPopup.DisplayName = "";
            m_ShowPopup.RunAction = RunAction;

            m_TitleInput = Inputs[1];
            m_TitleInput.DisplayName = "title";
            m_MessageInput = Inputs[2];
            m_MessageInput.DisplayName = "message";


            m_OkFlowOut = Outputs[1];
            m_OkFlowOut.DisplayName = "OK";

            m_CancelFlowOut = Outputs[2];
            m_CancelFlowOut.DisplayName = "cancel";
        }

        /// <summary>
        /// Output 0 is fired right after the popup call returns, on a branch separate from the Ok
        /// and Cancel outputs.
        /// </summary>
        private void RunAction()
        {
            ShowPopup();
            RunFlowOutput(Outputs[0]);
        }


        /// <summary>
        /// Each tuple pairs a button label with the callback run on click. Both texts are read from
        /// the inputs at call time.
        /// </summary>
        private void ShowPopup()
        {
            NodeTree.ReferenceProvider.HopperReference.ShowInfoPopup(
                m_TitleInput.GetString(),
                m_MessageInput.GetString(),
                ("Ok", OnClickOK),
                ("Cancel", OnClickCancel)
            );
        }

        /// <summary>
        /// Each button handler fires exactly one of outputs 1 and 2, keeping the two outcomes on
        /// separate branches.
        /// </summary>
        private void OnClickOK()
        {
            RunFlowOutput(m_OkFlowOut);
        }

        private void OnClickCancel()
        {
            RunFlowOutput(m_CancelFlowOut);
        }
    }
}
