/*
 * Pause button for the HUD. An on-screen click or a fresh Start press disables the player in
 * real-time multiplayer, or pauses the game in other modes, and then opens the pause menu. Draw
 * records clicks and Tick acts on them.
 */
using UnityEngine;

[System.Serializable]
public class MenuButton
{
	[SerializeField]
	private ButtonOneState m_button;
	private bool m_buttonPressed;
	private bool m_lastStartIsPressed;
	public MenuButton()
	{
	}
	public void Init()
	{
		m_button.Init(SingletonManual<HudManager>.Instance.GetAtlas());
		Vector3 pos = m_button.GetPos();
		// Converts screen fractions to pixels with x measured from the right edge: pos.x 0.1 and
		// pos.z 0.05 on a 1000 px wide screen give x 850.
		float x = (1f - pos.x - pos.z) * Screen.width;
		float y = pos.y * Screen.height;
		m_button.SetPos(new Vector2(x, y));
	}
	public void DeInit()
	{
	}
	public void Tick()
	{
		if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
		{
			// Start is tracked even while paused, so a Start still held when the menu closes is
			// not read as a new press.
			m_lastStartIsPressed = InputUtils.GetAxisRawInt("Start") != 0;
			return;
		}
		m_button.Tick();
		if (m_button.IsAvailableForSelect())
		{
			if (m_buttonPressed || (!m_lastStartIsPressed && InputUtils.GetAxisRawInt("Start") != 0))
			{
				m_buttonPressed = false;
				if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
				{
					CharacterHelper.Disable(SingletonManual<CharacterManager>.Instance.GetPlayer());
				}
				else
				{
					SingletonManual<PauseManager>.Instance.SetPause(true);
				}
				SingletonManual<HudManager>.Instance.m_pauseMenu.Enable();
			}
		}
		m_lastStartIsPressed = InputUtils.GetAxisRawInt("Start") != 0;
	}
	public void Draw()
	{
		if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		if (m_button.Draw())
		{
			m_buttonPressed = true;
		}
	}
	public void SetVisible(bool isVisible)
	{
		m_button.SetVisible(isVisible);
	}
	public bool IsAvailableForSelect()
	{
		return m_button.IsAvailableForSelect();
	}
}
