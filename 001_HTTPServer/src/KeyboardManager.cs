
using System;
using UnityEngine;


public class KeyboardManager : SingletonGameObject<KeyboardManager>
{
	private TouchScreenKeyboard	m_keyboard;
	
	private string m_text = string.Empty;
	
	private Int32 m_maxLength = -1;

	public event Action<string> OnTextChanged;

	public string GetKeyboardText ()
	{
		if(IsKeyboardActive())
		{
			return m_keyboard.text;
		}
		
		return string.Empty;
	}
	
	public void HideKeyboard ()
	{
        if (m_keyboard != null)
		{
			m_keyboard.active = false;
			m_keyboard = null;
		}

		OnTextChanged = null;
	}
	
	public bool IsKeyboardActive ()
	{
		return m_keyboard != null;
	}
	
	public void SetKeyboardText (string text)
	{
		if(IsKeyboardActive() && GetKeyboardText() != text)
		{
            if (m_keyboard != null)
			{
				m_keyboard.text = text;
			}
			else
			{
				ShowKeyboard(m_text);
			}

			m_text = text;
		}
	}

	public void ShowKeyboard (string text, Int32 maxLength = -1)
	{
		SingletonGameObject<SceneHelper>.Instance.ScheduleAction(()=>
		{
			m_maxLength = maxLength;
			
			TouchScreenKeyboard.hideInput = true;
			m_keyboard = TouchScreenKeyboard.Open(text);
			m_text = text;

		}, 0, SceneHelper.ActionType.Simple);
	}

	protected override void DeInit()
	{
		base.DeInit();
	}

	protected override void Init ()
	{
		base.Init();
		name = typeof(KeyboardManager).ToString();
	}
	
	[System.Diagnostics.Conditional("DEBUG_KEYBOARD_MANAGER")]
	private void Log (string msg)
	{
		#if UNITY_EDITOR && DEBUG_KEYBOARD_MANAGER
		UnityEngine.Debug.Log("KeyboardManager::"+msg);
		#endif
	}
	
	private void OnGUI ()
	{

    }
    
    private void Update ()
    {
		if(m_keyboard != null && m_keyboard.text != m_text)
		{			
			if (m_maxLength < 0 || m_keyboard.text.Length <= m_maxLength)
			{
				m_text = m_keyboard.text;

				if (OnTextChanged != null)
				{
					OnTextChanged(m_text);
				}
			}
			else
			{
				m_keyboard.text = m_keyboard.text.Substring(0, m_maxLength);
			}
		}
    }
}
