/*
 * Implements a two-texture button. Its Draw shows the active texture only in the frame a pending
 * press is consumed, and the normal texture otherwise. Input handling, visibility and selection
 * state come unchanged from the one-texture button. Its Draw applies no selection highlight or
 * scaling.
 */
using UnityEngine;
using System;

[Serializable]
public class ButtonTwoState : ButtonOneState
{
	[SerializeField]
	protected HUDTexture m_active;

	public ButtonTwoState() :base() { }

	public ButtonTwoState(ButtonTwoState btn)
		: base(btn)
	{
		m_active = new HUDTexture(btn.m_active);
	}

	public Vector3 GetActivePos() { return m_active.GetPos(); }

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		// m_inited stays true only if both the normal and active textures initialised.
		m_inited &= m_active.Init(atlas);
	}

	#region draw

	public override bool Draw()
	{
		if (!m_visible)
			return false;

		// The active texture appears for that one frame, because the press is cleared as it is
		// reported.
		if (m_pressed)
		{
			m_active.Draw();
			m_pressed = false;
			return true;
		}
		else
		{
			m_normal.Draw();
		}
		return false;
	}

	#endregion
	#region changeHUD
	public void SetActivePos(Vector2 pos) { m_active.SetPos(pos); }
	public void SetActivePosCoord(Vector2 pos) { m_active.SetPosCoord(pos); }
	public void SetActiveWidth(float w) { m_active.SetWidth(w); }

	/// <summary>
	/// This SetPos(Vector2) and the four-float SetRect move both textures; the inherited
	/// SetPos(Vector3) and SetRect(Rect) move only the normal one.
	/// </summary>
	public override void SetPos(Vector2 pos)
	{
		base.SetPos(pos);
		m_active.SetPos(pos);
	}
	public override void SetRect(float x, float y, float width, float height)
	{
		base.SetRect(x, y, width, height);
		m_active.SetRect(x, y, width, height);
	}
	#endregion
}
