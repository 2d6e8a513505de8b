/*
 * Base for tutorial steps. It holds the state each step needs and the hint logic, while subclasses
 * supply the task name through Init and the completion test through IsDone. Init wires in the
 * atlases, the demo hand animation and its tail, and the screen size. SetActive resets per-run
 * state and shows the hand, Tick advances the hand clip in real time each frame, and Draw renders
 * the texture hints. When the current input type has a usable joystick or keyboard atlas, the step
 * draws atlas textures and uses a suffixed message instead of playing the hand animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public abstract class TutorialTask
{
	/// <summary>
	/// Each name is also the translation key for the step's message; Number is the count of names,
	/// not a task.
	/// </summary>
	public enum TaskName
	{
		TN_up,
		TN_upRight,
		TN_right,
		TN_downRight,
		TN_down,
		TN_downLeft,
		TN_left,
		TN_upLeft,
		TN_pressBlock_1,
		TN_pressBlock_2,
		TN_superAttack,
		TN_finalAttack,
		TN_pressGlory,
		TN_dodge,
		TN_move,
		TN_lock,
		TN_empty,
		TN_combo,
		TN_attackLion,
		TN_goToMacler,
		TN_pressMacler,
		TN_buyPotion,
		TN_dodgeLion,
		TN_goToSpiculus,
		TN_trap,
		TN_booster,
		TN_fightMove,
		TN_combo4,
		Number
	}

	/// <summary>
	/// Static, so every task shares one screen size and aspect; each Init call overwrites them from
	/// the current Screen.
	/// </summary>
	protected static Resolution m_resolution = new Resolution ();
	protected static float	m_aspect;

	protected TaskName	m_name;

	protected Animation	m_animation;

	protected Tail2D 	m_tail2D;

	[SerializeField]
	protected List< HUDPingPongRotScaleTexture  > 	m_joystickTextures = new List< HUDPingPongRotScaleTexture > ();
	[SerializeField]
	protected List< HUDPingPongRotScaleTexture  > 	m_keyboardTextures = new List< HUDPingPongRotScaleTexture > ();

	protected Vector3	m_mousePosition	= Vector3.zero;
	protected Vector2	m_deltaPosition	= Vector2.zero;
	protected float		m_magnitude		= 0.0f;

	protected float m_offsetSlide = 0.0f;

	/// <summary>
	/// Action.Number stands for no action chosen yet.
	/// </summary>
	protected CharacterStateControllerHuman.Action	m_action = CharacterStateControllerHuman.Action.Number;

	protected string 	m_animationName 			= string.Empty;
	protected float 	m_animationLength			= 0.0f;
	protected float 	m_animationLengthInvert		= 0.0f;
	protected float 	m_playTime					= 0.0f;
	protected float 	m_lastTickTime				= 0.0f;

	protected string 	m_message					= string.Empty;

	/// <summary>
	/// Minimum swipe length as a fraction of screen width: at 1280 pixels wide a swipe must exceed
	/// 25.6 pixels.
	/// </summary>
	protected float		m_attackDelta				= 0.02f;
	protected bool 		m_errorInput				= false;

	protected bool 		m_active					= false;
	protected bool		m_needShowMessage			= true;
	protected bool		m_needDrawAlpha				= true;
	protected bool		m_done						= false;
	/// <summary>
	/// Set from outside through SetForceDone; the subclasses that read it finish on their next Tick
	/// even if IsDone is false.
	/// </summary>
	protected bool 		m_forceDone					= false;

	protected Atlas 	m_joystickAtlas				= null;
	protected Atlas 	m_keyboardAtlas				= null;

	public TutorialTask()
	{
		// Touch is the default until SetActive supplies the real last input type.
		LastInputType = CursorController.InputType.Touch;
	}

	public abstract void Init ( TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas );

	/// <summary>
	/// Hint textures are initialized only against an atlas that exists and reports IsInited, the
	/// same test IsJoystickAvailable and IsKeyboardAvailable use. Without hands the animation and
	/// tail stay null, and SetActive dereferences them.
	/// </summary>
	protected virtual void Init ( TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		m_joystickAtlas = joystickAtlas;
		if ( m_joystickAtlas != null && m_joystickAtlas.IsInited () )
		{
			m_joystickTextures.ForEach ( t=>t.Init(m_joystickAtlas) );
		}

		m_keyboardAtlas = keyboardAtlas;
		if ( m_keyboardAtlas != null && m_keyboardAtlas.IsInited () )
		{
			m_keyboardTextures.ForEach ( t=>t.Init(m_keyboardAtlas) );
		}

		m_name = name;
		if ( hands != null )
		{
			m_animation = hands.m_animation;
			m_tail2D = hands.m_tail2D;
		}
		
		m_resolution.height = Screen.height;
		m_resolution.width = Screen.width;
		
		// Width over height, e.g. 1920 by 1080 gives about 1.78; Angle uses it to stretch the
		// vertical part of a swipe.
		m_aspect = (float)m_resolution.width/m_resolution.height;

		m_message = m_name.ToString().Translate();
	}

	protected abstract bool IsDone ();
	
	/// <summary>
	/// Returns the swipe's angle from straight up in degrees, from -180 to 180. The cross product's
	/// z equals from.x, so vectors pointing right are flipped to negative. Example: (1, 0) gives
	/// 90, becomes 270, then -90; (-1, 0) stays 90; (0, -1) gives 180.
	/// </summary>
	protected float Angle (Vector2 from)
	{
		from.y *= m_aspect;
		
		float angle  = Vector2.Angle( from, Vector2.up);
		
		if ( Vector3.Cross( from, Vector2.up).z > 0 )
			angle = 360 - angle;
		
		if ( angle > 180.0f )
			angle -= 360.0f;
		
		return angle;
	}
	
	public 	bool			Check 				()	
	{
		return m_done;
	}

	public	bool			IsActive 			()
	{
		return m_active;
	}

	public TaskName			GetTaskName			()
	{
		return m_name;
	}

	/// <summary>
	/// Picks the translation key by input mode, e.g. TN_combo with a joystick atlas becomes
	/// TN_combo_joystick; otherwise it returns the message translated once in Init.
	/// </summary>
	public 	string 			GetMessage 			()	
	{
		if ( IsJoystickAvailable )
		{
			return (m_name.ToString() + "_joystick").Translate();
		}
		else if ( IsKeyboardAvailable)
		{
			return (m_name.ToString() + "_keyboard").Translate();
		}
		return m_message;
	}

	public 	void 			SetForceDone			()	
	{
		m_forceDone = true;
	}
	
	public	bool			NeedDrawAlpha	()	
	{
		return m_needDrawAlpha;
	}
	
	public	bool	NeedShowMessage	()	
	{
		return m_needShowMessage;
	}

	/// <summary>
	/// Animates the demo hand only when neither atlas hint applies. Time is measured with
	/// realtimeSinceStartup, which ignores Time.timeScale, so the hand keeps moving while the game
	/// is slowed. normalizedTime is set from the previous play time before that time advances; once
	/// play time reaches the clip length it wraps to zero and the trail is cleared.
	/// </summary>
	public virtual void		Tick 				()
	{
		if ( ! m_active )
			return ;

		//twicks
		if ( IsJoystickAvailable )
		{
			return;
		}

		if ( IsKeyboardAvailable)
		{
			return;
		}

		if ( m_animation.Play ( m_animationName ) )
		{
			m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;

			m_playTime += Time.realtimeSinceStartup - m_lastTickTime;
			m_lastTickTime = Time.realtimeSinceStartup;

			if ( m_playTime >= m_animation[m_animationName].length )
			{
				m_playTime = 0.0f;

				m_animation[m_animationName].normalizedTime = m_playTime * m_animationLengthInvert;

				m_tail2D.Clear ();
			}
		}
		// Sample applies the pose at once, because the clip position is set directly here and does
		// not follow the animation's own clock.
		m_animation.Sample ();

	}
	
	
	public virtual void		Draw				()	
	{
		if ( ! m_active)
			return;

		if ( IsJoystickAvailable )
		{
			m_joystickTextures.ForEach ( t=>t.Draw () );
		}
		else if ( IsKeyboardAvailable ) 
		{
			m_keyboardTextures.ForEach ( t=>t.Draw () );
		}
	}

	/// <summary>
	/// Resets every per-run counter and flag so a task can be activated again, and restarts the
	/// real-time clock so the first Tick adds no stale time. Messages stay hidden until a subclass
	/// Tick re-enables MessageManager on completion.
	/// </summary>
	public virtual void		SetActive 			( CursorController.InputType lastInputType )
	{
		m_active = true;

		LastInputType = lastInputType;
		m_mousePosition 		= Vector3.zero;
		m_deltaPosition 		= Vector2.zero;
		m_magnitude 			= 0.0f;
		m_offsetSlide 			= 0.0f;
		m_playTime				= 0.0f;
		m_errorInput			= false;
		m_done					= false;
		m_lastTickTime 			= Time.realtimeSinceStartup;

		if ( !IsJoystickAvailable && !IsKeyboardAvailable )
		{
			m_animation.gameObject.SetActive ( true );
			m_animation.Play ( m_animationName );
		}

		m_tail2D.enabled = true;
		m_tail2D.Clear ();

		SingletonGameObject<MessageManager>.Instance.SetActive ( false );
	}
	
	protected void StopDisableAnimation()
	{
		m_animation.Stop();
		m_animation.gameObject.SetActive ( false );
	}

	public virtual bool		IsMessageUp			()	
	{
		return true;
	}

	/// <summary>
	/// Touch input counts as joystick mode only when the joystick atlas exists and is initialized.
	/// </summary>
	public bool IsJoystickAvailable
	{
		get{ return LastInputType == CursorController.InputType.Touch && m_joystickAtlas != null && m_joystickAtlas.IsInited ();}
	}
	protected bool IsKeyboardAvailable
	{
		get{ return LastInputType ==  CursorController.InputType.MouseKeyboard && m_keyboardAtlas != null && m_keyboardAtlas.IsInited ();}
	}

	private CursorController.InputType LastInputType
	{
		get;
		set;
	}

}
