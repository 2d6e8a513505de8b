/*
 * Arena-choice dialog. Four buttons each pick one level type, matching labels show which one is
 * chosen, and the OK and cancel buttons raise EventHide with the choice cast to int. Init must run
 * first so the atlases are applied and the frame rects are computed. Draw and Tick do nothing
 * until SetActive(true), which also preselects a random arena. Raising EventHide leaves the panel
 * active; only SetActive clears m_active.
 */
using UnityEngine;

[System.Serializable]
public class SelectArenaPanel
{
	[SerializeField]
	private HUDTextureWH m_arenas = new HUDTextureWH();
	[SerializeField]
	private ButtonOneStateWithoutTexture m_forestButton = new ButtonOneStateWithoutTexture();
	[SerializeField]
	private ButtonOneStateWithoutTexture m_desertButton = new ButtonOneStateWithoutTexture();
	[SerializeField]
	private ButtonOneStateWithoutTexture m_mountainButton = new ButtonOneStateWithoutTexture();
	[SerializeField]
	private ButtonOneStateWithoutTexture m_cityButton = new ButtonOneStateWithoutTexture();
	[SerializeField]
	private ButtonOneStateWithText m_okButton = new ButtonOneStateWithText();
	[SerializeField]
	private ButtonOneStateWithText m_cancelButton = new ButtonOneStateWithText();

	[SerializeField]
	private HUDTextureWH m_top = new HUDTextureWH("frame_top");
	[SerializeField]
	private HUDTextureWH m_left = new HUDTextureWH("frame_left");
	
	[SerializeField]
	private HUDLabel m_forestNormalLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_forestActiveLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_desertNormalLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_desertActiveLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_mountainNormalLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_mountainActiveLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_cityNormalLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_cityActiveLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_selectArenaLabel = new HUDLabel();

	[SerializeField]
	private Rect m_bottom;
	[SerializeField]
	private Rect m_right;

	private bool m_active = false;
	private Rect m_rightScreen;
	private Rect m_bottomScreen;

	/// <summary>
	/// Starts as Forest until SetActive(true) replaces it with a random pick.
	/// </summary>
	private GameManager.LevelType m_choosedArena = GameManager.LevelType.Forest;

	/// <summary>
	/// The first argument is true for OK and false for cancel. The current arena is sent either
	/// way.
	/// </summary>
	public System.Action<bool, int> EventHide;

	public void Init(Atlas atlas, Atlas newAtlas)
	{
		m_arenas.Init(newAtlas);
		
		m_forestButton.Init();
		m_desertButton.Init();
		m_mountainButton.Init();
		m_cityButton.Init();
		m_okButton.Init(atlas);
		m_cancelButton.Init(atlas);
				
		m_forestNormalLabel.Init();
		m_desertNormalLabel.Init();
		m_mountainNormalLabel.Init();
		m_cityNormalLabel.Init();
		m_forestActiveLabel.Init();
		m_desertActiveLabel.Init();
		m_mountainActiveLabel.Init();
		m_cityActiveLabel.Init();
				
		m_top.Init(atlas);
		m_left.Init(atlas);

		m_selectArenaLabel.Init();

		RecalcRects();
	}

	public void Draw()
	{
		if (!m_active)
		{
			return;
		}
		
		m_top.Draw();
		// Each frame edge is drawn twice, the second time in a rect built by RecalcRects on the
		// opposite side.
		m_top.Draw(m_bottomScreen);
		
		m_left.Draw();
		m_left.Draw(m_rightScreen);

		m_arenas.Draw();
		m_selectArenaLabel.Draw();

		// The labels read the choice before the arena buttons below run, so a click shows its
		// highlight on the next GUI pass.
		if (m_choosedArena == GameManager.LevelType.Forest) { m_forestActiveLabel.Draw(); } else { m_forestNormalLabel.Draw(); }
		if (m_choosedArena == GameManager.LevelType.Desert) { m_desertActiveLabel.Draw(); } else { m_desertNormalLabel.Draw(); }
		if (m_choosedArena == GameManager.LevelType.Mountain) { m_mountainActiveLabel.Draw(); } else { m_mountainNormalLabel.Draw(); }
		if (m_choosedArena == GameManager.LevelType.City) { m_cityActiveLabel.Draw(); } else { m_cityNormalLabel.Draw(); }
		
		// OK and cancel are checked before the arena buttons, so they report the choice as it
		// stood when this pass began.
		if (m_okButton.DrawWithText()) { EventHide.SafeInvoke(true, (int)m_choosedArena); }
        if (m_cancelButton.DrawWithText()) { EventHide.SafeInvoke(false, (int)m_choosedArena); }
		
		if (m_forestButton.Draw())
		{
			m_choosedArena = GameManager.LevelType.Forest;
		}
		if (m_desertButton.Draw())
		{
			m_choosedArena = GameManager.LevelType.Desert;
		}
		if (m_mountainButton.Draw())
		{
			m_choosedArena = GameManager.LevelType.Mountain;
		}
		if (m_cityButton.Draw())
		{
			m_choosedArena = GameManager.LevelType.City;
		}
	}

	public void Tick()
	{
		if (!m_active)
		{
			return;
		}
		
		m_forestButton.Tick();
		m_desertButton.Tick();
		m_mountainButton.Tick();
		m_cityButton.Tick();
		m_okButton.Tick();
		m_cancelButton.Tick();
	}
	
	public void SetActive(bool value)
	{
		m_active = value;

		// random level
		if (value)
		{
            // Random.Range with int bounds excludes the upper bound, so this yields a value from 0
            // to 3 inclusive.
            m_choosedArena = (GameManager.LevelType)Random.Range(0, 4);
		}
	}
	
	public bool IsActive() { return m_active; }

	public void RecalcRects()
	{
		// The rect starts at the bottom edge and gets a negated height: m_bottom (0.1, 0.8, 0.6,
		// 0.05) on a 1000x500 screen gives (100, 425, 600, -25). Call this again after the screen
		// size changes, because nothing else updates these pixel rects.
		m_bottomScreen.Set(m_bottom.x * Screen.width, (m_bottom.y + m_bottom.height) * Screen.height, m_bottom.width * Screen.width, -m_bottom.height * Screen.height);
		m_rightScreen.Set((m_right.x + m_right.width) * Screen.width, m_right.y * Screen.height, -m_right.width * Screen.width, m_right.height * Screen.height);
	}
}
