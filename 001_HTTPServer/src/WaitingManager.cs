/*
 * Shows a full-screen waiting overlay drawn with Unity's immediate-mode GUI and blocks input while
 * it is active. SetActive switches it and tells the joystick controller whether changes are
 * allowed. Draw must be called from a GUI pass to render the dimmed background and the message.
 */
using UnityEngine;
using System;

public class WaitingManager : SingletonGameObject<WaitingManager>
{
	[SerializeField] private HUDLabel m_message;
	[SerializeField] private Texture2D m_offsetPixel;
	[SerializeField] private float m_offsetPixelAlpha = 0.7f;
	private bool m_active;
	private int m_id;

	private Color m_guiColor;
	private Color m_tmpColor;

	/// <summary>
	/// One-shot callback that runs when the overlay is switched off.
	/// </summary>
	private Action m_actionForEx;

	protected override void Init()
	{
		base.Init();
		m_message.Init();
		// The colour is cached once so drawing can change only the alpha and restore it
		// afterwards.
		m_guiColor = GUI.color;
		m_tmpColor = m_guiColor;
		
		Screen.EventResolutionChange += OnResolutionChange;
	}
	
	protected override void DeInit()
	{
		base.DeInit();
		Screen.EventResolutionChange -= OnResolutionChange;
	}
	
	public bool IsActive()
	{
		// Also counts as active while the input help screen is shown or the cursor is not meant to
		// react, so input is blocked then too.
		return m_active || (SingletonGameObject<InputHelpScreen>.TryInstance != null && SingletonGameObject<InputHelpScreen>.Instance.Active) || !SingletonGameObject<CursorController>.Instance.IsNeedCursorReact;
	}

	private Vector2 GetRectFromVector(Vector3 pos, Rect containsRect)
	{
		return new Vector2(	containsRect.width * pos.x + containsRect.x, 
		                   	containsRect.height * pos.y + containsRect.y);
	}

	public void Draw()
	{
		if(!m_active) {
			return;
		}

		// GUI is disabled outside the window so that controls drawn elsewhere in this pass stop
		// responding. The window re-enables it only while drawing the message.
		GUI.enabled = false;
		m_tmpColor.a = m_offsetPixelAlpha;
		GUI.color = m_tmpColor;
		GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
		GUI.color = m_guiColor;
		GUI.Window(m_id, Util.GetScreenRect(), WindowFunction, string.Empty, GUIStyle.none);
	}

	public void OnInactivate(Action actionForExecute)
	{
		m_actionForEx = actionForExecute;
	}

	public void SetActive(bool active)
	{
		m_active = active;
		SingletonGameObject<JoystickInputController>.Instance.IsAvailableForChanging = !IsActive();
		// The callback is cleared before it runs, so it runs at most once even if it calls
		// SetActive again.
		if(!m_active && m_actionForEx != null) {
			Action tmp = m_actionForEx;
			m_actionForEx = null;
			tmp();
		}
	}

	#region Events

	private void WindowFunction(int id)
	{
		GUI.enabled = true;

		m_tmpColor.a = m_offsetPixelAlpha;
		GUI.color = m_tmpColor;
		GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
		GUI.color = m_guiColor;
		
		m_message.Draw();
		
		GUI.enabled = false;
	}

	private void OnResolutionChange(int widht, int height)
	{
		m_message.OnResolutionChange();
	}

	#endregion Events
}
