/*
 * Shows a list of textures as a three-slot carousel, horizontal or vertical, inside an area given
 * as fractions of the screen. A pixel offset, m_curSlidePos, decides what is centered: m_curItem
 * is the index of the item in the first slot, so item m_curItem + 1 sits in the middle, and
 * GetCurItem returns that index. Tick turns mouse drags, flicks, taps on a side slot and joystick
 * steps into a target offset on a grid of one slot size, then eases toward it with SmoothDamp.
 * Draw paints both neighbours dimmed and the middle item scaled and brightened by how close it is
 * to its snapped place, with optional overlay textures for equipment sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class FrontendScrollList : IInputableGamepadItem
{
	#region Fields
	
	[SerializeField]
	private Rect					m_position;
	
	[SerializeField]
	private float					m_curItemSize;
	
	[SerializeField]
	private float					m_scaleDistance;
	
	[SerializeField]
	private float					m_distanceBetweenSlides;
	
	[SerializeField]
	private float					m_slideSpeed;
	
	[SerializeField]
	private float					m_smooth;

	[SerializeField]
	private bool					m_horizontal = true;
	
	private List<Texture2D>			m_items;

	private List<Texture2D>			m_secondItems = new List<Texture2D>();

	private Vector2					m_prevMousePos;

	private Vector2					m_prevMousePosForSliding;

	private float					m_curSlidePos;
	
	private float					m_prevSlidePos;
	
	private float					m_velocity;
	
	private float					m_nextSlidePos;

	private Rect					m_rect = new Rect();

	private Vector2					m_pos = new Vector2();

	private Rect					m_frame = new Rect();

	private Vector2					m_pivotPoint = new Vector2();

	private Vector2					m_secondPivot = new Vector2();
	
	private int						m_curItem = -1;
	
	private bool					m_isSliding;

	private bool					m_isDown;

	[SerializeField]
	private float					m_minOpacity = 0.2f;

	[SerializeField]
	private JoystickSliderScroll	m_joystickSlider = new JoystickSliderScroll();

	private bool					m_isStable = true;

	private bool m_isHide = false;

	private float m_curAlpha = 1f;

	private Rect					m_secondRect = new Rect();


	private EquipmentTable.SetSettings	m_asSet;
	
	private EquipmentTable.SetSettings	m_wsSet;

	private ShopItem.Group		m_prev = ShopItem.Group.Unknown;

	private ShopItem.Group		m_cur = ShopItem.Group.Unknown;
	
	private ShopItem.Group		m_next = ShopItem.Group.Unknown;

	#endregion
	#region Methods
	
	public void Init( List<Texture2D> items, List<Texture2D> secondItems, 
	                  EquipmentTable.SetSettings wset, EquipmentTable.SetSettings aset)
	{
		Init( items);

		m_secondItems = secondItems;
		m_asSet = aset;
		m_wsSet = wset;
	}
	
	public void Init( List<Texture2D> items)
	{
		m_items = items;

		// The overlay list gets one null per item so that it can be indexed the same way as
		// m_items.
		m_secondItems.Clear();
		for( int i = 0; i < m_items.Count; ++i)
			m_secondItems.Add( null);
			
		m_curItem = -1;

		// An offset of minus one slot puts item 0 in the middle slot.
		if ( m_horizontal)
			m_curSlidePos = m_nextSlidePos = m_prevSlidePos = -m_position.width / 3f * Screen.width;
		else
			m_curSlidePos = m_nextSlidePos = m_prevSlidePos = -m_position.height / 3f * Screen.height;

		string
			axisName = "UIRightStickAxisY";
		if ( m_horizontal)
			axisName = "UIRightStickAxisX";
		SetAxisName( new KeyValuePair<string, int>( axisName, -1), new KeyValuePair<string, int>( axisName, 1));
	}

	public void SetAxisName( KeyValuePair< string, int> leftNameSign, KeyValuePair< string, int> rightNameSign)
	{
		m_joystickSlider.SetAxisName( leftNameSign, rightNameSign);
	}

	public void StartReaction( JoystickInputController controller)
	{
		m_joystickSlider.StartReaction( controller);

		// Each StartReaction adds the handler again, so calls must be paired with StopReaction, or
		// each stick move is applied more than once.
		m_joystickSlider.EventSlideMove += OnJoystickSlideMove;
	}

	public void StopReaction( JoystickInputController controller)
	{
		m_joystickSlider.EventSlideMove -= OnJoystickSlideMove;

		m_joystickSlider.StopReaction( controller);
	}

	private void OnJoystickSlideMove( int side)
	{
		if ( side == 0)
			return;

		float
			sizeElement = ClacSizeElement();
		
		float
			nextSlidePos = m_nextSlidePos + side * sizeElement;

		// Steps one slot from the current target and snaps to the grid. With size 200 and a target
		// of 150, side 1 gives 350, which rounds to slot 2, so the target becomes 400. Range
		// limits are applied in Tick once the offset passes an end.
		int
			nextItem = Mathf.RoundToInt( nextSlidePos / sizeElement);

		m_nextSlidePos = nextItem * sizeElement;

	}

	public bool IsSliding()
	{
		return m_isSliding;
	}

	public bool IsStable()
	{
		return m_isStable;
	}
	
	public int GetCurItem()
	{
		return m_curItem + 1;
	}

	/// <summary>
	/// The slot size in pixels is a third of the area's width or height; width 0.9 on a 1200 px
	/// screen gives 360.
	/// </summary>
	private float ClacSizeElement()
	{
		float
			sizeElement;

		if ( m_horizontal)
			sizeElement = m_position.width / 3f * Screen.width;
		else
			sizeElement = m_position.height / 3f * Screen.height;

		return sizeElement;
	}
	
	public void Tick( float delta)
	{
		// While hidden, the list fades and ignores new mouse presses, but a drag that has already
		// started keeps running.
		if(m_isHide)
				m_curAlpha -= Time.deltaTime;

		else
			UpdateMousePosition();

		m_joystickSlider.TickSlide( delta);

		float
			sizeElement;

		sizeElement = ClacSizeElement();
		
		if ( m_isDown)
		{
			float
				delta1 = 0f;
			
			float
				delta2 = 0f;
			
			// delta1 is measured from the press point and moves the strip, while delta2 is
			// measured from the previous frame and sets the flick. Vertical input is converted to
			// GUI coordinates, with the origin at the top.
			if ( m_horizontal)
			{
				delta1 = m_prevMousePos.x - Input.mousePosition.x;
				delta2 = m_prevMousePosForSliding.x - Input.mousePosition.x;
			}
			else
			{
				delta1 = m_prevMousePos.y - Screen.height + Input.mousePosition.y;
				delta2 = m_prevMousePosForSliding.y - Screen.height + Input.mousePosition.y;
			}

			// Any movement at all turns the press into a drag, so a tap only counts if the pointer
			// does not move.
			if ( delta1 != 0)
				m_isSliding = true;
			
			if ( m_isSliding)
			{
				m_curSlidePos = m_prevSlidePos + delta1;
				m_nextSlidePos = m_curSlidePos;
				
				// Offsets run from minus one slot, with item 0 centered, to Count - 2 slots, with
				// the last item centered.
				if ( m_curSlidePos < -sizeElement)
				{
					m_curSlidePos = -sizeElement;
					
					m_nextSlidePos = m_curSlidePos;
				}
				else
				if ( m_curSlidePos > (m_items.Count - 2) * sizeElement)
				{
					m_curSlidePos = (m_items.Count - 2) * sizeElement;
					
					m_nextSlidePos = m_curSlidePos;
				}
			}
			
			if ( Input.GetMouseButtonUp( 0))
			{
				// The last frame's movement times m_slideSpeed is added before snapping. Example:
				// size 200, offset 230, delta2 15 and speed 4 give 290, which rounds to slot 1, so
				// the target is 200.
				float
					nextSlidePos = m_curSlidePos + delta2 * m_slideSpeed;
				
				int
					nextItem = Mathf.RoundToInt( nextSlidePos / sizeElement);
				
				m_nextSlidePos = nextItem * sizeElement;
				
				m_isDown = false;
				
				// A release without a drag is a tap: a tap in the first slot steps to the previous
				// item, and a tap in the third slot (the frame moved by two slots) steps to the
				// next.
				if ( !m_isSliding)
				{
					m_pos.Set( Input.mousePosition.x, Screen.height - Input.mousePosition.y);
					
					if ( m_horizontal)
					{
						m_frame.Set( m_position.x * Screen.width, m_position.y * Screen.height, sizeElement, m_position.height * Screen.height);
						
						if ( m_frame.Contains( m_pos))
						{
							m_nextSlidePos = (m_curItem - 1) * sizeElement; 
						}
						
						m_frame.x += sizeElement * 2f;
						
						if ( m_frame.Contains( m_pos))
						{
							m_nextSlidePos = (m_curItem + 1) * sizeElement;
						}
						
						if ( m_curSlidePos < -sizeElement)
						{
							m_curSlidePos = -sizeElement;
							
							m_nextSlidePos = m_curSlidePos;
						}
						else
						if ( m_curSlidePos > (m_items.Count - 2) * sizeElement)
						{
							m_curSlidePos = (m_items.Count - 2) * sizeElement;
							
							m_nextSlidePos = m_curSlidePos;
						}
					}
					else
					{
						m_frame.Set( m_position.x * Screen.width, m_position.y * Screen.height, 
						            m_position.width * Screen.width, sizeElement);
						
						if ( m_frame.Contains( m_pos))
						{
							m_nextSlidePos = (m_curItem - 1) * sizeElement;                       
						}
						
						m_frame.y += sizeElement * 2f;
						
						if ( m_frame.Contains( m_pos))
						{
							m_nextSlidePos = (m_curItem + 1) * sizeElement;
						}
					}
				}
				
				m_isSliding = false;
			}
		}
		else
		if ( m_nextSlidePos != m_curSlidePos || !Helper.IsNearZero( m_velocity))
		{
			m_curSlidePos = Mathf.SmoothDamp( m_curSlidePos, m_nextSlidePos, ref m_velocity, m_smooth, 
			                                  Mathf.Infinity, delta);
			
			if ( m_curSlidePos < -sizeElement)
			{
				m_curSlidePos = -sizeElement;
				
				m_nextSlidePos = m_curSlidePos;
			}
			else
			if ( m_curSlidePos > (m_items.Count - 2) * sizeElement)
			{
				m_curSlidePos = (m_items.Count - 2) * sizeElement;
				
				m_nextSlidePos = m_curSlidePos;
			}
		}
		
		// The index is derived from the offset each frame and clamped to the range -1 to Count -
		// 2, so m_curItem + 1 names an item.
		m_curItem = Mathf.RoundToInt( m_curSlidePos / sizeElement);
		
		if ( m_curItem < -1)
			m_curItem = -1;
		
		if ( m_curItem > m_items.Count - 2)
			m_curItem = m_items.Count - 2;
		
		m_prevMousePosForSliding.Set( Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		
		// The list counts as stable when it is within 0.01 px of the target and not being dragged.
		m_isStable = (Mathf.Abs( m_curSlidePos - m_nextSlidePos) <= 0.01f) && !m_isSliding;
	}


	public void Draw( ShopItem.Group prev, ShopItem.Group cur, ShopItem.Group next, bool needDarknes = false)
	{
		m_prev = prev;
		m_cur = cur;
		m_next = next;

		Draw( needDarknes);
	}

	public void Draw( bool needDarknes = false)
	{
		if ( m_items.Count == 0)
			return;
		
		float itemAlpha = GUI.color.a;

		if (m_isHide)
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, m_curAlpha);

		float
			sizeElement = ClacSizeElement();
		
		if ( m_horizontal)
		{
			// The clipping frame is inset by m_distanceBetweenSlides at both ends, so the
			// neighbours are cut off at the edges.
			m_frame.Set( (m_position.x + m_distanceBetweenSlides) * Screen.width, m_position.y * Screen.height, 
			            (m_position.width - m_distanceBetweenSlides * 2f) * Screen.width, m_position.height * Screen.height);
		}
		else
		{
			m_frame.Set( m_position.x * Screen.width, (m_position.y + m_distanceBetweenSlides) * Screen.height, 
			            m_position.width * Screen.width, (m_position.height - m_distanceBetweenSlides * 2f) * Screen.height);
		}
		
		GUI.BeginGroup( m_frame);
		
		Color
			color = GUI.color, 
			prevColor = color;
		
		float
			alpha = color.a;

		Matrix4x4
			prevMatrix;

		if ( m_horizontal)
		{
			m_rect.Set( -m_curSlidePos - m_distanceBetweenSlides * Screen.width, 0, sizeElement, m_frame.height);
		}
		else
		{
			m_rect.Set( 0, -m_curSlidePos - m_distanceBetweenSlides * Screen.height, m_frame.width, sizeElement);
		}
		
		// Only the neighbours m_curItem and m_curItem + 2 are drawn here, at m_minOpacity. Each is
		// pushed outward by the gap and moved back afterwards, so the rect still advances exactly
		// one slot per item. The middle item is drawn after EndGroup, so its scaling is not
		// clipped.
		for ( int i = 0; i < m_items.Count; ++i)
		{
			prevMatrix = GUI.matrix;

			color.a = m_minOpacity * alpha;
			GUI.color = color;
			
			if ( i == m_curItem)
			{
				if ( m_horizontal)
				{
					m_rect.x -= m_distanceBetweenSlides * Screen.width;
				}
				else
				{
					m_rect.y -= m_distanceBetweenSlides * Screen.height;
				}
				
				GUI.DrawTexture( m_rect, m_items[i]);

				if ( m_secondItems[i] != null)
				{
					DrawSecondTexture( i, m_prev);

					// Only DrawSecondTexture rotates the matrix, so the matrix is restored only
					// when an overlay was drawn.
					GUI.matrix = prevMatrix;
				}
			}
			else
			if ( i == m_curItem + 2)
			{
				if ( m_horizontal)
				{
					m_rect.x += m_distanceBetweenSlides * Screen.width;
				}
				else
				{
					m_rect.y += m_distanceBetweenSlides * Screen.height;
				}
				
				GUI.DrawTexture( m_rect, m_items[i]);

				if ( m_secondItems[i] != null)
				{
					DrawSecondTexture( i, m_next);

					GUI.matrix = prevMatrix;
				}
			}
		
		if ( i == m_curItem)
		{
			if ( m_horizontal)
			{
				m_rect.x += m_distanceBetweenSlides * Screen.width;
			}
			else
			{
				m_rect.y += m_distanceBetweenSlides * Screen.height;
			}
		}
		else
		if ( i == m_curItem + 2)
		{
			if ( m_horizontal)
			{
				m_rect.x -= m_distanceBetweenSlides * Screen.width;
			}
			else
			{
				m_rect.y -= m_distanceBetweenSlides * Screen.height;
			}
		}
			
		if ( m_horizontal)
		{
			m_rect.x += sizeElement;
		}
		else
		{
			m_rect.y += sizeElement;
		}
	}
	
	GUI.EndGroup();
	
	float
		distance = m_scaleDistance * Screen.width;

	// distance2 is how far the offset is from the middle item's snapped position. At rest it is 0,
	// and the item sits exactly in the middle slot.
	float
		distance2 = m_curSlidePos - m_curItem * sizeElement;

	if ( m_horizontal)
	{
		m_rect.x = m_position.x * Screen.width - m_curSlidePos + (m_curItem + 1) * sizeElement;
		
		m_rect.x += m_distanceBetweenSlides * Screen.width * distance2 / distance;
		
		m_rect.y = m_frame.y;
	}
	else
	{
		m_rect.x = m_frame.x;

		m_rect.y = m_position.y * Screen.height - m_curSlidePos + (m_curItem + 1) * sizeElement;
		
		m_rect.y += m_distanceBetweenSlides * Screen.height * distance2 / distance;
	}
	
	distance2 = Mathf.Abs( distance2);
	
	m_pivotPoint.Set( m_rect.x + m_rect.width / 2f, m_rect.y + m_rect.height / 2f);
	
	float
		scale = 1f, 
		targetAlpha = m_minOpacity;
	
	Matrix4x4
		prevMatrix2 = GUI.matrix;
	
	// Scale and opacity grow as the item nears its snapped place. Example: distance 100 and
	// distance2 25 give scale2 0.75, so m_curItemSize 0.2 gives scale 1.15, and m_minOpacity 0.2
	// gives alpha 0.8.
	if ( distance2 < distance)
	{
		float
			scale2 = 1f - distance2 / distance;
		
		scale += m_curItemSize * scale2;
		
		targetAlpha = m_minOpacity + (1f - m_minOpacity) * scale2;
		
		Vector2
			pivotPoint = new Vector2( scale, scale);
		
		GUIUtility.ScaleAroundPivot( pivotPoint, m_pivotPoint);
	}
	
	color.a = targetAlpha * alpha;
	GUI.color = color;
	
	Color
		optimaColor = GUI.color, 
		darkOptimaColor = optimaColor;
	
	// needDarknes draws the middle item at a third of its color, and optimaColor restores the
	// color afterwards.
	if ( needDarknes)					
	{
	darkOptimaColor.r /= 3;
	darkOptimaColor.g /= 3;
	darkOptimaColor.b /= 3;
	GUI.color = darkOptimaColor;
	}

	GUI.DrawTexture( m_rect, m_items[m_curItem + 1]);

	if ( m_secondItems[m_curItem + 1] != null)
	{
		DrawSecondTexture( m_curItem + 1, m_cur);

		GUI.matrix = prevMatrix2;
	}
	
	GUI.color = optimaColor;
	
	if ( distance2 < distance)
	{
		GUI.matrix = prevMatrix2;
	}
	
	color.a = alpha;
	GUI.color = color;
	if (m_isHide)
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, itemAlpha);

}

	/// <summary>
	/// The overlay rect is placed inside m_rect using the set's fractional offsets and size, then
	/// the matrix is rotated about the overlay's center; callers must restore GUI.matrix.
	/// </summary>
	private void DrawSecondTexture( int i, ShopItem.Group group)
	{
		float
			angle = 0f;

		if ( group == ShopItem.Group.ArmorSet)
		{
			angle = m_asSet.m_angle;

			m_secondRect.Set( m_rect.x + m_rect.width * m_asSet.m_x, m_rect.y + m_rect.height * m_asSet.m_y, 
			                 	m_rect.width * m_asSet.m_wight, m_rect.height * m_asSet.m_height);
		}
		if ( group == ShopItem.Group.WeaponSet)
		{
			angle = m_wsSet.m_angle;

			m_secondRect.Set( m_rect.x + m_rect.width * m_wsSet.m_x, m_rect.y + m_rect.height * m_wsSet.m_y, 
			                 m_rect.width * m_wsSet.m_wight, m_rect.height * m_wsSet.m_height);
		}

		m_secondPivot.Set( m_secondRect.x + m_secondRect.width / 2f, m_secondRect.y + m_secondRect.height / 2f);

		GUIUtility.RotateAroundPivot( angle, m_secondPivot);

		GUI.DrawTexture( m_secondRect, m_secondItems[i]);
	}

	private void UpdateMousePosition()
	{
		// WaitingManager or MessageBoardManager is active
		if ( WaitingManager.Instance.IsActive() || MessageBoardManager.Instance.IsActive())
		{
			return;
		}

		// A press starts a drag only when it lands inside the full area, and the press point and
		// current offset become the baseline for delta1.
		m_pos.Set( Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		
		m_frame.Set( m_position.x * Screen.width, m_position.y * Screen.height, 
		            m_position.width * Screen.width, m_position.height * Screen.height);
		
		if ( !m_frame.Contains( m_pos))
			return;
	
	if ( Input.GetMouseButtonDown( 0))
	{
		m_prevMousePos = m_pos;
		
		m_prevSlidePos = m_curSlidePos;
		
		m_isDown = true;
	}
	}

	/// <summary>
	/// The textures are released and the list emptied, after which Draw does nothing; the overlay
	/// textures are left as they are.
	/// </summary>
	public void UnloadItems()
	{
		foreach( Texture2D texture in m_items)
		{
			ResourcesProvider.UnloadAsset( texture);
		}

		m_items.Clear();
	}

	public void OnHide()
	{
		m_isHide = true;
	}


	public void OnShow ()
	{
		m_curAlpha = 1f;
		m_isHide = false;
	}
	#endregion
}
