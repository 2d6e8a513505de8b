/*
 * Extends a task description with the source and target task IDs of a transit, both -1 until set.
 */
using System.Xml.Serialization;
using UnityEngine;

public class CharacterTaskTransitDesc : CharacterTaskDesc {
	private int m_toId = -1;
	private int m_fromId = -1;
	
	public int GetFromID() {
		return m_fromId;
	}

	public int GetToID() {
		return m_toId;
	}

	public void SetFromID(int fromId) {
		m_fromId = fromId;
	}

	public void SetToID(int toId) {
		m_toId = toId;
	}
}
