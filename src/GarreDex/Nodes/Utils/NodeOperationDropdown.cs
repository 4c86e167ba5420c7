/*
 * Keeps the given starting operation, which Operation returns, together with the caller's list of
 * operation choices.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace GarreDex.Nodes.Utils
{
    public class NodeOperationDropdown
    {
        private string m_Operation;
        private List<string> m_OperationList;

        public string Operation => m_Operation;
        
        public NodeOperationDropdown( string operationStarValue, string leftValueLabel, string rightValueLabel, List<string> operationList )
        {
            m_Operation = operationStarValue;
            // This stores the caller's list by reference, so later changes to that list show
            // through here.
            m_OperationList = operationList;
        }
    }
}
