/*
 * Wraps an FPS counter and a skip button for the test scene; skipping hides the button and opens
 * the main menu on the graphics panel.
 */
using UnityEngine;

[System.Serializable]
public class TestSceneButtons
{
	[SerializeField]
	private FPSCounter          m_fpsCounter;
	[SerializeField]
	private HUDButtonLabel 		m_buttonSkipTest;
		
	public void Init ()
	{
		m_buttonSkipTest.Init();
		m_fpsCounter.Init();
	}

	public void Tick()
	{
		m_fpsCounter.Tick();
		m_buttonSkipTest.Tick();
	}
	
	public void DeInit ()
	{
		m_fpsCounter.DeInit();
	}
	
	public void Draw ()
	{
		m_fpsCounter.Draw();
		// A nonzero Start axis also skips, and it is checked on every Draw call.
		if (m_buttonSkipTest.DrawButton() || InputUtils.GetAxisRawInt("Start") != 0)
			SkipTestScene();
	}

	public void SetSkipButtonVisible(bool visible)
	{
		m_buttonSkipTest.SetVisible(visible);
	}

	public void SkipTestScene()
	{
		SetSkipButtonVisible(false);
		SingletonGameObject<GameManager>.Instance.PlayMainMenu(FrontendManager.Panels.Graphics);
	}
}
