/*
 * Treats a list of FrontendCombobox items as one radio group and as a single entry for the
 * selection system. Draw polls each item for a click and keeps one item on. SetActive and
 * ResetActiveItems set the on/off states directly, and SetPressedNext moves a pressed flag to the
 * item after the one that is on, wrapping at the end. Selection states given to the group reach
 * only the items that are on. Init and SetFrame rebuild the group's bounding rect, which GetRect
 * and GetPosition return.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class FrontendRadioButton : ISelectableItem
{
#region Fields
    
    [SerializeField]
    private List<FrontendCombobox>  m_items = new List<FrontendCombobox>();
    
    private bool					m_drawTexture = true;
    
    private Rect					m_rect = new Rect();

    private SelectionState			m_selectionState = SelectionState.Idle;

	private Color					m_color;

	private Matrix4x4				m_pushMatrix;

#endregion
#region Events

	public event Action<ISelectableItem>	EventAvailableForSelectChanged;

#endregion
#region Methods

    public void Init( Atlas atlas)
    {
        foreach( FrontendCombobox item in m_items)
            item.Init( atlas);

        CalcRect();
    }

    /// <summary>
    /// Width and height first hold the largest right and bottom edges and become sizes after the
    /// loop. Example: (10,0,20,10) and (40,5,20,10) give x 10, y 0, right 60 and bottom 15, so
    /// width 50 and height 15. With no items, the rect stays as it was.
    /// </summary>
    private void CalcRect()
    {
        if ( m_items.Count == 0)
            return;

        m_rect = m_items[0].GetRect();
        foreach ( var item in m_items)
        {
            Rect rect = item.GetRect();
            m_rect.x		= Mathf.Min( m_rect.x, rect.x);
            m_rect.y		= Mathf.Min( m_rect.y, rect.y);
            m_rect.width	= Mathf.Max( m_rect.width, rect.x + rect.width);
            m_rect.height	= Mathf.Max( m_rect.height, rect.y + rect.height);
        }
        m_rect.width -= m_rect.x;
        m_rect.height -= m_rect.y;
    }

	public Vector3 GetPosition()
	{
		return m_rect.center;
	}

    public Rect GetRect()
    {
        return m_rect;
    }

	//ISelectableItem
	public void SetSelectionState( SelectionState state)
	{
		m_selectionState = state;

		switch ( state)
		{
			// Only items that are on receive the change, and items that are off keep their own
			// state.
			case SelectionState.Idle:
				for ( int i = 0; i < m_items.Count; ++i)
				{
					if ( m_items[i].GetState())
						m_items[i].SetSelectionState( SelectionState.Idle);
				}
				break;

			// Activation is not passed down to the items: the group stays Selected, and the
			// pressed flag moves to the next item.
			case SelectionState.Activated:
				if ( state == SelectionState.Activated)
				{
					m_selectionState = SelectionState.Selected;
					SetPressedNext();
				}
				break;

			case SelectionState.Selected:
				for ( int i = 0; i < m_items.Count; ++i)
				{
					if ( m_items[i].GetState())
						m_items[i].SetSelectionState( m_selectionState);
				}
				break;
		}
	}

    /// <summary>
    /// An empty group is never available.
    /// </summary>
    public bool IsAvailableForSelect()
    {
        foreach ( FrontendCombobox item in m_items)
            if ( item.IsAvailableForSelect())
                return true;
        
        return false;
    }

    public List< FrontendCombobox>  GetItems()
    {
        return m_items;
    }

    public void ResetActiveItems()
    {
		m_items.ForEach( delegate( FrontendCombobox c) { c.SetState( false);});
    }

    /// <summary>
    /// Only item i is turned on, and an index outside the list turns every item off.
    /// </summary>
    public void SetActive( int i)
    {
        for ( int j = 0; j < m_items.Count; ++j)
            m_items[j].SetState( i == j);
    }

	/// <summary>
	/// Each item is pressed when the item before it is on, and item 0 is pressed when the last item
	/// is on. Example: with three items and item 1 on, only item 2 is pressed; with item 2 on, only
	/// item 0 is pressed. The on/off states themselves are left unchanged.
	/// </summary>
	public void SetPressedNext()
	{
		bool 
			before = false;
		int count = m_items.Count;		
		for ( int j = 0; j < count; ++j)
		{
			bool 
				state = m_items[j].GetState();

			m_items[j].SetPressed( before);

			before = state;
		}

		if ( before)
			m_items[0].SetPressed( true);
	}

    public void SetFrame( Vector2 frame)
    {
        for ( int i = 0; i < m_items.Count; ++i)
        {
            m_items[i].SetFrame( frame);
        }
        CalcRect();
    }

    public void Tick()
    {
        for ( int i = 0; i < m_items.Count; ++i)
            m_items[i].Tick();
    }

    /// <summary>
    /// Returns the index of the item clicked while it was off, which the click turns on and every
    /// other item off; a click on an item that is already on keeps it on and returns -1.
    /// </summary>
    public int Draw()
    {
        int ret = -1;
        for ( int i = 0; i < m_items.Count; ++i)      
        {
            if ( m_items[i].DrawWithText())
            {
                // Items that were on go back to Idle before all are cleared, so the highlight
                // follows the newly chosen item. This return ends the loop, so later items are not
                // drawn this frame.
                if ( m_items[i].GetState())
                {
                    for ( int j = 0; j < m_items.Count; ++j)   
                    {
                        if ( m_items[j].GetState())
                        {
                            m_items[j].SetSelectionState( SelectionState.Idle);
                        }
                        
                        m_items[j].SetState( false);
                    }

                    m_items[i].SetState( true);
					m_items[i].SetSelectionState( m_selectionState);
                    return i;
                }
                else
                {
                    m_items[i].SetState( true);
					m_items[i].SetSelectionState( m_selectionState);
                }
            }
            else
            {
                // Items that are on always show their texture, while items that are off follow the
                // flag set by SetDrawTexture.
                if ( m_items[i].GetState() && !m_items[i].GetDrawTexture())
                {
                    m_items[i].SetDrawTexture( true);
                }
                else
                if ( !m_items[i].GetState() && m_items[i].GetDrawTexture())
                {
                    m_items[i].SetDrawTexture( m_drawTexture);
                }
            }
        }

        return ret;
    }

    public void SetDrawTexture( bool draw)
    {
        m_drawTexture = draw;
    }

    /// <summary>
    /// Each string goes to the item at the same index. A list longer than the items throws, and a
    /// shorter one leaves the remaining texts unchanged.
    /// </summary>
    public void SetText( List< string> text)
    {
        for ( int i = 0; i < text.Count; ++i)
        {
            m_items[i].SetText( text[i], true);
        }
    }

    public void SetVisibleAllElements( bool isVisible)
    {
        foreach ( FrontendCombobox item in m_items)
            item.SetVisible( isVisible);

        EventAvailableForSelectChanged.SafeInvoke( this);
    }

    /// <summary>
    /// Vector3 and Rect are structs, so each position and label rect is copied, shifted by
    /// ApplyShift, and written back through the setters.
    /// </summary>
    public void Shift( float shiftX, float shiftY)
    {
        foreach ( FrontendCombobox item in m_items)
        {
            Vector3 pos = item.GetNormalPos();
            pos = ApplyShift( pos, shiftX, shiftY);
            item.SetNormalPosCoord( pos);

            pos = item.GetActivePos();
            pos = ApplyShift( pos, shiftX, shiftY);
            item.SetActivePosCoord( pos);

            Rect labelRect = item.GetNormalLabelRect();
            labelRect = ApplyShift( labelRect, shiftX, shiftY);
            item.SetNormalLabelRect( labelRect);

            labelRect = item.GetActiveLabelRect();
            labelRect = ApplyShift( labelRect, shiftX, shiftY);
            item.SetActiveLabelRect( labelRect);
        }
    }

    private Vector3 ApplyShift( Vector3 v, float shiftX, float shiftY)
    {
        v.x += shiftX;
        v.y += shiftY;
        return v;
    }

    private Rect ApplyShift( Rect r, float shiftX, float shiftY)
    {
        r.x += shiftX;
        r.y += shiftY;
        return r;
    }
#endregion
}
