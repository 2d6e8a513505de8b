/*
 * Animates a single-state button by cycling its normal texture through textures built from
 * m_names, advancing one frame every m_time seconds. Init creates those textures at the base
 * texture's position and gives them all one rect anchored near the bottom of the screen.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FrontendAnimatedButton : ButtonOneState {
    [SerializeField] private List<string> m_names = new List<string>();
    [SerializeField] private float m_time = 0.04f;
    [SerializeField] private float m_shiftFromBottomScreen = 0.05f;
    
    private float m_currentTime = 0;
	private int m_currentIndex = 0;
	private List<HUDTexture> m_textures = new List<HUDTexture>();
    //-----------------------------------
    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        Vector3 pos = m_normal.GetPos();        
        foreach( string name in m_names)
        {
            HUDTexture tex = new HUDTexture(name);
            tex.SetPos(pos);
            tex.Init(atlas);
            m_textures.Add(tex);
        }
        RecalcRects();
    }
    //-----------------------------------
    void RecalcRects()
    {
        Vector3 pos = m_normal.GetPos();                
        // Example: on a 1000x800 screen with pos.z 0.1, size coef 2 and shift 0.05, w = 100, h =
        // 50 and y = 800 - 40 - 50 = 710, so the bottom sits 40 pixels above the screen edge.
        float w = pos.z * Screen.width;
        float h = w / m_normal.GetSizeCoef();        
        pos.y = Screen.height - m_shiftFromBottomScreen * Screen.height - h;
        
        m_normal.SetRect(pos.x * Screen.width, pos.y, w, h);        
        foreach( HUDTexture tex in m_textures)
        {
            tex.SetRect( m_normal.GetRect());
        }
    }
    //-----------------------------------
    
    //-----------------------------------
	public override void Tick()
	{	
		m_currentTime += Time.deltaTime;
		if (m_currentTime > m_time)
		{
			// Subtracting instead of zeroing keeps the leftover time, so the frame rate does not
			// drift. Replacing m_normal makes the base class draw the current frame.
			m_currentTime -= m_time;
			m_currentIndex++;
			if (m_currentIndex == m_textures.Count)
			{
				m_currentIndex = 0;
			}
			m_normal = m_textures[m_currentIndex];
		}
        base.Tick();        
	}
	public override bool Draw()
	{
        return base.Draw();
	}
	//-----------------------------------
}
