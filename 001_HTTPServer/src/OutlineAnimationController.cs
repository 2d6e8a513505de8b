/*
 * Animates outline colour and width on a list of renderers through per-renderer
 * MaterialPropertyBlocks. Keys come from a start animation and a periodic animation, and the
 * periodic one repeats after a pause. Restart caches each renderer's base values and must run
 * before playback. The play and reset methods then swap m_tickAction, which Tick runs each frame.
 * A one-shot play ends by switching to m_nextAction. OnDestroy deregisters from OutlineManager
 * when the registered flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class OutlineAnimationController : MonoBehaviour
{
	[System.Serializable]
	public class OutlineObjects
	{
		public GameObject	m_meshObject;
		/// <summary>
		/// Base colour and width that Restart reads from the shared material; animations blend away
		/// from them and back again.
		/// </summary>
		[System.NonSerialized]
		public Color		m_color;
		[System.NonSerialized]
		public float		m_width;
		[System.NonSerialized]
		public Renderer 	m_ren;
		[System.NonSerialized]
		public MaterialPropertyBlock m_prop;
	}
	public List<OutlineObjects> m_outlineObjects;

	[SerializeField]
	OutlineAnimationOptions		m_animationStart;
	[SerializeField]
	OutlineAnimationOptions		m_animationPeriodic;
	[SerializeField]
	float						m_timeBetweenAnimPeriodic;

	/// <summary>
	/// The per-frame behaviour that Tick runs, and the behaviour TickCurrentAnimOnce switches to
	/// when a one-shot animation ends.
	/// </summary>
	System.Action 				m_tickAction;
	System.Action				m_nextAction;

	bool						m_playing = false;
	bool						m_firstPlayIteration = true;
	bool						m_animFinished = true;

	
	/// <summary>
	/// Time into the current key while playing, or time since the last finish while waiting for the
	/// periodic restart.
	/// </summary>
	float						m_timePassed;
	int							m_animKey;
	int							m_animLength;
	bool						m_registered;


	public OutlineAnimationController()
	{
		m_tickAction = new System.Action( TickEmpty );
		m_nextAction = new System.Action( TickEmpty );
	}

	[Conditional( "DEBUG_OUTLINE_ANIMATION_CONTROLLER" )]
	public void Log(string msg)
	{
	}


	public bool IsRegistered()
	{
		return m_registered;
	}

	void OnDestroy()
	{
		if( IsRegistered() )
		{
			SingletonManual<OutlineManager>.Instance.Deregister( this );
		}
	}

	public void Init()
	{
		m_registered = true;
	}
	public void DeInit()
	{
		m_registered = false;
	}



	/// <summary>
	/// Conditional means calls to these methods are dropped unless MP_CLIENT is defined where they
	/// are called.
	/// </summary>
	[Conditional( "MP_CLIENT" )]
	public void Tick()
	{
		if( m_outlineObjects.Count == 0 )
		{
			enabled = false;
			return;
		}
		
		m_tickAction();
	}

	void TickEmpty()
	{
		
	}

	/// <summary>
	/// Plays the current animation, then waits out the pause and restarts the periodic one. After
	/// ResetAnimation(true) this gives the start animation once, then the periodic one repeatedly.
	/// </summary>
	void TickPeriodic()
	{
		if( !m_animFinished )
		{
			PlayCurrentAnim();
		}
		else if( m_playing )
			{
				CheckPeriodicAndRestartAnim();
		}
	}
	void TickCurrentAnimOnce()
	{
		if( !m_animFinished )
		{
			PlayCurrentAnim();
		}
		else
		{
			m_tickAction = m_nextAction; 
			m_nextAction = new System.Action( TickEmpty );
		}
	}
	

	[Conditional( "MP_CLIENT" )]
	private	void PlayCurrentAnim()
	{
		m_timePassed += Time.deltaTime;
		OutlineAnimationOptions currAnimation = (m_firstPlayIteration)? m_animationStart : m_animationPeriodic;
		OutlineAnimationOptions.AnimationKey currKey = currAnimation.m_keys[ m_animKey ];

		// Consumes whole keys and carries leftover time; for example, with 0.5 s keys and 0.7 s
		// passed, the loop moves to key 1 with 0.2 s left, so t = 0.4.
		while( m_animKey < m_animLength && m_timePassed > currKey.m_time )
		{
			m_timePassed -= currKey.m_time;
			m_animKey ++;
			currKey = (m_animKey < m_animLength)? currAnimation.m_keys[ m_animKey ] : null ;
		}

		// The first key blends from the base outline to its own values, middle keys blend from the
		// previous key, and the last key blends from the previous key back to the base. Widths
		// multiply the base width.
		bool start = m_animKey == 0;
		bool end = (m_animKey+1) >= m_animLength;
		float t = ( m_animKey < m_animLength )? m_timePassed / currKey.m_time : 0;

		for( int i=0; i<m_outlineObjects.Count; i++ )
		{
			OutlineObjects objoutline = m_outlineObjects[i];

			// Past the final key the overrides are cleared, the renderer shows its material again,
			// and the timer resets for the periodic pause.
			if( m_animKey >= m_animLength )
			{
				objoutline.m_ren.SetPropertyBlock( null );
				objoutline.m_prop.Clear(  );
				m_animFinished		= true;
				m_timePassed		= 0;
			}
			else
			{
				OutlineAnimationOptions.AnimationKey prevKey = start? 			null : currAnimation.m_keys[ m_animKey-1 ];
				Color key1 = start? 	objoutline.m_color : prevKey.m_color;
				Color key2 = end? 		objoutline.m_color : currKey.m_color;

				float key1Width = start? 1 : prevKey.m_widthMultiplyer;
				float key2Width = end? 1 : currKey.m_widthMultiplyer ;

				objoutline.m_prop.AddColor( "_OutlineColor", Color.Lerp( key1, key2, t ) );
				objoutline.m_prop.AddFloat( "_Outline", Mathf.Lerp( key1Width, key2Width, t ) * objoutline.m_width );
				objoutline.m_ren.SetPropertyBlock( objoutline.m_prop );
			}
		}
	}

	[Conditional( "MP_CLIENT" )]
	private	void CheckPeriodicAndRestartAnim()
	{
		m_timePassed += Time.deltaTime;

		// Restarts the periodic animation once m_timeBetweenAnimPeriodic has passed since the last
		// finish.
		if( m_timePassed >= m_timeBetweenAnimPeriodic )
		{
			m_firstPlayIteration = false;
			StartOutlineAnimation( m_animationPeriodic );
		}
	}

	[Conditional( "MP_CLIENT" )]
	private void StartOutlineAnimation( OutlineAnimationOptions animation )
	{
		m_timePassed			= 0;
		m_animKey				= 0;
		// A null or keyless animation counts as already finished, so nothing is played.
		m_animLength			= ( animation != null )? animation.m_keys.Length : 0;
		m_animFinished			= ( m_animLength == 0 );
	}

	



	[Conditional( "MP_CLIENT" )]
	public void ResetAnimation( bool startPlay )
	{
		// Stopping clears every override and sets both delegates to do nothing; starting plays the
		// start animation first and then goes periodic.
		m_playing				= startPlay;

		if( !m_playing )
		{
			for( int i=0; i<m_outlineObjects.Count; i++ )
			{
				OutlineObjects objoutline = m_outlineObjects[i];
				objoutline.m_ren.SetPropertyBlock( null );
				objoutline.m_prop.Clear(  );
			}

			m_tickAction = new System.Action( TickEmpty );
			m_nextAction = new System.Action( TickEmpty );

			return;
		}

		m_tickAction			= new System.Action( TickPeriodic );
		m_firstPlayIteration 	= true;
		StartOutlineAnimation( m_animationStart );
	}

	[Conditional( "MP_CLIENT" )]
	public void PlayStartAnimationOnce()
	{
		// Delegate equality compares method and target, so this check sees whether periodic play
		// is active or queued, and keeps it queued after the one-shot.
		if( m_tickAction == new System.Action( TickPeriodic ) ||
			m_nextAction == new System.Action( TickPeriodic ) )
		{
			m_nextAction = new System.Action( TickPeriodic );
		}
		else
		{
			m_nextAction = new System.Action( TickEmpty );
		}

		m_tickAction			= new System.Action( TickCurrentAnimOnce );
		m_playing 				= true;
		m_firstPlayIteration 	= true;
		StartOutlineAnimation( m_animationStart );
	}
	[Conditional( "MP_CLIENT" )]
	public void PlayPeriodicAnimationOnce()
	{
		if( m_tickAction == new System.Action( TickPeriodic ) ||
			m_nextAction == new System.Action( TickPeriodic ) )
		{
			m_nextAction = new System.Action( TickPeriodic );
		}
		else
		{
			m_nextAction = new System.Action( TickEmpty );
		}

		m_tickAction			= new System.Action( TickCurrentAnimOnce );
		m_playing 				= true;
		m_firstPlayIteration 	= false;
		StartOutlineAnimation( m_animationPeriodic );
	}

	[Conditional( "MP_CLIENT" )]
	public void Restart()
	{
		for( int i=0; i<m_outlineObjects.Count; i++ )
		{
			OutlineObjects objoutline		= m_outlineObjects[i];
			Renderer ren					= objoutline.m_meshObject.gameObject.renderer;
			if(ren != null)
			{
				// Entries without a renderer or without both outline properties are removed, and i
				// is stepped back so the next entry is not skipped.
				if( !ren.sharedMaterial.HasProperty("_OutlineColor") ||
						 !ren.sharedMaterial.HasProperty("_Outline"))
				{
						m_outlineObjects.RemoveAt(i);
						i--;
						continue;
				}


				objoutline.m_ren 			= ren;
				objoutline.m_color			= ren.sharedMaterial.GetColor( "_OutlineColor" );
				objoutline.m_width			= ren.sharedMaterial.GetFloat( "_Outline" );

				objoutline.m_prop = new MaterialPropertyBlock();

			}
			else
			{
				m_outlineObjects.RemoveAt(i);
				i--;
			}
		}
	}

    
}
