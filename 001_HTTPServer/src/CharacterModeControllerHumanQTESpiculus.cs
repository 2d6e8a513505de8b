/*
 * Handles a human stuck in a spiculus quick-time event. Each Tick (without calling base.Tick)
 * checks for an incoming punch and queues the matching left or right hit task. If there is no
 * punch, it queues the idle hit task. OnActivate disarms both hands.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerHumanQTESpiculus : CharacterModeControllerHuman 
{


	#region ControllerInterface

	public CharacterModeControllerHumanQTESpiculus() : base(CharacterModeControllerHuman.Type.QTESpiculus)
	{
	}

	public override void Tick()
	{
		if(ProcessQTEHit() == true)
		{
		}
		else
		{
			QueueTask(m_ls.m_idHitIdleKolhid);
		}
	}

	/// <summary>
	/// Returns true when a valid punch was received. The chosen hit task is marked unbreakable and
	/// queued with true before returning.
	/// </summary>
	protected bool ProcessQTEHit()
	{
		if (GetCharacter().GetReceivePunch().m_valid) {
			if(GetCharacter().GetReceivePunch().IsLeft()){
				m_tasks[m_ls.m_idHitLeftKolhid].SetCanBreak (false);
				QueueTask(m_ls.m_idHitLeftKolhid,true);
				return true;
			}
			m_tasks[m_ls.m_idHitRightKolhid].SetCanBreak(false);
			QueueTask(m_ls.m_idHitRightKolhid,true);
			return true ;
		}
		return false;
	}
	
	
	
	public bool StateIsFiting()
	{
		// Reports fighting only when a QTE spiculus is assigned and that opponent's QTE mode is
		// active.
		if(GetCharacter().GetQTESpiculus())
		{
			return GetCharacter().GetQTESpiculus().GetLocomotion().GetModeQTE().IsActive();
		}
		
		return false;
	}

	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
	}

	public override void OnActivate()
	{
		base.OnActivate();
		
		GetCharacter().DetachWeapon(GetCharacter().GetWeaponLeft());
		GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());
	}

	
	#endregion

}
