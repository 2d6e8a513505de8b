/*
 * Shows a HUD picture that flashes when the player blocks a punch, tinted and scaled by how worn
 * the blocking weapon is, and fades out over m_showTime. OnCharacterPunched, which Init subscribes
 * to the player's punch event, picks the colour and scale and starts the fade. Tick counts the
 * fade down. While idle, Tick also restarts a blink whenever the held weapon is at or below 20%
 * durability. Draw paints the picture scaled around the centre of m_rect, so SetRect must run
 * before Init.
 */
using System;
using UnityEngine;

[Serializable]
public class BlockIndicator
{
	[SerializeField]
	private HUDTexture m_picture;
	[SerializeField]
	private Color m_color1;
	[SerializeField]
	private Color m_color2;
	[SerializeField]
	private Color m_color3;
	[SerializeField]
	private Color m_color4;
	[SerializeField]
	private float m_showTime = 0.8f;
	[SerializeField]
	private float m_blinkFrequency = 0.8f;
	[SerializeField]
	private float m_minScale;
	[SerializeField]
	private float m_maxScale = 0.3f;
	private Vector2 m_pivotPoint = Vector2.zero;
	private Color m_curColor;
	private Vector2 m_scale = Vector2.zero;
	private Color m_guiColor;
	private Rect m_rect;
	private float m_curTime;
	private float m_curScale;
	private bool m_active = false;

	/// <summary>
	/// The pivot is taken from m_rect here, so a rect set after Init leaves the pivot at the old
	/// rect's centre; DeInit must remove the handler from the same player.
	/// </summary>
	public void Init()
	{
		m_picture.Init(SingletonManual<HudManager>.Instance.GetAtlas());
		SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched += OnCharacterPunched;
		m_pivotPoint.Set(m_rect.x + m_rect.width / 2, m_rect.y + m_rect.height / 2);
	}

	public void DeInit()
	{
		SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched -= OnCharacterPunched;
	}

	public void Tick()
	{
		if (m_active)
		{
			m_curTime -= Time.deltaTime;
			// Alpha falls linearly with the remaining time: with m_showTime 0.8 and 0.4 s left,
			// alpha is 0.5.
			m_curColor.a = m_curTime / m_showTime;
			if (m_curTime < 0.0f)
			{
				m_curTime = 0.0f;
				m_active = false;
			}
		}
		else
		{
			// Reached only once a fade has ended. A weapon at 20% or less starts a new blink at
			// full scale on every such frame, so a worn weapon keeps blinking without any punches.
			// The left weapon is checked before the right.
			Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();

			Weapon curWeapon = null;
			if (player.GetWeaponLeft() != null)
			{
				curWeapon = player.GetWeaponLeft();
			}
			else if (player.GetWeaponRight() != null)
			{
				curWeapon = player.GetWeaponRight();
			}

			if (curWeapon != null)
			{
				float deterioration = curWeapon.GetDurabilityInPercent();
				if (deterioration <= 20f)
				{
					m_curColor = m_color4;
					m_curScale = m_maxScale;
					m_active = true;
					m_curTime = m_blinkFrequency;
				}
			}
		}
	}

	public void Draw()
	{
		// The zero check also keeps the reciprocal below from dividing by zero. With the default
		// m_minScale of 0, a block with a weapon above 70% durability is not drawn.
		if (m_active && m_curScale != 0)
		{
			m_guiColor = GUI.color;
			GUI.color = m_curColor;
			m_scale.Set(m_curScale, m_curScale);
			GUIUtility.ScaleAroundPivot(m_scale, m_pivotPoint);
			m_picture.Draw(m_rect);
			// Applying the reciprocal scale around the same pivot undoes the first scaling, so GUI
			// drawn later is unaffected.
			m_scale.Set(1.0f / m_curScale, 1.0f / m_curScale);
			GUIUtility.ScaleAroundPivot(m_scale, m_pivotPoint);
			GUI.color = m_guiColor;
		}
	}

	public void SetRect(Rect rect)
	{
		m_rect = rect;
	}



	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		if (sendPunchInfo.m_beBlocked)
		{
			Weapon curWeapon = null;
			if (current.GetWeaponLeft() != null)
			{
				curWeapon = current.GetWeaponLeft();
			}
			else if (current.GetWeaponRight() != null)
			{
				curWeapon = current.GetWeaponRight();
			}

			if (curWeapon != null)
			{
				float deterioration = curWeapon.GetDurabilityInPercent();
				if (deterioration <= 20f)
				{
					m_curColor = m_color4;
					m_curScale = m_maxScale;
				}
				else if (deterioration <= 50f)
				{
					m_curColor = m_color3;
					// The scale steps evenly from min to max. With min 0 and max 0.3, the 50% band
					// gives 0.2 and the 70% band gives 0.1.
					m_curScale = m_minScale + (m_maxScale - m_minScale) * 2 / 3f;
				}
				else if (deterioration <= 70f)
				{
					m_curColor = m_color2;
					m_curScale = m_minScale + (m_maxScale - m_minScale) * 1 / 3f;
				}
				else
				{
					m_curColor = m_color1;
					m_curScale = m_minScale;
				}
			}

			// The indicator turns on for every blocked punch unless the main weapon is a handfight
			// one. If no weapon was found, the previous colour and scale are reused.
			m_active = true && !current.GetWeaponMain().IsHandfight();

			if (m_active)
			{
				m_curTime = m_showTime;
			}
		}
	}
}
