/*
 * Pairs a plain button with a text button that act as one control. Draw reports a click from
 * either one. Tick advances both and clears the text button's click when the plain button is
 * pressed.
 */
using UnityEngine;
using System;

[Serializable]
public class TangoButton
{
	[SerializeField]	private ButtonOneState			m_button;
	[SerializeField]	private FrontendButton			m_buttonWithText;
	
	public void Init(Atlas atlas)
	{
		m_button.Init(atlas);
		m_buttonWithText.Init(atlas);
		m_buttonWithText.OnStart();
	}

	public bool Draw()
	{
		// The || short-circuits, so when the text button reports a click, the plain button is not
		// drawn that frame.
		return m_buttonWithText.Draw(true) || m_button.Draw();
	}

	public void Tick()
	{
		m_button.Tick();
		m_buttonWithText.Tick(Time.deltaTime, true);
		
		if(m_button.IsPressed())
		{
			m_buttonWithText.ResetClick();
		}
	}
	
	public FrontendButton FrontButton()
	{
		return m_buttonWithText;
	}
	
	public string Text
	{
		set { m_buttonWithText.SetText(value); }
	}
}
