using System.Collections.Generic;

namespace CaldaLia.VRML
{
    /// <summary>
    /// A vrml that was read: where it came from and the protocols in it that the viewer can load.
    /// </summary>
    public class Portal
    {
        public readonly string Url;
        public readonly List<VRMLFile_Protocol> Protocols = new List<VRMLFile_Protocol>();

        public Portal(string url)
        {
            Url = url;
        }
    }
}
