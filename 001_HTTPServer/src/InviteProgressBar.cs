/*
 * Shows invite progress as a row of toggle textures, one per friend to invite, cloned from a
 * template and spaced horizontally by m_offset. m_activeIndex marks the last lit texture, or -1
 * for none. ActivateNext lights the next texture, but reaching the last slot clears the row and
 * raises EventReseted instead. Setting Progress resets the row and replays ActivateNext.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InviteProgressBar
{
	[SerializeField]	private InviteProgressTexture			m_inviteProgressTexture;
	[SerializeField]	private float							m_offset;
	
	private	List<InviteProgressTexture>						m_listOfInviteProgressTextures = new List<InviteProgressTexture>(); 
						
	/// <summary>
	/// -1 means nothing is lit, so Progress (index + 1) reads 0.
	/// </summary>
	private	int	m_activeIndex = -1;

	public	Action EventReseted;

	public void Init(int numberFriendsToInvite, Atlas atlas)
	{
		m_activeIndex = -1;

		for(int i = 0; i < numberFriendsToInvite; ++i)
		{
			InviteProgressTexture progressTextureItem = new InviteProgressTexture(m_inviteProgressTexture);
			progressTextureItem.Init(atlas);
			m_listOfInviteProgressTextures.Add(progressTextureItem);
		}
		
		CalcProgressTexturesPositions();
	}
	
	public void Draw()
	{
		m_listOfInviteProgressTextures.ForEach(invTexture => { invTexture.Draw(); });
	}
	
	private void CalcProgressTexturesPositions()
	{
		if(m_listOfInviteProgressTextures.Count <= 1)
		{
			return;
		}

		for(int i = 1; i < m_listOfInviteProgressTextures.Count; ++i)
		{
			// Each texture sits m_offset to the right of the previous one, and the first keeps the
			// template's position. For example, template x 10 and offset 40 give 10, 50, 90.
			float x = m_listOfInviteProgressTextures[i - 1].Position.x + m_offset;
			
			Vector3 pos= new Vector3(x, m_inviteProgressTexture.Position.y, m_inviteProgressTexture.Position.z); 
			m_listOfInviteProgressTextures[i].Position = pos;
		}
	}
	
	public void ActivateNext()
	{
		++m_activeIndex; 

		// With 5 textures, the index runs 0,1,2,3 on the first four calls, and the fifth call
		// makes it 4 = Count-1. That call resets the row instead of lighting the last texture.
		if(m_activeIndex == m_listOfInviteProgressTextures.Count - 1)
		{
			Reset();
			return;
		}
				
		m_listOfInviteProgressTextures[m_activeIndex].SetState(true);
	}
		
	public int Progress
	{
		get{ return m_activeIndex + 1; }
		set
		{ 
			Reset();

			for(int i = 0; i < value; ++i)
			{
				ActivateNext();
			}
			
			// Overwrites whatever index the replay left, so Progress reads back the value that was
			// assigned.
			m_activeIndex = value - 1;
		}
	}
	
	public void Reset()
	{
		m_activeIndex = -1;
		m_listOfInviteProgressTextures.ForEach(invTexture => { invTexture.SetState(false); });
		EventReseted.SafeInvoke();
	}
		
	[Serializable]
	private class InviteProgressTexture : CheckButton
	{
		public InviteProgressTexture(InviteProgressTexture inviteProgresstexture): base(inviteProgresstexture){}
		/// <summary>
		/// Overridden with an empty body, so ticking does nothing for these textures.
		/// </summary>
		public override void Tick(){	}

		public Vector3 Position 
		{ 
			get{ return m_normal.GetPos();}
			set{ SetPosCoord(value); } 
		}
	}
}
