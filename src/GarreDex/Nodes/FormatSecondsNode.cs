/*
 * Turns a number of seconds from the float input into text on the string output. It uses a .NET
 * TimeSpan custom format string held in the node's JSON extra data. The text is computed each time
 * the output is read.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;



namespace GarreDex.Nodes
{
    public class FormatSecondsNode : NodeBase
    {
        private static readonly List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.Float
        };

        private static readonly List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.String
        };

        public static string NODE_GUID => "66a8f2d6-2a28-463b-ba1d-1523c6f9c1db";
        public static string NODE_CLASS_NAME => "Format Seconds";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        private InputBase m_SecondsInput;
        private StringOutput m_FormattedOutput;

        private class ExtraData
        {
            /// <summary>
            /// TimeSpan custom formats accept colons only when escaped. hh is the hours component,
            /// so whole days are dropped: 3725 gives "01:02:05", but 90000 gives "01:00:00".
            /// </summary>
            public string Format = @"hh\:mm\:ss";
        }

        private ExtraData m_ExtraData;

        public FormatSecondsNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_ExtraData = new ExtraData();
        }

        public FormatSecondsNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            var extraDataString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            // Stored JSON that omits Format keeps the default, because the field initializer runs
            // before the properties are filled.
            m_ExtraData = Newtonsoft.Json.JsonConvert.DeserializeObject<ExtraData>(extraDataString);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_SecondsInput = Inputs[0];
            m_SecondsInput.DisplayName = "seconds";

            m_FormattedOutput = Outputs[0] as StringOutput;
            m_FormattedOutput.DisplayName = "formatted";
            m_FormattedOutput.SetGetValueFunc(GetFormattedTime);
        }

        private string GetFormattedTime()
        {
            TimeSpan time = TimeSpan.Zero;

            // Without a connection the output shows zero, which is "00:00:00" with the default
            // format.
            if (m_SecondsInput.HasValidConnection())
            {
                time = TimeSpan.FromSeconds(m_SecondsInput.GetFloat());
            }
            else
            {
                time = TimeSpan.FromSeconds(0);
            }

            // Use the provided format string
            try
            {
                // An invalid format string does not throw to the caller; the exception message
                // becomes the output text instead.
                return time.ToString(m_ExtraData.Format);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}
