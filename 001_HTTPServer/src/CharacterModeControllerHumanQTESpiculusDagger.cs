/*
 * Runs the human's side of the spiculus dagger quick-time event. OnActivate disarms the character,
 * resets the shared tap counter, enables the character but blocks input, and enters Fight. In
 * Fight, Tick keeps the fight task queued. Once the taps exceed m_needTapCount, it deals the
 * opponent a punch equal to its remaining health and detaches it. When SetDefeat(true) is called
 * from outside, the state switches to Defeat, which keeps the defeat task queued instead.
 * SyncFight lets the caller align the fight animation time.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerHumanQTESpiculusDagger : CharacterModeControllerHuman
{
	#region Vars

	public enum State 
	{
		Fight,
		Defeat,

		Number
	}

	/// <summary>
	/// Number means the mode is inactive or already won. The switch has no case for it, so Tick
	/// then only runs base.Tick.
	/// </summary>
	State 					m_state = State.Number;
	bool 					m_defeat = false;
	/// <summary>
	/// A single PunchInfo is kept and refilled each time the winning hit is dealt.
	/// </summary>
	Punchable.PunchInfo		m_punchInfo = new Punchable.PunchInfo();

	[SerializeField]
	int 					m_needTapCount = 5;

	#endregion

	public CharacterModeControllerHumanQTESpiculusDagger() : base(CharacterModeControllerHuman.Type.QTESpiculusDagger)
	{
	}

	public bool NeedShowTapButton()
	{
		if(GetCharacter().GetQTESpiculusDagger() && m_defeat == false)
		{
			// The prompt is shown only while not defeated and while the opponent's dagger QTE mode
			// reports fighting.
			return GetCharacter().GetQTESpiculusDagger().GetLocomotion().GetModeDaggerQTE().StateIsFiting();
		}

		return false;
	}

	public void SetDefeat(bool defeat)
	{
		m_defeat = defeat;
	}

	public void SyncFight(float time)
	{
		// Only moves the fight task's clock when it is the current task, so a queued but not yet
		// started fight task is left alone.
		if(m_curID == m_ls.m_idSpiculDaggerFight)
		{
			m_curTask.SetCurrentTime(time);
		}
	}

	public override void Tick()
	{
		base.Tick();

		switch(m_state)
		{
		/////////////////////
		// Fight
		/////////////////////
		case State.Fight:
			{
				// Queues again only when the fight task is neither current nor next. This restarts
				// it if something else took over, without queuing it twice.
				if(m_curID != m_ls.m_idSpiculDaggerFight && m_nextID != m_ls.m_idSpiculDaggerFight)
				{
					QueueTask(m_ls.m_idSpiculDaggerFight, true);
				}

				if(m_ls.m_qteTapCount > m_needTapCount && m_defeat == false)
				{
					// Leaving Fight first ensures the winning hit is dealt only once.
					m_state = State.Number;

					((HealthControllerBoss)GetCharacter().GetQTESpiculusDagger().GetHealth()).SkipBorder();

					m_punchInfo.m_valid = true;
					m_punchInfo.m_enemy = GetCharacter();
					m_punchInfo.m_weapon = GetCharacter().GetHandfight();
					m_punchInfo.m_type = PunchType.UPLx2;
					// Damage equals the opponent's current health, after SkipBorder has been
					// called on its boss health controller.
					m_punchInfo.m_damageDone = GetCharacter().GetQTESpiculusDagger().GetHealth().GetCurrentHealth();
					GetCharacter().GetQTESpiculusDagger().TakeHit(m_punchInfo);

					GetCharacter().GetQTESpiculusDagger().GetLocomotion().GetModeDaggerQTE().Detach();
				}

				// This check comes after the tap check. If defeat was set earlier, the tap branch
				// was skipped, and defeat takes this tick.
				if(m_defeat == true)
				{
					m_state = State.Defeat;
				}
			}
			break;

		/////////////////////
		// Defeat
		/////////////////////
		case State.Defeat:
			{
				if(m_curID != m_ls.m_idSpiculDaggerDefeat && m_nextID != m_ls.m_idSpiculDaggerDefeat)
				{
					QueueTask(m_ls.m_idSpiculDaggerDefeat, true);
				}
			}
			break;
		}
	}

	#region ControllerInterface

	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
	}

	public override void OnActivate()
	{
		base.OnActivate();
		
		GetCharacter().DetachWeapon(GetCharacter().GetWeaponLeft());
		GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());


		m_state = State.Fight;

		m_ls.m_qteTapCount = 0;

		if(CharacterHelper.IsEnabled(GetCharacter()) == false)
		{
			CharacterHelper.Enable(GetCharacter());
		}
		
		CharacterHelper.DisableInput(GetCharacter());

		m_defeat = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();

		m_state = State.Number;

		CharacterHelper.EnableInput(GetCharacter());
	}

	#endregion

}
