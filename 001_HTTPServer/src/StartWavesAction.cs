/*
 * Runs enemy waves on the respawn points of one spawn group. Survival plays waves
 * m_startWaveNumber to m_endWaveNumber, spawning each wave's total while capping rivals on the
 * arena, and starts the next wave only when all are spawned and dead. Glory and free modes respawn
 * after every death, periodically raise the wave number, and end after m_gloryTime. Init must
 * precede StartAction; spawning then proceeds through scheduled callbacks and the spawn and death
 * events of points and characters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartWavesAction : ScenrioAction
{
    private enum ArenaType {
		Survival,
		Glory,
		Free
	}

	/// <summary>
	/// Safe to call again: a repeated call first unsubscribes the earlier game-begin handler, so
	/// OnGameBegin stays subscribed once.
	/// </summary>
	public override void Init()
	{
		if ( m_inited )
		{
			DeInit();
		}

		base.Init();
		
		foreach( RespawnPoint point in m_respawnsGroup.RespawnPoints )
		{
			point.MultiPoint.InitActions();
		}

		// Every wave in the range starts as Number, then three different random waves get Sword,
		// Spear and Mace. Keys are zero-based, so waves 1 to 10 give keys 0 to 9; the range must
		// hold at least three waves.
		if( IsSurvival )
		{
			m_wavesSpecializations.Clear();
			List<int> indexes = new List<int>();
			for ( int i = m_startWaveNumber-1 ; i < m_endWaveNumber; i++ ) {
				indexes.Add( i );
				m_wavesSpecializations.Add( i, CharacterHuman.ArmingType.Number );
			}
			int index = UnityEngine.Random.Range( 0, indexes.Count );
			m_wavesSpecializations[ indexes[index] ] = CharacterHuman.ArmingType.Sword;
			indexes.RemoveAt( index );

			index = UnityEngine.Random.Range( 0, indexes.Count );
			m_wavesSpecializations[ indexes[index] ] = CharacterHuman.ArmingType.Spear;
			indexes.RemoveAt( index );

			index = UnityEngine.Random.Range( 0, indexes.Count );
			m_wavesSpecializations[ indexes[index] ] = CharacterHuman.ArmingType.Mace;
			indexes.Clear();
		}

		SingletonGameObject<GameManager>.Instance.EventGameBegin += OnGameBegin;

		m_inited = true;
		
		m_totalSpawnedCount = 0;
		// Set before the preload loop, because TrySetParamsForMultiPoint randomizes from the wave
		// at m_currentWaveNumber - 1.
		m_currentWaveNumber = m_startWaveNumber;
		if ( IsSurvival )
		{
			m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].WaveSpecialization = m_wavesSpecializations[m_currentWaveNumber-1];
		}

		// Preloads the smallest of the on-arena cap, the wave total and the points available on
		// init: caps 4 and 6 with 3 such points preload 3.
		int maxActiveWaveRivals = m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].MaxRivalsOnArena;
		maxActiveWaveRivals = Math.Min(maxActiveWaveRivals, m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].TotalRivalsCount);
		maxActiveWaveRivals = Math.Min(maxActiveWaveRivals, m_respawnsGroup.RespawnPoints.FindAll(i => i.MultiPoint.IsAvalibleOnInit).Count);

		var compType = IsSurvival ? BehaviourType.Survival : BehaviourType.Glory;
		for (var i = 0; i < maxActiveWaveRivals; i++)
		{
			var point = TrySetParamsForMultiPoint(compType, true);
			if ( point == null )
				break;
			point.MultiPoint.LoadCharacterAssetsOnly(point.name, point.gameObject.transform.position, point.gameObject.transform.rotation);
		}
	}

    /// <summary>
    /// Reports the start wave's specialization in survival, or Number in the other modes.
    /// </summary>
    public void OnGameBegin(GameOptions options)
    {
        if ( IsSurvival )
        {
            EventStartGame.SafeInvoke( m_wavesSpecializations[m_startWaveNumber - 1], this );
        }
        else
        {
            EventStartGame.SafeInvoke( CharacterHuman.ArmingType.Number, this ); 
        }
    }

	public void DeInit()
	{
        m_inited = false;

        SingletonGameObject<GameManager>.Instance.EventGameBegin -= OnGameBegin;
	}

    public override void Update()
    {
		if ( m_finished )
		{
			return;
		}

        if (m_nextTimeForRespawn > 0 )
        {
            m_nextTimeForRespawn -= Time.deltaTime;
        }

		foreach( RespawnPoint point in m_respawnsGroup.RespawnPoints )
		{
			point.MultiPoint.TickActions();
		}
    }

	/// <summary>
	/// Glory modes schedule strengthening and the end after m_gloryTime. The wave number is set one
	/// below the start because StartNextWave increments it first.
	/// </summary>
	public override void StartAction()
	{
		base.StartAction();

		if ( IsGlory )
		{
			if ( m_usedWavesAsset.GetWaves()[m_startWaveNumber - 1].TimeToRivalsStrengthening > 0.0f )
			{
				SingletonGameObject<SceneHelper>.Instance.ScheduleAction( RivalsStrengthening, m_usedWavesAsset.GetWaves()[m_startWaveNumber - 1].TimeToRivalsStrengthening, SceneHelper.ActionType.Wave );
			}

			SingletonGameObject<SceneHelper>.Instance.ScheduleAction( EndWaves, m_gloryTime, SceneHelper.ActionType.Wave );
		}

		m_finished = false;
		m_waveCharactersCount = 0;

		m_currentWaveNumber = m_startWaveNumber-1;
		StartNextWave();
	}
	/// <summary>
	/// Ends the action and cancels the scene helper's not-repeated actions of type Wave.
	/// </summary>
	private void EndWaves()
	{
		m_finished = true;
		SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedActionsByType( SceneHelper.ActionType.Wave );
	}

	/// <summary>
	/// Requests min(MaxRivalsOnArena, TotalRivalsCount) respawns at once: caps 3 and 8 start 3, and
	/// later rivals follow deaths.
	/// </summary>
	private void StartNextWave()
	{
		m_totalSpawnedCount = 0;

		++m_currentWaveNumber;
		if ( IsSurvival )
		{
			m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].WaveSpecialization = m_wavesSpecializations[m_currentWaveNumber-1];
		}

		for ( int i = 0; i < m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].MaxRivalsOnArena && i < m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].TotalRivalsCount; ++i)
		{
			MakeWaveRespawn();
		}

        if (IsSurvival)
        {
            EventNextWave.SafeInvoke(m_wavesSpecializations[m_currentWaveNumber - 1], this);
        }
        else
        {
            EventNextWave.SafeInvoke(CharacterHuman.ArmingType.Number, this);
        }
	}
	
    /// <summary>
    /// Raises the wave number up to m_endWaveNumber, so later spawns randomize from that wave's
    /// entry; the interval always comes from the start wave, and the repeat is scheduled as Simple
    /// rather than Wave.
    /// </summary>
    private void RivalsStrengthening()
    {
        if ( m_currentWaveNumber < m_endWaveNumber )
        {
            m_currentWaveNumber++;
        }
		if (m_usedWavesAsset.GetWaves()[m_startWaveNumber - 1].TimeToRivalsStrengthening > 0.0f)
		{
			SingletonGameObject<SceneHelper>.Instance.ScheduleAction(RivalsStrengthening, m_usedWavesAsset.GetWaves()[m_startWaveNumber - 1].TimeToRivalsStrengthening, SceneHelper.ActionType.Simple);
		}
        EventRivalsStrengthening.SafeInvoke(this);
    }

    /// <summary>
    /// Prefers a point whose assets Init already preloaded; friendly requests always configure a
    /// fresh point. Returns null when none can be configured.
    /// </summary>
    public RespawnPoint TryGetRespawnPoint(BehaviourType subType)
    {
        RespawnPoint result = null;

        result = m_respawnsGroup.
			RespawnPoints.Find(i => i.MultiPoint.IsCharacterAssetsLoaded);

        if (result == null || subType == BehaviourType.Friendly)
        {
			result = TrySetParamsForMultiPoint(subType);
        }

        if ( result == null)
        {
            return null;
        }

        return result;
    }

	/// <summary>
	/// Merges the allowed spawn types of available points (only those available on init when onInit
	/// is set) so the wave randomizes within them; null when no point exists or randomization
	/// fails.
	/// </summary>
	private RespawnPoint TrySetParamsForMultiPoint(BehaviourType subType, bool onInit = false)
	{
		var avalablePoints = m_respawnsGroup.RespawnPoints.FindAll(i => i.MultiPoint.IsAvalible() && !(onInit && !i.MultiPoint.IsAvalibleOnInit));
		if (avalablePoints == null || avalablePoints.Count == 0)
		{
			return null;
		}

		MultiRespawn.SpawnTypes allowedSpawnTypes = MultiRespawn.SpawnTypes.None;
		foreach (var freePoint in avalablePoints)
		{
			allowedSpawnTypes |= freePoint.MultiPoint.m_allowedSpawnTypes;
		}

		SurvivalCharacterAsset characterParams;
		SurvivalWeaponAsset weaponAsset;
		if (!m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].RandomizeRespawnParams(out characterParams, out weaponAsset, allowedSpawnTypes))
		{
			return null;
		}

		// At least one available point must accept the chosen type; the point is picked uniformly
		// among those that do.
		var compatiblePoints = avalablePoints.FindAll(i => i.MultiPoint.IsCompatibleCharacterType(characterParams.Type));
		var point = compatiblePoints[UnityEngine.Random.Range(0, compatiblePoints.Count)];

		point.MultiPoint.SetCharacterParams(characterParams, weaponAsset, subType);
		return point;
	}
	
	/// <summary>
	/// Survival stops once the wave total is spawned. While the cooldown runs it retries after the
	/// remaining time, and with no free point after TimeBeetwenWaves; otherwise it subscribes to
	/// the spawn event before starting the async respawn.
	/// </summary>
	private void MakeWaveRespawn()
    {
        if (IsSurvival && m_totalSpawnedCount >= m_usedWavesAsset.GetWaves()[m_currentWaveNumber-1].TotalRivalsCount )
        {
            return;
        }

        if (m_nextTimeForRespawn > 0.0f)
        {
            SingletonGameObject<SceneHelper>.Instance.ScheduleAction( MakeWaveRespawn, m_nextTimeForRespawn, SceneHelper.ActionType.Wave );
            return;
        }

        var type = IsSurvival ? BehaviourType.Survival: BehaviourType.Glory;
		RespawnPoint point = TryGetRespawnPoint( type );
		
		if (point == null)
		{
            SingletonGameObject<SceneHelper>.Instance.ScheduleAction( MakeWaveRespawn, m_usedWavesAsset.TimeBeetwenWaves, SceneHelper.ActionType.Wave );
            return;
        }
       
        point.EventCharacterSpawn += OnCharacterSpawn;
        point.MakeRespawnAsync();
	}

    /// <summary>
    /// Unsubscribes so each spawn counts once, watches the rival's death and starts the cooldown;
    /// the default -1 means none.
    /// </summary>
    private void OnCharacterSpawn( RespawnPoint rp, Character spawnedCharacter )
    {
		rp.EventCharacterSpawn -= OnCharacterSpawn;
        
        ++m_totalSpawnedCount;
        ++m_waveCharactersCount;

        spawnedCharacter.EventCharacterDead += OnCharacterDeath;

        m_nextTimeForRespawn = m_minTimeForRespawn;
    }
    /// <summary>
    /// Glory, or survival with rivals left, schedules a replacement after
    /// TimeToRivalsAfterLastDeath; survival with all spawned and none alive ends the wave.
    /// </summary>
    private void OnCharacterDeath( Character character, CharacterDeadInfo deadInfo)
	{
        character.EventCharacterDead -= OnCharacterDeath;
        --m_waveCharactersCount;

        if (IsGlory || m_totalSpawnedCount < m_usedWavesAsset.GetWaves()[m_currentWaveNumber-1].TotalRivalsCount )
		{
			SingletonGameObject<SceneHelper>.Instance.ScheduleAction( MakeWaveRespawn, m_usedWavesAsset.GetWaves()[m_currentWaveNumber - 1].TimeToRivalsAfterLastDeath, SceneHelper.ActionType.Wave );
		}
        else if ( IsSurvival && m_waveCharactersCount == 0)
        {
			if ( m_currentWaveNumber < m_endWaveNumber )
			{
                // The one-based wave number used as a key selects the next wave: after wave 3, key
                // 3 holds wave 4's specialization.
                EventWaveEnded.SafeInvoke(m_wavesSpecializations[m_currentWaveNumber], this);
				SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction( StartNextWave, m_usedWavesAsset.TimeBeetwenWaves, SceneHelper.ActionType.Wave );
            }
            else
			{
                EventWaveEnded.SafeInvoke(CharacterHuman.ArmingType.Number, this);
                m_finished = true;
            }
        }
    }

	
	
    
    /// <summary>
    /// Init fills these entries only in survival; waves 1 to 10 give 10.
    /// </summary>
    public int GetQuantityOfWaves()
    {
        return m_wavesSpecializations.Count;
	}
	public bool IsSurvival
	{
		get { return m_type == ArenaType.Survival; }
	}
	public bool IsGlory
	{
		get { return m_type == ArenaType.Glory || m_type == ArenaType.Free; }
	}

	public static string SurvivalWaveAssetsPath { get { return "Prefabs/SpecialObjects/SurvivalAssets"; } }
	public static string GloryWaveAssetsPath { get { return "Prefabs/SpecialObjects/GloryAssets"; } }
	public static string FreeWaveAssetsPath { get { return "Prefabs/SpecialObjects/FreeAssets"; } }

	public int GetCurrentWaveNumber()
	{
		return m_currentWaveNumber;
	}

	public float GetSecondsBetwenWaves()
	{
		return m_usedWavesAsset.TimeBeetwenWaves;
	}

	public WaveAsset GetUsedWavesAsset()
	{
		return m_usedWavesAsset;
	}

	[System.Diagnostics.Conditional("DEBUG_STAT_WAVES")]
	private static void Log(string message)
	{ }

	/// <summary>
	/// Вызывается при начале игры
	/// </summary>
	public System.Action<CharacterHuman.ArmingType, StartWavesAction>  EventStartGame;
    /// <summary>
    /// Вызывается при появлении новой волны (считая первую)
    /// </summary>
    public System.Action<CharacterHuman.ArmingType, StartWavesAction> EventNextWave;
    /// <summary>
    /// Вызывается при завершении волны
    /// </summary>
    public System.Action<CharacterHuman.ArmingType, StartWavesAction> EventWaveEnded;
	/// <summary>
	/// Вызывается при усилении противников в режиме славы
	/// </summary>
	public System.Action<StartWavesAction> EventRivalsStrengthening;
	
	[SerializeField]
	private ArenaType m_type;
	/// <summary>
	/// One-based; asset index and specialization key are this minus one.
	/// </summary>
	[SerializeField]
	private int m_startWaveNumber = 1;
	/// <summary>
	/// Inclusive last survival wave and the strengthening cap.
	/// </summary>
	[SerializeField]
	private int m_endWaveNumber = 10;
	
	/// <summary>
	/// Cooldown in seconds after each spawn; zero or below means none.
	/// </summary>
	[SerializeField]
	private float m_minTimeForRespawn = -1.0f;
	[SerializeField]
	private float m_gloryTime = 10.0f * 60.0f;

	[SerializeField]
	private RespawnGroupsCollector.SpawnGroup m_respawnsGroup;
	/// <summary>
	/// Keyed by zero-based wave index.
	/// </summary>
	private Dictionary<int, CharacterHuman.ArmingType> m_wavesSpecializations = new Dictionary<int, CharacterHuman.ArmingType>();
	[SerializeField]
	private WaveAsset m_usedWavesAsset;

    private bool m_inited = false;
    private float m_nextTimeForRespawn = -1.0f;
    /// <summary>
    /// Current-wave rivals spawned and still alive.
    /// </summary>
    private int m_waveCharactersCount;

	private int m_currentWaveNumber;
	private int m_totalSpawnedCount;
}
