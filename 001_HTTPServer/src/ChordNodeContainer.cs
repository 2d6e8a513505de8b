/*
 * Keeps a two-way lookup between integer player ids and Chord node names, using two dictionaries
 * that Add, Remove and Clear change together. Add uses Dictionary.Add, so a repeated id or node
 * name throws ArgumentException. GetId and GetNode throw KeyNotFoundException for unknown keys,
 * which is why callers check Contains first.
 */
using System.Collections.Generic;
using System.Linq;

public class ChordNodeContainer
{
    public int GetId(string nodeName)
    {
        return m_nodeToId[nodeName];
    }

    public string GetNode(int playerId)
    {
        return m_idToNode[playerId];
    }

    public void Add(int playerId, string nodeName)
    {
        m_idToNode.Add(playerId, nodeName);
        m_nodeToId.Add(nodeName, playerId);
    }

    public void Clear()
    {
        m_idToNode.Clear();
        m_nodeToId.Clear();
    }

    /// <summary>
    /// Does nothing when the id is unknown. Otherwise it removes both directions, using the stored
    /// node name.
    /// </summary>
    public void Remove(int playerId)
    {
        if (Contains(playerId))
        {
            string nodeName = m_idToNode[playerId];
            m_idToNode.Remove(playerId);
            m_nodeToId.Remove(nodeName);
        }
    }

    public void Remove(string node)
    {
        if (Contains(node))
        {
            int playerId = m_nodeToId[node];
            m_idToNode.Remove(playerId);
            m_nodeToId.Remove(node);
        }
    }

    public bool Contains(int playerId)
    {
        return m_idToNode.ContainsKey(playerId);
    }

    public bool Contains(string node)
    {
        return m_nodeToId.ContainsKey(node);
    }

    public int Connected { get { return m_idToNode.Count; } }

    /// <summary>
    /// Builds a new list on each read, so callers can loop over it while the container changes.
    /// </summary>
    public List<int> Players { get { return m_idToNode.Keys.ToList(); } }

    public List<string> Nodes { get { return m_nodeToId.Keys.ToList(); } }

    private Dictionary<int, string> m_idToNode;
    private Dictionary<string, int> m_nodeToId;

    public ChordNodeContainer()
    {
        m_idToNode = new Dictionary<int, string>();
        m_nodeToId = new Dictionary<string, int>();
    }

}
