/*
 * Holds a JSON-serializable snapshot of one node: its class type and guid, its position, its
 * original instance id, its input and output port ids with the ids they were connected to, its
 * extra data string and its title. NewNode and IsInvalid are runtime-only state set after
 * construction and excluded from JSON. Each NodeCopy is built once through its constructor and
 * only read afterwards, apart from those two setters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Nodes;

public class NodeCopy
{
    [JsonProperty(nameof(Type))]
    private Type m_Type;
    [JsonProperty(nameof(ClassGuid))]
    private Guid m_ClassGuid;
    /// <summary>
    /// Position is stored as two plain floats and rebuilt as a new Vector2 on every read of
    /// Position.
    /// </summary>
    [JsonProperty("PositionX")]
    private float m_PositionX;
    [JsonProperty("PositionY")]
    private float m_PositionY;
    /// <summary>
    /// The JSON key OriginalInstanceId differs from both the field and the property name; changing
    /// it changes what key the saved JSON is read from.
    /// </summary>
    [JsonProperty("OriginalInstanceId")]
    private Guid m_OriginalInstanceGuid;
    [JsonProperty(nameof(OriginalOutputGuids))]
    private List<Guid> m_OriginalOutputGuids;
    [JsonProperty(nameof(OriginalOutputReferences))]
    private List<Guid> m_OriginalOutputReferences;
    [JsonProperty(nameof(ExtraString))]
    private string m_ExtraString;
    [JsonProperty(nameof(OriginalInputGuids))]
    private List<Guid> m_OriginalInputGuids;
    [JsonProperty(nameof(OriginalInputReferences))]
    private List<Guid> m_OriginalInputReferences;
    [JsonProperty(nameof(Title))]
    private string m_Title;
    
    [JsonIgnore]
    public Type Type => m_Type;
    [JsonIgnore]
    public Guid ClassGuid => m_ClassGuid;
    [JsonIgnore]
    public Vector2 Position => new Vector2(m_PositionX, m_PositionY);
    [JsonIgnore]
    public Guid OriginalInstanceGuid => m_OriginalInstanceGuid;
    [JsonIgnore]
    public List<Guid> OriginalOutputGuids => m_OriginalOutputGuids;
    [JsonIgnore]
    public List<Guid> OriginalOutputReferences => m_OriginalOutputReferences;
    [JsonIgnore]
    public List<Guid> OriginalInputGuids => m_OriginalInputGuids;
    [JsonIgnore]
    public List<Guid> OriginalInputReferences => m_OriginalInputReferences;
    [JsonIgnore]
    public NodeBase NewNode => m_NewNode;
    [JsonIgnore]
    public bool IsInvalid => m_IsInvalid;
    [JsonIgnore]
    public string ExtraString => m_ExtraString;
    [JsonIgnore]
    public string Title => m_Title;

    /// <summary>
    /// Null until SetNewNode is called with the node created from this copy.
    /// </summary>
    [JsonIgnore]
    private NodeBase m_NewNode;
    [JsonIgnore]
    private bool m_IsInvalid;

    public NodeCopy(Type type, Guid classGuid, Vector2 position, Guid originalInstanceGuid, List<Guid> originalOutputGuids, List<Guid> originalOutputReferences, List<Guid> originalInputGuids, List<Guid> originalInputReferences, string extraString, string title)
    {
        m_Type = type;
        m_ClassGuid = classGuid;
        m_PositionX = position.x;
        m_PositionY = position.y;
        m_OriginalInstanceGuid = originalInstanceGuid;
        // The lists are stored by reference, not copied, so later changes the caller makes to them
        // show through this object.
        m_OriginalOutputGuids = originalOutputGuids;
        m_OriginalOutputReferences = originalOutputReferences;
        m_OriginalInputGuids = originalInputGuids;
        m_OriginalInputReferences = originalInputReferences;
        m_ExtraString = extraString;
        m_Title = title;
    }

    public void SetNewNode(NodeBase newNode)
    {
        m_NewNode = newNode;
    }

    public void SetIsInvalid(bool isInvalid)
    {
        m_IsInvalid = isInvalid;
    }
}
