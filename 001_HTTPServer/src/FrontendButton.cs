/*
 * Animates an atlas-textured button with a text label, draws it in immediate-mode GUI, and turns
 * mouse or touch input into a press that is reported once. Init must run first: it caches the
 * screen size, the font and the atlas entry, and every rect calculation depends on these. OnStart
 * then slides the image and the text in along a sloped path, lets them swing around their resting
 * spot, and switches the state to Normal once both have settled. Each frame, Tick advances the
 * current state's animation and records input into m_rect and m_pressed; Draw runs later in a GUI
 * pass, reports that press and clears it. Choosing grows the button and unchoosing shrinks it, and
 * each selection state change is passed on to the selection friend, if one is set.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FrontendButton: ISelectableItem
{
	[SerializeField]
	public string      m_name = string.Empty;
	[SerializeField]
	public bool	   m_switching = true;
	[SerializeField]
	private bool       m_recovering    = false; // use for restore shop table offset
	
	[SerializeField]
	public string      m_textureName;
	
	/// <summary>
	/// Set in Init from m_textureName. Every rect divides the width by its m_sizeCoef to get the
	/// height, so GetRect, Tick and Draw all need Init to have run first.
	/// </summary>
	private Atlas.Entry m_texture;
	[SerializeField]
	private HUDFont      m_font;
	[SerializeField]
	public bool           m_appearRevert;	  // use this for revert first appear animation
	[SerializeField]
	public bool           m_hideRevert;		//use for hiding revert if first apear is revert
	[SerializeField]
	public Vector3        m_bloodPos;
	
	[SerializeField]
	public Vector2        m_textPos;
	[SerializeField]
	public Vector2        m_textWh;
	[SerializeField]
	private float         m_angle;			//angle of sliding
	
	[SerializeField]
	private float		  m_textDefuse;		//deviation of text position
	[SerializeField]
	private Vector2		  m_textMargin;		//margin of text
	
	/// <summary>
	/// x and y are fractions of screen width and height, and z is the image width as a fraction of
	/// screen width; m_bloodPos holds the resting values.
	/// </summary>
	private Vector3       m_curPos;			//current drawing position
	
	private Vector3       m_curTextPos;			//current drawing position
	private Vector3       m_curTextWh;			//current size
	/// <summary>
	/// Text drift that UpdateNormal keeps roughly within 0..1. Draw multiplies it by m_textMargin
	/// and the screen size to get a pixel offset.
	/// </summary>
	private Vector2		  m_textPosition;
	
	private float         m_xOffset;		//horizontal offset of text deviation
	private float 		  m_yOffset;		//vertical offset of text deviation
	
	[SerializeField]
	private float         m_slideSpeed;		//the start speed of image and text
	[SerializeField]
	private float         m_oscillation;	//smooth in seconds of image
	
	[SerializeField]
	private float         m_textSlideSpeed;	//the start speed of text
	[SerializeField]
	private float         m_textOscillation;	//smooth time in seconds of text
	
	
	[SerializeField]
	private float         m_scaleSpeed;
	private float         m_curScale;
	[SerializeField]
	private float         m_startScale = 1f;
	
	/// <summary>
	/// Path length of the entry slide, in screen-width units. UpdateStarting compares
	/// m_passedDistance against it to end the slide.
	/// </summary>
	private float         m_horDistance;	//the distance that image on the table
	private float         m_textHorDistance;	//the distance that text on the table
	
	private float         m_passedDistance;
	private float         m_textPassedDistance;
	
	private float         m_curSlideSpeed;	//current sliding speed
	/// <summary>
	/// SmoothDamp velocity for the image. It must persist between frames, and OnHide does not reset
	/// it.
	/// </summary>
	private float 		  m_velocityForBlood;
	
	private bool          m_scalingUp;		//mark that scaling should start
	private bool          m_mooving;		//mark that sliding should start
	
	private bool          m_oscillating;	//mark that oscillating should start (if element increase scale)
	
	private float         m_curTextSlideSpeed; //current text sliding speed
	private float 		  m_velocityForText;
	
	private bool          m_textOscillating; //mark that text oscillation should start (if element increase scale)
	
	/// <summary>
	/// Set when OnChoose arrives during Starting. UpdateStarting applies the choose once the entry
	/// animation ends.
	/// </summary>
	private bool          m_prechoosed;		//mark that button was choosed when moving
	
	protected Vector2     m_pos;
	private Vector2       m_pivotPoint = Vector2.zero;
	private Vector2       m_scale = Vector2.zero;
	protected bool        m_touchDown;
	protected bool        m_pressed     = false;
	
	[SerializeField]
	private float         m_hideSlideSpeed;
	[SerializeField]
	private float         m_textHideSlideSpeed;
	[SerializeField]	
	private float         m_hideSmooth;			// smooth disaperance in seconds
	[SerializeField]	
	private float         m_textHideSmooth;
	
	
	[SerializeField]
	private Color         m_choosedColor;
	[SerializeField]
	private float         m_choosedScale;
	[SerializeField]
	private float         m_textChoosedScale;
	[SerializeField]
	private float         m_choosedScaleTime;
	[SerializeField]
	private float		  m_choosedDeltaTime = 2.0f;
	/// <summary>
	/// Scale applied around the pivot in Draw; 1 means no growth. UpdateChoosed and UpdateUnchoosed
	/// animate it.
	/// </summary>
	private float         m_curChoosedScale;
	private float         m_curTextChoosedScale;
	
	private float         m_curTime;
	private Color         m_curColor;
	private bool          m_active;			// mark that writing and drawing situable
	private Vector2 m_offset = Vector2.zero;
	private Vector2 m_groupOffset = Vector2.zero;
	
	/// <summary>
	/// Cached in Init. Text width and text height are both scaled by this width, while rect y uses
	/// m_screenHeight.
	/// </summary>
	private int           m_screenWidth;
	private int           m_screenHeight;
	
	[SerializeField]
	private float			m_maxLineHeight = -1;
	
	private Rect           m_activeRect = new Rect();
	private Rect      	  m_rect = new Rect();
	/// <summary>
	/// Rect captured when a press starts; the release must land inside it to count as a click.
	/// </summary>
	private Rect 		  m_prevPressRect = new Rect();
	
	
	private GUIStyle      m_style = new GUIStyle();
	private GUIContent    m_content = new GUIContent();
	/// <summary>
	/// -1 means this button is tracking no finger.
	/// </summary>
	protected int		  m_fingerId = -1;
	
	private bool		m_forward = true;
	/// <summary>
	/// Divides the swing target speed and grows by one at each crossing of the rest point, so each
	/// swing is weaker: with m_slideSpeed 2 the targets are -2, then 1, then about -0.67.
	/// </summary>
	private int 		m_oscCount = 1;
	private bool		m_textForward = true;
	private int 		m_textOscCount = 1;
	private bool		m_textMooving = true;
	/// <summary>
	/// GUI matrix saved before the selection scale so Draw can restore it afterwards.
	/// </summary>
	private Matrix4x4 m_pushMatrix = Matrix4x4.identity;
	
	
	public bool IsSwitching()
	{
		return m_switching;
	}
	
	public enum State
	{
		Starting = 0,
		Normal,
		Hiding,
		Choosed,
		Unchoosed,
	}
	
	private bool          m_visible = true;
	/// <summary>
	/// Drives which Update method Tick calls and whether Draw reports a click.
	/// </summary>
	private FrontendButton.State       m_state;	// current buttns state
	
	public bool IsNormal()
	{
		return m_state == State.Normal;
	}
	
	public bool IsStarting()
	{
		return m_state == State.Starting;
	}
	
	public void SetSwitching( bool switching )
	{
		m_switching = switching;
	}
	
	public bool IsChoosed()
	{
		return m_state == State.Choosed;
	}
	
	private SelectionState m_selectionState;
	/// <summary>
	/// Every assignment is also forwarded to the friend's SetSelectionState, so two linked items
	/// show the same selection state.
	/// </summary>
	private SelectionState SelectionState 
	{ 
		get
		{
			return m_selectionState;
		}
		set
		{
			m_selectionState = value;
			if (m_selectableFriend != null)
			{
				m_selectableFriend.SetSelectionState(m_selectionState);
			}
		}
	}
	private ISelectableItem m_selectableFriend = null;
	
	/// <summary>
	/// Reset by SetSelectionState and advanced by Tick; it drives the blinking color while the
	/// button is Selected.
	/// </summary>
	private float m_timeInCurSelectionState = 0f;
	
	[SerializeField]
	public bool m_choosable = true;
	public bool IsChoosable( )
	{
		return m_choosable;
	}
	
	[SerializeField]
	public TextAnchor     m_alignment = TextAnchor.MiddleCenter;
	
	public 	bool IsActive( )
	{
		return m_active;
	}
	public event Action<ISelectableItem> EventAvailableForSelectChanged;
	public void SetVisible( bool visible )
	{
		// The event fires only when visibility actually changes. An invisible button is
		// unavailable for selection and is skipped by input handling and Draw.
		if( m_visible != visible )
		{
			m_visible = visible;
			EventAvailableForSelectChanged.SafeInvoke(this);
		}
	}

	public void SetGroupOffset(Vector2 offset)
	{
		m_groupOffset = offset;
	}
	
	public void SetOffset( Vector2 offset )
	{
		m_offset = offset;
	}
	
	public void SetActive( bool active )
	{
		m_active = active;
	}
	
	
	public Vector3           GetPosition( )
	{
		// m_pivotPoint is computed in Draw, so before the first Draw this returns only the two
		// offsets.
		return m_pivotPoint+m_groupOffset+m_offset;
	}
	
	public Rect GetRect( )
	{
		// Pixel rect from the fractional position. For example, m_curPos (0.1, 0.2, 0.3) on a
		// 1000x800 screen, with scale 1 and m_sizeCoef 2, gives x 100, y 160, width 300 and height
		// 150.
		m_rect.Set( m_curPos.x*m_screenWidth, m_curPos.y*m_screenHeight,
		           m_curPos.z*m_screenWidth*m_curScale, m_curPos.z*m_screenWidth/m_texture.m_sizeCoef );
		
		m_rect.x += m_groupOffset.x+m_offset.x;
		m_rect.y += m_groupOffset.y+m_offset.y;
		return m_rect;
	}

	public void SetSelectionFriend( ISelectableItem friend)
	{
		m_selectableFriend = friend;
	}
	
	public void SetSelectionState(SelectionState state)
	{
		// Sets the state first, which also updates the friend, and then clears the selection timer
		// and any pending press.
		SelectionState = state;
		
		m_timeInCurSelectionState = 0f;
		
		m_pressed = false;
		
		switch(SelectionState)
		{
		case SelectionState.Idle:
			// Returning to Idle restores the chosen color if the button is chosen, and the font
			// color otherwise.
			if (m_state == State.Choosed)
			{
				m_curColor = m_choosedColor;
			}
			else
			{
				m_curColor = m_font.GetColor();
			}
			break;
		case SelectionState.Selected:

			break;
		case SelectionState.Activated:
			
			// Activation counts as a press, so the next Draw reports it the same way as a mouse or
			// touch click.
			m_pressed = true;
			break;
		}
		
		EventSelectionStateChanged.SafeInvoke(this, SelectionState);
	}
	
	public bool IsAvailableForSelect()
	{
		return m_visible;
	}

	public string GetName()
	{
		return m_name;
	}

	public void SetText( string text )
	{
		// Unlike Init, the text is stored as given without translation, and it also replaces
		// m_name. The style is then re-fitted to the text box.
		m_content.text = m_name = text;
		m_curTextWh.x = m_textWh.x*m_screenWidth;
		m_curTextWh.y = m_textWh.y*m_screenWidth;
		Rect rect = new Rect( 0, 0, m_textWh.x*m_screenWidth, m_textWh.y*m_screenWidth );
		m_font.SetFont( rect, m_content, ref m_style, m_maxLineHeight );
	}
	
	public Rect GetActiveRect( )
	{
		// Same geometry as GetRect, but only m_offset is added, not m_groupOffset.
		m_activeRect.Set( m_curPos.x*m_screenWidth, m_curPos.y*m_screenHeight,
		           m_curPos.z*m_screenWidth*m_curScale, m_curPos.z*m_screenWidth/m_texture.m_sizeCoef );
		
		m_activeRect.x += m_offset.x;
		m_activeRect.y += m_offset.y;
		return m_activeRect;
	}
	
	public Action<FrontendButton, SelectionState> EventSelectionStateChanged;
	public void Init( Atlas atlas )
	{
		// Screen size is read once here. Later resolution changes are not picked up until Init
		// runs again.
		m_screenWidth = Screen.width;
		m_screenHeight = Screen.height;
		
		m_font.Init();
		
		m_texture = atlas.GetEntry( m_textureName );

		// Only a non-empty name is translated; otherwise the content keeps its current text.
		if (m_name != string.Empty)
		{
			m_content.text = StringExt.Translate(m_name);
		}	
		
		m_curTextWh.x = m_textWh.x*m_screenWidth;
		m_curTextWh.y = m_textWh.y*m_screenWidth;
		
		Rect rect = new Rect( 0, 0, m_textWh.x*m_screenWidth, m_textWh.y*m_screenWidth );
		m_font.SetFont( rect, m_content, ref m_style, m_maxLineHeight );
	}
	
	public void OnStart( )
	{
		// Initial drift directions for the text: x starts increasing and y starts decreasing.
		m_xOffset = UnityEngine.Random.Range( 0.2f, 1.0f );
		m_yOffset = UnityEngine.Random.Range( -1.0f, -0.2f );
		m_curPos = m_bloodPos;
		m_curTextPos = m_textPos;
		// A normal entry starts fully off the left edge, at x = -width, and travels width + x. For
		// example, x 0.3 and z 0.2 start at -0.2 and travel 0.5. y is lowered by
		// sin(angle)*distance*2 so the per-step y change brings it exactly to m_bloodPos.y.
		if( !m_appearRevert )
		{
			m_horDistance = m_textHorDistance = m_bloodPos.z+m_bloodPos.x;
			
			m_curPos.x = -m_bloodPos.z;
			m_curPos.y = m_bloodPos.y-Mathf.Sin( m_angle*Mathf.Deg2Rad )*m_horDistance*2;
			
			m_curSlideSpeed = m_slideSpeed;
			m_curTextSlideSpeed = m_textSlideSpeed;
		}
		else
		{
			// A reversed entry starts at the right edge (x = 1), travels 1 - x and uses negative
			// speeds.
			m_horDistance = m_textHorDistance = 1-m_bloodPos.x;
			
			m_curPos.x = 1;
			m_curPos.y = m_bloodPos.y+Mathf.Sin( m_angle*Mathf.Deg2Rad )*m_horDistance*2;
			
			m_curSlideSpeed = -m_slideSpeed;
			m_curTextSlideSpeed = -m_textSlideSpeed;
			
		}
		// The text keeps the same offset from the image that m_textPos has from m_bloodPos.
		m_curTextPos.x = m_curPos.x+m_textPos.x-m_bloodPos.x;
		m_curTextPos.y = m_curPos.y+m_textPos.y-m_bloodPos.y;
		
		m_passedDistance = 0;
		m_textPassedDistance = 0;
		m_curScale = m_startScale;
		m_state = State.Starting;
		
		m_forward = true;
		m_textForward = true;
		m_textOscillating = false;
		m_oscillating = false;
		m_scalingUp = false;
		m_mooving = true;
		m_textMooving = true;
		m_curColor = m_font.GetColor();
		m_curChoosedScale = 1f;
		m_curTextChoosedScale = 1f;
		m_curTime = 0;
		
		m_active = true;
		
		m_oscCount = 1;
		m_textOscCount = 1;
	}
	
	public void OnChoose( )
	{
		// During the entry only a flag is set; the color and timer still change immediately.
		if( m_state == State.Starting )
		{
			m_prechoosed = true;
		}
		else
		{
			m_state = State.Choosed;	
		}
		
		m_curColor = m_choosedColor;
		m_curTime = 0;
	}
	
	public void OnUnchoose( )
	{
		// Only a chosen button can start unchoosing.
		if( m_state == State.Choosed)
		{
			m_state = State.Unchoosed;
			m_curColor = m_font.GetColor();
			m_curTime = 0;
		}
	}
	
	public void OnHide( )
	{
		// Speeds are zeroed so the hide slide accelerates from rest.
		m_state = State.Hiding;
		m_curSlideSpeed = 0;
		m_curTextSlideSpeed = 0;
		m_velocityForText = 0;
	}
	
	public void Tick( float delta )
	{
		Tick(delta, true);
	}
	
	public void Tick( float delta, bool isAllowClick)
	{
		// An inactive button skips its animation and input entirely.
		if( !m_active ) return;
		
		m_curTime += delta;
		
		m_timeInCurSelectionState += delta;
		
		switch( m_state )
		{
		case State.Starting:
			UpdateStarting( delta );
			break;
			
		case State.Hiding:
			UpdateHiding( delta );
			break;
			
		case State.Normal:
			UpdateNormal( delta );
			break;
			
		case State.Choosed:
			UpdateChoosed( delta );
			break;
			
		case State.Unchoosed:
			UpdateUnchoosed( delta );
			break;
		}
		
		// The state animation still advances when clicks are disallowed or the button is
		// invisible; only hit testing and color blinking are skipped.
		if (!isAllowClick || !m_visible)
		{
			return;
		}
		
		// The hit rect includes the group offset, so input matches the button's on-screen position
		// within its group.
		m_rect.Set( m_curPos.x*m_screenWidth, m_curPos.y*m_screenHeight,
		           m_curPos.z*m_screenWidth*m_curScale, m_curPos.z*m_screenWidth/m_texture.m_sizeCoef );
		
		m_rect.x += m_groupOffset.x + m_offset.x;
		m_rect.y += m_groupOffset.y + m_offset.y;
		
		if(SelectionState == SelectionState.Selected)
		{	
			float speed = Profile.Instance.GetCurrentSettings().GetSelectionBlinkingFrequency();
			// PingPong goes 0→speed→0, so t rises and falls between 0 and 1 with a period of twice
			// the blink setting.
			float t = (Mathf.PingPong(m_timeInCurSelectionState,speed))/(speed);
			m_curColor = Color.Lerp(Profile.Instance.GetCurrentSettings().GetSelectionColorFrom(),Profile.Instance.GetCurrentSettings().GetSelectionColorTo() , t );
		}
		
		switch (CursorController.Instance.LastInputType) 
		{
		// A gamepad has no pointer to hit-test; presses from it arrive through
		// SetSelectionState(Activated).
		case CursorController.InputType.Gamepad:
			break;
		case CursorController.InputType.MouseKeyboard:
			UpdateKeyboard();
			break;
		case CursorController.InputType.Touch:
			UpdateTouch();
			break;
		default:
			Assert.Throw("Unknown inputType " + CursorController.Instance.LastInputType);
			break;
		}
	}

	private void UpdateTouch()
	{
		foreach (var t in Input.touches )
		{
			// Touch y is flipped to GUI coordinates, which have their origin at the top-left.
			m_pos.Set( t.position.x, m_screenHeight - t.position.y );

			if( t.phase == TouchPhase.Began )
			{
				// Any new touch clears the down flag, and a press counts only if it starts inside
				// the rect after the entry animation.
				m_touchDown = false;
				if( m_rect.Contains(m_pos) && m_state != State.Starting )
				{
					m_fingerId = t.fingerId;
					m_touchDown = true;
					m_prevPressRect = m_rect;
				}
			}
			else if( t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled  )
			{
				// Only the finger that started the press can finish it, and it must lift inside
				// the rect that was captured at the start.
				if( m_fingerId == t.fingerId )
				{
					m_touchDown = false;
					m_fingerId = -1;
					if( m_prevPressRect.Contains( m_pos ) )
					{
						m_pressed = true;
					}
				}
			}
		}
	}
	
	private void UpdateKeyboard()
	{
		// A click needs a press and then a release of the left button, both inside the rect
		// captured at the press.
		if (Input.GetMouseButtonDown (0))
		{
			m_pos.Set( Input.mousePosition.x, m_screenHeight - Input.mousePosition.y );
			m_touchDown = false;
			if (m_rect.Contains (m_pos))
			{
				// Presses are ignored while the entry animation runs.
				m_touchDown = true && !(m_state == State.Starting);
				if (m_touchDown) {
					m_prevPressRect = m_rect;
				}
			}
		} 
		else if (m_touchDown && Input.GetMouseButtonUp (0))
		{
			m_touchDown = false;
			m_pos.Set (Input.mousePosition.x, m_screenHeight - Input.mousePosition.y);
			if (m_prevPressRect.Contains (m_pos))
			{
				m_pressed = true;
			}
		}
	}

	
	public void ResetClick()
	{
		// Drops any pending or in-progress press, and moves an activated selection back to
		// Selected.
		m_touchDown = false;
		
		m_fingerId = -1;
		
		m_pressed = false;
		
		if(SelectionState == SelectionState.Activated)
		{
			SelectionState = SelectionState.Selected;
		}
	}

	// result - if push button
	public bool Draw( bool isAllowClick = true )
	{
		// Must run inside a GUI pass. It consumes the press recorded by Tick or SetSelectionState
		// and returns true only if clicks were allowed and the button is neither chosen nor still
		// entering. GUI matrix changes are undone before returning.
		if( !m_active )
			return false;
		if( !m_visible )
			return false;

		
		bool result = false;
		m_rect.Set( m_curPos.x*m_screenWidth, m_curPos.y*m_screenHeight,
		           m_curPos.z*m_screenWidth*m_curScale, m_curPos.z*m_screenWidth/m_texture.m_sizeCoef );
		
		m_rect.x += m_offset.x;
		m_rect.y += m_offset.y;
		
		// The rect center serves as the pivot for rotation and scaling, and GetPosition returns
		// it.
		m_pivotPoint.Set(m_rect.x+m_rect.width/2, m_rect.y+m_rect.height/2);
		
		// A selected, unchosen button is enlarged by the profile's selection scale. The matrix
		// saved here is restored near the end.
		if (SelectionState == SelectionState.Selected && m_state != State.Choosed)
		{
			m_pushMatrix = GUI.matrix;
			GUIUtility.ScaleAroundPivot(Vector2.one * Profile.Instance.GetCurrentSettings().GetSelectionScale(),m_pivotPoint );
		}
		
		GUIUtility.RotateAroundPivot (m_angle, m_pivotPoint);
		m_scale.Set(m_curChoosedScale, m_curChoosedScale);
		GUIUtility.ScaleAroundPivot (m_scale, m_pivotPoint);
		
		// Consuming the press here makes each click report only once.
		if( m_pressed )
		{
			m_pressed = false;
			result = isAllowClick;
			if (SelectionState == SelectionState.Activated)
			{
				// After activation the selection returns to Selected when the click was not acted
				// on, or to Idle when it was.
				if (m_state == FrontendButton.State.Choosed || m_state == State.Starting || !isAllowClick)
				{
					this.SelectionState = global::SelectionState.Selected;
				}
				else
				{
					this.SelectionState = global::SelectionState.Idle;
				}
			}
		}
		
		GUI.DrawTextureWithTexCoords( m_rect, m_texture.m_atlas, m_texture.m_textCoords);
		
		// This scale stacks on the button scale, so the text ends up scaled by the product of the
		// two.
		m_scale.Set(m_curTextChoosedScale, m_curTextChoosedScale);
		GUIUtility.ScaleAroundPivot (m_scale, m_pivotPoint);
		
		m_style.normal.textColor = m_curColor;
		m_style.alignment = m_alignment;
		// The text box size is in pixels, while its position is a screen fraction plus drift. For
		// example, drift 0.5, margin 0.02 and width 1000 add 10 pixels.
		m_rect.Set( m_curTextPos.x*m_screenWidth, m_curTextPos.y*m_screenHeight, m_curTextWh.x, m_curTextWh.y );
		m_rect.x = m_rect.x + m_textPosition.x * m_textMargin.x * m_screenWidth;
		m_rect.y = m_rect.y + m_textPosition.y * m_textMargin.y * m_screenHeight;

		m_rect.x += m_offset.x;
		m_rect.y += m_offset.y;

		GUI.Label( m_rect, m_content, m_style );
		
		// Undoes the rotation, and then undoes both scales together, but only when the button
		// scale differs from 1. For example, 1.2 and 1.1 give an inverse of 1/1.32.
		GUIUtility.RotateAroundPivot (-m_angle, m_pivotPoint);
		if (m_curChoosedScale != 1f)
		{
			m_scale.Set(1.0f/(m_curTextChoosedScale*m_curChoosedScale), 1.0f/(m_curTextChoosedScale*m_curChoosedScale));
			GUIUtility.ScaleAroundPivot (m_scale, m_pivotPoint);
		}
		
		if (SelectionState == SelectionState.Selected && m_state != State.Choosed)
		{
			GUI.matrix = m_pushMatrix;
		}
		
		// Clicks are never reported while the button is chosen or entering, even when a press was
		// consumed above.
		if (m_state == State.Choosed || m_state == State.Starting)
		{
			result = false;
		}
		
		return result;
	}
	
	/// <summary>
	/// The image and the text animate on separate tracks with their own speeds and smoothing. The
	/// state becomes Normal only when all five flags are clear.
	/// </summary>
	private void UpdateStarting(float delta)
	{
		float reverse = 1.0f;
		if( m_appearRevert )
		{
			reverse = -1;
		}
		if( m_mooving )
		{
			// Speed eases toward the target speed, with m_oscillation as the smoothing time.
			m_curSlideSpeed = Mathf.SmoothDamp( m_curSlideSpeed, m_slideSpeed*reverse, ref m_velocityForBlood, m_oscillation, float.PositiveInfinity, delta );
			float coef = 1f;
			// The final step is shortened to land exactly on the distance. For example, distance
			// 0.5, already passed 0.45 and a step of 0.1 give coef 0.5, so the button moves 0.05.
			if( Mathf.Abs( m_passedDistance+m_curSlideSpeed*delta ) >= m_horDistance )
			{
				coef = (m_horDistance-Mathf.Abs(m_passedDistance))/Mathf.Abs(m_curSlideSpeed*delta);
				m_mooving = false;
				m_scalingUp = true;
				// A smoothing time of zero skips the swing, and the image stops where the slide
				// ended.
				if( m_oscillation != 0f )
				{
					m_oscillating = true;
				}
			}
			m_curPos.x += m_curSlideSpeed*delta*coef;
			m_passedDistance += m_curSlideSpeed*delta*coef;
			m_curPos.y += m_curSlideSpeed*delta*coef*Mathf.Sin(m_angle*Mathf.Deg2Rad)*2;
		}
		else if( m_scalingUp )
		{
			// Growth to full scale starts after the slide and can run at the same time as the
			// swing.
			m_curScale += m_scaleSpeed*delta;
			if( m_curScale >= 1f )
			{
				m_curScale = 1f;
				m_scalingUp = false;
			}
		}
		
		if( m_oscillating )
		{
			bool swapped = false;
			// Each swing heads back toward the rest point. Multiplying by reverse flips the
			// comparisons for right-to-left entries, and a swap is flagged when the image crosses
			// m_bloodPos.x.
			if( m_forward )
			{
				m_curSlideSpeed = Mathf.SmoothDamp( m_curSlideSpeed, (-m_slideSpeed*reverse/m_oscCount), ref m_velocityForBlood, m_oscillation, float.PositiveInfinity, delta );
				if( m_curPos.x*reverse < m_bloodPos.x*reverse )
				{
					swapped = true;
				}
			}
			else
			{
				m_curSlideSpeed = Mathf.SmoothDamp( m_curSlideSpeed, m_slideSpeed*reverse/m_oscCount, ref m_velocityForBlood, m_oscillation, float.PositiveInfinity, delta );
				if( m_curPos.x*reverse > m_bloodPos.x*reverse )
				{
					swapped = true;
				}
			}
			m_curPos.x += m_curSlideSpeed*delta;
			m_passedDistance += m_curSlideSpeed*delta;
			m_curPos.y += m_curSlideSpeed*delta*Mathf.Sin(m_angle*Mathf.Deg2Rad)*2;
			if( swapped )
			{
				m_oscCount++;
				m_forward = !m_forward;
				// The swing stops at a crossing once the speed drops below 1 unit per second, and
				// the image snaps to its rest point.
				if( Mathf.Abs(m_curSlideSpeed) < 1 )
				{
					m_curPos = m_bloodPos;
					m_oscillating = false;
				}
			}
		}
		
		//TEXT
		if( m_textMooving )
		{
			m_curTextSlideSpeed = Mathf.SmoothDamp( m_curTextSlideSpeed, m_textSlideSpeed*reverse, ref m_velocityForText, m_textOscillation, float.PositiveInfinity, delta );
			float coef = 1;
			if( Mathf.Abs( m_textPassedDistance+m_curTextSlideSpeed*delta ) >= m_textHorDistance )
			{
				coef = (m_textHorDistance-Mathf.Abs(m_textPassedDistance))/Mathf.Abs(m_curTextSlideSpeed*delta);
				m_textMooving = false;
				if( m_textOscillation != 0f )
				{
					m_textOscillating = true;
				}
			}
			m_curTextPos.x += m_curTextSlideSpeed*delta*coef;
			m_textPassedDistance += m_curTextSlideSpeed*delta*coef;
			m_curTextPos.y += m_curTextSlideSpeed*delta*coef*Mathf.Sin(m_angle*Mathf.Deg2Rad)*2;
		}
		
		if( m_textOscillating )
		{
			bool swapped = false;
			if( m_textForward )
			{
				m_curTextSlideSpeed = Mathf.SmoothDamp( m_curTextSlideSpeed, (-m_textSlideSpeed*reverse/m_textOscCount), ref m_velocityForText, m_textOscillation, float.PositiveInfinity, delta );
				if( m_curTextPos.x*reverse < m_textPos.x*reverse )
				{
					swapped = true;
				}
			}
			else
			{
				m_curTextSlideSpeed = Mathf.SmoothDamp( m_curTextSlideSpeed, m_textSlideSpeed*reverse/m_textOscCount, ref m_velocityForText, m_textOscillation, float.PositiveInfinity, delta );
				if( m_curTextPos.x*reverse > m_textPos.x*reverse )
				{
					swapped = true;
				}
			}
			m_curTextPos.x += m_curTextSlideSpeed*delta;
			m_textPassedDistance += m_curTextSlideSpeed*delta;
			m_curTextPos.y += m_curTextSlideSpeed*delta*Mathf.Sin(m_angle*Mathf.Deg2Rad)*2;
			if( swapped )
			{
				m_textOscCount++;
				m_textForward = !m_textForward;
				// Unlike the image, the text stops after its second crossing, whatever its speed.
				if( m_textOscCount > 2 )
				{
					m_curTextPos = m_textPos;
					m_textOscillating = false;
				}
			}
		}
		
		
		// Entry is done only when sliding, swinging and growing have all finished for both image
		// and text; a deferred choose is then applied.
		if( !m_mooving
		   && !m_oscillating
		   && !m_scalingUp
		   && !m_textMooving
		   && !m_textOscillating  )
		{
			m_state = State.Normal;
			if( m_prechoosed )
			{
				m_prechoosed = false;
				OnChoose();
			}
		}
		
	}
	
	
	
	private void  UpdateNormal(float delta)
	{
		// Text drift moves at m_textDefuse per second, scaled by the offsets. The direction is
		// re-drawn after passing 0 or 1, so the value can overshoot by one frame's step.
		m_textPosition.x += m_xOffset*m_textDefuse*delta;
		m_textPosition.y += m_yOffset*m_textDefuse*delta;
		
		if( m_textPosition.x <= 0 )
		{
			m_xOffset = UnityEngine.Random.Range( 0.1f, 1.0f );
		}
		else
		if( m_textPosition.x >= 1 )
		{
			m_xOffset = UnityEngine.Random.Range( -1.0f, 0.1f );
		}
		if( m_textPosition.y <= 0 )
		{
			m_yOffset = UnityEngine.Random.Range( 0.1f, 1.0f );
		}
		else
		if( m_textPosition.y >= 1 )
		{
			m_yOffset = UnityEngine.Random.Range( -1.0f, 0.1f );
		}
	}
	
	private void UpdateHiding(float delta)
	{
		// Hiding is paused while the message board is active.
		if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
			return;
		float reverse = 1;
		if( m_hideRevert )
		{
			reverse = -1;
		}
		
		// The image and the text both ease with m_hideSmooth. Each moves along the same slope as
		// the entry.
		m_curSlideSpeed = Mathf.SmoothDamp( m_curSlideSpeed, m_hideSlideSpeed*reverse, ref m_velocityForBlood, m_hideSmooth, float.PositiveInfinity, delta );
		m_curPos.x += m_curSlideSpeed*delta;
		m_curPos.y += m_curSlideSpeed*delta*Mathf.Sin(m_angle*Mathf.Deg2Rad)*2;
		
		m_curTextSlideSpeed = Mathf.SmoothDamp( m_curTextSlideSpeed, m_textHideSlideSpeed*reverse, ref m_velocityForText, m_hideSmooth, float.PositiveInfinity, delta );
		m_curTextPos.x += m_curTextSlideSpeed*delta;
		m_curTextPos.y += m_curTextSlideSpeed*delta*Mathf.Sin(m_angle*Mathf.Deg2Rad)*2;
	}
	
	private void UpdateChoosed( float delta )
	{
		UpdateNormal( delta );
		// With a zero scale time there is no growth, which also avoids dividing by zero.
		if( m_choosedScaleTime == 0 )
		{
			return;
		}
		if( m_curTime < m_choosedScaleTime )
		{
			// The button grows linearly to 1 + m_choosedScale over m_choosedScaleTime. The text
			// factor uses m_textChoosedScale as its growth amount.
			m_curChoosedScale = 1+m_curTime/m_choosedScaleTime*m_choosedScale;
			m_curTextChoosedScale = 1+m_curTime/m_choosedScaleTime*m_textChoosedScale;
		}
		else if( m_recovering && m_curTime >= m_choosedDeltaTime + m_choosedDeltaTime )
		{
			OnStart( );
		}
	}
	
	private void UpdateUnchoosed( float delta )
	{
		UpdateNormal( delta );
		// With a zero scale time the state returns to Normal, and the else branch below resets
		// both scales.
		if( m_choosedScaleTime == 0 )
		{
			m_state = State.Normal;
		}
		if( m_curTime < m_choosedScaleTime )
		{
			// Mirrors the growth: the scale goes from 1 + scale back down to 1 over
			// m_choosedScaleTime.
			m_curChoosedScale = 1+(1-m_curTime/m_choosedScaleTime)*m_choosedScale;
			m_curTextChoosedScale = 1+(1-m_curTime/m_choosedScaleTime)*m_textChoosedScale;
		}
		else
		{
			m_curChoosedScale = 1f;
			m_curTextChoosedScale = 1f;
			m_state = State.Normal;
		}
	}
	
	public bool IsPressed()
	{
		// True between a recorded press and the Draw call that consumes it.
		return m_pressed;
	}
}
