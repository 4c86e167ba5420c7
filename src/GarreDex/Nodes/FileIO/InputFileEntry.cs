/*
 * Serializable saved input slot: its own id, the id it connects to, and its type.
 */
using UnityEngine;

namespace GarreDex.Nodes.FileIO
{
    [System.Serializable]
    public class InputFileEntry
    {
        public System.Guid Identity = System.Guid.Empty;
        public System.Guid ConnectionGuid;
        public NodeFactory.VarType Type;
    }
}
