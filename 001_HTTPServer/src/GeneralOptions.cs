/*
 * Runs the general options panel with music, sound and handedness radio buttons. Index 0 means on
 * or left-handed and index 1 means off or right-handed. Init reads the current profile settings
 * into the buttons. Each Draw polls the buttons, and on a change it writes the profile setting,
 * saves the profile, reapplies sound where needed and plays a click through the pause menu in game
 * or through the frontend manager otherwise. SynchronizeAfterProfileLoaded pushes a newly loaded
 * profile back into the buttons and dependent screens.
 */
#define NOT_IG_FREE

using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

[System.Serializable]
public class GeneralOptions : FrontendSubpanel
{
	/// <summary>
	/// Because of the Conditional attribute, calls to this method are left out of builds unless
	/// DEBUG_GENERAL_OPTIONS is defined.
	/// </summary>
	[Conditional("DEBUG_GENERAL_OPTIONS")]
	public static void Log(string message)
	{
	}

	[SerializeField]
	private FrontendRadioButton m_musicButton;
	[SerializeField]
	private FrontendRadioButton m_soundButton;
	[SerializeField]
	private FrontendRadioButton m_controlButton;
	[SerializeField]
	private ButtonOneStateWithText m_iCloudSaveButton;
	[SerializeField]
	private ButtonOneStateWithText m_iCloudLoadButton;
	[SerializeField]
	private FrontendRadioButton m_violenceButton;

	[SerializeField]
	private FrontendRadioButtonsLabel m_musicText;
	[SerializeField]
	private FrontendRadioButtonsLabel m_soundText;
	[SerializeField]
	private FrontendRadioButtonsLabel m_handText;
	[SerializeField]
	private HUDLabel m_iCloudText;
	[SerializeField]
	private FrontendRadioButtonsLabel m_violenceText;
	[SerializeField]
	private HUDFont m_font;
	[SerializeField]
	private FrontendRadioButtonsLabel m_vibrationText;
	[SerializeField]
	private FrontendRadioButton m_vibrationButton;

    [SerializeField]
    private float m_igFreeHandShift = -0.1f;

	/// <summary>
	/// Set once in Init. It picks the route for click sounds: the pause menu in game, or the
	/// frontend manager otherwise.
	/// </summary>
	private bool m_isInGame;
	/// <summary>
	/// Set when an iCloudSaveProgress message board closes with Ok, and cleared by Draw when not in
	/// game.
	/// </summary>
	private bool m_readyToSave;

	private MessageBoardManager m_messageBoard;

	public override void Init(Atlas atlas)
	{
		Init(atlas, false);
	}

	public override void OnAppearingStart()
	{
		// The vibration button is hidden before the base appearing logic runs.
		m_vibrationButton.SetVisibleAllElements(false);
	
		base.OnAppearingStart();

		SynchronizeViolence();
	}

	public void Init(Atlas atlas, bool isInGame)
	{
		m_isInGame = isInGame;

		m_musicButton.Init(atlas);
		m_musicButton.SetDrawTexture(false);

		// The radio index follows the setting: 0 when music is on, 1 when it is off.
		if (Profile.Instance.GetCurrentSettings().IsMusicOn())
			m_musicButton.SetActive(0);
		else
			m_musicButton.SetActive(1);

        m_soundButton.Init(atlas);
		m_soundButton.SetDrawTexture(false);

		if (Profile.Instance.GetCurrentSettings().IsSoundOn())
			m_soundButton.SetActive(0);
		else
			m_soundButton.SetActive(1);

        m_controlButton.Init(atlas);
		m_controlButton.SetDrawTexture(false);

		if (Profile.Instance.GetCurrentSettings().IsLeftHanded())
		{
			m_controlButton.SetActive(0);
		}
		else
		{
			m_controlButton.SetActive(1);
		}

        // The iCloud buttons start hidden.
        m_iCloudLoadButton.SetVisible(false);
        m_iCloudSaveButton.SetVisible(false);

		m_font.Init();

		m_musicText.Init();
		m_musicText.SetButtons(m_musicButton);
		m_soundText.Init();
		m_soundText.SetButtons(m_soundButton);
		m_handText.Init();
		m_handText.SetButtons(m_controlButton);
		m_vibrationText.Init();
		m_vibrationText.SetButtons(m_vibrationButton);

        // Cached here and used by Tick and the iCloud draws, so Init has to run before the first
        // Tick.
        m_messageBoard = MessageBoardManager.Instance;
	}

	public override List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> tmpList = base.GetSelectableItems();
		tmpList.Add(m_musicButton);
        tmpList.Add(m_soundButton);
        tmpList.Add(m_controlButton);
        tmpList.Add(m_iCloudSaveButton);
        tmpList.Add(m_iCloudLoadButton);

		return tmpList;
	}

	public override ISelectableItem GetStartSelectableItem()
	{
		return m_musicButton;
	}

	public override bool Tick(float delta)
	{
        // While a message board is up, the buttons and the base Tick are both skipped and false is
        // returned.
        if (m_messageBoard.IsActive())
			return false;

		m_musicButton.Tick();
        m_controlButton.Tick();
        m_soundButton.Tick();

		return base.Tick(delta);
	}

	public override void Draw()
	{
		// Fades every element by setting the GUI alpha to the panel's current alpha. The original
		// alpha is restored at the end so later GUI drawing is unaffected.
		Color tempColor = GUI.color;
		float initAlpha = tempColor.a;
		tempColor.a = m_curAlpha;
		GUI.color = tempColor;

		DrawMusic();
        DrawSound();
        DrawControl();
        DrawViolence();

		if (!m_isInGame && m_readyToSave)
		{
			m_readyToSave = false;
		}

		m_musicText.Draw();
		m_soundText.Draw();
		m_handText.Draw();

		tempColor.a = initAlpha;
		GUI.color = tempColor;
	}

	private void DrawMusic()
	{
		int musicOption = m_musicButton.Draw();

		// -1 means no option was chosen this frame. Any other value is the newly selected index.
		if (musicOption != -1)
		{
			if (musicOption == 0)
			{
				Flurry.LogEvent("Music changed: On");
				Profile.Instance.GetCurrentSettings().SetMusic(true);
			}
			else
			{
				Flurry.LogEvent("Music changed: Off");
				Profile.Instance.GetCurrentSettings().SetMusic(false);
			}

			// The profile is saved on every change before the new setting is applied to sound.
			Profile.Instance.SaveAll();
			ApplySoundSettings();

			if (m_isInGame)
				HudManager.Instance.m_pauseMenu.OnButtonPressed(FrontendManager.SoundType.MoveForward);
			else
				FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawSound()
	{
		int soundOption = m_soundButton.Draw();

		if (soundOption != -1)
		{
			if (soundOption == 0)
			{
				Flurry.LogEvent("Sound changed: On");
				Profile.Instance.GetCurrentSettings().SetSound(true);
				ApplySoundSettings();
				// A click sound plays only when sound is turned on. Turning it off changes and
				// applies the setting silently.
				if (m_isInGame)
					HudManager.Instance.m_pauseMenu.OnButtonPressed(FrontendManager.SoundType.MoveForward);
					else
						FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
			}
			else
			{
				Flurry.LogEvent("Sound changed: Off");
				Profile.Instance.GetCurrentSettings().SetSound(false);
				ApplySoundSettings();
			}

			Profile.Instance.SaveAll();
		}
	}

	private void DrawControl()
	{
		int controlOption = m_controlButton.Draw();

		if (controlOption != -1)
		{
			if (controlOption == 0)
			{
				Flurry.LogEvent("Hand changed: left");
				// true here matches the left-handed index 0 that Init reads back through
				// IsLeftHanded.
				Profile.Instance.GetCurrentSettings().SetControlType(true);
			}
			else
			{
				Flurry.LogEvent("Hand changed: right");
				Profile.Instance.GetCurrentSettings().SetControlType(false);
			}

			Profile.Instance.SaveAll();
			if (m_isInGame)
				HudManager.Instance.m_pauseMenu.OnButtonPressed(FrontendManager.SoundType.MoveForward);
			else
				FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawViolence()
	{
	}

	/// <summary>
	/// Because of the Conditional attribute, these iCloud methods and any calls to them exist only
	/// in UNITY_IPHONE builds.
	/// </summary>
	[Conditional("UNITY_IPHONE")]
	private void SaveToICloud()
	{
	}

	[Conditional("UNITY_IPHONE")]
	private void DrawICloudSave()
	{
		// Reacts only once the panel is fully opaque and no message board is open, and then shows
		// the iCloudError message.
		if (m_iCloudSaveButton.DrawWithTextAlpha(GetCurAlpha()) && GetCurAlpha() >= 1f)
			if (m_messageBoard.IsActive() == false)
				m_messageBoard.SetActive(MessageBoardManager.Messages.iCloudError, 0, 0, null);
	}

	[Conditional("UNITY_IPHONE")]
	private void DrawICloudLoad()
	{
		if (m_iCloudLoadButton.DrawWithTextAlpha(GetCurAlpha()) && GetCurAlpha() >= 1f)
			if (m_messageBoard.IsActive() == false)
				m_messageBoard.SetActive(MessageBoardManager.Messages.iCloudError, 0, 0, null);
	}

	/// <summary>
	/// Handles a closed message board. An Ok on iCloudSaveProgress marks the panel ready to save,
	/// and an Ok on iCloudRewriteProgress raises an assertion.
	/// </summary>
	private void OnMsgBoardStateChange(MessageBoardManager.Messages messageType, MessageBoardManager.MessageBoardState result)
	{
		if (result == MessageBoardManager.MessageBoardState.Ok)
		{
			switch (messageType)
			{
				case MessageBoardManager.Messages.iCloudRewriteProgress:
					Assert.Throw("Something wrong in iCloudRewriteProgress on " + Application.platform);
					break;
				case MessageBoardManager.Messages.iCloudSaveProgress:
					m_readyToSave = true;
					break;
			}
		}
		else if (result == MessageBoardManager.MessageBoardState.Cancel)
		{
			switch (messageType)
			{
				case MessageBoardManager.Messages.iCloudRewriteProgress:
					break;
				case MessageBoardManager.Messages.iCloudSaveProgress:
					break;
			}
		}
	}

	private void ApplySoundSettings()
	{
		// Sound settings go to the sound manager only if one exists, then to every FrontendManager
		// found in the scene.
		if (SoundManager.TryInstance != null) SoundManager.Instance.ApplySoundSettings();
		List<FrontendManager> list = Utils.GetAllComponentsInScene<FrontendManager>();

		for (int i = 0; i < list.Count; ++i)
			list[i].ApplySoundSettings();
	}

	/// <summary>
	/// After a profile load, this refreshes the character progress bar and resets the workshop
	/// screen, then re-reads every option from the new profile.
	/// </summary>
	public void SynchronizeAfterProfileLoaded()
	{
		FrontendManager instance = FrontendManager.Instance();
	
		instance.GetCharacterScreen().GetProgressBar().UpdateProgressBar();
		instance.GetWorkshopScreen().OnResetProfile();
		SynchronizeSounds();
		SynchronizeHandControl();
        SynchronizeViolence();
	}

	private void SynchronizeSounds()
	{
		// Unlike Init, this runs ResetActiveItems before SetActive, because the buttons already
		// hold the previous profile's selection.
		m_musicButton.ResetActiveItems();
		if (Profile.Instance.GetCurrentSettings().IsMusicOn())
			m_musicButton.SetActive(0);
		else
			m_musicButton.SetActive(1);

		m_soundButton.ResetActiveItems();
		if (Profile.Instance.GetCurrentSettings().IsSoundOn())
			m_soundButton.SetActive(0);
		else
			m_soundButton.SetActive(1);

		ApplySoundSettings();
	}

	private void SynchronizeHandControl()
	{
		m_controlButton.ResetActiveItems();

		if (Profile.Instance.GetCurrentSettings().IsLeftHanded())
		{
			m_controlButton.SetActive(0);
		}
		else
		{
			m_controlButton.SetActive(1);
		}
	}

	private void SynchronizeViolence()
	{
	}
}
