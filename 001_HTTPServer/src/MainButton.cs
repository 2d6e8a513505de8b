/*
 * Lays out, updates and draws a HUD pair of two-state buttons: a run button shown in Normal mode
 * and a block button with a block indicator shown in Fight mode. Init reads the atlas, the
 * left-handed setting and the player's locomotion, then places both buttons through SetHandeness.
 * Tick watches the handedness setting, refreshes the cached mode and ticks only the button for
 * that mode. Draw uses the mode cached by Tick, and both skip their button work while hidden or
 * while the pause menu is enabled.
 */
using System;
using UnityEngine;

[Serializable]
public class MainButton
{
	[SerializeField] private ButtonTwoState m_runBtn = null;
	[SerializeField] private ButtonTwoState m_blockBtn = null;
	[SerializeField] private ButtonTwoState m_steamRunBtn = null;
	[SerializeField] private ButtonTwoState m_steamBlockBtn = null;
	[SerializeField] private BlockIndicator m_blockIndicator = null;
	/// <summary>
	/// Vertical shift factor per unit of aspect ratio above 1.333 in SetHandeness; at 0 the buttons
	/// are not shifted.
	/// </summary>
	[SerializeField] private float m_magicResolutionNumber = 0.0f;

	private CharacterLocomotionHuman m_playerLocomotion = null;
    /// <summary>
    /// Cached by Init and by each visible Tick, then read by Draw.
    /// </summary>
    private CharacterModeControllerHuman.Type m_activeMode = CharacterModeControllerHuman.Type.Number;
	private bool m_leftHanded = false;
	private bool m_isVisible = true;
	
	public MainButton(){}

	/// <summary>
	/// Must run before Tick, because Tick dereferences m_playerLocomotion, which is set only here.
	/// </summary>
	public void Init()
	{
		RunBtn.Init(SingletonManual<HudManager>.Instance.GetAtlas());
		BlockBtn.Init(SingletonManual<HudManager>.Instance.GetAtlas());

		// Handedness is read before SetHandeness so the first layout is already mirrored when
		// needed.
		if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
		{
			m_leftHanded = true;
		}
		SetHandeness();

		m_blockIndicator.SetRect(BlockBtn.GetRect());		
		m_blockIndicator.Init();

		m_playerLocomotion = SingletonManual<CharacterManager>.Instance.GetPlayer().GetLocomotion();
		m_activeMode = (CharacterModeControllerHuman.Type)m_playerLocomotion.GetActiveMode();
	}
	
	public void DeInit()
	{
		m_blockIndicator.DeInit();
	}
	
	public void SetVisible(bool isVisible)
	{
		m_isVisible = isVisible;		
	}
	
	public void Tick()
	{
		m_blockIndicator.Tick();

		// A setting change flips the flag and re-lays out the buttons, so handedness can change at
		// runtime without a new Init.
		if (m_leftHanded != SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
		{
			m_leftHanded = !m_leftHanded;
			SetHandeness();
		}

		// The indicator and handedness checks above still run while hidden or paused; only mode
		// refresh and button ticks stop.
		if (!m_isVisible || SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled()) return;

		m_activeMode = (CharacterModeControllerHuman.Type)m_playerLocomotion.GetActiveMode();
		// Modes other than Normal and Fight tick no button.
		switch (m_activeMode)
		{
		case CharacterModeControllerHuman.Type.Normal:
			RunBtn.Tick();
			break;
		case CharacterModeControllerHuman.Type.Fight:
			{
				BlockBtn.Tick();
				break;
			}
		default:
			break;
		}
	}
	
	public void Draw()
	{
		if (!m_isVisible || SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled()) return;
		
		switch (m_activeMode)
		{
		case CharacterModeControllerHuman.Type.Normal:
			RunBtn.Draw();
            break;
		
		case CharacterModeControllerHuman.Type.Fight:
            // The indicator is drawn before the block button.
            m_blockIndicator.Draw();
			BlockBtn.Draw();
            break;

		// These modes draw nothing; any mode not listed reaches Assert.Throw, so new mode values
		// need a case here.
		case CharacterModeControllerHuman.Type.Dead:
		case CharacterModeControllerHuman.Type.Faint:
        case CharacterModeControllerHuman.Type.QTELion:
        case CharacterModeControllerHuman.Type.QTEKolhid:
        case CharacterModeControllerHuman.Type.QTEBerserker:
        case CharacterModeControllerHuman.Type.QTESpiculus:
        case CharacterModeControllerHuman.Type.QTESpiculusDagger:
			break;
			
		default:
			Assert.Throw("Unknown mode '"+m_activeMode+"' controller!");
			break;
		}
	}

	private void SetHandeness()
	{
		Vector3 normalRunButtonPos = RunBtn.GetNormalPos();
		// Normalized x, y and size z become pixels, with y flipped from the bottom, e.g. y 0.1 and
		// z 0.2 on a 1080 high screen give (1 - 0.1 - 0.2) * 1080 = 756.
		float normalRunX = normalRunButtonPos.x * Screen.width;
		float normalRunY = (1.0f - normalRunButtonPos.y - normalRunButtonPos.z) * Screen.height;
		// Shifts up on wider screens: at 1920x1080, with m_magicResolutionNumber 0.1, (1.778 -
		// 1.333) * 0.1 * 1080 ≈ 48 pixels; a 4:3 screen gets no shift.
		normalRunY -= (((Screen.width / (float)Screen.height)-1.333f) * m_magicResolutionNumber) * Screen.height;
		float normalRunWidth = normalRunButtonPos.z * Screen.width;
		
		Vector3 activeRunButtonPos = RunBtn.GetActivePos();
		float activeRunX = activeRunButtonPos.x * Screen.width;
		float activeRunY = (1.0f - activeRunButtonPos.y - activeRunButtonPos.z) * Screen.height;
		activeRunY -= (((Screen.width / (float)Screen.height)-1.333f) * m_magicResolutionNumber) * Screen.height;
		float activeRunWidth = activeRunButtonPos.z * Screen.width;
		
		
		Vector3 normalBlockButtonPos = BlockBtn.GetNormalPos();
		float normalBlockX = normalBlockButtonPos.x * Screen.width;
		float normalBlockY = (1.0f - normalBlockButtonPos.y - normalBlockButtonPos.z) * Screen.height;
		normalBlockY -= (((Screen.width / (float)Screen.height)-1.333f) * m_magicResolutionNumber) * Screen.height;
		float normalBlockWidth = normalBlockButtonPos.z * Screen.width;
		
		Vector3 activeBlockButtonPos = BlockBtn.GetActivePos();
		float activeBlockX = activeBlockButtonPos.x * Screen.width;
		float activeBlockY = (1.0f - activeBlockButtonPos.y - activeBlockButtonPos.z) * Screen.height;
		activeBlockY -= (((Screen.width / (float)Screen.height)-1.333f) * m_magicResolutionNumber) * Screen.height;
		float activeBlockWidth = activeBlockButtonPos.z * Screen.width;
		
		// Mirrors the button across the screen: the right edge x + width becomes the new left
		// edge, e.g. on 1920 wide, x 1700 and width 200 give 1920 - 1900 = 20.
		if (m_leftHanded)
		{
			normalRunX += normalRunWidth;
			normalRunWidth = Mathf.Abs(normalRunWidth);
			activeRunX += activeRunWidth;
			activeRunWidth = Mathf.Abs(activeRunWidth);
			
			normalBlockX += normalBlockWidth;
			normalBlockWidth = Mathf.Abs(normalBlockWidth);
			activeBlockX += activeBlockWidth;
			activeBlockWidth = Mathf.Abs(activeBlockWidth);
			
			normalRunX = Screen.width - normalRunX;
			activeRunX = Screen.width - activeRunX;
			
			normalBlockX = Screen.width - normalBlockX;
			activeBlockX = Screen.width - activeBlockX;
		}		
		RunBtn.SetNormalWidth(normalRunWidth);
		RunBtn.SetActiveWidth(activeRunWidth);
		
		BlockBtn.SetNormalWidth(normalBlockWidth);
		BlockBtn.SetActiveWidth(activeBlockWidth);
		
		RunBtn.SetNormalPos(new Vector2(normalRunX, normalRunY));
		RunBtn.SetActivePos(new Vector2(activeRunX, activeRunY));
		
		BlockBtn.SetNormalPos(new Vector2(normalBlockX, normalBlockY));
		BlockBtn.SetActivePos(new Vector2(activeBlockX, activeBlockY));
		
		// The block button has moved, so the indicator takes its new rect and is initialized
		// again.
		m_blockIndicator.SetRect(BlockBtn.GetRect());
		m_blockIndicator.Init();
	}

	public Rect BlockButtonRect
	{
		get
		{
			return BlockBtn.GetRect();
		}
	}

	public Rect RunButtonRect
	{
		get
		{
			return RunBtn.GetRect();
		}
	}

	private ButtonTwoState RunBtn
	{
		get { return m_runBtn; }
	}

	private ButtonTwoState BlockBtn
	{
		get { return m_blockBtn; }
	}

}
