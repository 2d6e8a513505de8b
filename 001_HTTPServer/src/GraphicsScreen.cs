/*
 * Runs the graphics quality panel. Each radio group maps its selected index straight to one
 * quality level in the profile's GraphicsQualitySettings. When the panel appears, a finished
 * quality test keeps its settings and clears the test flag. Otherwise the stable settings are
 * restored and an alert is shown. Draw polls every group and writes changes into the settings
 * object, and the test and reset buttons act on it directly. SyncButtons copies the settings back
 * into the buttons whenever they change outside this panel.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GraphicsScreen : FrontendSubpanel
{
	[SerializeField]
	private FrontendRadioButtonsLabel m_materialLabel;
	[SerializeField]
	private FrontendRadioButton m_materialOptions;
	[SerializeField]
	private FrontendRadioButtonsLabel m_arenaLabel;
	[SerializeField]
	private FrontendRadioButton m_arenaOptions;
	[SerializeField]
	private FrontendRadioButtonsLabel m_characterslLabel;
	[SerializeField]
	private FrontendRadioButton m_charactersOptions;
	[SerializeField]
	private FrontendRadioButtonsLabel m_postProcessLabel;
	[SerializeField]
	private FrontendRadioButton m_postProcessOptions;
	[SerializeField]
	private FrontendRadioButtonsLabel m_resolutionLabel;
	[SerializeField]
	private FrontendRadioButton m_resolutionOptions;
	[SerializeField]
	private HUDLabel m_currentResolutionLabel;
	[SerializeField]
	private ButtonOneState m_resolutionLower;
	[SerializeField]
	private ButtonOneState m_resolutionHight;
	[SerializeField]
	private FrontendRadioButtonsLabel m_fullscreenLabel;
	[SerializeField]
	private FrontendRadioButton m_fullscreenOptions;
	[SerializeField]
	private ButtonOneStateWithText m_testButton;
	[SerializeField]
	private ButtonOneStateWithText m_applyButton;
	[SerializeField]
	private ButtonOneStateWithText m_resetButton;

	/// <summary>
	/// Taken from the profile in Init. OnAppearingStart, Draw and SyncButtons all use it, so Init
	/// must come first.
	/// </summary>
	private GraphicsQualitySettings m_gqs;

	private int m_resolutionIndex;
	/// <summary>
	/// Mirrors Screen.fullScreen. It is refreshed in Init and SyncButtons and changed by the
	/// fullscreen radio group.
	/// </summary>
	private bool m_fullscreen;

	public override void OnAppearingStart()
	{
		base.OnAppearingStart();

		// If a test run has just finished, its settings are kept and the flag is cleared so the
		// next visit does not keep them again. Otherwise the settings go back to the stable ones
		// and an alert is shown.
		if (Profile.Instance.GetGraphicsQualitySettings().GetTestCompleted())
		{
			m_gqs.SaveCurrentQualitySettings();
			Profile.Instance.GetGraphicsQualitySettings().SetTestCompleted(false);
		}
		else
		{
			m_gqs.ResetToStableQualitySettings();
            MessageBoardManager.Instance.SetActive(MessageBoardManager.Messages.GraphicsQualitySettingsEnterAlert, 0, 0, null);
		}

		// The buttons are synced last so they show whatever the branch above left in the settings.
		SyncButtons();
	}

	public override void Draw()
	{
		DrawMaterialOptions();
		DrawArenaOptions();
		DrawCharacterOptions();
		DrawPostProcessOptions();
		DrawResolutionsOptions();
		
		if (m_testButton.DrawWithText())
		{
			// Starts a test of the current selection. The outcome is handled on the next
			// OnAppearingStart through the test-completed flag.
			m_gqs.TestCurrentQualitySettings();
		}
		
		if (m_resetButton.DrawWithText())
		{
			// After a reset to defaults, the buttons are re-synced so they match the new values.
			m_gqs.ResetToDefaultQualitySettings();
			SyncButtons();
		}
	}

	private void DrawArenaOptions()
	{
		m_arenaLabel.Draw();
		// -1 means nothing was picked. Any other value is the selected index and is passed
		// unchanged as the quality level.
		int material = m_arenaOptions.Draw();

		if (material != -1)
		{
			m_gqs.SetArenaQuality(material);
			FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawCharacterOptions()
	{
		m_characterslLabel.Draw();
		int material = m_charactersOptions.Draw();

		if (material != -1)
		{
			m_gqs.SetCharacterQuality(material);
			FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawMaterialOptions()
	{
		m_materialLabel.Draw();
		int material = m_materialOptions.Draw();

		if (material != -1)
		{
			m_gqs.SetMaterialQuality(material);
			FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawPostProcessOptions()
	{
		m_postProcessLabel.Draw();
		int material = m_postProcessOptions.Draw();

		if (material != -1)
		{
			m_gqs.SetPostProcessQuality(material);
			FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawResolutionsOptions()
	{
		m_resolutionLabel.Draw();
		int material = m_resolutionOptions.Draw();

		if (material != -1)
		{
			m_gqs.SetResolutionQuality(material);
			FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	private void DrawFullscreenOptions()
	{
		m_fullscreenLabel.Draw();
		int material = m_fullscreenOptions.Draw();

		if (material != -1)
		{
			// Index 0 means fullscreen and 1 means windowed, matching the mapping in SyncButtons.
			m_fullscreen = (material == 0);
			FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
		}
	}

	public override void Init(Atlas atlas)
	{
		m_gqs = Profile.Instance.GetGraphicsQualitySettings();
		
		m_materialLabel.Init();
		// Each label is bound to its radio group before the group itself is initialised.
		m_materialLabel.SetButtons(m_materialOptions);
		m_materialOptions.Init(atlas);
		m_materialOptions.SetDrawTexture(false);
		
		m_arenaLabel.Init();
		m_arenaLabel.SetButtons(m_arenaOptions);
		m_arenaOptions.Init(atlas);
		m_arenaOptions.SetDrawTexture(false);
		
		m_characterslLabel.Init();
		m_characterslLabel.SetButtons(m_charactersOptions);
		m_charactersOptions.Init(atlas);
		m_charactersOptions.SetDrawTexture(false);
		
		m_postProcessLabel.Init();
		m_postProcessLabel.SetButtons(m_postProcessOptions);
		m_postProcessOptions.Init(atlas);
		m_postProcessOptions.SetDrawTexture(false);
		
		m_resolutionLabel.Init();
		m_resolutionLabel.SetButtons(m_resolutionOptions);
		m_resolutionOptions.Init(atlas);
		m_resolutionOptions.SetDrawTexture(false);
	
		m_testButton.Init(atlas);
		m_applyButton.Init(atlas);
		m_resetButton.Init(atlas);

		// Starts from the current screen mode.
		m_fullscreen = Screen.fullScreen;
	}

	public override List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> tmpList = base.GetSelectableItems();
		tmpList.Add(m_materialOptions);
		tmpList.Add(m_arenaOptions);
		tmpList.Add(m_charactersOptions);
		tmpList.Add(m_postProcessOptions);
		tmpList.Add(m_resolutionOptions);
		tmpList.Add(m_testButton);
		tmpList.Add(m_resetButton);

		return tmpList;
	}

	public override ISelectableItem GetStartSelectableItem()
	{
		return m_materialOptions;
	}

	/// <summary>
	/// Ticks every radio group and all three buttons before the base Tick.
	/// </summary>
	public override bool Tick(float delta)
	{
		m_materialOptions.Tick();
		m_arenaOptions.Tick();
		m_charactersOptions.Tick();
		m_postProcessOptions.Tick();
		m_resolutionOptions.Tick();
		m_testButton.Tick();
		m_applyButton.Tick();
		m_resetButton.Tick();
		
		return base.Tick(delta);
	}

	private void SyncButtons()
	{
		// The stored quality levels are used directly as radio indices.
		m_materialOptions.SetActive(m_gqs.GetMaterialQuality());
		m_arenaOptions.SetActive(m_gqs.GetArenaQuality());
		m_charactersOptions.SetActive(m_gqs.GetCharacterQuality());
		m_postProcessOptions.SetActive(m_gqs.GetPostProcessQuality());
		m_resolutionOptions.SetActive(m_gqs.GetResolutionQuality());
		// Fullscreen maps to index 0 and windowed to index 1.
		m_fullscreenOptions.SetActive(Screen.fullScreen ? 0 : 1);
		m_fullscreen = Screen.fullScreen;
		// The reset button is visible only when GetIsUsed reports true.
		m_resetButton.SetVisible(m_gqs.GetIsUsed());
	}
}
