/*
 * Toggles gameplay video recording through the recording manager and, while recording, pulses an
 * overlay texture in and out. Draw registers clicks and Tick acts on them, starting or stopping
 * the recording and stepping the blink value used as the overlay's alpha. Both do nothing when
 * recording is unsupported, the pause menu is open or a tutorial is running.
 */
using UnityEngine;

[System.Serializable]
public class RecordReplayButton
{
	[SerializeField]
	private HUDTexture m_texture = new HUDTexture("start_rec_button");
	[SerializeField]
	private ButtonOneState m_button;
	[SerializeField]
	private Color m_activeColor = Color.red;
	/// <summary>
	/// Alpha change per Tick; at 0.05 a fade from 1 to 0 takes 20 ticks.
	/// </summary>
	[SerializeField]
	private float m_blinkSpeed;
	/// <summary>
	/// Used instead of the button's own position in real-time PvP mode.
	/// </summary>
	[SerializeField]
	private Vector3 m_realtimePosition = default(Vector3);
	private bool m_buttonPressed;
	private bool m_enabled;
	private float m_blink;
	private bool m_colorUp = true;
	public RecordReplayButton()
	{
	}
	public void Init()
	{
		m_enabled = Singleton<EveryplayManager>.Instance.IsRecordingSupported();
		m_blink = 0f;
		m_button.Init(SingletonManual<HudManager>.Instance.GetAtlas());
		m_texture.Init(SingletonManual<HudManager>.Instance.GetAtlas());
		Vector3 pos;
		if (SingletonGameObject<GameManager>.Instance.GetState() == GameManager.State.MPRealTimeMode)
		{
			pos = m_realtimePosition;
		}
		else
		{
			pos = m_button.GetPos();
		}
		// Same right-edge conversion as the other buttons: pos.x 0.1 and pos.z 0.05 on a 1000 px
		// screen give x 850. The overlay texture is placed at the same point.
		float x = (1f - pos.x - pos.z) * Screen.width;
		float y = pos.y * Screen.height;
		m_button.SetPos(new Vector2(x, y));
		m_texture.SetPos(new Vector2(x, y));
	}
	public void DeInit()
	{
		if (Singleton<EveryplayManager>.Instance.IsRecording())
		{
			Singleton<EveryplayManager>.Instance.StopRecording();
		}
		m_enabled = false;
	}
	public void Tick()
	{
		if (!m_enabled)
		{
			return;
		}
		if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		if (SingletonGameObject<GameManager>.Instance.IsTutorial())
		{
			return;
		}
		m_button.Tick();
		if (m_buttonPressed)
		{
			m_buttonPressed = false;
			if (!Singleton<EveryplayManager>.Instance.IsRecording())
			{
				// A new recording starts at full alpha and fades down first.
				m_colorUp = false;
				m_blink = 1f;
				Singleton<EveryplayManager>.Instance.StartRecording();
			}
			else
			{
				Singleton<EveryplayManager>.Instance.StopRecording();
			}
		}
		if (Singleton<EveryplayManager>.Instance.IsRecording())
		{
			if (m_colorUp)
			{
				m_blink += m_blinkSpeed;
				if (m_blink >= 1f)
				{
					m_blink = 1f;
					m_colorUp = false;
				}
			}
			else
			{
				m_blink -= m_blinkSpeed;
				if (m_blink <= 0f)
				{
					m_blink = 0f;
					m_colorUp = true;
				}
			}
		}
		else
		{
			// When not recording, the overlay stays fully transparent.
			m_blink = 0f;
		}
	}
	public void Draw()
	{
		if (!m_enabled)
		{
			return;
		}
		if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		if (SingletonManual<PauseManager>.Instance.IsMaclerScreen())
		{
			return;
		}
		if (SingletonGameObject<GameManager>.Instance.IsTutorial())
		{
			return;
		}
		Color oldColor = GUI.color;
		// Only the alpha is replaced, and the previous GUI colour is restored afterwards so the
		// button and later GUI draws are not faded.
		GUI.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_blink);
		m_texture.Draw();
		GUI.color = oldColor;
		if (m_button.Draw())
		{
			m_buttonPressed = true;
		}
	}
}
