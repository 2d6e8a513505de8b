/*
 * Draws the survival HUD block: the current opponent's health bar, a wave number and an icon for
 * the arming type of the coming wave. Init stacks the textures in order: the wave rect goes under
 * the wave circle, each weapon icon sits on top of the wave rect, and the label is placed relative
 * to the circle. In survival mode it then subscribes to the session's start and wave-ended events,
 * which update the number and icon; DeInit unsubscribes. Tick copies the opponent's health into
 * the base bar fields each frame and redoes the layout when handedness changes. Draw shows the bar
 * and frame only while an opponent exists, and the wave widgets whenever the game is not paused.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SurvivalEnemyHealthBar : HealthBar
{
	/// <summary>
	/// Pairs an arming type with the icon shown while a wave of that type is current;
	/// UpdateWaveInfo picks the first entry whose ArmingType matches.
	/// </summary>
	[System.Serializable]
	public class Level
	{
		public CharacterHuman.ArmingType ArmingType
		{
			get { return m_armingType; }
			set { m_armingType = value;}
		}
		
		public HUDTexture WeaponTexture
		{
			get { return m_weaponTexture; }
		}

		[SerializeField]
		private CharacterHuman.ArmingType m_armingType;
	
		[SerializeField]
		private HUDTexture m_weaponTexture;
	}

	/// <summary>
	/// Holds the wave number label and its offset inside the wave circle, given as fractions of the
	/// circle's width and height.
	/// </summary>
	[System.Serializable]
	public class WaveLableSetup
	{
		public HUDLabel WaveLabel
		{
			get { return m_waveLabel; }
			set { m_waveLabel = value; }
		}

		/// <summary>
		/// Moves the label's top-left corner to the circle origin plus the fractional offset and
		/// keeps the label's size; e.g. a circle at (100,50) of 80x80 with 0.5 and 0.25 puts the
		/// label at (140,70). Call it again whenever the circle moves.
		/// </summary>
		public void SetRelativePosition(Rect circleRect)
		{
			Rect labelRect = m_waveLabel.GetRect();
			labelRect.x = circleRect.width * m_percentX + circleRect.x;
			labelRect.y = circleRect.height * m_percentY + circleRect.y;

			m_waveLabel.SetRect(labelRect);
		}
		
		[SerializeField]
		private HUDLabel m_waveLabel;
		
		[SerializeField]
		private float m_percentX;

		[SerializeField]
		private float m_percentY;
	}

	[SerializeField]
	private List<Level> m_levelsList;

	[SerializeField]
	private HUDTexture m_waveCircleTexture;
	
	[SerializeField]
	private HUDTexture m_waveRectTexture;
	
	[SerializeField]
	private HUDTexture m_frame;

	[SerializeField]
	private WaveLableSetup m_WaveLabelSetup;
	
	/// <summary>
	/// When set, Draw also draws every level's icon at once, on top of the current one.
	/// </summary>
	[SerializeField]
	private bool m_isConfiguration;

	/// <summary>
	/// Stays null until the first start or wave-ended event, and Draw skips the icon while it is
	/// null.
	/// </summary>
	private Level m_currentLevel;
	
	private GUIStyle m_style = new GUIStyle();
	
	private bool m_isDisplayedLevelInfo = true;
	
	public bool IsDisplayLevelInformation
	{
		set { m_isDisplayedLevelInfo = value; }
		get { return m_isDisplayedLevelInfo; }
	}
	
	public override void Init(Atlas atlas)
	{
		m_frame.Init(atlas);
		
		m_style.alignment = TextAnchor.UpperCenter;
		
		m_waveCircleTexture.Init(atlas);
		m_waveRectTexture.Init(atlas);

		// The wave rect's top is aligned to the circle's bottom edge, so the two textures stack
		// vertically.
		Rect waveRect = m_waveRectTexture.GetRect();
		Rect circleRect = m_waveCircleTexture.GetRect();
		waveRect.y = circleRect.y + circleRect.height;
		m_waveRectTexture.SetRect(waveRect);
		
		foreach (Level level in m_levelsList)
		{
			level.WeaponTexture.Init(atlas);

			// Each icon's bottom edge is placed on the wave rect's top, so this loop must run
			// after the wave rect has been moved.
			Rect rect = level.WeaponTexture.GetRect();
			rect.y = waveRect.y - rect.height;

			level.WeaponTexture.SetRect(rect);
		}

		m_WaveLabelSetup.WaveLabel.Init();
		m_WaveLabelSetup.WaveLabel.CalcFixedFont("8");

		m_WaveLabelSetup.SetRelativePosition(circleRect);

		if( TimeShiftManager.Instance.GetGameMode().IsSurvival() )
		{
			TimeShiftManager.Instance.GetSessionSurvival().EventStartGame += OnStartGame;
			TimeShiftManager.Instance.GetSessionSurvival().EventWaveEnded += OnWaveEnded;
		}

		// Records the left-handed setting before base.Init, so Tick only calls SetHandeness again
		// when the setting changes later.
		if( Profile.Instance.GetCurrentSettings ().IsLeftHanded() )
		{
			m_leftHanded = true;
		}
		
		base.Init(atlas);
	}
	
	public override void DeInit()
	{
		base.DeInit ();

		if( TimeShiftManager.Instance.GetGameMode().IsSurvival() )
		{
			TimeShiftManager.Instance.GetSessionSurvival().EventStartGame -= OnStartGame;
			TimeShiftManager.Instance.GetSessionSurvival().EventWaveEnded -= OnWaveEnded;
		}
	}

	public override void Tick(float delta)
	{
		base.Tick(delta);

		Character player = CharacterManager.Instance.GetPlayer();

		// Both the opponent and its character must exist; otherwise the bar and frame are hidden.
		// A max health of zero makes m_maxInvert float infinity rather than throwing.
		if( player.GetOpponent() != null && player.GetOpponent().GetCharacter() != null )
		{
			Character enemy = player.GetOpponent().GetCharacter();
			
			m_cur = enemy.GetHealth().GetCurrentHealth();
			m_max = enemy.GetHealth().GetMaxHealth();
			m_maxInvert = 1.0f/m_max;

			m_active = true;
		}
		else
		{
			m_active = false;
		}

		// The layout is rebuilt only when the setting flips, not on every frame.
		if( m_leftHanded != Profile.Instance.GetCurrentSettings().IsLeftHanded() )
		{
			m_leftHanded = !m_leftHanded;
			SetHandeness();
		}
	}

	public override void Draw()
	{
		if( PauseManager.Instance.IsPause() )
		{
			return;
		}
		
		if (m_active)
		{
			// GUI.BeginGroup clips drawing to m_barGroupRect and offsets coordinates into it, so
			// m_barRect is relative to the group.
			GUI.BeginGroup(m_barGroupRect);
			m_barTexture.Draw(m_barRect);
			GUI.EndGroup();
			
			m_frame.Draw();
		}
		
		m_waveCircleTexture.Draw ();
		m_waveRectTexture.Draw ();
		m_WaveLabelSetup.WaveLabel.Draw();
		if( m_currentLevel != null && m_isDisplayedLevelInfo )
		{
			m_currentLevel.WeaponTexture.Draw();
		}
		
		if( m_isConfiguration )
		{
			foreach (Level level in m_levelsList)
			{
				level.WeaponTexture.Draw();
			}
		}
	}

	/// <summary>
	/// The start of the game counts as wave 1.
	/// </summary>
	private void OnStartGame( CharacterHuman.ArmingType armnigType, StartWavesAction curWave)
	{
		UpdateWaveInfo(1, armnigType);
	}
	
	/// <summary>
	/// Shows the number of the coming wave, e.g. after wave 3 ends it shows 4 with the next wave's
	/// arming type.
	/// </summary>
	private void OnWaveEnded( int finishedWaveNumber, CharacterHuman.ArmingType nextWaveType, StartWavesAction curWave)
	{
		UpdateWaveInfo(finishedWaveNumber + 1, nextWaveType);
	}
	
	/// <summary>
	/// The label is updated before the type lookup. A type with no matching level hides the icon if
	/// it is ArmingType.Number and asserts for any other type.
	/// </summary>
	private void UpdateWaveInfo( int numberWave, CharacterHuman.ArmingType armnigType )
	{
		m_WaveLabelSetup.WaveLabel.SetText( numberWave.ToString(), true );

		foreach( Level level in m_levelsList )
		{
			if( level.ArmingType == armnigType)
			{
				m_isDisplayedLevelInfo = true;
				m_currentLevel = level;
				return;
			}
		}

		if(armnigType == CharacterHuman.ArmingType.Number)
		{
			m_isDisplayedLevelInfo = false;
		}
		else
		{
			Assert.Throw("Unknown arming type " + armnigType);
		}
	}

	/// <summary>
	/// GetPos holds screen fractions with x, y and width in z. Left-handed mode mirrors
	/// horizontally. On a 1000px screen, a frame at x 0.1 with z 0.3 gets x 900 and width -300,
	/// which maps its span 100..400 onto 600..900. The circle is only moved, to x 1000*(1-x-z), and
	/// keeps its width. The wave rect and icons are placed after the circle, and the label last,
	/// because each depends on the rect before it.
	/// </summary>
	protected override void SetHandeness()
	{
		base.SetHandeness();

		if( m_leftHanded )
		{
			Vector3 pos = m_frame.GetPos ();
			float newXPos = Screen.width * (1-(pos.x + pos.z)+ pos.z);
			
			m_frame.SetPos(new Vector2(newXPos, pos.y* Screen.height));
			m_frame.SetWidth(-pos.z* Screen.width);

			Vector3 circlePos = m_waveCircleTexture.GetPos ();
			float newXPosCircle = Screen.width * (1-(circlePos.x + circlePos.z));
			
			m_waveCircleTexture.SetPos(new Vector2(newXPosCircle, circlePos.y* Screen.height));
			
			m_waveRectTexture.SetPos(new Vector2(newXPosCircle, circlePos.y * Screen.height + m_waveCircleTexture.GetRect().height));
			
			
			foreach( Level level in m_levelsList)
			{
				HUDTexture hudTexture = level.WeaponTexture;
				Vector3 texturePos = hudTexture.GetPos ();
				
				float newLevelXPos = Screen.width*(1-(texturePos.x + texturePos.z) + texturePos.z);
				float newLevelYPos = m_waveRectTexture.GetRect().y - hudTexture.GetRect().height;
				
				hudTexture.SetPos(new Vector2(newLevelXPos, newLevelYPos));
				hudTexture.SetWidth(-texturePos.z * Screen.width);
			}

			m_WaveLabelSetup.SetRelativePosition(m_waveCircleTexture.GetRect());
		}
		else
		{
			// Right-handed mode converts the fractions straight to pixels with positive widths,
			// and also resets the circle's width, which the mirrored branch leaves as it is.
			Vector3 pos = m_frame.GetPos ();
			
			m_frame.SetPos(new Vector2(pos.x* Screen.width, pos.y* Screen.height));
			m_frame.SetWidth(pos.z* Screen.width);
			
			Vector3 circlePos = m_waveCircleTexture.GetPos ();
			m_waveCircleTexture.SetPos(new Vector2(circlePos.x* Screen.width, circlePos.y* Screen.height));
			m_waveCircleTexture.SetWidth(circlePos.z* Screen.width);
			
			m_waveRectTexture.SetPos(new Vector2(circlePos.x* Screen.width, circlePos.y * Screen.height + m_waveCircleTexture.GetRect().height));
			
			foreach( Level level in m_levelsList)
			{
				HUDTexture hudTexture = level.WeaponTexture;
				Vector3 texturePos = hudTexture.GetPos ();
				
				hudTexture.SetPos(new Vector2(texturePos.x* Screen.width, m_waveRectTexture.GetRect().y - hudTexture.GetRect().height));
				hudTexture.SetWidth(texturePos.z* Screen.width);
			}
			
			m_WaveLabelSetup.SetRelativePosition(m_waveCircleTexture.GetRect());
		}
	}
}
