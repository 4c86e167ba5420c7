/*
 * Holds one AI chat conversation as an ordered message list, seeded on construction with a system
 * prompt and then an assistant greeting. Later messages go through AddMessage, which appends and
 * then raises OnMessageAdded; the two seed messages are added directly and raise no event. Readers
 * get a new list each time, so changing it leaves the session untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarreDex.Core.AI
{
    [Serializable]
    public class AiSession
    {
        private List<AiMessage> m_Messages = new List<AiMessage>();
        public List<AiMessage> Messages => new List<AiMessage>(m_Messages);

        /// <summary>
        /// Falls back to a fresh AiMessage only on an empty list; with the two constructor messages
        /// present it returns the newest entry.
        /// </summary>
        public AiMessage LastMessage => m_Messages.Count > 0 ? m_Messages[^1] : new AiMessage();
        
        public Action<AiMessage> OnMessageAdded;
        
        public AiSession()
        {
            AddSystemMessage();
            AddIntroMessage();
        }
        
        public void AddMessage(AiMessage message)
        {
            m_Messages.Add(message);
            OnMessageAdded?.Invoke(message);
        }

        private void AddSystemMessage()
        {
            var systemMessage = $@"Your name is Nia, short for Daltavio's Inteligent Assistant. 
                You are an assistant that can call one of the provided tools.
                Please format any text ouput in markdown format.";
            
            m_Messages.Add(AiMessage.CreateSystemMessage(systemMessage));
        }
        
        private void AddIntroMessage()
        {
            var introMessage = $@"How can I help you?";
            
            m_Messages.Add(AiMessage.CreateAssistantMessage(introMessage));
        }
    }
}
