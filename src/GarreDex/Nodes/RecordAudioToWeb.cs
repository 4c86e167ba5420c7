/*
 * Records from the default microphone and uploads the recording as a WAV file in a multipart form
 * to a configured URL. Three flow inputs drive it: record starts a clip, stop ends it and notes
 * how many samples were captured, and send ends any running recording, trims the clip to those
 * samples, converts it and starts a WebRequestProcess. The clip and the sample count are state
 * shared by these actions, so send has audio only after record has run. When the request finishes,
 * its response text becomes the result output, and the success or error flow fires depending on
 * the status.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;
using GarreDex.Core.Misc;
using CaldaLia;
using CaldaLia.Processes;
using System.Text;
using static CaldaLia.Processes.Process;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
    public class RecordAudioToWeb : NodeBase
    {
        public static string NODE_GUID => "10f11a63-0c14-498f-89fb-16efb762a021";
        public static string NODE_CLASS_NAME => "Record Mic to Web";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// Slots 0 to 2 are the record, stop and send flows. Slot 3 is the header string and slot 4
        /// is the maximum recording length in seconds.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new() { NodeFactory.VarType.Flow, NodeFactory.VarType.Flow, NodeFactory.VarType.Flow, NodeFactory.VarType.String, NodeFactory.VarType.Int };
        private static List<NodeFactory.VarType> m_OutputTypes = new() { NodeFactory.VarType.Flow, NodeFactory.VarType.Flow, NodeFactory.VarType.String };
        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        private InputBase m_RecordInput;
        private InputBase m_StopInput;
        private InputBase m_SendInput;
        private InputBase m_HeaderInput;
        private InputBase m_RecordLengthInput;

        private OutputBase m_SuccessFlowOut;
        private OutputBase m_ErrorFlowOut;
        private StringOutput m_ResultOut;

        [Serializable]
        public class Params
        {
            /// <summary>
            /// Converted by WebRequestNode.StringToMethodType when the request is sent.
            /// </summary>
            public string MessageType;
            public string Url;
            /// <summary>
            /// Decides how the header input is read: as a JSON object of headers when true,
            /// otherwise as a token.
            /// </summary>
            public bool JsonHeader;
            /// <summary>
            /// Maximum recording length in seconds, used when the max duration input is
            /// unconnected. This initializer still applies when the saved JSON lacks the field,
            /// because deserialization starts from a new Params.
            /// </summary>
            public int RecordLength = 1800;
        }

        private Params m_Params = new();
        /// <summary>
        /// Holds the last status message or response text, which is what the result output returns.
        /// </summary>
        private string m_Result = "";

        private AudioClip m_AudioClip;
        // Samples captured before the recording was stopped; -1 means the whole clip.
        private int m_RecordedSamples = -1;

        public RecordAudioToWeb(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_Params = new()
            {
                MessageType = CaldaLia.Processes.WebRequestProcess.MethodTypes.POST.ToString(),
                Url = "http://mydomain/myendpoint",
                JsonHeader = false
            };
        }

        public RecordAudioToWeb(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            string baseParamsString = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "";
            if (!string.IsNullOrEmpty(baseParamsString))
            {
                // Params are stored as JSON in the file's string table; fields missing from that
                // JSON keep their class defaults.
                m_Params = JsonConvert.DeserializeObject<Params>(baseParamsString);
            }
            else
            {
                m_Params = new()
                {
                    MessageType = CaldaLia.Processes.WebRequestProcess.MethodTypes.POST.ToString(),
                    Url = "http://mydomain/myendpoint",
                    JsonHeader = false
                };
            }
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            base.MakeIO(nodeFileEntry);

            m_RecordInput = Inputs[0];
            m_RecordInput.DisplayName = "record";

            m_StopInput = Inputs[1];
            m_StopInput.DisplayName = "stop";

            m_SendInput = Inputs[2];
            m_SendInput.DisplayName = "send";

            m_HeaderInput = Inputs[3];
            m_HeaderInput.DisplayName = "header";

            m_RecordLengthInput = Inputs[4];
            m_RecordLengthInput.DisplayName = "max duration";

            m_RecordInput.RunAction = RecordAction;
            m_StopInput.RunAction = StopAction;
            m_SendInput.RunAction = SendAction;

            m_SuccessFlowOut = Outputs[0];
            m_SuccessFlowOut.DisplayName = "success";

            m_ErrorFlowOut = Outputs[1];
            m_ErrorFlowOut.DisplayName = "error";

            m_ResultOut = Outputs[2] as StringOutput;
            m_ResultOut.DisplayName = "result";
            m_ResultOut.SetGetValueFunc(() => m_Result);
        }
        private void SendAction()
        {
            SendWebRequest();
        }

        private void StopAction()
        {
            // The position is read before End, while it still reports the samples written so far.
            // For example, stopping 2 s into a 44100 Hz recording gives 88200.
            if (Microphone.IsRecording(null))
            {
                m_RecordedSamples = Microphone.GetPosition(null);
            }
            Microphone.End(null);
        }

        private void RecordAction()
        {
            if (Microphone.IsRecording(null))
            {
                // A record trigger that arrives during a recording is ignored rather than
                // restarting the clip.
                return;
            }
            // This value is the clip length in seconds passed to Microphone.Start.
            int maxLength = m_RecordLengthInput.HasValidConnection() ? m_RecordLengthInput.GetInt() : m_Params.RecordLength;
            // Recording at 44100 Hz; once the maximum length is reached the recording stops by
            // itself.
            m_RecordedSamples = -1;
            m_AudioClip = Microphone.Start(null, false, maxLength, 44100);
        }

        private void SendWebRequest()
        {
            // Valid URL?
            if (!Uri.IsWellFormedUriString(m_Params.Url, UriKind.Absolute))
            {
                m_Result = "invalid URL!! (" + m_Params.Url + ")";
                RunFlowOutput(m_ErrorFlowOut);
                return;
            }

            // Sending while still recording captures the current position and ends the recording,
            // so the upload covers what has been recorded so far.
            if (Microphone.IsRecording(null))
            {
                m_RecordedSamples = Microphone.GetPosition(null);
                Microphone.End(null);
            }

            // Only the result text changes here; neither flow output fires. A sample count of 0
            // means stop came before any audio was written.
            if (m_AudioClip == null || m_RecordedSamples == 0)
            {
                m_Result = "No audio recorded!";
                return;
            }

            // GetRecordedClip decides whether the full clip or a trimmed copy is converted.
            byte[] wavData = AudioTool.ConvertToWav(GetRecordedClip());
            if (wavData == null)
            {
                // A null conversion ends the send without changing m_Result and without firing
                // either flow.
                return;
            }

            // Create request
            Dictionary<string, string> header = new();
            // When no header input is connected, the header dictionary stays empty in both modes.
            if (m_Params.JsonHeader)
            {
                if (m_HeaderInput.HasValidConnection())
                {
                    try
                    {
                        header = WebRequestNode.CreateHeaderFromJson(m_HeaderInput.GetString());
                    }
                    catch (JsonException e)
                    {
                        m_Result = "invalid header JSON!! (" + e.Message + ")";
                        RunFlowOutput(m_ErrorFlowOut);
                        return;
                    }
                }
            }
            else
            {
                // In non-JSON mode, the raw header string is handed to CreateHeaderForToken.
                if (m_HeaderInput.HasValidConnection())
                    header = WebRequestNode.CreateHeaderForToken(m_HeaderInput.GetString());
            }

            WWWForm payloadData = GenerateWWWForm(wavData);

            WebRequestProcess process = new(
                WebRequestNode.StringToMethodType(m_Params.MessageType),
                "Node WebRequest",
                m_Params.Url,
                payloadData,
                header,
                null
            );
            // The handler reads the process's Result after it finishes, so m_Result and the fired
            // flow reflect the response. Any status other than Success takes the error path.
            process.onFinished += (status) =>
            {
                m_Result = process.Result;
                RunFlowOutput(status == ProcessStatus.Success ? m_SuccessFlowOut : m_ErrorFlowOut);
            };
            process.Start();
        }

        private AudioClip GetRecordedClip()
        {
            // A count of -1 means the recording ran to its maximum length without being stopped,
            // and a count at or past the clip length also needs no trimming. Otherwise a shorter
            // clip is built: a stop at 88200 samples on a mono clip copies 88200 floats from
            // offset 0.
            if (m_RecordedSamples < 0 || m_RecordedSamples >= m_AudioClip.samples)
            {
                return m_AudioClip;
            }
            // GetData fills interleaved samples, so the buffer size is the sample count times the
            // channel count.
            float[] data = new float[m_RecordedSamples * m_AudioClip.channels];
            m_AudioClip.GetData(data, 0);
            AudioClip clip = AudioClip.Create(m_AudioClip.name, m_RecordedSamples, m_AudioClip.channels, m_AudioClip.frequency, false);
            clip.SetData(data, 0);
            return clip;
        }

        private static WWWForm GenerateWWWForm(byte[] audioData)
        {
            WWWForm form = new();

            // Every upload attaches the WAV under the name recording.wav and adds the same fixed
            // model field.
            form.AddBinaryData("file", audioData, "recording.wav", "audio/wav");
            form.AddField("model", "whisper-1");

            return form;
        }
    }
}
