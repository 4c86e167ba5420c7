using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace CaldaLia.Processes
{
    /// <summary>
    /// Sends one web request with a text or form payload and the given header. Result holds the
    /// response text; when the request fails it holds the error and the process ends with ERROR.
    /// </summary>
    public class WebRequestProcess : Process
    {
        public enum MethodTypes
        {
            POST,
            GET,
            DELETE,
            PUT,
        }

        public string Result => m_Result;

        private readonly MethodTypes m_Method;
        private readonly string m_Url;
        private readonly string m_Payload;
        private readonly WWWForm m_Form;
        private readonly Dictionary<string, string> m_Header;
        private string m_Result;

        public WebRequestProcess(MethodTypes method, string name, string url, string payload, Dictionary<string, string> header, Sprite icon) : base(name, icon)
        {
            m_Method = method;
            m_Url = url;
            m_Payload = payload;
            m_Header = header;
        }

        public WebRequestProcess(MethodTypes method, string name, string url, WWWForm form, Dictionary<string, string> header, Sprite icon) : base(name, icon)
        {
            m_Method = method;
            m_Url = url;
            m_Form = form;
            m_Header = header;
        }

        protected override IEnumerator ProcessFunc()
        {
            // A form is sent as Post sends it, with the chosen method; a text payload goes as raw UTF-8.
            using UnityWebRequest request = m_Form != null
                ? UnityWebRequest.Post(m_Url, m_Form)
                : new UnityWebRequest(m_Url, m_Method.ToString(), new DownloadHandlerBuffer(), m_Payload == null ? null : new UploadHandlerRaw(Encoding.UTF8.GetBytes(m_Payload)));
            request.method = m_Method.ToString();
            if (m_Header != null)
            {
                foreach (var entry in m_Header)
                    request.SetRequestHeader(entry.Key, entry.Value);
            }

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                m_Result = request.downloadHandler.text;
            }
            else
            {
                m_Result = request.error;
                m_Status = ProcessStatus.ERROR;
            }
        }
    }
}
