/*
 * Describes the GarreDex protocol entry of a VRML file: it reads and writes an optional flag and a
 * locationPath element, and creates the portal load process from the stored path. The static
 * constructor registers the type with VRMLFileHelper under its protocol name and version.
 */
using System.Xml;
using UnityEngine.Scripting;
using CaldaLia.Processes;
using CaldaLia.Utils;
using CaldaLia.VRML.Protocols.Processes;

namespace CaldaLia.VRML.Protocols
{
    /// <summary>
    /// Preserve stops Unity's managed code stripping from removing this class.
    /// </summary>
    [Preserve]
    public class VRMLFile_GarreDexProtocol : VRMLFile_Protocol
    {
        private const string PROTOCOL_NAME = "GARREDEX_PROTOCOL";
        private const string VERSION = "1";
        private bool m_IsOptional = false;
        private const string LOCATION_PATH = "locationPath";
        
        public override string ProtocolName => PROTOCOL_NAME;
        public override string ProtocolVersion => VERSION;
        public override bool IsOptional => m_IsOptional;

        public string LocationPath => m_LocationPath;
        
        private string m_LocationPath = "";

        
        /// <summary>
        /// A static constructor runs once, before the first instance is created or a static member
        /// is used, so registration happens only once the type is first touched.
        /// </summary>
        static VRMLFile_GarreDexProtocol()
        {
            VRMLFileHelper.RegisterProtocolType<VRMLFile_GarreDexProtocol>(PROTOCOL_NAME, VERSION);
        }
        
        public override Process CreateLoadProcess(Portal portal)
        {
            return new LoadGarreDexProtocolProcess(portal, this);
        }

        public override void WriteToXmlDocument(XmlDocument xmlDoc, XmlElement root)
        {
            XmlElement protocol = VRMLFileHelper.CreateProtocolElement(xmlDoc, root, PROTOCOL_NAME, m_IsOptional);

            XmlElement locationPath = xmlDoc.CreateElement(LOCATION_PATH);
            locationPath.InnerText = m_LocationPath;
            protocol.AppendChild(locationPath);
        }

        public override bool LoadFromXml(XmlElement protocol)
        {
            if (protocol == null)
                return false;
            // bool.TryParse accepts true or false in any letter case; any other value leaves
            // isOptional false, so a malformed attribute makes the protocol required.
            if (protocol.HasAttribute("optional"))
            {
                bool.TryParse(protocol.GetAttribute("optional"), out bool isOptional);
                m_IsOptional = isOptional;
            }

            {
                var loadPathElem = VRMLFileHelper.GetFirstElementWithName(protocol, LOCATION_PATH);

                // A missing locationPath element fails the load, though the optional flag read
                // above has already been stored.
                if (loadPathElem == null)
                    return false;

                m_LocationPath = UrlHelper.Trim(loadPathElem.InnerText);
            }

            return true;
        }
    }
}
