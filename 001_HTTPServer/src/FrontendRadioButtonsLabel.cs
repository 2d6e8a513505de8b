/*
 * A HUDLabel that takes part in selection. While it is Selected, Draw pulses its text color
 * between the settings' selection colors and scales the label around its center. Activating it
 * advances the pressed item of the FrontendRadioButton group linked through SetButtons.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FrontendRadioButtonsLabel : HUDLabel, ISelectableItem
{
#region Events

	public event Action<ISelectableItem>		EventAvailableForSelectChanged;

#endregion
#region Fields

	private Color								m_systemColor = Color.white;
	
	private Color								m_designerColor = Color.white;

	private SelectionState						m_selectionState;

	private FrontendRadioButton					m_buttons;

	private float								m_timeInCurrentState;

	private Matrix4x4							m_pushMatrix = Matrix4x4.identity;

#endregion
#region Methods

	//ISelectableItem
	public Vector3 GetPosition()
	{
		return GetRect().center;
	}

	//ISelectableItem
	public void SetSelectionState( SelectionState state)
	{
		m_selectionState = state;
		m_timeInCurrentState = 0;

		if( state == SelectionState.Activated)
		{
			// Without a linked group, only the state change happens.
			if ( m_buttons != null)
				m_buttons.SetPressedNext();

			m_selectionState = SelectionState.Selected;

		}
		else if ( state == SelectionState.Idle)
		{
			// Draw overwrites the text color while the label is selected, so Idle restores the
			// color captured in Init for whichever style is current.
			if ( m_curStyle == m_systemStyle)
				m_curStyle.normal.textColor = m_systemColor;
			else
				m_curStyle.normal.textColor = m_designerColor;
		}
	}

	public override void Init ()
	{
		base.Init ();

		m_systemColor = m_systemStyle.normal.textColor;
		m_designerColor = m_designerStyle.normal.textColor;
	}

	//ISelectableItem
	public bool IsAvailableForSelect()
	{
		return m_isVisible;
	}

	//ISelectableItem
	public override void SetVisible( bool isVisible)
	{
		// The old visibility is compared before the base call, so the event fires only when
		// visibility actually changes.
		bool 
			changed = false;

		if ( m_isVisible != isVisible)
			changed = true;

		base.SetVisible( isVisible);

		if ( changed)
			EventAvailableForSelectChanged.SafeInvoke( this);
	}

	public void SetButtons( FrontendRadioButton buttons)
	{
		m_buttons = buttons;
	}

	public override void Draw( string msg, bool useSetFont = true)
	{
		m_timeInCurrentState += Time.deltaTime;

		if ( m_selectionState == SelectionState.Selected)
		{
			float
				blinkingFrequency = Profile.Instance.GetCurrentSettings().GetSelectionBlinkingFrequency();

			// The lerp factor ping-pongs between 0 and 1, taking one frequency period each way;
			// with frequency 0.5 and 0.7 s in the state, PingPong gives 0.3, so the factor is 0.6.
			float
				time = Mathf.PingPong( m_timeInCurrentState, blinkingFrequency) / blinkingFrequency;

			m_color = Color.Lerp( Profile.Instance.GetCurrentSettings().GetSelectionColorFrom(), 
			                      Profile.Instance.GetCurrentSettings().GetSelectionColorTo(), 
			                      time);

			m_curStyle.normal.textColor = m_color;

			// The matrix saved here is restored after the base draw, so the scaling applies only
			// to this label.
			m_pushMatrix = GUI.matrix;

			GUIUtility.ScaleAroundPivot( Vector2.one * Profile.Instance.GetCurrentSettings().GetSelectionScale(), GetPosition());
		}

		base.Draw( msg, useSetFont);

		if ( m_selectionState == SelectionState.Selected)
			GUI.matrix = m_pushMatrix; 
	}

#endregion
}
