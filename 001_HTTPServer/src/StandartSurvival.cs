/*
 * Builds a survival behaviour as a nested state machine. StandartSurvival links neutral, combat,
 * destructor-combat, bubble-win and a zero-wait transit state through prioritised rules, while
 * StandartSurvivalCombat and StandartSurvivalNeutral are inner machines with their own sub-states.
 * Every moving state shares the target provider handed down through SetTarget, and the neutral
 * machine also gets the move point provider for cutter buttons. While the outer machine is active,
 * it listens to the character's punch events and, with a configured chance, plays a random speech
 * bubble effect when a special hit lands on the player or comes from it.
 */
using UnityEngine;
using System.Xml.Schema;



[System.Serializable]
public class StandartSurvival : Common
{
	//-------------------------------------------------------
	[SerializeField]
	private StandartSurvivalNeutral		m_neutral				= null;
	[SerializeField]
	private FSMDistanceRule				m_neutralRule			= null;

	//-------------------------------------------------------
	[SerializeField]
	private StandartSurvivalCombat		m_combat				= null;
	[SerializeField]
	private FSMDistanceRule 			m_combatRule			= null;
	[SerializeField]
	private FSMChangeTargetRule			m_changeTargetRule		= null;

	//-------------------------------------------------------
	[SerializeField]
	private FSMBubbleWinState			m_bubbleWinState		= null;
	[SerializeField]
	private FSMBubbleWinRule			m_bubbleWinRule			= null;

	//-------------------------------------------------------
	[SerializeField]
	private StandartDestructorNeutral	m_neutralDestructor		    = null;
	[SerializeField]
	private FSMDistanceRule				m_neutralDestructorRule		= null;

	[SerializeField]
	private StandartDestructorCombat	m_destructorCombatState		    = null;
	[SerializeField]
	private FSMDistanceRule				m_distanceToCombatDestructorRule    = null;
	[SerializeField]
	private FSMDistanceRule 			m_combatCompositeDistanceRule		= null;
	[SerializeField]
	private FSMHealthRule				m_attackDestructorRule		= null;

    [SerializeField]
	private FSMFindOpponentRule			m_findOpponentRule			= null;
	[SerializeField]
	private FSMFindCutterRule			m_findCutterRule			= null;
	[SerializeField]
	private FSMCompositeRule			m_combatCompositeDestructorRule		= null;
	[SerializeField]
	private FSMCompositeRule			m_attackCompositeDestructorRule		= null;
	[SerializeField]
	private FSMCompositeRule			m_targetAndCombatDestructorRule		= null;
	[SerializeField]
	private FSMCompositeRule			m_targetAndAttackDestructorRule		= null;
	[SerializeField]
	private FSMPlayerFaintRule			m_playerInFaintRule					= null;
	[SerializeField]
	private FSMPlayerFaintRule			m_playerInFaintToCutterRule			= null;
	[SerializeField]
	private FSMPlayerDoDamageRule		m_playerDoDamageRule				= null;
	[SerializeField]
	private FSMDistanceRule				m_runToCutterOnOutOfPlayerRule		= null;
	private FSMChangeCutterTargetRule	m_changeTargetDestructorRule		= null;

	// effects options ---------------------------------------
	[SerializeField]
	private Bubble						m_bubbleOnKick						= null;
	[SerializeField]
	private Bubble						m_bubbleOnHit						= null;

	/// <summary>
	/// Effect settings for one kind of speech bubble: the effect names to pick from at random, the
	/// chance that one plays, and the offset passed along with this character's transform.
	/// </summary>
	[System.Serializable]
	private class Bubble
	{
		public string[]					m_bubbles							= null;
		/// <summary>
		/// Compared against a uniform roll between 0 and 1. At 0.5, about half of the qualifying
		/// hits show a bubble; at 1, every one does.
		/// </summary>
		public float					m_chance							= 0.5f;
		public Vector3					m_offset							= new Vector3(0.0f, 2.0f, 0.0f);
	}


	//-------------------------------------------------------
	//-------------------------------------------------------
	public StandartSurvival()
		: base("Survival")
	{
		// Neutral receives both shared providers: the target for chasing and the move point for
		// reaching cutter buttons.
		m_neutral = new StandartSurvivalNeutral(GetName() + "_neutral");
		m_neutral.SetTarget(m_targetProvider);
		m_neutral.SetMovePoint(m_movePointProvider);
		AddState(m_neutral);

		m_combat = new StandartSurvivalCombat(GetName() + "_combat");
		m_combat.SetTarget(m_targetProvider);
		AddState(m_combat);

		// With a wait time of zero, this state serves only as a hop from combat back to neutral.
		// Its outgoing rules lead to dead or neutral, and the last one is unconditional.
		FSMWaitState t2n = new FSMWaitState(GetName() + "_transit_to_normal");
		t2n.SetTime(0.0f);
		AddState(t2n);

		m_bubbleWinState = new FSMBubbleWinState(GetName() + "_bubble_win_state");
		AddState(m_bubbleWinState);

		// -------------------------------------

		m_destructorCombatState = new StandartDestructorCombat(GetName() + "_destructor_combat_state");
		m_destructorCombatState.SetTarget(m_targetProvider);
		AddState(m_destructorCombatState);



		// This one instance is reused inside two composites below, so both read the same finder.
		m_findOpponentRule = new FSMFindOpponentRule(GetName() + "_find_opponent_rule");
		m_findOpponentRule.SetPriority(-400);

        m_playerDoDamageRule = new FSMPlayerDoDamageRule(GetName() + "_player_do_damage_rule");
		// Attached only to destructor combat, where it sends the character back to neutral.
		m_playerDoDamageRule.SetPriority(-1100);

		//---------------------------------------
		FSMTargetCharacterExistRule	bdrTargetChar = new FSMTargetCharacterExistRule(GetName() + "_has_target_character_rule");
		bdrTargetChar.SetPriority(-900);

        m_playerInFaintRule = new FSMPlayerFaintRule(GetName() + "_player_in_faint_to_iddle_rule");
		m_playerInFaintRule.SetPriority(-1010);
		// The inverse wraps the same m_playerInFaintRule instance, so the faint check and its
		// inverse come from one rule object.
		FSMInvertRule bdrPlayerInFaintInv = new FSMInvertRule(m_playerInFaintRule);
		bdrPlayerInFaintInv.SetPriority(-1010);

		FSMWaitRule bdrWaitToWin = new FSMWaitRule(GetName() + "_wait_to_win_state");
		// Used only inside APDestructorRule, together with the faint rule.
		bdrWaitToWin.SetPriority(15000);

        //-------------------------------------------------------------
        m_findCutterRule = new FSMFindCutterRule(GetName() + "_find_cutter_rule");
		// Used alone to leave bubble win and the transit state for neutral, and also inside
		// m_targetAndCombatDestructorRule.
		m_findCutterRule.SetPriority(-410);

		FSMTargetCutterExistRule		dtrrTargetCutter = new FSMTargetCutterExistRule(GetName() + "_has_target_cutter_rule");
		dtrrTargetCutter.SetPriority(-900);
		// Checks the cutter statue against StatueUp. The inverted copy wraps this same instance
		// and joins the slot check in the penetrator composite.
		FSMCutterStateRule				dtrrCutterStatue = new FSMCutterStateRule(GetName() + "_cutter_active_rule", Cutter.StatueStates.StatueUp);
		dtrrCutterStatue.SetPriority(-800);
		FSMInvertRule					dtrrCutterActive = new FSMInvertRule(dtrrCutterStatue);
		dtrrCutterActive.SetPriority(-800);

        //-----------------------------------------------------------
        m_changeTargetRule = new FSMChangeTargetRule(GetName() + "_change_target_rule");
		// Sends neutral back into itself, and sends combat and destructor combat back to neutral,
		// when it fires.
		m_changeTargetRule.SetPriority(-1000);

		//---------------------------------------
		FSMTargetExistRule neutralTargetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
		neutralTargetExistRule.SetPriority(-900);
		FSMInvertRule neutralNoTargetExistRule = new FSMInvertRule(neutralTargetExistRule);
		neutralNoTargetExistRule.SetPriority(-900);

		FSMCheckCutterSlotRule			spdrTargetFreeFromCutter = new FSMCheckCutterSlotRule(GetName() + "_check_cutter_slot_rule");
		spdrTargetFreeFromCutter.SetPriority(-400);

        //-----------------------------------------------------------
        m_neutralRule = new FSMDistanceRule(GetName() + "_to_neutral_distance_rule");
		// All four distance rules measure to the same shared target provider; they differ only in
		// which transitions they guard.
		m_neutralRule.SetTo(m_targetProvider);
		m_neutralRule.SetPriority(-500);

		m_combatRule = new FSMDistanceRule(GetName() + "_to_combat_distance_rule");
		m_combatRule.SetTo(m_targetProvider);
		m_combatRule.SetPriority(-500);

		m_combatCompositeDistanceRule = new FSMDistanceRule(GetName() + "_to_destructor_combat_rule");
		m_combatCompositeDistanceRule.SetTo(m_targetProvider);
		m_combatCompositeDistanceRule.SetPriority(-500);

		// Если мы вышли из радиуса игрока и есть цель у бб то бежим к кнопке холдера.
		m_runToCutterOnOutOfPlayerRule = new FSMDistanceRule(GetName() + "_run_to_cutter_if_out_of_player");
		m_runToCutterOnOutOfPlayerRule.SetTo(m_targetProvider);
		m_runToCutterOnOutOfPlayerRule.SetPriority(-500);

		//------------------------------------------------------------
		FSMCompositeRule CompositeCombatRuleForNormal = new FSMCompositeRule(GetName());
		CompositeCombatRuleForNormal.AddRule(bdrTargetChar);
		CompositeCombatRuleForNormal.AddRule(m_combatRule);
		CompositeCombatRuleForNormal.AddRule(bdrPlayerInFaintInv);
		CompositeCombatRuleForNormal.SetPriority(-500);

		//------------------------------------------------------------
		FSMCompositeRule CompositeCombatRuleForDestructor = new FSMCompositeRule(GetName());
		CompositeCombatRuleForDestructor.AddRule(dtrrTargetCutter);
		CompositeCombatRuleForDestructor.AddRule(m_combatRule);
		CompositeCombatRuleForDestructor.AddRule(dtrrCutterStatue);
		CompositeCombatRuleForDestructor.SetPriority(-600);

		//--------------------------------------------------------------------
		//--------------------------------------------------------------------
		m_targetAndCombatDestructorRule = new FSMCompositeRule(GetName() + "_target_and_combat_destructor_rule");
		m_targetAndCombatDestructorRule.AddRule(neutralNoTargetExistRule);
		m_targetAndCombatDestructorRule.AddRule(m_findCutterRule);
		m_targetAndCombatDestructorRule.SetPriority(-410);

		//--------------------------------------------------------------------
		m_targetAndAttackDestructorRule = new FSMCompositeRule(GetName() + "_target_and_attack_destructor_rule");
		m_targetAndAttackDestructorRule.AddRule(neutralNoTargetExistRule);
		m_targetAndAttackDestructorRule.AddRule(m_findOpponentRule);
		m_targetAndAttackDestructorRule.SetPriority(-400);

		// Lets bubble win and the transit state return to neutral when the player is not fainted
		// and an opponent is found.
		FSMCompositeRule playerInFaintAndFindCharacterRule = new FSMCompositeRule(GetName() + "_player_in_faint_and_find_character_rule");
		playerInFaintAndFindCharacterRule.AddRule(bdrPlayerInFaintInv);
		playerInFaintAndFindCharacterRule.AddRule(m_findOpponentRule);
		playerInFaintAndFindCharacterRule.SetPriority(-400);

		//----------------------
		FSMCompositeRule CompositeCombatRuleForPenetrator = new FSMCompositeRule(GetName());
		CompositeCombatRuleForPenetrator.AddRule(dtrrCutterActive);
		CompositeCombatRuleForPenetrator.AddRule(spdrTargetFreeFromCutter);
		CompositeCombatRuleForPenetrator.SetPriority(-800);

		
		//------------------ general
		FSMCompositeRule APDestructorRule = new FSMCompositeRule(GetName());
		APDestructorRule.AddRule(m_playerInFaintRule);
		APDestructorRule.AddRule(bdrWaitToWin);

        //-----------------------------------------
        AddRuleToState(m_init, m_neutral, m_trueRule);

        // neutral to ...
        AddRuleToState(m_neutral, m_deadState, m_deadRule);
		// Besides the inherited dead, trap, lion, move-to-point and idle exits, neutral re-enters
		// itself on a target change or a finder composite, carries an unconditional self rule, and
		// leaves for combat, destructor combat or bubble win.
		AddRuleToState(m_neutral, m_trapState, m_trapRule);
		AddRuleToState(m_neutral, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_neutral, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_neutral, m_idleState, m_idleRule);
		AddRuleToState(m_neutral, m_neutral, m_changeTargetRule);
		AddRuleToState(m_neutral, m_neutral, m_targetAndCombatDestructorRule);
		AddRuleToState(m_neutral, m_neutral, m_targetAndAttackDestructorRule);

		AddRuleToState(m_neutral, m_combat, CompositeCombatRuleForNormal);

		AddRuleToState(m_neutral, m_neutral, m_trueRule);
		AddRuleToState(m_neutral, m_destructorCombatState, CompositeCombatRuleForDestructor);
		AddRuleToState(m_neutral, m_bubbleWinState, APDestructorRule);

		// normal combat
		AddRuleToState(m_combat, m_deadState, m_deadRule);
		AddRuleToState(m_combat, m_trapState, m_trapRule);
		AddRuleToState(m_combat, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_combat, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_combat, m_idleState, m_idleRule);
		AddRuleToState(m_combat, m_neutral, m_changeTargetRule);
		AddRuleToState(m_combat, m_neutral, neutralNoTargetExistRule);
		// When the run-to-cutter distance rule fires, combat leaves through the zero-wait transit
		// state instead of going straight to neutral.
		AddRuleToState(m_combat, t2n, m_runToCutterOnOutOfPlayerRule);
		AddRuleToState(m_combat, m_combat, m_trueRule);
        AddRuleToState(m_combat, m_neutral, m_playerInFaintRule);

		// action penetration win state
		AddRuleToState(m_bubbleWinState, m_deadState, m_deadRule);
        AddRuleToState(m_bubbleWinState, m_neutral, m_findCutterRule);
		AddRuleToState(m_bubbleWinState, m_neutral, playerInFaintAndFindCharacterRule);
		AddRuleToState(m_bubbleWinState, m_neutral, m_trueRule);
		AddRuleToState(m_bubbleWinState, m_trapState, m_trapRule);
		AddRuleToState(m_bubbleWinState, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_bubbleWinState, m_moveToPointState, m_moveToPointRule);

		// transit to neutral from combat
		AddRuleToState(t2n, m_deadState, m_deadRule);
		AddRuleToState(t2n, m_neutral, m_findCutterRule);
		AddRuleToState(t2n, m_neutral, playerInFaintAndFindCharacterRule);
		AddRuleToState(t2n, m_neutral, m_trueRule);

        // Destructor combat returns to neutral on a target change, on no target, on the neutral
        // distance rule, on the penetrator composite, or when the player does damage.
        AddRuleToState(m_destructorCombatState, m_deadState, m_deadRule);
		AddRuleToState(m_destructorCombatState, m_trapState, m_trapRule);
		AddRuleToState(m_destructorCombatState, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_destructorCombatState, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_destructorCombatState, m_idleState, m_idleRule);
		AddRuleToState(m_destructorCombatState, m_neutral, m_changeTargetRule);
		AddRuleToState(m_destructorCombatState, m_neutral, neutralNoTargetExistRule);
        AddRuleToState(m_destructorCombatState, m_neutral, m_neutralRule);
		AddRuleToState(m_destructorCombatState, m_neutral, CompositeCombatRuleForPenetrator);
		AddRuleToState(m_destructorCombatState, m_neutral, m_playerDoDamageRule);
		AddRuleToState(m_destructorCombatState, m_destructorCombatState, m_trueRule);
	}

	//------------------------------------------------------
	public override void OnStateStarted()
	{
		// The handlers are subscribed after the base start and removed in OnStateFinished. Each
		// start must be paired with a finish, or the handlers would be added twice and fire twice
		// per punch.
		base.OnStateStarted();

		GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
		GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
	}

	//------------------------------------------------------
	public override void OnStateFinished()
	{
		// The handlers are removed before the base finish runs, mirroring the order used in
		// OnStateStarted.
		GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
		GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;

		base.OnStateFinished();
	}

	//------------------------------------------------------
	public override void Reset()
	{
		// Resets whatever GetActive returns and does not call the base Reset.
		GetActive().Reset();
	}

	#region EFFECTS AND SOUND

	//------------------------------------------------------
	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		// Handles this character's outgoing punches; only special punches aimed at the player can
		// show a bubble.
		if (!target.IsPlayer())
			return;

		if (!sendPunchInfo.IsSpecial())
			return;

		// Random.Range with floats can return either end. With m_chance at 0.5, a roll of 0.3
		// plays a bubble and a roll of 0.7 does not.
		if (Random.Range(0.0f, 1.0f) <= m_bubbleOnKick.m_chance)
		{
			// Integer Range excludes the upper bound, so the index stays inside the array.
			// m_bubbles must therefore hold at least one name.
			int bubbleIndex = Random.Range(0, m_bubbleOnKick.m_bubbles.Length);
			int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnKick.m_bubbles[bubbleIndex]);
			// Passes this character's transform, the bubble offset (by default 0, 2, 0) and
			// identity rotation.
			SingletonGameObject<EffectManager>.Instance.PlayEffect(	effectId,
																	GetCallback().GetChar().GetTransform(),
																	m_bubbleOnKick.m_offset,
																	Quaternion.identity,
																	false,
																	false);
		}
	}

	//------------------------------------------------------
	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		// Handles hits this character takes; a bubble appears only for special hits from the
		// player while this character is still alive.
		if (!attacker.IsPlayer())
			return;

		if (current.GetHealth().IsDead())
			return;

		if (!sendPunchInfo.IsSpecial())
			return;

		if (Random.Range(0.0f, 1.0f) <= m_bubbleOnHit.m_chance)
		{
			int bubbleIndex = Random.Range(0, m_bubbleOnHit.m_bubbles.Length);
			int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnHit.m_bubbles[bubbleIndex]);
			SingletonGameObject<EffectManager>.Instance.PlayEffect(	effectId,
																	GetCallback().GetChar().GetTransform(),
																	m_bubbleOnHit.m_offset,
																	Quaternion.identity,
																	false,
																	false);
		}
	}

	#endregion
}


/// <summary>
/// Inner combat machine that routes the character into active, half-active or passive combat
/// according to the group role given by the Distributor. Every entry into m_active passes through
/// the bubble state first.
/// </summary>
[System.Serializable]
public class StandartSurvivalCombat : CombatCommon
{
	[SerializeField]
	private AIFSMCombatActive		m_active				= null;
	[SerializeField]
	private AIFSMCombatHalfActive	m_halfActive			= null;
	[SerializeField]
	private AIFSMCombatPassive		m_passive				= null;

	[SerializeField]
	private FSMBubbleState			m_bubbleActiveState		= null;

	//-------------------------------------
	private FSMGroupRoleRule		m_activeRule			= null;
	private FSMGroupRoleRule		m_halfActiveRule		= null;
	private FSMGroupRoleRule		m_passiveRule			= null;

    //------------------------------------------------------
    public StandartSurvivalCombat()
		: base()
	{ }

	//------------------------------------------------------
	public StandartSurvivalCombat(string name)
		: base(name)
	{
		// Create state
		m_active = new AIFSMCombatActive(GetName() + "_active");
		AddState(m_active);

		m_halfActive = new AIFSMCombatHalfActive(GetName() + "_half_active", true);
		AddState(m_halfActive);

		m_passive = new AIFSMCombatPassive(GetName() + "_passive");
		AddState(m_passive);

        m_bubbleActiveState = new FSMBubbleState(GetName() + "_bubble_become_active_state");
        m_bubbleActiveState.SetPlayerOnly(true);
        AddState(m_bubbleActiveState);

        // Create rules
        m_activeRule = new FSMGroupRoleRule(Distributor.Role.Active);
		// Each role rule keeps a single priority across all the states it is attached to.
		m_activeRule.SetPriority(-1000);

		m_halfActiveRule = new FSMGroupRoleRule(Distributor.Role.HalfActive);
		m_halfActiveRule.SetPriority(-900);

		m_passiveRule = new FSMGroupRoleRule(Distributor.Role.Passive);
		m_passiveRule.SetPriority(-800);

		// Add rule to state
		AddRuleToState(m_init, m_bubbleActiveState, m_activeRule);
		AddRuleToState(m_init, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_init, m_passive, m_passiveRule);
		// When no role matches, init loops back onto itself.
		AddRuleToState(m_init, m_init, m_trueRule);

		// From active, a role change moves straight to half-active or passive; from the other
		// states, the active role goes through the bubble state.
		AddRuleToState(m_active, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_active, m_passive, m_passiveRule);
		AddRuleToState(m_active, m_active, m_trueRule);

		AddRuleToState(m_halfActive, m_bubbleActiveState, m_activeRule);
		AddRuleToState(m_halfActive, m_passive, m_passiveRule);
		AddRuleToState(m_halfActive, m_halfActive, m_trueRule);

		AddRuleToState(m_passive, m_bubbleActiveState, m_activeRule);
		AddRuleToState(m_passive, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_passive, m_passive, m_trueRule);

		// The bubble state's only exit is an unconditional rule into active.
		AddRuleToState(m_bubbleActiveState, m_active, m_trueRule);
	}

	//------------------------------------------------------
	public override void OnStateStarted()
	{
        // Locking happens before the base start and unlocking after the base finish, so the lock
        // spans the whole life of the nested machine.
        SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget());

		base.OnStateStarted();
	}

	//------------------------------------------------------
	public override void OnStateFinished()
	{
		base.OnStateFinished();

		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar());
		// Also restores the character's base color when combat ends.
		GetCallback().GetChar().ResetBaseColor();
	}

	//------------------------------------------------------
	public override void SetTarget(MoveTargetProvider target)
	{
		// Forwards the provider to all three combat sub-states so they chase the same target as
		// the outer machine.
		base.SetTarget(target);
		m_active.SetTarget(target);
		m_halfActive.SetTarget(target);
		m_passive.SetTarget(target);
	}

	//------------------------------------------------------
	public override void Reset()
	{
		// Resets only what GetActive returns, as the outer machine does.
		GetActive().Reset();
	}
}

/// <summary>
/// Inner neutral machine. From init, it either goes through the cutter transit state when a target
/// cutter exists, or moves to a target character when the player is not fainted. The transit state
/// picks between moving to the target and walking to a cutter button, and every branch eventually
/// returns to init.
/// </summary>
[System.Serializable]
public class StandartSurvivalNeutral : NeutralCommon
{
	[SerializeField]
	private FSMTargetExistRule			m_targetExistRule				= null;
	[SerializeField]
	private FSMNavMeshMoveState			m_moveToTargetState				= null;
	[SerializeField]
	private FSMMoveToCutterButtonState	m_moveToCutterButtonState		= null;
	[SerializeField]
	private FSMPressCutterButtonState	m_pressCutterButtonState		= null;
	[SerializeField]
	private FSMFindCutterButtonRule		m_pressCutterButtonRule			= null;
	private FSMWaitState				m_cutterTransit					= null;

    //------------------------------------------------------
    public StandartSurvivalNeutral()
        : base()
    { }

    //------------------------------------------------------
    public StandartSurvivalNeutral(string name)
		: base(name)
	{
		// create nested states
		m_cutterTransit = new FSMWaitState(GetName() + "_cutter_transit");
		// The transit state's rules decide where it goes: to move-to-target when the cutter is up
		// or rising, to the cutter button when one is found, and otherwise back to init.
		m_cutterTransit.SetTime(-1);
		AddState(m_cutterTransit);

		m_moveToCutterButtonState = new FSMMoveToCutterButtonState(GetName() + "_move_to_press_cutter_button_state");
		AddState(m_moveToCutterButtonState);

		m_pressCutterButtonState = new FSMPressCutterButtonState(GetName() + "_press_cutter_button_state");
		AddState(m_pressCutterButtonState);

		m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
		AddState(m_moveToTargetState);

		m_targetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
		m_targetExistRule.SetPriority(-100);

		FSMTargetCharacterExistRule charExist = new FSMTargetCharacterExistRule(GetName() + "_character_exist_rule");
		charExist.SetPriority(-200);

		FSMTargetCutterExistRule cutterExist = new FSMTargetCutterExistRule(GetName() + "_cutter_exist_rule");
		// cutterExist sends init into the transit state, while charExist, through charAndNotFaint,
		// sends init to move-to-target.
		cutterExist.SetPriority(-300);

		FSMFindTargetCutterButtonRule findCutterButton = new FSMFindTargetCutterButtonRule(GetName() + "_find_target_cutter_button_rule");
		findCutterButton.SetPriority(-450);

		m_pressCutterButtonRule = new FSMFindCutterButtonRule(GetName() + "_press_cutter_button_rule");
		m_pressCutterButtonRule.SetPriority(-900);


		//-----------------------------------------------------------
		FSMPlayerFaintRule playerInFaint = new FSMPlayerFaintRule(GetName() + "_player_in_faint_to_iddle_rule");
		playerInFaint.SetPriority(-200);
		FSMInvertRule playerInFaintInv = new FSMInvertRule(playerInFaint);
		playerInFaintInv.SetPriority(-200);

		//-------------------------------------
		FSMCutterStateRule cutterActive = new FSMCutterStateRule(GetName() + "_cutter_active_rule", Cutter.StatueStates.StatueUp);
		cutterActive.SetPriority(-500);

		FSMCutterStateRule cutterPenetrationRule = new FSMCutterStateRule(GetName() + "_cutter_move_up_rule", Cutter.StatueStates.StatueMoveUp);
		cutterPenetrationRule.SetPriority(-500);

		//-------------------------------------
		FSMCompositeRule charAndNotFaint = new FSMCompositeRule(GetName());
		charAndNotFaint.AddRule(charExist);
		charAndNotFaint.AddRule(playerInFaintInv);
		charAndNotFaint.SetPriority(-200);

        FSMCompositeRule cutterActivePenetration = new FSMCompositeRule(GetName() + "_cutter_enabled");
        // OR composite: fires when the cutter statue is up or moving up.
        cutterActivePenetration.SetOperation(FSMCompositeRule.Operation.Operation_OR);
        cutterActivePenetration.AddRule(cutterActive);
        cutterActivePenetration.AddRule(cutterPenetrationRule);
        cutterActivePenetration.SetPriority(-500);

        FSMCompositeRule charAndCutterActiveOrPenetration = new FSMCompositeRule(GetName() + "_character_exist_or_cutter_enabled");
		// OR of a target character existing or the cutter being up or rising; its inverse below is
		// the only rule returning move-to-target to init.
		charAndCutterActiveOrPenetration.SetOperation(FSMCompositeRule.Operation.Operation_OR);
		charAndCutterActiveOrPenetration.AddRule(charExist);
		charAndCutterActiveOrPenetration.AddRule(cutterActivePenetration);
		charAndCutterActiveOrPenetration.SetPriority(-500);

		FSMInvertRule charAndCutterActiveOrPenetrationInv = new FSMInvertRule(charAndCutterActiveOrPenetration);
		// Fires when there is neither a target character nor an up or rising cutter, which ends
		// the move to the target.
		charAndCutterActiveOrPenetrationInv.SetPriority(-500);

		// Add rule to state
		AddRuleToState(m_init, m_cutterTransit, cutterExist);
		AddRuleToState(m_init, m_moveToTargetState, charAndNotFaint);

		// The order of attachment follows the transit choices: move to the target, walk to a
		// button, or fall back to init.
		AddRuleToState(m_cutterTransit, m_moveToTargetState, cutterActivePenetration);
		AddRuleToState(m_cutterTransit, m_moveToCutterButtonState, findCutterButton);
		AddRuleToState(m_cutterTransit, m_init,	m_trueRule);

		AddRuleToState(m_moveToTargetState, m_pressTrapButtonState, m_pressTrapButtonRule);
		AddRuleToState(m_moveToTargetState, m_takeWeaponState, m_takeWeaponRule);
		AddRuleToState(m_moveToTargetState, m_neutralFunnyState, m_neutralFunnyRule);
		AddRuleToState(m_moveToTargetState, m_combatFunnyState, m_combatFunnyRule);
		AddRuleToState(m_moveToTargetState, m_init, charAndCutterActiveOrPenetrationInv);
		AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);

		AddRuleToState(m_moveToCutterButtonState, m_takeWeaponState, m_takeWeaponRule);
		AddRuleToState(m_moveToCutterButtonState, m_pressCutterButtonState, m_pressCutterButtonRule);
		AddRuleToState(m_moveToCutterButtonState, m_pressTrapButtonState, m_pressTrapButtonRule);
		// Once the cutter is up or rising, walking to the button is dropped and the machine
		// restarts from init.
		AddRuleToState(m_moveToCutterButtonState, m_init, cutterActivePenetration);
		AddRuleToState(m_moveToCutterButtonState, m_neutralFunnyState, m_neutralFunnyRule);
		AddRuleToState(m_moveToCutterButtonState, m_moveToCutterButtonState, m_trueRule);

		// Pressing the button always returns to init.
		AddRuleToState(m_pressCutterButtonState, m_init, m_trueRule);
	}

	//------------------------------------------------------
	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		// Shares the target provider with move-to-target, so it follows whatever the outer machine
		// targets.
		m_moveToTargetState.SetTarget(target);
	}

	//------------------------------------------------------
	public override void SetMovePoint(MoveTargetProvider point)
	{
		base.SetMovePoint(point);
		// The move point provider drives the walk to the cutter button, separate from the chase
		// target.
		m_moveToCutterButtonState.SetTarget(point);
	}
}
