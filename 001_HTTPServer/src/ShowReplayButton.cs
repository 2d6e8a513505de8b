/*
 * Button that plays back the last recorded video. It is ticked and drawn only when recording is
 * supported, no tutorial is running and a video exists.
 */
using UnityEngine;

[System.Serializable]
public class ShowReplayButton
{
	[SerializeField]
	private ButtonOneState m_button;
	private bool m_enabled;
	public ShowReplayButton()
	{
	}
	public void Init(Atlas atlas)
	{
		m_enabled = Singleton<EveryplayManager>.Instance.IsRecordingSupported();
		m_button.Init(atlas);
		Vector3 pos = m_button.GetPos();
		// Pixel position from screen fractions, with x measured from the right edge as in the
		// other HUD buttons.
		float x = (1f - pos.x - pos.z) * Screen.width;
		float y = pos.y * Screen.height;
		m_button.SetPos(new Vector2(x, y));
	}
	public void DeInit()
	{
	}
	public void Tick()
	{
		if (!m_enabled)
		{
			return;
		}
		if (SingletonGameObject<GameManager>.Instance.IsTutorial())
		{
			return;
		}
		if (!Singleton<EveryplayManager>.Instance.IsVideoPresent())
		{
			return;
		}
		m_button.Tick();
	}
	public void Draw()
	{
		if (!m_enabled)
		{
			return;
		}
		if (SingletonGameObject<GameManager>.Instance.IsTutorial())
		{
			return;
		}
		if (!Singleton<EveryplayManager>.Instance.IsVideoPresent())
		{
			return;
		}
		if (m_button.Draw())
		{
			// Any active recording is stopped before playback starts.
			if (Singleton<EveryplayManager>.Instance.IsRecording())
			{
				Singleton<EveryplayManager>.Instance.StopRecording();
			}
			Singleton<EveryplayManager>.Instance.PlayLastRecording();
		}
	}
}
