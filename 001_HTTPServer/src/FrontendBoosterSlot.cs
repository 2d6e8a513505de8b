/*
 * Implements a booster slot button that can glow and can carry a booster icon. A halo texture is
 * centered on the slot and drawn tinted with m_lightingColor while lighting is on and the slot is
 * not selected. The icon set by SetBooster is drawn on top of the base button.
 */
using UnityEngine;

[System.Serializable]
public class FrontendBoosterSlot : ButtonOneState {
	[SerializeField]	private HUDTexture	m_backgroundLighting = new HUDTexture();
	[SerializeField]	private Color		m_lightingColor = new Color();
	
	

	[SerializeField]	private float 	m_betweenSlotsAndBottom = 0.05f;
	
	HUDTexture m_active = new HUDTexture();
	bool	m_isBoosterExist;
	//-----------------------------------
	bool	m_isLighting ;
	public bool IsBoosterExist
	{
		get { return m_isBoosterExist; }
		set { m_isBoosterExist = value; }
	}
	public bool IsLighting
	{
		get { return m_isLighting; }
		set {
			// Raises the availability event only on a real change, since IsAvailableForSelect
			// depends on this flag.
			if (m_isLighting != value)
			{
				m_isLighting = value;
				CallEventAvailableForSelectChanged();
			}
		}
	}				
	//-----------------------------------
	
	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_backgroundLighting.Init(atlas);
		
		Rect srce = m_normal.GetRect();
		Vector2 v = new Vector2(srce.x + 0.5f*srce.width, srce.y + 0.5f*srce.height);
		
		Rect drce = m_backgroundLighting.GetRect();
		// Centers the halo: the slot's center minus half the halo's size.
		v.x -= 0.5f*drce.width; v.y -= 0.5f * drce.height ;
		
		m_backgroundLighting.SetPos(v);
	}
	
	//-----------------------------------
	public override bool IsAvailableForSelect()
	{
		return base.IsAvailableForSelect() && IsLighting;
	}
	
	//-----------------------------------
	public override bool Draw()
	{
		if (IsLighting && m_selectionState != SelectionState.Selected)
		{
			Color stord = GUI.color;
			GUI.color = m_lightingColor;
			m_backgroundLighting.Draw();		
			// Restores GUI.color so the base button and later draws are not tinted.
			GUI.color = stord;
		}
		
		bool ret = base.Draw();			
		if (m_isBoosterExist)
			m_active.Draw();							
		return ret;		
	}
	//-----------------------------------	
	public void RecalcPos( float xDown)
	{
		Vector3 v = m_normal.GetPos();
		// Example: xDown 800, Screen.height 800, m_betweenSlotsAndBottom 0.05 and pos.z 0.1 give y
		// = 800 - 0.15 * 800 = 680.
		v.y = xDown - (m_betweenSlotsAndBottom + v.z) * Screen.height;
		m_normal.SetRect(v.x * Screen.width, v.y,  v.z*Screen.width, v.z * m_normal.GetSizeCoef() * Screen.width);
		
		Rect srce = m_normal.GetRect();
		Vector2 vec = new Vector2(srce.x + 0.5f*srce.width, srce.y + 0.5f*srce.height);
		
		Rect drce = m_backgroundLighting.GetRect();
		vec.x -= 0.5f*drce.width; vec.y -= 0.5f * drce.height ;
		
		m_backgroundLighting.SetPos(vec);
	}
	//-----------------------------------
	public override void Tick()
	{		
		base.Tick();
	}
	//-----------------------------------
	public void SetBooster( Atlas atlas, string name)
	{		
		if (!m_active.ReInit(atlas, name))
		{
			Assert.Throw("Texture " + name + " does not contains in atlas " + atlas.GetAtlas().name, null);
		}
		
		// The icon takes the slot's rect at call time, and RecalcPos does not move it, so
		// RecalcPos must run before SetBooster for the two to line up.
		m_active.SetRect( m_normal.GetRect());
		
		m_isBoosterExist = true;
	}	
	//-----------------------------------
}
