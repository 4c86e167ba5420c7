using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace CaldaLia.VRML
{
    /// <summary>
    /// Reads and writes the protocol elements of vrml files:
    /// &lt;protocol name="..." version="..." optional="true"&gt; under the vrml root.
    /// </summary>
    public static class VRMLFileHelper
    {
        private static readonly Dictionary<string, (Type type, string version)> s_ProtocolTypes = new Dictionary<string, (Type, string)>();

        /// <summary>
        /// Protocols register themselves in their static constructors, so all of those run before
        /// the first file is read.
        /// </summary>
        static VRMLFileHelper()
        {
            foreach (Type type in typeof(VRMLFile_Protocol).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(VRMLFile_Protocol)))
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }

        public static void RegisterProtocolType<T>(string name, string version) where T : VRMLFile_Protocol
        {
            s_ProtocolTypes[name] = (typeof(T), version);
        }

        public static XmlElement CreateProtocolElement(XmlDocument xmlDoc, XmlElement root, string name, bool isOptional)
        {
            XmlElement protocol = xmlDoc.CreateElement("protocol");
            protocol.SetAttribute("name", name);
            protocol.SetAttribute("version", s_ProtocolTypes[name].version);
            if (isOptional)
                protocol.SetAttribute("optional", "true");
            root.AppendChild(protocol);
            return protocol;
        }

        public static XmlElement GetFirstElementWithName(XmlElement parent, string name)
        {
            return parent[name];
        }

        /// <summary>
        /// Protocols that are not registered in the same version, or that cannot be read, are left out.
        /// </summary>
        public static Portal ReadPortal(string vrmlText)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(vrmlText);
            Portal portal = new Portal();
            foreach (XmlElement element in xmlDoc.DocumentElement.GetElementsByTagName("protocol"))
            {
                if (!s_ProtocolTypes.TryGetValue(element.GetAttribute("name"), out var protocolType) || element.GetAttribute("version") != protocolType.version)
                    continue;
                var protocol = (VRMLFile_Protocol)Activator.CreateInstance(protocolType.type);
                if (protocol.LoadFromXml(element))
                    portal.Protocols.Add(protocol);
            }
            return portal;
        }
    }
}
