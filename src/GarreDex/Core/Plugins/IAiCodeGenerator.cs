/*
 * Plugin contract receiving an AiMessage list for code generation, returning nothing.
 */
using System.Collections.Generic;
using GarreDex.Core.AI;

namespace GarreDex.Core.Plugins
{
    public interface IAiCodeGenerator
    {
        public void SubmitToCodeGenerator(List<AiMessage> messageStack);
    }
}
