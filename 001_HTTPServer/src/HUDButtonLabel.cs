/*
 * A label that acts as a blinking button. Tick watches for a release inside the label rect by
 * mouse or touch, following the last input type, and never sees a press from a gamepad. DrawButton
 * blinks the alpha and returns true once for each press. After Init the label is hidden, and
 * hiding it drops any pending press.
 */
using UnityEngine;

[System.Serializable]
public class HUDButtonLabel : HUDLabel {
	
	[SerializeField]private float m_blinkTime = 0.6f;
	private float m_curBlinkTime = 0f;
	private bool m_pressed = false;
	private float m_curAlpha = 1.0f;
		
	

	
	public override void Init()
	{
		base.Init();
		m_pressed = false;
		m_isVisible = false;
	}
	
	public void Tick()
	{
		if (m_isVisible)
		{
			switch ( SingletonGameObject<CursorController>.Instance.LastInputType ) 
			{
				case CursorController.InputType.Gamepad: 
				{
					break;
				}
				
				case CursorController.InputType.MouseKeyboard:
				{
					if(Input.GetMouseButtonUp(0))
					{
						// Input measures y from the bottom and GUI rects from the top, so y is
						// flipped before the Contains test.
						Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
						if(GetRect().Contains(mousePos))
						{
							m_pressed = true;
						}
					}
					break;
				}
				
				case CursorController.InputType.Touch:
				{
					Touch[] touches = Input.touches;
					foreach(var t in touches)
					{
						Vector2 mousePos = new Vector2(t.position.x,Screen.height - t.position.y);
						// Any touch that ends inside the rect counts, so several touches in a
						// frame still make a single press.
						if(t.phase == TouchPhase.Ended && GetRect().Contains(mousePos))
						{
							m_pressed = true;
						}
					}
					break;
				}
				
				default:
				{
					Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
					break;	
				}
			}
		}
	}
	
	public override void SetVisible( bool visible )
	{
		if ( !visible ) 
		{
			m_pressed = false;	
		}
		base.SetVisible( visible );
	}

	public bool DrawButton()
	{
		if (m_isVisible)
		{
			TickBlink();
			DrawWithAlpha(m_curAlpha);
			// A press is only reported while visible, on the draw after Tick set it.
			if (m_pressed)
			{
				m_pressed = false;
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// A triangle wave with period 2*m_blinkTime: alpha falls from 1 to 0, then rises back. With
	/// blinkTime 0.6, t 0.3 gives 0.5 and t 0.9 gives (0.9-0.6)/0.6 = 0.5.
	/// </summary>
	private void TickBlink()
	{
		m_curBlinkTime += Time.deltaTime;
		if (m_curBlinkTime > m_blinkTime*2f)
		{
			// Subtracting one period instead of zeroing keeps the phase across frames.
			m_curBlinkTime = m_curBlinkTime - m_blinkTime*2f;
		}
		if (m_curBlinkTime > m_blinkTime)
		{
			m_curAlpha = (m_curBlinkTime - m_blinkTime)/m_blinkTime;
		}
		else
		{
			m_curAlpha = 1 - m_curBlinkTime/m_blinkTime;
		}
	}
}
