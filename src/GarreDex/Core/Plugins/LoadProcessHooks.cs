using System;
using System.Collections.Generic;
using CaldaLia.Processes;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Process factories the plugins add to run at each stage of loading a location; each process
    /// made waits for the one before it.
    /// </summary>
    public class LoadProcessHooks
    {
        public List<Func<Process>> PreLoadProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostLoadLocationDataProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostLoadLocationProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostLoadAssetExportListProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostLoadProcessHooks = new List<Func<Process>>();
    }
}
