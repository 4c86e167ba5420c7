/*
 * Contract for the AI coordinator: it holds the conversation, lists the tools, looks up AI
 * implementations by key and type, and accepts processes.
 */
using System.Collections.Generic;
using CaldaLia.Processes;

namespace GarreDex.Core.AI
{
    public interface IAiManager
    {
        void AddMessage(AiMessage message);
        List<AiTool> Tools { get; }
        bool FindAi<T>(string key, out T ai) where T : class;
        List<AiMessage> GetMessages();
        void AddAiProcess(Process process);
    }
}
