/*
 * Carries a TaskDescription value through the same getter scheme as StringOutput: either a
 * node-supplied function, or an internal one that reads a linked input and otherwise returns the
 * stored description.
 */
namespace GarreDex.Nodes.IO
{
    using System;

    using static TaskNode;


    public class TaskDescriptionOutput : StringOutput
    {
        TaskDescription m_TaskDescription;

        Func<TaskDescription> GetTaskDescription;

        public TaskDescription TaskDescriptionValue
        {
            get
            {
                return GetTaskDescription();
            }
            set
            {
                m_TaskDescription = value;
            }
        }

        private TaskDescription InternalGetTaskDescription()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                InputBase linkedInput = NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                    return linkedInput.GetTaskDescription();
            }

            return m_TaskDescription;
        }


        /// <summary>
        /// Null is passed as the base string getter, so the inherited string side uses
        /// StringOutput's internal getter. Type is overwritten here after the base constructor has
        /// set it to String.
        /// </summary>
        public TaskDescriptionOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<TaskDescription> getValue,
            string displayName = "Task Description")
            : base(nodeTree, ownerGuid, outputGuid, null, false, displayName)
        {
            if (getValue is not null)
                GetTaskDescription = getValue;
            else
                GetTaskDescription = InternalGetTaskDescription;
            Type = NodeFactory.VarType.TaskDescription;
        }
    }
}
