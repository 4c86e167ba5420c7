/*
 * Turns a number of seconds from a Float input into an ISO 8601 duration string, computed each
 * time the String output is read through GetIsoString.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
  public class SecondsToISO8601 : NodeBase, INodeBase
  {
#region static
    public static string NODE_GUID
    {
      get { return "01cc75f6-6ba0-474b-bf27-96c1950ebe1c"; }
    }

    public static string NODE_CLASS_NAME
    {
      get { return "Seconds To ISO8601"; }
    }

    public override Guid NodeClassGuid
    {
      get { return Guid.Parse(NODE_GUID); }
    }

    public override string NodeClassName
    {
      get { return NODE_CLASS_NAME; }
    }
    static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.Float
    };

    static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
    {
      NodeFactory.VarType.String
    };

    public static List<NodeFactory.VarType> InputTypes
    {
      get { return m_InputTypes; }
    }

    public static List<NodeFactory.VarType> OutputTypes
    {
      get { return m_OutputTypes; }
    }
#endregion

    InputBase m_FloatInput;
    StringOutput m_StringOutput;

    public SecondsToISO8601(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes) {}

    public SecondsToISO8601(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes) {}

    protected override void MakeIO(NodeFileEntry nodeFileEntry)
    {
      m_FloatInput     = Inputs[0];
      m_FloatInput.DisplayName = "sec";
      m_StringOutput  = Outputs[0] as StringOutput;
      m_StringOutput.DisplayName = "result";
      m_StringOutput.SetGetValueFunc(GetIsoString);
    }

    /// <summary>
    /// The Float goes through TimeSpan.FromSeconds and then XmlConvert, which writes the
    /// xs:duration form: 90 gives "PT1M30S", 3661 gives "PT1H1M1S", and a negative value gets a
    /// leading minus sign.
    /// </summary>
    string GetIsoString()
    {
      // NaN, or a value beyond TimeSpan's range, makes FromSeconds throw, and nothing here catches
      // the exception.
      TimeSpan timeSpan = TimeSpan.FromSeconds(m_FloatInput.GetFloat());

      return XmlConvert.ToString(timeSpan);
    }
  }
}
