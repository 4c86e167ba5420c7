/*
 * Plugin contract receiving an AiMessage list for an assistant, returning nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.AI;

namespace GarreDex.Core.Plugins
{
    public interface IAiAssistant
    {
        public void SubmitToAssistant(List<AiMessage> messageStack);
    }
}
