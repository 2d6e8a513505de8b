/*
 * Plays a character's hit reactions during the Kolhid quick-time event: each Tick queues a left or
 * right hit when a valid punch was received, and the idle hit loop otherwise. Tick does not call
 * base.Tick. OnActivate detaches any weapon held in either hand.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerHumanQTEKolhid : CharacterModeControllerHuman
{
    public CharacterModeControllerHumanQTEKolhid()
        : base(CharacterModeControllerHuman.Type.QTEKolhid)
    {
    }

    public override void Tick()
    {
        if (ProcessQTEHit())
        {
            return;
        }

        QueueTask(m_ls.m_idHitIdleKolhid);
    }

    /// <summary>
    /// The hit animation is made unbreakable and queued with the extra flag set; returning true
    /// makes Tick skip the idle loop.
    /// </summary>
    protected bool ProcessQTEHit()
    {
        if (GetCharacter().GetReceivePunch().m_valid)
        {
            if (GetCharacter().GetReceivePunch().IsLeft())        
            {
                m_tasks[m_ls.m_idHitLeftKolhid].SetCanBreak(false);
                QueueTask(m_ls.m_idHitLeftKolhid, true);// Что бы удар всегда проигрывался                
                return true;
            }
            else
            {
                m_tasks[m_ls.m_idHitRightKolhid].SetCanBreak(false);
                QueueTask(m_ls.m_idHitRightKolhid, true);// Что бы удар всегда проигрывался
                return true;
            }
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

        //если игрок с щитом и боссы, удаляем щит и меч
        if (GetCharacter().GetWeaponLeft())
        {
            GetCharacter().DetachWeapon(GetCharacter().GetWeaponLeft());
        }
        if (GetCharacter().GetWeaponRight())
        {
            GetCharacter().DetachWeapon(GetCharacter().GetWeaponRight());
        }
    }
}
