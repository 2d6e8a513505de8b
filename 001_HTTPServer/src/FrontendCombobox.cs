/*
 * A toggle button with a label: each draw shows the active or the normal look depending on
 * m_state. A pending press flips m_state and makes that draw return true once. While selected, the
 * text color and scale come from the profile's selection settings, and the GUI matrix is restored
 * afterwards.
 */
using System;
using UnityEngine;


[System.Serializable]
public class FrontendCombobox : ButtonTwoStateWithText
{
	private bool	m_state = false;
	
	/// <summary>
	/// When false, the off state draws only its label; the on state still draws its texture.
	/// </summary>
	private bool	m_drawTexture = true;
	
	public bool GetState()
	{
		return m_state;
	}
	
	public bool GetDrawTexture()
	{
		return m_drawTexture;
	}
	
	public override bool DrawWithText( )
	{
		if (!m_visible) return false;

		if (m_selectionState == SelectionState.Selected)
		{
			m_styleActive.normal.textColor = GetCurrentSelectionColor();
			m_pushMatrix = GUI.matrix;
			GUIUtility.ScaleAroundPivot(Vector2.one * Profile.Instance.GetCurrentSettings().GetSelectionScale(),GetPosition() );
		}
		
		bool result = false;
		if (m_state) 
		{		
			m_active.Draw();
			GUI.Label( m_rectActive, m_text, m_styleActive );
				
			// The press is consumed here, so each toggle is reported once.
			if( m_pressed )
			{
				m_pressed = false;
				m_state = !m_state;
				result = true;
			}
		}
		else 
		{
			if (m_drawTexture)
			{
				m_normal.Draw();
			}
			GUI.Label( m_rectNormal, m_text, m_styleNormal );
				
			if( m_pressed )
			{
				m_pressed = false;
				m_state = !m_state;
				result = true;
			}
		}
		
		if (m_selectionState == SelectionState.Selected)
		{
			GUI.matrix = m_pushMatrix;
		}
		
		return result;
	}
	
	/// <summary>
	/// Same as DrawWithText(), but the texture and the label both use the given rect instead of the
	/// stored ones.
	/// </summary>
	public bool DrawWithText( Rect rect )
	{
		if (!m_visible) return false;
		
		if (m_selectionState == SelectionState.Selected)
		{
			m_styleActive.normal.textColor = GetCurrentSelectionColor();
			m_pushMatrix = GUI.matrix;
			GUIUtility.ScaleAroundPivot(Vector2.one * Profile.Instance.GetCurrentSettings().GetSelectionScale(),GetPosition());
		}
		
		bool result = false;
		if (m_state) 
		{		
			m_active.Draw( rect );
			GUI.Label( rect, m_text, m_styleActive );
				
			if( m_pressed )
			{
				m_pressed = false;
				m_state = !m_state;
				result = true;

			}
		}
		else 
		{
			if (m_drawTexture)
			{
				m_normal.Draw( rect );
			}
			GUI.Label( rect, m_text, m_styleNormal );
				
			if( m_pressed )
			{
				m_pressed = false;
				m_state = !m_state;
				result = true;
			}
		}
		
		if (m_selectionState == SelectionState.Selected)
		{
			GUI.matrix = m_pushMatrix;
		}
		
		return result;
	}
	
	public void SetDrawTexture( bool draw )
	{
		m_drawTexture = draw;
	}
	
	public void SetFrame( Vector2 frame )
	{
		m_normal.SetFrame( frame );
		m_active.SetFrame( frame );
	}
	
	public void SetState( bool state )
	{
		m_state = state;
	}
	public void SetPressed (bool pressed)
	{
		m_pressed = pressed;
	}
}
