/*
 * Describes a tool the AI can call. AiTool carries a name, a description and a parameter list, and
 * each subclass supplies Execute, which takes a string-keyed argument map and reports success as a
 * bool. AiToolParameter describes one argument: its name, its ParameterTypes value, a description,
 * and whether it is required.
 */
using System;
using System.Collections.Generic;

namespace GarreDex.Core.AI
{
    public enum ParameterTypes
    {
        String,
        Number,
        Boolean,
        Integer
    }
    
    public abstract class AiTool
    {
        private string m_Name;
        public string Name => m_Name;
        
        private string m_Description;
        public string Description => m_Description;
        
        private List<AiToolParameter> m_Parameters;
        /// <summary>
        /// Returns null when the tool was built with null, otherwise a new list on each call, so
        /// callers cannot add or remove the tool's parameters.
        /// </summary>
        public List<AiToolParameter> Parameters => m_Parameters == null ? null : new List<AiToolParameter>(m_Parameters);
        
        /// <summary>
        /// The list is stored by reference, so later changes the caller makes to it show up in
        /// Parameters.
        /// </summary>
        public AiTool(string name, string description, List<AiToolParameter> parameters)
        {
            m_Name = name;
            m_Description = description;
            m_Parameters = parameters;
        }
        
        public abstract bool Execute(Dictionary<string, object> args);
    }
    
    public class AiToolParameter
    {
        private string m_Name;
        public string Name => m_Name;
        
        private ParameterTypes m_ParameterType;
        public ParameterTypes ParameterType => m_ParameterType;
        
        private string m_Description;
        public string Description => m_Description;
        
        private bool m_IsRequired;
        public bool IsRequired => m_IsRequired;

        public AiToolParameter(string name, ParameterTypes parameterType, string description, bool isRequired)
        {
            m_Name = name;
            m_ParameterType = parameterType;
            m_Description = description;
            m_IsRequired = isRequired;
        }
    }
}
