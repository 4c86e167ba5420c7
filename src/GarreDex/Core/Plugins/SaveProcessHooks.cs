using System;
using System.Collections.Generic;
using CaldaLia.Processes;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Process factories the plugins add to run at each stage of saving a location; each process
    /// made waits for the one before it.
    /// </summary>
    public class SaveProcessHooks
    {
        public List<Func<Process>> PreSaveProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostSaveLocationDataProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostSaveLocationProcessHooks = new List<Func<Process>>();
        public List<Func<Process>> PostSaveProcessHooks = new List<Func<Process>>();
    }
}
