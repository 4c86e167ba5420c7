/*
 * Declares static members for a node class's display name, class GUID string and ordered lists of
 * input and output variable types.
 */
namespace GarreDex.Nodes
{
using System.Collections.Generic;
using UnityEngine;

    [GarreDex.Core.Misc.GenerateRuntimeBindings]
    public interface INodeBase
    {
        public static string NODE_CLASS_NAME { get; }
        public static string NODE_GUID { get; }
        public static List<NodeFactory.VarType> InputTypes { get; }
        public static List<NodeFactory.VarType> OutputTypes { get; }

    }

}
