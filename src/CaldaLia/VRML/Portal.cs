using System.Collections.Generic;

namespace CaldaLia.VRML
{
    /// <summary>
    /// A vrml that was read: the protocols in it that the viewer can load.
    /// </summary>
    public class Portal
    {
        public readonly List<VRMLFile_Protocol> Protocols = new List<VRMLFile_Protocol>();
    }
}
