/*
 * Outputs how many seconds of Unity game time have passed since this node instance was
 * constructed. This holds for both newly created and loaded nodes. The node has no inputs. The
 * start time is captured once in the constructor, and the difference is recomputed on every read
 * of the float output.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class SecondsSinceStartNode : NodeBase, INodeBase
    {
        #region static
        public static string NODE_GUID { get { return "86b87915-57ef-4276-817c-e4f10f5b9b5b"; } }
        public static string NODE_CLASS_NAME { get { return "Seconds Since Start"; } }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static readonly List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static readonly List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        static SecondsSinceStartNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                //none
            };
            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Float,
            };
        }

        #endregion

        #region local variables

        FloatOutput m_TimeOutput;
        /// <summary>
        /// The -1 is overwritten by both constructors before any read.
        /// </summary>
        private float m_StartTime = -1;

        #endregion


        #region constructors and functions
        public SecondsSinceStartNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_StartTime = GetCurrentTime();
        }


        //deserialize
        public SecondsSinceStartNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Loading captures the current time again, so the count restarts at load.
            m_StartTime = GetCurrentTime();
        }


        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Outputs[0] was created by the base from m_OutputTypes, so it is the single Float
            // output.
            m_TimeOutput = Outputs[0] as FloatOutput;
            m_TimeOutput.DisplayName = "seconds";
            m_TimeOutput.SetGetValueFunc(GetSecondsSinceStart);
        }

        /// <summary>
        /// Example: constructed at Time.time 12.5 and read at 20.0 gives 7.5.
        /// </summary>
        private float GetSecondsSinceStart()
        {
            var currentTime = GetCurrentTime();
            var secondsPassed = currentTime - m_StartTime;

            return secondsPassed;
        }

        private float GetCurrentTime()
        {
            // Time.time is scaled time since the game started, so it slows or stops with
            // Time.timeScale.
            return UnityEngine.Time.time;
        }

        #endregion
    }
}
