/*
 * Draws the m_hand texture through OnGUI at a screen rectangle taken from the transform's local
 * position and scale, which act as screen fractions. The texture is tinted with m_color and can
 * spin continuously. Drawing is skipped while a PauseManager exists and reports a pause. An
 * optional gizmo icon marks the object in the editor.
 */
using UnityEngine;

public class GUITextureToOnGUI : MonoBehaviour 
{
	[SerializeField]	private int			m_factor = 1;
	[SerializeField]	private bool		m_useParentLocalCoord;
	[SerializeField]	private bool		m_needRotate;
	[SerializeField]	private float		m_rotateSpeed = 50f;
	[SerializeField]	private bool		m_gizmoEnable;
	[SerializeField]	private Texture2D	m_hand;
	[SerializeField]	private int			m_depth;
	[SerializeField]	private Color		m_color;

	private Color		m_saveColor;
	private Vector2		m_pivot;
	private Matrix4x4	m_matrix;
	
	private Rect		m_rect = new Rect();
	private string		iconName = "hand.tga";
	
	// Update is called once per frame
	void Update () 
	{
		if (SingletonManual<PauseManager>.TryInstance != null)
		{
			if (SingletonManual<PauseManager>.Instance.IsPause())
				return;	
		}
	}
	
	void OnGUI()
	{
		if (SingletonManual<PauseManager>.TryInstance != null)
		{
			if (SingletonManual<PauseManager>.Instance.IsPause())
			{
				return;
			}
		}
		if (!m_useParentLocalCoord)
		{	
			// x and y are mirrored (1 - position) and centred by half the scale. At 1000 px width,
			// x 0.5, factor 1 and scale.x 0.1 give 500 - 50 = 450. Width and height both use
			// scale.y times screen height, so the square fits the screen height.
			m_rect.Set(
					(1f - transform.localPosition.x)/m_factor*Screen.width - transform.localScale.x*Screen.width/2f , 
					(1f - transform.localPosition.y)/m_factor*Screen.height - transform.localScale.y*Screen.height/2f,
					transform.localScale.y*Screen.height, 
					transform.localScale.y*Screen.height );
		}
		else
		{
			// The child offset is added to the parent's mirrored position, centring uses the
			// parent's scale, and size uses the child's own scale.y.
			m_rect.Set(
					(transform.localPosition.x + (1f - transform.parent.transform.localPosition.x))/m_factor*Screen.width - transform.parent.transform.localScale.x*Screen.width/2f , 
					(transform.localPosition.y + (1f - transform.parent.transform.localPosition.y))/m_factor*Screen.height - transform.parent.transform.localScale.y*Screen.height/2f,
					transform.localScale.y*Screen.height, 
					transform.localScale.y*Screen.height );
		}
		
		GUI.depth = m_depth;
		// GUI.color is restored after drawing so other OnGUI code keeps its tint.
		m_saveColor = GUI.color;
		GUI.color = m_color;
		
		if (m_needRotate)
		{
			m_pivot.Set( m_rect.x + m_rect.width/2.0f, m_rect.y + m_rect.height/2.0f );
	    	// The matrix is saved before rotating and restored right after drawing. The angle is
	    	// real time times m_rotateSpeed degrees, so it keeps turning when the time scale is
	    	// zero.
	    	m_matrix = GUI.matrix;
	    	GUIUtility.RotateAroundPivot ( Time.realtimeSinceStartup*m_rotateSpeed, m_pivot );
	    	GUI.DrawTexture( m_rect, m_hand);
	    	GUI.matrix = m_matrix;
		}
		else
		{
	    	GUI.DrawTexture( m_rect, m_hand);
		}
    	GUI.color = m_saveColor;
	}

	void OnDrawGizmos()
	{
		if(!m_gizmoEnable) return;
		
		Gizmos.DrawIcon(transform.position, iconName);
    }
}
