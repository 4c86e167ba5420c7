/*
 * Wraps a list of NodeCopy snapshots, serialized under the JSON key CopyNodes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class NodeGroupCopy
{
	[JsonProperty("CopyNodes")]
	private List<NodeCopy> m_NodeCopies;
	
	[JsonIgnore]
	public List<NodeCopy> NodeCopies => m_NodeCopies;

	public NodeGroupCopy(List<NodeCopy> nodeCopies)
	{
		m_NodeCopies = nodeCopies;
	}
}
