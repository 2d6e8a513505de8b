/*
 * Draws a booster icon in an immediate-mode GUI and overlays its unavailable states. During a
 * cooldown, a tinted inactive image is clipped by a group rect that moves down. While the
 * booster's timer runs, a countdown label is shown. A slot must pass in the timer with SetTimer
 * and the rect with SetRect before it sets the state properties. After that, Tick advances both
 * the cooldown fill and the nested TimerSetup countdown every frame.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

[Serializable]
public class BoosterGUI
{
	#region Unity functions

	public void Init(Atlas atlas)
	{
		m_image.Init(atlas);
		m_imageInactive.Init(atlas);

		IsActive = true;
		Cooldown = 0f;

		float darkerValue = SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.FillingBoosterDarkerCoef;

		if (darkerValue < 1f)
		{
			Assert.Throw(" Filling dark coefficient must be greater than 1!",null);
			darkerValue = 1f;
		}
	}

	/// <summary>
	/// When the booster is unavailable, the inactive image is drawn tinted inside m_groupRect. It
	/// is offset by m_passiveRect so it stays aligned with the icon while the group clips its upper
	/// part. GUI.color is saved and restored so later GUI calls are not tinted.
	/// </summary>
	public void Draw()
	{
		// Вывод иконки бустера
		if (IsActive && !IsCooldown && !IsTimerActive)
		{
			m_image.Draw();
		}
		else
		{
			m_normalColor = GUI.color;
			m_image.Draw();
			GUI.color = m_passiveColor;
			
			GUI.BeginGroup(m_groupRect);
			m_imageInactive.Draw(m_passiveRect);
			GUI.EndGroup();
			
			GUI.color = m_normalColor;
		}
		
		// Вывод таймера бустера
		if (IsTimerActive)
		{
			// While the timer runs, the untinted inactive image covers the whole icon and the
			// countdown label is drawn on top.
			m_imageInactive.Draw();
			m_timerSetup.Draw();
		}
	}

	public void Tick()
	{
		if (IsTimerActive)
		{
			m_timerSetup.Tick();
		}

		if (m_isCooldown)
		{
			m_curTime += Time.deltaTime;

			// The overlay's top edge moves down by m_coefficientHeightFilling of the height over
			// Cooldown seconds. With height 100, coefficient 0.95, Cooldown 10 and 5 s elapsed, y
			// = m_y + (int)47.5 = m_y + 47 and m_passiveRect.y = -47. Tick never ends the
			// cooldown; the edge keeps moving until IsCooldown is set to false.
			m_groupRect.y = (int) (m_y + m_coefficientHeightFilling * m_groupRect.height * (m_curTime / Cooldown));
			m_passiveRect.y = m_y - m_groupRect.y;
		}
	}

	#endregion

	public void SetRect(Rect rect)
	{
		m_image.SetRect(rect);
		m_imageInactive.SetRect(rect);
		m_timerSetup.SetRect(rect);

		m_groupRect = rect;
		m_passiveRect.Set(0f,0f,rect.width,rect.height);

		// m_y keeps the original top, which Tick and the IsCooldown setter offset from, so SetRect
		// has to run before them.
		m_y = (int) rect.y;
	}

	public void SetTimer(TimerSetup timer, float time)
	{
		m_timerSetup = timer;
		m_timerSetup.Duration = time;
	}

	public void SetCurCooldownTime(float time)
	{
		// Call this after IsCooldown = true, because that setter zeroes m_curTime.
		m_curTime = time;
	}

	public bool IsTimerActive
	{
		get { return m_isTimerActive; }

		set
		{
			// With a zero Duration the value is ignored and the flag keeps its old state. Setting
			// true restarts the countdown from the full duration. SetTimer must have run first.
			if (m_timerSetup.Duration == 0)
			{
				return;
			}

			if (value)
			{
				m_timerSetup.StartTimer();
			}

			m_isTimerActive = value;
		}
	}

	public bool IsActive { get; set; }

	public bool IsCooldown
	{
		get { return m_isCooldown; }

		set
		{
			// Starting a cooldown restarts the fill from zero; ending it moves the overlay back
			// over the whole icon.
			if (value)
			{
				m_curTime = 0f;
			}
			else
			{
				m_groupRect.y = m_y;
				m_passiveRect.y = 0f;
			}
			m_isCooldown = value;
		}
	}

	public float Cooldown { get; set; }

	public TimerSetup GUITimerSetup
	{
		get { return m_timerSetup; }
		

		private set {   m_timerSetup = value;
	    }
	}


	public bool IsAvailable()
	{
		return IsActive && !IsCooldown && !IsTimerActive;
	}

	#region Debug

	[System.Diagnostics.Conditional ("DEBUG_BOOSTER_GUI_LOG")]
	private void Log(string msg)
	{

	}
	
	#endregion

	#region content

	[SerializeField]
	public HUDTexture m_image;
	
	[SerializeField]
	public HUDTexture m_imageInactive;
	
	[SerializeField]
	private Color m_passiveColor;
	
	[SerializeField]
	private float m_coefficientHeightFilling = 0.95f;

	private Rect m_groupRect = new Rect();
	private Rect m_passiveRect = new Rect();


	private TimerSetup m_timerSetup;

	private Color m_normalColor;

	private bool m_isTimerActive;

	private int m_y = 0;

	private bool m_isCooldown;

	private float m_curTime;

	#endregion

	#region Timer Setup Nested Class
	[Serializable]
	public class TimerSetup
	{
		#region Unity Functions

		public void Init()
		{
			m_timerLabel.Init();
		}

		public void Draw()
		{
			if (m_isTimerPlaying)
			{
				m_timerLabel.Draw();
			}
		}
		public void Tick()
		{
			if (!m_isTimerPlaying)
			{
				return;
			}
			// m_curTime decides when the timer stops, while the shown value drops by
			// m_viewValueDelay once per elapsed delay. With Duration 10 and a delay of 1, the
			// label reads 10, 9, 8 and so on, about once a second.
			m_curTime += Time.deltaTime;
			if (m_curTime >= Duration)
			{
				m_isTimerPlaying = false;
				return;
			}

			if (m_viewValueDelay < Time.time - m_startNewUpdateTime)
			{   
				m_currentTimeValue -= m_viewValueDelay;
				m_timerLabel.SetText(Math.Round(m_currentTimeValue, 3).ToString(), true);
				m_currentUpdateNumber++;
				m_startNewUpdateTime = Time.time;
			}
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Начало отсчра таймера.
		/// </summary>
		public void StartTimer(int curTime = 0)
		{
		    // curTime is time already elapsed, so the label starts at the remaining time and Tick
		    // stops after Duration - curTime more seconds.
		    m_currentTimeValue = Duration - curTime;
			m_startNewUpdateTime = Time.time;
			m_currentUpdateNumber = 0;
            m_timerLabel.SetText(m_currentTimeValue.ToString(), true);
		    m_curTime = curTime;
			m_isTimerPlaying = true;
		}
		public void SetRect(Rect rect)
		{
			// Shrinks the label around the rect's centre: a coefficient of 0.75 on a 100x100 rect
			// at (0,0) gives a 75x75 rect at (12.5, 12.5).
			if (m_labelSizeCoeff != 1f)
			{
				rect.x += rect.width*(1f - m_labelSizeCoeff)*0.5f;
				rect.y += rect.height*(1f - m_labelSizeCoeff)*0.5f;
				rect.width *= m_labelSizeCoeff;
				rect.height *= m_labelSizeCoeff;
			}

			m_timerLabel.SetRect(rect);
		}
		#endregion

		[SerializeField]
		private HUDLabel m_timerLabel;    // Label таймера

		[SerializeField]
		private float m_viewValueDelay;          // Задержка обновления значения таймера

		private float m_currentTimeValue;
		private int m_currentUpdateNumber;
		private float m_startNewUpdateTime;
		private float m_curTime;

		private bool m_isTimerPlaying = false;    // Играет ли таймер
		public float Duration { get; set; }

		public float CurTime
		{
			get { return m_curTime; }
			private set { m_curTime = value; }
		}

		[SerializeField]
		private float m_labelSizeCoeff = 0.75f;   // Коэффициент размера Label'а таймера
	}

	#endregion
}
