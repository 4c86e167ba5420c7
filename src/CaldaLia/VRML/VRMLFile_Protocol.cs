using System.Xml;
using CaldaLia.Processes;

namespace CaldaLia.VRML
{
    /// <summary>
    /// One protocol element of a vrml file. Each protocol registers its type with VRMLFileHelper.
    /// </summary>
    public abstract class VRMLFile_Protocol
    {
        public abstract string ProtocolName { get; }
        public abstract string ProtocolVersion { get; }
        public abstract bool IsOptional { get; }

        public abstract Process CreateLoadProcess(Portal portal);
        public abstract void WriteToXmlDocument(XmlDocument xmlDoc, XmlElement root);
        public abstract bool LoadFromXml(XmlElement protocol);
    }
}
