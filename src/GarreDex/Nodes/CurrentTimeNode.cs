/*
 * Produces the current wall-clock time as text on the node's only output, computed each time the
 * output is read. Two indexes from the node's JSON extra data pick the time zone and the format.
 * Time zones come from a list built once per process: "Local" followed by the system zone ids. The
 * format is either 24-hour or AM/PM.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class CurrentTimeNode : NodeBase
    {
        private static readonly List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>();
        private static readonly List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.String
        };

        public static string NODE_GUID => "7476568b-71b8-420d-a894-3460cac68c4e";
        public static string NODE_CLASS_NAME => "Current Time";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        private StringOutput m_TimeOutput;
        private ExtraData m_ExtraData;

        /// <summary>
        /// Labels in FormatIndex order. GetCurrentTimeString treats 0 as 24-hour and any other
        /// value as AM/PM.
        /// </summary>
        private static readonly string[] s_FormatOptions = { "24-hour", "AM/PM" };
        /// <summary>
        /// Index 0 is always "Local". Later entries are system zone ids in the order the platform
        /// reports them, so a stored TimezoneIndex refers to a position in this machine's list.
        /// </summary>
        private static readonly string[] s_TimezoneOptions = GetTimezoneOptions();

        private class ExtraData
        {
            public int FormatIndex;
            public int TimezoneIndex;
        }

        public CurrentTimeNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Both indexes default to 0: local time, 24-hour format.
            m_ExtraData = new ExtraData();
        }

        public CurrentTimeNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            var extraDataString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            m_ExtraData = Newtonsoft.Json.JsonConvert.DeserializeObject<ExtraData>(extraDataString);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_TimeOutput = Outputs[0] as StringOutput;
            m_TimeOutput.DisplayName = "current time";
            m_TimeOutput.SetGetValueFunc(GetCurrentTimeString);
        }

        private string GetCurrentTimeString()
        {
            TimeZoneInfo timezone;

            if (m_ExtraData.TimezoneIndex == 0)
            {
                timezone = TimeZoneInfo.Local;
            }
            else
            {
                // An index past the end of the list, or an id the system cannot find, falls back
                // to local time instead of failing the read.
                try
                {
                    timezone = TimeZoneInfo.FindSystemTimeZoneById(s_TimezoneOptions[m_ExtraData.TimezoneIndex]);
                }
                catch
                {
                    timezone = TimeZoneInfo.Local;
                }
            }

            // DateTime.Now is local time, and ConvertTime shifts it into the chosen zone.
            DateTime time = TimeZoneInfo.ConvertTime(DateTime.Now, timezone);
            string currentTime = "";

            // Example for 14:05:09: format 0 gives "14:05:09", and any other index gives "02:05:09
            // PM". Midnight gives "12:00:00 AM", because hh shows hour 0 as 12.
            if (m_ExtraData.FormatIndex == 0)
            {
                currentTime = time.ToString("HH:mm:ss");
            }
            else
            {
                string dayPart = "";
                if (time.Hour >= 12)
                {
                    dayPart = " PM";
                }
                else
                    dayPart = " AM";

                currentTime = time.ToString("hh:mm:ss") + dayPart;
            }

            return currentTime;

        }

        private static string[] GetTimezoneOptions()
        {
            var options = new List<string> { "Local" };
            try
            {
                foreach (var tz in TimeZoneInfo.GetSystemTimeZones())
                {
                    options.Add(tz.Id);
                }
            }
            catch
            {
                // fallback to just Local if something fails
            }
            return options.ToArray();
        }
    }
}
