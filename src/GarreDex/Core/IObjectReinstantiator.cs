/*
 * Contract for rebuilding scene objects: one at a time asynchronously, or every object using an
 * asset, with a completion event.
 */
using System;
using System.Threading.Tasks;
using GarreDex.Core.Components;

namespace GarreDex.Core {
    public interface IObjectReinstantiator {
        Task Reinstantiate(VisualObjectData visualObject);
        event Action<VisualObjectData> OnReinstantiationComplete;
        void ReinstantiateObjectsThatUseAsset(System.Guid assetGuid);
    }
}
