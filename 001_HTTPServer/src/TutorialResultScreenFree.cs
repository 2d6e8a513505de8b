/*
 * A result panel shown after a tutorial victory, with a dimming overlay, a frame, title and
 * description labels, and a continue button that tells GameOverManager to go to the main menu.
 * SetActive drives visibility and raises the appear or hide event only on a real change; Tick and
 * Draw do nothing while the panel is inactive. For gamepad navigation the continue button is the
 * only selectable item, and it is both the start item and the target of the Start button. Init
 * must precede Draw so the overlay rect is in screen pixels.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TutorialResultScreenFree : IPanel
{
	public event Action<IPanel> EventAppearStart;
	public event Action<IPanel> EventHideFinish;
	
	[SerializeField]
	private Texture2D m_offsetPixel;
	[SerializeField]
	private HUDFrame m_frame = new HUDFrame();
	[SerializeField]
	private ButtonOneStateWithText m_buttonContinue = new ButtonOneStateWithText();
	[SerializeField]
	private HUDLabel m_titleLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_descriptionLabel = new HUDLabel();
	[SerializeField]
	private float m_offsetAlpha = 0.7f;
	[SerializeField]
	private Rect m_offsetRect = new Rect();
	[SerializeField]
	private string m_chinaPVPdescriptionId = string.Empty;

	private bool m_active = false;
	
	private Rect		   m_realRect;
	private Color	       m_originColor;
	private Color	       m_offsetColor;
	
	public void Init (Atlas atlas)
	{
		m_frame.Init(atlas);
		m_buttonContinue.Init(atlas);
		m_titleLabel.Init();
		m_descriptionLabel.Init();
		RecalcRect();
	}

	private void RecalcRect()
	{
		m_realRect           = OnGUIUtils.ConvertToScreenRect(m_offsetRect);
	}

	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner(this);
	}
	
	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		processor.DeRegisterOwner(this);
	}

	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		// There are no gamepad input items, so each call returns a fresh empty list.
		return new List<IInputableGamepadItem>();
	}

	public List<ISelectableItem> GetSelectableItems()
	{
		return new List<ISelectableItem>
		{
			m_buttonContinue
		};
	}

	public ISelectableItem GetStartSelectableItem()
	{
		return m_buttonContinue;
	}

	public ISelectableItem GetItemForButtonStart()
	{
		return m_buttonContinue;
	}

	public void Tick()
	{
		if (m_active)
		{
			m_buttonContinue.Tick();
		}
	}
	
	public void Draw()
	{
		if (m_active)
		{	
			if (m_offsetPixel != null)
			{
				// GUI.color is restored afterwards so only the overlay gets the reduced alpha.
				m_originColor = GUI.color;
				m_offsetColor = m_originColor;
				m_offsetColor.a = m_offsetAlpha;
				GUI.color = m_offsetColor;
				GUI.DrawTexture(m_realRect, m_offsetPixel);
				GUI.color = m_originColor;

			}


			m_frame.Draw();

			m_titleLabel.Draw();

			m_descriptionLabel.Draw();

			if (m_buttonContinue.DrawWithText())
			{
				SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu);
			}
		}
	}

	public void SetActive(bool isActive, GameEndOptions e)
	{
		// Calls for a non-victory outcome are ignored, so they neither show nor hide the panel.
		if (e.IsVictory() && m_active != isActive)
		{
			m_active = isActive;
			if (m_active)
			{
				EventAppearStart.SafeInvoke(this);
			}
			else
			{
				EventHideFinish.SafeInvoke(this);
			}
		}
	}
}
