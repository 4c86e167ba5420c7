/*
 * Plugin contract receiving an AiMessage list for music, returning nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.AI;

namespace GarreDex.Core.Plugins
{
    public interface IAiMusicGenerator
    {
        public void SubmitToMusic(List<AiMessage> messageStack);
    }
}
