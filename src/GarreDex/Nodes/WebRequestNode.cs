/*
 * Sends an HTTP request when the flow input fires, using the URL and method from the saved Params,
 * an optional string payload, and a header built from the header input. When JsonHeader is set,
 * the header input is read as JSON; otherwise it is read as a token. MakeIO builds every port,
 * either with fresh ids for a new node or with the ids and connection references of a saved file
 * entry. RunAction starts the request and then runs the plain flow output at once. When the
 * WebRequestProcess finishes, its onFinished handler stores the response text in m_Result, which
 * the result output reads through GetValue, and runs the success or error flow. The two static
 * header helpers are also called by RecordAudioToWeb.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;
using CaldaLia;
using CaldaLia.Processes;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using static CaldaLia.Processes.Process;

namespace GarreDex.Nodes
{
    /// <summary>
    /// Node that sends an HTTP request with an optional string payload and header, and reports the
    /// response text.
    /// </summary>
    public class WebRequestNode : NodeBase
    {
        /// <summary>
        /// NodeClassGuid parses this string on every access, so it must stay a valid GUID string.
        /// </summary>
        public static string NODE_GUID => "48f562e5-40a5-46c1-b7de-f4a9df4b1723";
        public static string NODE_CLASS_NAME => "Web Request";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// The order of these types matches the order MakeIO adds ports. Inputs are flow, header
        /// and payload; outputs are flow, success, error and result. The file constructor reads
        /// Inputs[0..2] and Outputs[0..3] by these positions.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new() { NodeFactory.VarType.Flow, NodeFactory.VarType.String, NodeFactory.VarType.String };
        private static List<NodeFactory.VarType> m_OutputTypes = new() { NodeFactory.VarType.Flow, NodeFactory.VarType.Flow, NodeFactory.VarType.Flow, NodeFactory.VarType.String };
        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        private InputBase m_FlowInput;
        private InputBase m_HeaderInput;
        private InputBase m_PayloadInput;

        private OutputBase m_FlowOutput;
        private OutputBase m_SuccessFlowOut;
        private OutputBase m_ErrorFlowOut;
        private StringOutput m_ResultOut;

        [Serializable]
        public class HeaderData
        {
            public string Authorization;
            public string AcceptEncoding;
            public string Range;
            public string ContentType = "application/json";
            public string Accept = "*/*";
        }
        /// <summary>
        /// Stored as the node's extra data in JSON. JsonHeader chooses whether the header input is
        /// parsed as JSON or treated as a token.
        /// </summary>
        public class Params
        {
            public string MessageType;
            public string Url;
            public bool JsonHeader;
        }

        private Params m_Params;
        private List<string> m_MessageTypes;
        /// <summary>
        /// Holds the last validation message or response text. It starts empty, and each invalid
        /// URL, bad header JSON or finished request overwrites it.
        /// </summary>
        private string m_Result;

        public WebRequestNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            m_Params = new();
            // Methods offered for selection; StringToMethodType must be able to parse every entry.
            m_MessageTypes = new() { WebRequestProcess.MethodTypes.POST.ToString(), WebRequestProcess.MethodTypes.GET.ToString(), WebRequestProcess.MethodTypes.DELETE.ToString(), WebRequestProcess.MethodTypes.PUT.ToString() };
            m_Result = "";

            // JsonHeader stays false, so a new node treats the header input as a token.
            m_Params = new()
            {
                MessageType = WebRequestProcess.MethodTypes.POST.ToString(),
                Url = "http://mydomain/myendpoint",
            };

            // A new node gets a fresh id for every port and unconnected references; argument order
            // must match MakeIO's parameters.
            MakeIO(NodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public WebRequestNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The saved Params are the node's extra data, as JSON.
            m_Params = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? JsonConvert.DeserializeObject<Params>(nodeFile.StringList[nodeFileEntry.ExtraDataStringId]) : new();
            m_Result = "";
            GroupGuid = nodeFileEntry.GroupGuid;

            // The saved entry must have at least three inputs and four outputs, in the order
            // MakeIO creates them. Fewer entries throw when indexed here.
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid, nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid,
                nodeFileEntry.Outputs[3].Identity, nodeFileEntry.Outputs[3].ConnectionGuid);
        }

        /// <summary>
        /// Each port gets its own id plus the id of the port it connects to. Inputs store the
        /// output they read from, and outputs store the input they feed.
        /// </summary>
        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid headerInputId, Guid headerInputRef, Guid payloadInputId, Guid payloadInputRef,
            Guid flowOutputId, Guid flowOutputRef, Guid successFlowOutId, Guid successFlowOutRef, Guid errorFlowOutId, Guid errorFlowOutRef, Guid resultOutputId, Guid resultOutputRef)
        {
            // Ports are added in order; the index positions of Inputs and Outputs follow this
            // sequence.
            m_FlowInput = new(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowInput.OutputReference = flowInputRef;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_HeaderInput = new(NodeTree, nodeInstanceGuid, headerInputId, "header", NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED);
            m_HeaderInput.OutputReference = headerInputRef;
            Inputs.Add(m_HeaderInput);

            m_PayloadInput = new(NodeTree, nodeInstanceGuid, payloadInputId, "payload", NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED);
            m_PayloadInput.OutputReference = payloadInputRef;
            Inputs.Add(m_PayloadInput);

            m_FlowOutput = new(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            m_SuccessFlowOut = new(NodeTree, nodeInstanceGuid, successFlowOutId, "on success", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_SuccessFlowOut.InputReference = successFlowOutRef;
            Outputs.Add(m_SuccessFlowOut);

            m_ErrorFlowOut = new(NodeTree, nodeInstanceGuid, errorFlowOutId, "on error", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_ErrorFlowOut.InputReference = errorFlowOutRef;
            Outputs.Add(m_ErrorFlowOut);

            // The result port pulls m_Result through GetValue on demand. It reports whatever the
            // last error or finished request left there, even while a new request is still
            // running.
            m_ResultOut = new(NodeTree, nodeInstanceGuid, resultOutputId, GetValue, false, "Text");
            m_ResultOut.InputReference = resultOutputRef;
            m_ResultOut.DisplayName = "result";
            Outputs.Add(m_ResultOut);
        }

        public static WebRequestProcess.MethodTypes StringToMethodType(string method)
        {
            // This Enum.TryParse overload is case-sensitive. For example, "GET" gives GET, but
            // "get" fails and falls through to POST.
            if (Enum.TryParse(method, out WebRequestProcess.MethodTypes methodType))
            {
                return methodType;
            }
            // Unknown or null method names fall back to POST rather than failing.
            return WebRequestProcess.MethodTypes.POST;
        }

        private void RunAction()
        {
            // SendWebRequest returns as soon as the process is started; it does not wait for the
            // response.
            SendWebRequest();
            // The plain flow output runs at once, before the response; success and error run later
            // from onFinished.
            Run();
        }

        private string GetValue()
        {
            return m_Result;
        }
        private void SendWebRequest()
        {
            // valid URL?
            if (!Uri.IsWellFormedUriString(m_Params.Url, UriKind.Absolute))
            {
                m_Result = "invalid URL!! (" + m_Params.Url + ")";
                // An invalid URL fires the error flow right away, before the plain flow output
                // runs.
                RunFlowOutput(m_ErrorFlowOut);
                return;
            }

            // create request
            Dictionary<string, string> header = new();
            // Null when the payload input is not connected.
            string payloadString = null;
            // Without a connection, the payload stays null and the process gets no body string.
            if (m_PayloadInput.HasValidConnection())
            {
                payloadString = m_PayloadInput.GetString();
            }
            // If no header input is connected in either mode, the header stays an empty dictionary
            // rather than null.
            if (m_Params.JsonHeader)
            {
                if (m_HeaderInput.HasValidConnection())
                {
                    try
                    {
                        header = CreateHeaderFromJson(m_HeaderInput.GetString());
                    }
                    catch (JsonException e)
                    {
                        // Header text that is not JSON fires the error flow, as an invalid URL does.
                        m_Result = "invalid header JSON!! (" + e.Message + ")";
                        RunFlowOutput(m_ErrorFlowOut);
                        return;
                    }
                }
            }
            else
            {
                if (m_HeaderInput.HasValidConnection())
                    header = CreateHeaderForToken(m_HeaderInput.GetString());
            }

            // The method is passed through StringToMethodType, so a missing or unreadable saved
            // MessageType still sends POST.
            WebRequestProcess process = new(StringToMethodType(m_Params.MessageType), "Node WebRequest", m_Params.Url, payloadString, header, null);
            // The handler is attached before Start, so it is in place whenever the process reports
            // its end.
            process.onFinished += (status) =>
            {
                // Set on both success and failure, so error responses also reach the result
                // output.
                m_Result = process.Result;

                RunFlowOutput(status == ProcessStatus.Success ? m_SuccessFlowOut : m_ErrorFlowOut);
            };
            process.Start();
        }

        /// <summary>
        /// The prefix test is case-sensitive. For example, "bearer abc" becomes "Bearer bearer
        /// abc". A null or empty token gives an empty dictionary, so no Authorization header is
        /// sent.
        /// </summary>
        public static Dictionary<string, string> CreateHeaderForToken(string tokenString)
        {
            Dictionary<string, string> header = new();
            if (!string.IsNullOrEmpty(tokenString))
            {
                // A token without a scheme gets "Bearer " in front: "abc" becomes "Bearer abc";
                // "Basic xyz" is kept as is.
                header["Authorization"] = tokenString.StartsWith("Bearer ") || tokenString.StartsWith("Basic ") ? tokenString : "Bearer " + tokenString;
            }
            return header;
        }

        public static Dictionary<string, string> CreateHeaderFromJson(string headerJson)
        {
            // Invalid JSON throws from here.
            HeaderData headerData = JsonConvert.DeserializeObject<HeaderData>(headerJson);

            Dictionary<string, string> result = new();
            // Null or "null" JSON gives an empty header set.
            if (headerData == null) return result;

            // Each header is added only when its field is non-empty, and the JSON field names are
            // mapped to the hyphenated HTTP header names.
            if (!string.IsNullOrEmpty(headerData.ContentType)) result["Content-Type"] = headerData.ContentType;
            if (!string.IsNullOrEmpty(headerData.Accept)) result["Accept"] = headerData.Accept;
            if (!string.IsNullOrEmpty(headerData.Authorization)) result["Authorization"] = headerData.Authorization;
            if (!string.IsNullOrEmpty(headerData.AcceptEncoding)) result["Accept-Encoding"] = headerData.AcceptEncoding;
            if (!string.IsNullOrEmpty(headerData.Range)) result["Range"] = headerData.Range;

            return result;
        }
    }
}
