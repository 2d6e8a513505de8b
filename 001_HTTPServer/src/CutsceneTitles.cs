/*
 * Shows one subtitle label during a time window. Tick adds frame time and enables drawing while
 * elapsed time is strictly between m_start and m_start + m_interval. Draw renders the label twice:
 * first offset in the manager's shadow color, then at its own position in its font color. The
 * manager calls Init and DeInit to set the registration flag, and OnDestroy deregisters only a
 * registered title.
 */
using UnityEngine;

public class CutsceneTitles : MonoBehaviour
{
	[SerializeField]
	private HUDLabel m_textLabel = null;
	[SerializeField]
	private float m_start = 0f;
	[SerializeField]
	private float m_interval = 0f;

	private Color m_mainColor;
	private Vector2 m_mainPos;
	private Vector2 m_shadowPos;

	private bool m_isNeedDraw = false;
	private float m_time = 0f;
	private bool m_registered = false;

	public bool isNeedDraw()
	{
		return m_isNeedDraw;
	}

	public void Draw()
	{
		if(!m_isNeedDraw)
			return;

		GUI.color = SingletonGameObject<CutsceneTitleManager>.Instance.GetShadowColor();
		m_textLabel.SetPos(m_shadowPos.x, m_shadowPos.y);
		m_textLabel.Draw();

		// GUI.color is left at the main color after drawing.
		GUI.color = m_mainColor;
		m_textLabel.SetPos(m_mainPos.x, m_mainPos.y);
		m_textLabel.Draw();
	}

	private void OnDestroy()
	{
		if(IsRegistered())
		{
			SingletonGameObject<CutsceneTitleManager>.Instance.Deregister(this);
		}
	}

	public void Tick()
	{
		// While the game is paused or the object is inactive, the title hides and elapsed time
		// stops advancing, so the window resumes where it left off.
		if(Time.timeScale == 0)
		{
			m_isNeedDraw = false;
			return;
		}
		if(!Helper.activeInHierarchy(gameObject))
		{
			m_isNeedDraw = false;
			return;
		}
		m_time += Time.deltaTime;
		// For example, with m_start 2 and m_interval 3, the title is shown for elapsed times
		// between 2 and 5 seconds and hidden after 5.
		if(m_time > m_start && m_time < m_start + m_interval && !m_isNeedDraw)
		{
			m_isNeedDraw = true;
		}

		if(m_time > m_start + m_interval && m_isNeedDraw)
		{
			m_isNeedDraw = false;
		}
	}

	public string GetText()
	{
		return m_textLabel.GetText();
	}

	public void Init()
	{
		m_time = 0;
		m_textLabel.Init();
		m_registered = true;

		// The shadow position is fixed once here from the label position plus the manager offsets.
		// A label at (100, 50) with offsets 2, 2 gets a shadow at (102, 52).
		m_mainPos = m_textLabel.GetPos();
		m_shadowPos = m_mainPos;
		m_shadowPos.x += SingletonGameObject<CutsceneTitleManager>.Instance.GetShadowXOffset();
		m_shadowPos.y += SingletonGameObject<CutsceneTitleManager>.Instance.GetShadowYOffset();

		m_mainColor = m_textLabel.GetFontColor();
	}

	public void DeInit()
	{
		m_registered = false;
	}

	public bool IsRegistered()
	{
		return m_registered;
	}
}
