/*
 * Shows an avatar texture from a shared StreamAvatar in a rectangle held as fractions of the
 * screen. Init compiles only with MP_CLIENT: it releases any previous avatar, takes a use count on
 * the new one and makes it visible. The Visible setter changes the ref count only on a real
 * change, so repeated sets count once. DeInit hides the avatar and drops the use count.
 */
using UnityEngine;
using System;

[Serializable]
public class HUDAvatar
{
	private StreamAvatar	m_streamAvatar;
	private	bool			m_visible;
	[SerializeField]
	private Vector2			m_pos;
	[SerializeField]
	public Vector2			m_wh;
	private Rect			m_rect;

	public HUDAvatar()
	{
		m_pos = new Vector2(0, 0);
		m_wh = new Vector2(0, 0);
		m_rect = new Rect();
	}

	[System.Diagnostics.ConditionalAttribute("MP_CLIENT")]
	public void Init(int uid, string snID = "")
	{
		DeInit();
		m_streamAvatar = SingletonGameObject<AvatarManager>.Instance.GetAvatar(uid);
		m_streamAvatar.IncUseCount();
		Visible = true;	
		RecalcRects();
		m_streamAvatar.SNid = snID;
	}
	
	public void DeInit()
	{
		// Without an avatar there is nothing to release, so calling DeInit twice is harmless.
		if(m_streamAvatar == null) return;
		
		Visible = false;
		m_streamAvatar.DecUseCount();
		m_streamAvatar = null;
	}
	
	public void Draw()
	{
		if (!m_visible)
			return;
		
		GUI.DrawTexture(m_rect, m_streamAvatar.GetAvatar());
	}
	
	/// <summary>
	/// Sets pixels directly. RecalcRects overwrites this rectangle, so it lasts only until the next
	/// SetRectRelative or resolution change.
	/// </summary>
	public void SetRect(float posX, float posY, float width, float height)
	{
		m_rect.Set(posX, posY, width, height);
	}
	
	public void SetRectRelative(float posX, float posY, float width, float height)
	{
		m_pos.x = posX;
		m_pos.y = posY;
		m_wh.x = width;
		m_wh.y = height;
		RecalcRects();
	}

	public void OnResolutionChange()
	{
		RecalcRects();
	}

	public Vector2 GetPos()
	{
		return m_pos;
	}
	
	public Vector2 GetWH()
	{
		return m_wh;
	}
	
	/// <summary>
	/// Only stores the value; the drawn rect changes only after RecalcRects.
	/// </summary>
	public void SetPos(Vector2 pos)
	{
		m_pos = pos;
	}
	
	public void SetWH(Vector2 wh)
	{
		m_wh = wh;
	}

	public void RecalcRects()
	{
		// Fractions become pixels: pos (0.1, 0.2) and wh (0.25, 0.25) on 800x600 give a rect at
		// (80, 120) of size 200x150.
		m_rect.Set(m_pos.x*Screen.width,
									m_pos.y*Screen.height, 				
									m_wh.x*Screen.width,			
									m_wh.y*Screen.height);
	}
	
	public Rect Rectangle
	{
		get
		{
			return m_rect;
		}
	}
	
	public bool Visible
	{
		get
		{
			return m_visible;
		}
		set
		{
			// A change of visibility needs m_streamAvatar to be set, since it adjusts that
			// avatar's ref count.
			if(!m_visible && value)
			{
				m_streamAvatar.IncRefCount();
			}
			if(m_visible && !value)
			{
				m_streamAvatar.DecRefCount();
			}
			
			
			m_visible = value;
		}	
	}
	
	public bool IsValid
	{
		get
		{
			return (m_streamAvatar != null) ;
		}	
	}
}
