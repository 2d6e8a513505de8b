/*
 * Registers every trap in the scene and drives their Tick and LateTick, and records which trap
 * each character is bound to and which trap, with which initiator, has caught each victim. Init
 * registers the serialized ordered traps first and then any other traps found in the scene, so
 * positions in m_traps stay stable; GetTrapsInfo, GetBindedInfo and GetCatchedInfo send these
 * positions as trap indices in multiplayer. In real-time multiplayer, Bind, Unbind, OnCatchTrap
 * and OnFreeTrap called without mpForce only raise the matching EventMP action and change nothing;
 * a call with mpForce true applies the change locally. When CharacterManager deregisters a
 * character, that character's bind and catch entries are cleared with force.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using LORROTEC.MultiplayerCommands;

[Serializable]
public class TrapManager : SingletonManual<TrapManager>
{
	[SerializeField]
	private List<Trap> m_orderedTraps = new List<Trap>();

	public Action< Trap, Character >            EventMPBind;
	public Action< Trap, Character >            EventMPUnBind;
	public Action< Trap, Character, Character > EventMPCatch;
	public Action< Character >                  EventMPFree;

	public Action< TrapFoothold >               EventFootholdIncreaseState;

	/// <summary>
	/// Maps each caught victim to the trap holding it and the character that sprang it; the entry
	/// is removed when the victim is freed alive, or by FillDeadInfo when it dies.
	/// </summary>
	private Dictionary< Character, KeyValuePair< Trap, Character > > m_trapsVictims = new Dictionary<Character, KeyValuePair<Trap, Character>>();

	private List< Trap >                        m_traps    = new List<Trap>();
	/// <summary>
	/// Each character is bound to at most one trap, but one trap can be the value for several
	/// characters.
	/// </summary>
	private Dictionary< Character, Trap >       m_binded   = new Dictionary<Character, Trap>();
	/// <summary>
	/// Holds one slot per trap type, indexed by (int)Trap.Type, so a type value has to be in the
	/// range 0 to 4.
	/// </summary>
	private Trap[] m_activeTrap = new Trap[ 5 ];

	/// <summary>
	/// Calls to either Log overload, and the formatting of their arguments, are removed unless
	/// DEBUG_TRAP_MANAGER is defined.
	/// </summary>
	[System.Diagnostics.Conditional( "DEBUG_TRAP_MANAGER" )]
	private void Log( string msg, Trap trap, Character target, Character initiator )
	{
		string info = string.Format( "Trap '{0}', Target '{1}', Initiator '{2}', {3}",
			trap      != null ? trap.name      : "Unknown",
			target    != null ? target.name    : "Unknown",
			initiator != null ? initiator.name : "Unknown",
			msg );
	}
	[System.Diagnostics.Conditional( "DEBUG_TRAP_MANAGER" )]
	private void Log( string msg )
	{
	}

    public void Init()
    {
		SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered += OnCharacterDeregistered;

		List<Trap> found = Utils.GetAllComponentsInScene<Trap>();
		// Drops the scene traps that are already in the ordered list, so that no trap is
		// registered twice.
		found.RemoveAll( t => m_orderedTraps.Contains( t ) );

		foreach ( Trap trap in m_orderedTraps )
			Register( trap );

		foreach ( Trap trap in found )
			Register( trap );
    }

	public void DeInit()
	{
		SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered -= OnCharacterDeregistered;

		// Deregister removes the trap from m_traps, so the loop always takes index 0 and stops
		// when the list is empty; a foreach would fail because the list changes during iteration.
		while ( m_traps.Count != 0 )
			Deregister( m_traps[ 0 ] );
	}

	void OnCharacterDeregistered( Character character )
	{
		if ( m_binded.ContainsKey( character ) )
		{
			Trap trap = m_binded[ character ];
			// Forced, so the binding is cleared even in real-time multiplayer, where an unforced
			// call would only raise EventMPUnBind.
			Unbind( trap, character, true );
		}

		// A victim that is already dead keeps its entry, because OnFreeTrap only frees living
		// characters.
		if ( m_trapsVictims.ContainsKey( character ) )
			OnFreeTrap( character, true );
	}

	public T CreateTrap< T >( Vector3 position, string trapName ) where T : Trap
	{
		string path = "Prefabs/Traps/" + trapName;
		
		// The prefab must be at Resources path "Prefabs/Traps/" plus trapName and must carry a T
		// component; otherwise GetComponent gives null and Register fails on it.
		Object base_ = ResourcesProvider.LoadSync( path );
		GameObject trapGameObject = Object.Instantiate( base_, position, Quaternion.identity ) as GameObject;
        
        T _trap = trapGameObject.GetComponent< T >();
		Register( _trap );

        return _trap;
    }

    /// <summary>
    /// We can use only activate trap, if it has target for it
    /// </summary>
    public bool IsHaveTarget( TrapButton button, bool onlyPlayer )
	{
		// Only fire-flame and vortex buttons are checked: the method returns true as soon as any
		// character, or any player when onlyPlayer is set, is within the damage radius of any trap
		// on the button. Any other trap type returns false.
		List< Character > chars = SingletonManual<CharacterManager>.Instance.GetCharacters();

		// The "as" result is tested through Unity's object-to-bool conversion, so the branch is
		// taken only when the button's trap is a TrapFireFlame.
		if ( button.GetTrap() as TrapFireFlame )
		{
			TrapFireFlame[] fires = button.GetAllTraps<TrapFireFlame>();
            foreach ( TrapFireFlame fire in fires )
			{
                foreach ( Character ch in chars )
				{
					if ( onlyPlayer && !ch.IsPlayer() )
						continue;

					if ( Vector3.Distance( fire.transform.position, ch.GetPosition() ) <= fire.GetDamageRadius() )
						return true;
				}
			}
		}
		else if ( button.GetTrap() as TrapVortex )
		{
			TrapVortex[] vortexes = button.GetAllTraps<TrapVortex>();
			foreach ( TrapVortex vortex in vortexes )
			{ 
				foreach ( Character ch in chars )
				{
					if ( onlyPlayer && !ch.IsPlayer() )
						continue;

					if ( Vector3.Distance( vortex.transform.position, ch.GetPosition() ) <= vortex.GetDamageRadius() )
						return true;
				}
			}
		}

		return false;
	}
    
    // Manipulate traps:
	private void Register( Trap trap )
	{
		m_traps.Add( trap );

		// Footholds also forward their EventIncreaseState through OnFootholdIncreaseState;
		// Deregister removes the same handler.
		if ( trap.GetTrapType().IsFoothold() )
			( trap as TrapFoothold ).EventIncreaseState += OnFootholdIncreaseState;

        trap.Init();
    }

	public void Deregister( Trap trap )
	{
		m_traps.Remove( trap );
		
		if ( trap.GetTrapType().IsFoothold() )
			( trap as TrapFoothold ).EventIncreaseState -= OnFootholdIncreaseState;
		
		trap.DeInit();
	}

    public void Tick()
    {
        // All traps tick first, and then the active-trap state is updated from the button nearest
        // the player.
        foreach ( Trap trap in m_traps )
            trap.Tick();

		// Chek for active traps from ButtonType.Traps buttons:
		TrapButton activeTrapButton = SingletonManual<ButtonManager>.Instance.GetNearestButton( SingletonManual<CharacterManager>.Instance.GetPlayer() ) as TrapButton;
		if ( activeTrapButton )
		{
            Trap activeTrap = activeTrapButton.GetTrap();
			activeTrap.SetActive( activeTrap );
		}
		else
		{
			//Reset active traps
			SetActiveTrap( null, Trap.Type.Fireflame );
			SetActiveTrap( null, Trap.Type.Vortex );
		}
    }

    public void LateTick()
    {
        foreach ( Trap trap in m_traps )
            trap.LateTick();
    }

	// Work with activity:
	public void SetActiveTrap( Trap trap, Trap.Type type )
	{
		m_activeTrap[ (int)type ] = trap;
	}

	public Trap GetActiveTrap()
	{
		// Returns the first non-null slot in Trap.Type order, so a lower type value wins when
		// several slots are set.
		for ( int i = 0; i < 5; ++i )
			if ( m_activeTrap[ i ] )
				return m_activeTrap[ i ];

		return null;
	}

	public Trap GetActiveTrap( Trap.Type type )
	{
		return m_activeTrap[ (int)type ];
	}

	public List< Trap > GetTraps()
	{
		// This is the live registration list, not a copy.
		return m_traps;
	}

	// Hooks:
	public void FillDeadInfo( CharacterDeadInfo deadInfo )
	{
		Character victim = deadInfo.m_victim;

		KeyValuePair< Trap, Character > pair;
		// A victim that is not held by a trap leaves deadInfo unchanged.
		if ( !m_trapsVictims.TryGetValue( victim, out pair ) )
			return;

		Trap      victimTrap = pair.Key;
		Character initiator  = pair.Value;

		// The entry is removed before the trap is notified; OnFree is passed true, so the free is
		// applied locally even in multiplayer.
		m_trapsVictims.Remove( victim );

		// For PvP kills
		victim.EndTrapTime();

		// Notify trap:
		victimTrap.OnFree( victim, true );

		// Provide info:		
		deadInfo.m_trap          = victimTrap;
		deadInfo.m_trapInitiator = initiator;
	}

    // Bind/Unbind
	public void Bind( Trap t, Character c, bool mpForce = false )
	{
		if ( !mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() )
		{
			EventMPBind.SafeInvoke( t, c );
			return;
		}


		Trap binded;
		// A character that is already bound is first unbound from its old trap with force, which
		// keeps the one-trap-per-character rule.
		if ( m_binded.TryGetValue( c, out binded ) )
			Unbind( binded, c, true );

		m_binded[ c ] = t;

		t.OnBind( c );
	}

	public void Unbind( Trap t, Character c, bool mpForce = false )
	{
		// The check happens before the multiplayer routing, so unbinding a character that is not
		// bound raises no event.
		if ( !m_binded.ContainsKey( c ) )
			return;
		
		if ( !mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() )
		{
			EventMPUnBind.SafeInvoke( t, c );
			return;
		}

		m_binded.Remove( c );

		t.OnUnbind( c );
	}

	public Trap GetTrapBindedTo( Character c )
	{
		Trap trap;

		if ( m_binded.TryGetValue( c, out trap ) )
			return trap;

		return null;
	}

    public void OnCatchTrap( Trap trap, Character target, Character initiator, bool mpForce = false )
    {
        if ( !mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() )
        {
			EventMPCatch.SafeInvoke( trap, target, initiator );
			return;
		}

		// Overwrites any earlier catch entry for the same target.
		m_trapsVictims[ target ] = new KeyValuePair<Trap, Character>( trap, initiator );
		trap.OnCatch( target, initiator, mpForce );
    }

    public void OnFreeTrap( Character target, bool mpForce = false )
    {
        if ( !m_trapsVictims.ContainsKey( target ) )
			return;

		if ( !mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() )
		{
			EventMPFree.SafeInvoke( target );
			return;
		}

		Trap trap = m_trapsVictims[ target ].Key;

		// A dead target keeps its entry, so FillDeadInfo can still report the trap and its
		// initiator.
		if ( !target.GetHealth().IsDead() )
		{
			m_trapsVictims.Remove( target );

			trap.OnFree( target, mpForce );
		}
    }

	public bool TrapHaveBindedCharacter( Trap t )
	{
		// This scans every bound pair, because traps are the values of m_binded and not its keys.
		return m_binded.ContainsValue( t );
	}

	private void OnFootholdIncreaseState( TrapFoothold foothold )
	{
		EventFootholdIncreaseState.SafeInvoke( foothold );
	}

	/// <summary>
	/// Get Info about traps to pass it in MP
	/// </summary>
	public List< LORROTEC.MultiplayerCommands.TrapInfo > GetTrapsInfo()
	{
		List< LORROTEC.MultiplayerCommands.TrapInfo > infos = new List<LORROTEC.MultiplayerCommands.TrapInfo>();
		for ( int i = 0; i < m_traps.Count; ++i )
		{
			LORROTEC.MultiplayerCommands.TrapInfo trapInfo = new LORROTEC.MultiplayerCommands.TrapInfo();
			Trap t = m_traps[ i ];

			// The index is the trap's position in m_traps, which is why the registration order in
			// Init matters.
			trapInfo.TrapIndex = (byte)i;
			trapInfo.TrapType = (byte)t.GetTrapType();
			trapInfo.IsActive = t.IsActive();

			switch ( t.GetTrapType() )
			{
				case Trap.Type.Fireflame:
					TrapFireFlame fireFlame = t as TrapFireFlame;
					trapInfo.State = fireFlame.GetState();
					// Remaining times are measured from the current Time.time, so an effect that
					// has already ended gives a negative value.
					trapInfo.RemainingTime = fireFlame.EffectEndTime - Time.time;
					break;
				case Trap.Type.Vortex:
					TrapVortex vortex = t as TrapVortex;
					trapInfo.RemainingTime = vortex.ActivityEndTime - Time.time;
					break;
				case Trap.Type.Foothold:
					trapInfo.Position = t.transform.position;
					TrapFoothold trapFoothold = t as TrapFoothold;
					trapInfo.State = trapFoothold.CurrentState;
					// An owner that is not in the character list gives IndexOf −1, which the byte
					// cast turns into 255 in the default unchecked context.
					trapInfo.CharacterOwnerIndex = (byte)SingletonManual<CharacterManager>.Instance.GetCharacters().IndexOf( trapFoothold.Owner );
                    trapInfo.IsActive = trapFoothold.IsActivated;
					break;
			}

			infos.Add( trapInfo );
		}

		return infos;
	}

	/// <summary>
	/// Get info about binded part to pass it to second client in MP
	/// </summary>
	public List< BindInfo > GetBindedInfo()
	{
		List< BindInfo > infos = new List<BindInfo>();
		List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
		foreach( var bind in m_binded )
		{
            int characterIndex = characters.IndexOf( bind.Key );
            // Bound characters that are not in the character list are left out.
            if ( characterIndex < 0 )
                continue;

			BindInfo i = new BindInfo();
			i.TrapIndex = (byte)m_traps.IndexOf( bind.Value );
            i.CharacterIndex = (byte)characterIndex;

            infos.Add( i );
		}
		return infos;
	}

    public List< TrapVictimInfo > GetCatchedInfo()
	{
		List< TrapVictimInfo > infos = new List< TrapVictimInfo >();
		List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();

        foreach ( KeyValuePair < Character, KeyValuePair < Trap, Character >> kvp in m_trapsVictims )
        {
            int charIndex = characters.IndexOf( kvp.Key );
            if ( charIndex < 0 )
                continue;

            // The initiator index is taken from the recorded initiator, kvp.Value.Value.
            int initIndex = characters.IndexOf( kvp.Value.Value );
            // The catch is left out when either the victim or the initiator is missing from the
            // character list.
            if ( initIndex < 0 )
                continue;

            TrapVictimInfo i = new TrapVictimInfo();
            i.TrapIndex       = (byte)m_traps.IndexOf( kvp.Value.Key );
            i.CharacterIndex  = (byte)charIndex;
            i.InitiatorIndex  = (byte)initIndex;

            infos.Add( i );
        }
		return infos;
	}

    [System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void EditorFillOrderedTraps()
	{
		throw new Exception( "This function only for Unity 4.5.5 or older!" );
	}
}
