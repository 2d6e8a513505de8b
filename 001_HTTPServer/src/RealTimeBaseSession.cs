/*
 * Counts real-time combat statistics for one character into a StRealTime object: the kills it
 * makes and the body parts its weapons cut off or hide. Init subscribes to the character manager's
 * death event and to the character's punch and dead-body punch events, and DeInit removes all
 * three. Each handler first passes a CheckIsValid overload, so an event counts only when this
 * character is the attacker or killer and not the victim.
 */
using System.Diagnostics;

public abstract class RealTimeBaseSession
{
	public			RealTimeBaseSession(Character character, StRealTime statistic)
	{
		Statistic		= statistic;
		Character		= character;
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to Log are removed entirely unless
	/// DEBUG_LOG_RT_SESSION is defined.
	/// </summary>
	[Conditional("DEBUG_LOG_RT_SESSION")]
	protected void	Log(string message)
	{
	}

	public virtual void		Init()
	{
		SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;
		// These two punch handlers are removed again in DeInit, along with the death handler.
		Character.EventCharacterPunch += OnCharacterPunch;
		Character.EventDeadCharacterPunch += OnDeadCharacterPunch;
	}

	public virtual void		DeInit()
	{
		SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;
		Character.EventCharacterPunch -= OnCharacterPunch;
		Character.EventDeadCharacterPunch -= OnDeadCharacterPunch;
	}

	protected virtual void		OnCharacterDeath(Character character, CharacterDeadInfo deadInfo)
	{
		if (!CheckIsValid(character, deadInfo))
			return;

		IncStatistic(StRealTime.Key.sc_kills);
	}

	private void	OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		if (!CheckIsValid(target, sendPunchInfo))
			return;

		CheckGoredParts(target, sendPunchInfo);
	}

	private void	OnDeadCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		// Hits on bodies that are already dead count too, so limbs cut from a corpse still raise
		// the counters.
		if (!CheckIsValid(target, sendPunchInfo))
			return;

		CheckGoredParts(target, sendPunchInfo);
	}

	private void	CheckGoredParts(Character punchedChar, Punchable.PunchInfo sendPunchInfo)
	{
		if (sendPunchInfo.m_weapon == null)
			return;

		// Cut-off and hidden parts count the same. Each hand or leg counts on its own, so a sword
		// taking both hands adds 2.
		CharacterPart cutParts = sendPunchInfo.m_partCutoff | sendPunchInfo.m_partHide;

		if (sendPunchInfo.m_weapon.IsSword())
		{
			if (cutParts.Contains((byte)CharacterPart.RHand))
			{
				IncStatistic(StRealTime.Key.sc_cut_off_hands_by_sword);
			}
			if (cutParts.Contains((byte)CharacterPart.LHand))
			{
				IncStatistic(StRealTime.Key.sc_cut_off_hands_by_sword);
			}
		}

		if (sendPunchInfo.m_weapon.IsMace())
		{
			if (cutParts.Contains((byte)CharacterPart.Head))
			{
				IncStatistic(StRealTime.Key.sc_cut_off_heads_by_mace);
			}
		}

		if (sendPunchInfo.m_weapon.IsSpear())
		{
			if (cutParts.Contains((byte)CharacterPart.RLeg))
			{
				IncStatistic(StRealTime.Key.sc_cut_off_legs_by_sprear);
			}
			if (cutParts.Contains((byte)CharacterPart.LLeg))
			{
				IncStatistic(StRealTime.Key.sc_cut_off_legs_by_sprear);
			}
		}

		// A head also counts by body type, for any weapon. A mace decapitation of a thin enemy
		// therefore raises both sc_cut_off_heads_by_mace and sc_cut_off_heads_thin.
		if (cutParts.Contains((byte)CharacterPart.Head))
		{
			switch (punchedChar.GetCharacterType())
			{
				case Character.Type.Player_Standard:
				case Character.Type.AI_Standard:
				case Character.Type.MP_Standard:
					IncStatistic(StRealTime.Key.sc_cut_off_heads_standard);
					break;
				case Character.Type.AI_Thin:
					IncStatistic(StRealTime.Key.sc_cut_off_heads_thin);
					break;
				case Character.Type.AI_Fat:
					IncStatistic(StRealTime.Key.sc_cut_off_heads_fat);
					break;
				case Character.Type.AI_Giant:
					IncStatistic(StRealTime.Key.sc_cut_off_heads_giant);
					break;
				// Any other type, such as the boss and lion types, goes to Assert.Throw.
				default:
					Assert.Throw("Not support type " + punchedChar.GetCharacterType());
					break;
			}
		}
	}

	protected void	IncStatistic(StRealTime.Key key)
	{
		++Statistic[key];
	}

	protected bool	CheckIsValid(Character target, Punchable.PunchInfo sendPunchInfo)
	{
		// A punch on the character itself never counts, even when it is marked as the attacker.
		if (target == Character)
			return false;

		if (!sendPunchInfo.IsAttacker(Character))
			return false;

		return true;
	}

	protected bool	CheckIsValid(Character deadCharacter, CharacterDeadInfo deadInfo)
	{
		if (deadCharacter == Character)
			return false;

		if (!deadInfo.IsKiller(Character))
			return false;
		
		return true;
	}
	
	public Character 	 	Character			{ get; private set; }
	/// <summary>
	/// Virtual, so a subclass can supply a different statistics object. IncStatistic always writes
	/// through this property.
	/// </summary>
	public virtual StRealTime 	Statistic		{ get; private set; }
}
