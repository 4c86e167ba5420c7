/*
 * Serializable record of one saved node: its instance, class and group ids, a string-table key for
 * extra data, a title, a variable mode, and its input and output slot entries in slot order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarreDex.Nodes.FileIO
{
    [System.Serializable]
    public class NodeFileEntry
    {
        public System.Guid Identity = System.Guid.Empty;
        public System.Guid ClassGuid = System.Guid.Empty;
        public System.Guid GroupGuid = System.Guid.Empty;
        /// <summary>
        /// Key into the file's string list; the node loaders check it against NodeTree.INVALID_GUID
        /// before looking it up.
        /// </summary>
        public System.Guid ExtraDataStringId;
        public string Title;
        public NodeBase.VarMode VarMode;
        public List<InputFileEntry> Inputs = new List<InputFileEntry>();
        public List<OutputFileEntry> Outputs = new List<OutputFileEntry>();
    }
}
