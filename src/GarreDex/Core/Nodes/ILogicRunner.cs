using System;

namespace GarreDex.Core.Nodes
{
    /// <summary>
    /// Interface for the LogicRunner which provides read-only access to node execution state.
    /// </summary>
    public interface ILogicRunner
    {
        /// <summary>
        /// Indicates whether the logic system is currently running.
        /// </summary>
        bool IsRunning { get; }
        
        /// <summary>
        /// Checks if the given object ID is part of any node trees in the system.
        /// This includes regular node trees, UI event trees, and gizmo code references.
        /// </summary>
        /// <param name="objectId">The object ID to check for</param>
        /// <returns>True if the object ID is found in any node tree or gizmo code, false otherwise</returns>
        bool NodeTreesContainObject(Guid objectId);
    }
}
