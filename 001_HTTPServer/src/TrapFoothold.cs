using System;
using System.Collections.Generic;
using UnityEngine;

public class TrapFoothold : Trap
{
    public enum State
    {
        Closing,
        Shivering,
        Opening,
        Shutting,
        Number
    }

    public event Action<TrapFoothold> EventTrapActivated;

    public event Action<TrapFoothold> EventFreeTrap;

    public Action<TrapFoothold> EventIncreaseState;

    [SerializeField]            private float m_magnetDistance = 0.5f;
    [SerializeField]            private float m_generalDamage = 10.0f;
    [SerializeField]            private float m_additionalDamage = 10.0f;
    [SerializeField]            private float m_rate = 1.0f;
    [SerializeField]            private float m_deleteTime = 20.0f;
    [SerializeField]            private int m_minTap = 5;
    [SerializeField]            private int m_maxTap = 10;
    [SerializeField]            private AudioSource m_audioSource;
    [SerializeField]            private AudioClip m_closingSound;
    [SerializeField]            private AudioClip m_shiveringSound;
    [SerializeField]            private AudioClip m_openingSound;
                                            
    private Character m_owner;
    private bool  m_isNeedOwnerCheck;

    private float m_invertRate = 1.0f;
    private int m_idBloodHitClub = -1;
    private float m_damageEndTime = 0.0f;
    private TrapFoothold.State m_state = State.Number;
    private TrapFoothold.State m_soundState = State.Number;
    private float m_playTime = 0.0f;
    private int m_tapCounter = 0;
    private int m_currentTapCount;
    private int m_lastTap = 0;
    private bool m_activated;
    private bool m_detach;
    private Character m_victim;
    private Vector3 m_startPos = Vector3.zero;
    private Transform m_bestEffectPoint = null;
    private EffectManager m_effectManager = null;
    private List<CharacterHuman> m_immuneHumansInTrap = new List<CharacterHuman>();

    public TrapFoothold() : base(Trap.Type.Foothold) 
    {
    }

    public void FreeTargetImideatly(bool withBreakTask = true)
    {
        CharacterHuman victimHuman = m_victim as CharacterHuman;
        gameObject.transform.parent = null;
        gameObject.transform.rotation = m_victim.GetRotation();
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, m_victim.GetPosition().y, gameObject.transform.position.z);

        if (withBreakTask)
        {
            victimHuman.GetLocomotion().GetTaskDispather().GetCurrentTask().SetPriority(CharacterTask.Priority.Low);
            victimHuman.GetLocomotion().GetTaskDispather().GetCurrentTask().SetCanBreak(true);
        }

        if (victimHuman.IsMPPlayer())
        {
            CharacterHelper.EnableInput(m_victim);
        }

        SetActive(null);
        m_detach = true;
        m_victim = null;
        m_audioSource.loop = false;
        m_state = State.Number;

        m_deleteTime += Time.time;
        victimHuman.ReSetTrapTime();
        SingletonManual<TrapManager>.Instance.OnFreeTrap(victimHuman, false);
    }

    public void FreeTarget()
    {
        CharacterHuman victimHuman = m_victim as CharacterHuman;
        gameObject.transform.parent = null;
        gameObject.transform.rotation = m_victim.GetRotation();
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, m_victim.GetPosition().y, gameObject.transform.position.z);

        if (victimHuman.IsMPPlayer() && victimHuman.GetQTELion() == null)
        {
            CharacterHelper.EnableInput(m_victim);
        }

        SetActive(null);
        m_detach = true;
        m_victim.ReSetTrapTime();
        m_victim = null;
        m_audioSource.loop = false;
        m_state = State.Number;

        m_deleteTime += Time.time;
        ActionExt.SafeInvoke(EventFreeTrap, this);
        SingletonManual<TrapManager>.Instance.OnFreeTrap(victimHuman, false);
    }

    public State GetState() { return m_state; }
    public float GetWorkTime() { return float.PositiveInfinity; }

    public void IncreaseState() 
    {
        ActionExt.SafeInvoke(EventIncreaseState, this);

        if (m_victim.IsHuman())
        {
            CharacterHuman victimHuman = m_victim as CharacterHuman;
            victimHuman.EndTrapTime();
            m_playTime = 0.0f;
            m_state++;
            m_audioSource.Stop();
        }
    }

    public override void Init()
    {
        base.Init();

        m_effectManager = SingletonGameObject<EffectManager>.Instance;
        m_invertRate = 1.0f / m_rate;

        SetActive(true);

        m_audioSource.mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
    }

    public override void Tick()
    {
        base.Tick();

        if (m_isNeedOwnerCheck)
        {
            float magnetDistance = Vector3.Distance(m_owner.GetPosition(), transform.position);
            if (magnetDistance > m_magnetDistance)
            {
                m_isNeedOwnerCheck = false;
            }
            else
            {
                return;
            }
        }

        if (!m_active)
        {
            return;
        }

        if (m_victim != null)
        {
            if (m_victim.IsHuman())
            {
                CharacterHuman victimHuman = m_victim as CharacterHuman;
				
                if (victimHuman.IsPlayer())
                {
                    SetActive(this);
                }

                if (victimHuman.GetHealth().IsDead())
                {
                    FreeTarget();
                }
                else if (victimHuman.GetHealth().IsFaint())
                {
                    FreeTarget();
                }
                else if (Time.time >= m_damageEndTime && !victimHuman.IsHitImmune())
                {
                    float duration = float.PositiveInfinity;
                    if (m_state >= State.Opening)
                    {
                        duration = 0f;
                    }

                    DoDamage(victimHuman, m_additionalDamage, PunchType.BigPunch, duration); 
                    SoundController sounds = victimHuman.GetSounds();
                    sounds.PlaySound(SoundController.SoundType.hurt);
                    m_damageEndTime = Time.time + m_invertRate;

                    if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
                    {
                        m_effectManager.PlayEffect(m_idBloodHitClub, m_bestEffectPoint);
                    }
                }

                if (m_detach && m_victim != null && victimHuman.StateIsTaskEnd())
                {
                    float time = victimHuman.GetLocomotion().GetTaskDispather().GetCurrentTask().GetCurrentTime();
                    float marker = CharacterTaskHelper.GetMarkerFrame(victimHuman.GetLocomotion().GetTaskDispather().GetCurrentTask(),
                                                                      "mrk_detach");
                    if (time > marker)
                    {
                        FreeTarget();
                    }
                }
            }
            else if (m_victim.IsLion())
            {
                gameObject.transform.parent = null;
                gameObject.transform.rotation = m_victim.GetRotation();
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0f, gameObject.transform.position.z);

                SetActive(null);
                SingletonManual<TrapManager>.Instance.OnFreeTrap(m_victim, false);
                m_victim = null;
                m_audioSource.loop = false;
                m_state = State.Number;

                m_deleteTime += Time.time;
            }
        }

        List<CharacterHuman> immuneHumansToRemove = new List<CharacterHuman>();
        foreach (CharacterHuman human in m_immuneHumansInTrap)
        {
            if (!human.IsHitImmune() || !human.BoosterHitImmune)
            {
                immuneHumansToRemove.Add(human);
            }
            else
            {
                float distance = Vector3.Distance(human.GetPosition(), transform.position);
                if (distance >= m_magnetDistance)
                {
                    immuneHumansToRemove.Add(human);
                }
            }
        }
        immuneHumansToRemove.ForEach(i => m_immuneHumansInTrap.Remove(i));

        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        for (int index = 0; index < characters.Count; ++index)
        {
            Character victim = characters[index];

            if (m_immuneHumansInTrap.Contains(victim as CharacterHuman))
            {
                continue;
            }

            float distance = Vector3.Distance(victim.GetPosition(), transform.position);
            if (distance < m_magnetDistance)
            {
                if (victim.IsHitImmune())
                {
                    if (victim.IsHuman() && victim.BoosterHitImmune)
                    {
                        CharacterHuman human = victim as CharacterHuman;
                        if (m_immuneHumansInTrap.Contains(human))
                        {
                            continue;
                        }
                        m_immuneHumansInTrap.Add(human);
                        ActionExt.SafeInvoke<Character>(human.EventIgnoreHit, human);
                    }
                }
                else
                {
#if MP_CLIENT

                    if (m_activated || (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && SingletonGameObject<MultiPlayerManager>.Instance.IsClient()))
                    {
                        continue;
                    }
#endif

                    Character owner = m_owner;
                    if (owner == null)
                    {
                        owner = SingletonManual<Distributor>.Instance.GetTarget(victim);
                    }

                    if (victim.GetHealth().IsDead())
                    {
                        SingletonManual<TrapManager>.Instance.OnCatchTrap(this, victim, owner, false);

                        FakeActivate();

                        SingletonManual<TrapManager>.Instance.OnFreeTrap(victim, false);
                        break;
                    }
                    else if (victim.StateIsTrap() || (victim.StateIsTrapEnd() && victim.GetLastTrap() != null))
                    {
                        if (victim.GetLastTrap().GetTrapType().IsFoothold())
                        {
                            TrapFoothold foothold = victim.GetLastTrap() as TrapFoothold;
                            foothold.FreeTargetImideatly(false);
                            foothold.m_detach = true;
                            foothold.m_victim = null;
                            foothold.m_activated = true;
                        }
                    }
                    
                    Transform boneHandTrap = Utils.FindChildRecursive(victim.GetTransform(), "tag_trap_foothold");
                    gameObject.transform.parent = boneHandTrap;
                    gameObject.transform.localPosition = Vector3.zero;
                    gameObject.transform.localRotation = Quaternion.identity;

                    PlayGraphicsEffects(victim);
                    SingletonManual<TrapManager>.Instance.OnCatchTrap(this, victim, owner, false);
                    
                    if (victim.IsHuman())
                    {
                        CharacterHuman victimHuman = victim as CharacterHuman;

                        Weapon weaponLeft = victimHuman.GetWeaponLeft();
                        if (weaponLeft != null)
                        {
                            SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod<IWeaponDropListener>(i => i.OnWeaponDropOnTrap(weaponLeft));
                            victimHuman.DetachWeapon(weaponLeft);
                        }
                        Weapon weaponRight = victimHuman.GetWeaponRight();
                        if (weaponRight != null)
                        {
                            SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod<IWeaponDropListener>(i => i.OnWeaponDropOnTrap(weaponRight));
                            victimHuman.DetachWeapon(weaponRight);
                        }

                        if (victimHuman.IsMPPlayer())
                        {
                            DoDamage(victimHuman, m_generalDamage, PunchType.Bite, float.PositiveInfinity);

                            m_currentTapCount = UnityEngine.Random.Range(m_minTap, m_maxTap);

                            m_damageEndTime = Time.time + m_invertRate;
                            m_state = State.Closing;
                            m_soundState = State.Closing;
                        }
                        else
                        {
                            DoDamage(victimHuman, m_generalDamage, PunchType.Bite, float.PositiveInfinity, CharacterPart.PartHand);
                            if (victimHuman.GetHealth().IsDead())
                            {
                                m_state = State.Shutting;
                                m_soundState = State.Shutting;
                            }
                            else
                            {
                                m_state = State.Closing;
                                m_soundState = State.Closing;
                            }
                        }

                        if (victimHuman.IsMPPlayer())
                        {
                            CharacterHelper.DisableInput(victimHuman);
                        }

                        m_victim = victimHuman;
                        m_activated = true;
                        ActionExt.SafeInvoke(EventTrapActivated, this);
                        break;
                    }
                    else if (victim.IsLion())
                    {
                        CharacterLion lionVictim = victim as CharacterLion;
                        lionVictim.EndTrapTime();
                        DoDamage(lionVictim, m_generalDamage, PunchType.Bite, -1.0f);

                        m_state = State.Opening;
                        m_soundState = State.Opening;
                        m_victim = lionVictim;
                        m_activated = true;
                        ActionExt.SafeInvoke(EventTrapActivated, this);
                        break;
                    }
                }
            }
        }

        if (m_state == State.Closing)
        {
            PlaySound(m_closingSound);
            PlayAnimation("Closing");
        }
        else if (m_state == State.Shivering)
        {
            m_audioSource.loop = true;
            PlaySound(m_shiveringSound);
            PlayAnimationWithTap("Shivering");
        }
        else if (m_state == State.Opening)
        {
            m_audioSource.loop = false;
            PlaySound(m_openingSound);
            PlayAnimation("Opening");
        }
        else if (m_state == State.Shutting)
        {
            PlaySound(m_closingSound);
            PlayAnimation("Shutting");
        }

        if (m_detach)
        {
            if (Time.time > m_deleteTime && m_victim == null)
            {
                if (SingletonManual<CameraManager>.Instance.ObjectIsInvisible(gameObject.transform.position))
                {
                    gameObject.SetActive(false);
                    m_active = false;
                }
                else
                {
                    gameObject.transform.Translate(0f, -0.5f * Time.deltaTime, 0f);
                    if (m_startPos.y - gameObject.transform.position.y > 1f)
                    {
                        gameObject.SetActive(false);
                        m_active = false;
                    }
                }
            }
        }                    
        else
        {
            FreeVictim();
        }
    }

    public void FakeActivate() 
    {
        if (m_activated)
        {
            return;
        }

        m_detach = true;
        m_victim = null;
        m_activated = true;
        m_state = State.Shutting;
        m_soundState = State.Shutting;
        m_owner = null;
        m_isNeedOwnerCheck = false;
        m_deleteTime = Time.time;
        ActionExt.SafeInvoke(EventTrapActivated, this);
    }

    public void IncreaseTapCount() 
    {
        m_tapCounter++;
    }

    public void SetGeneralDamage(float damage)
    {
        m_generalDamage = damage;
    }

    public void SetAdditionalDamage(float damage)
    {
        m_additionalDamage = damage;
    }

    public Character Owner
    {
        get { return m_owner; }
    }

    public byte CurrentState
    {
        get { return (byte)m_state; }
        set { m_state = (State)value; }
    }
        
    public bool IsActivated
    {
        get { return m_activated; }
    }

    private void PlayAnimation(string name)
    {
        if (gameObject.animation.Play(name))
        {
            gameObject.animation[name].normalizedTime = m_playTime;
            m_playTime += Time.deltaTime;
            if (m_playTime >= gameObject.animation[name].length)
            {
                m_playTime = 0f;
                if (m_state == State.Opening)
                {
                    m_state = State.Number;
                }
                else
                {
                    m_state++;
                }

                m_audioSource.Stop();                
            }
        }
    }

    private void PlayAnimationWithTap(string name)
    {
        if (m_victim.IsHuman())
        {
            CharacterHuman victimHuman = m_victim as CharacterHuman;
            if (!victimHuman) return;

            if (victimHuman.IsMPPlayer() && m_tapCounter >= m_currentTapCount)
            {
                IncreaseState();
            }
			else if (m_lastTap != m_tapCounter || (!victimHuman.IsMPPlayer() && victimHuman.StateIsTrap()))
            {
                if (gameObject.animation.Play(name))
                {
                    gameObject.animation[name].normalizedTime = m_playTime;
                    m_playTime += Time.deltaTime;
                    if (m_playTime >= gameObject.animation[name].length)
                    {
                        m_playTime = 0f;
                        m_lastTap = m_tapCounter;
                    }
                }
            }
        }
    }

    private void FreeVictim()
    {
        if (m_victim && m_victim.IsHuman())
        {
            CharacterHuman victimHuman = m_victim as CharacterHuman;
            if (victimHuman.StateIsTaskEnd() || victimHuman.GetHealth().IsDead())
            {
                m_detach = true;
            }
            else if (victimHuman.GetHealth().IsFaint())
            {
                FreeTarget();
            }

            if (victimHuman.StateIsTrapEnd() && victimHuman.GetQTELion())
            {
                FreeTarget();
            }
        }
    }
    
    private void PlaySound(AudioClip clip)
    {
        if (m_state == m_soundState)
        {
            m_audioSource.clip = clip;
            m_audioSource.Play();
            m_soundState++;
        }
    }

    private void PlayGraphicsEffects(Character target)
    {
        List<Transform> effectPoints = target.GetEffectPoints();

        m_bestEffectPoint = Utils.GetBestEffectPoint(transform, effectPoints);
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
        {
            m_idBloodHitClub = m_effectManager.GetEffectId("BloodHitClub");
            m_effectManager.PlayEffect(m_idBloodHitClub, m_bestEffectPoint);
        }

        int idClangEffect = m_effectManager.GetEffectId("TrapClang");
        float radius = target.GetLocomotion().GetCharacterRadius() * 1.5f;
        Vector3 effectOffstet = (SingletonManual<CameraManager>.Instance.GetMainCamera().transform.position - m_bestEffectPoint.position).normalized * radius;
        GameObject fx = m_effectManager.PlayEffect(idClangEffect, m_bestEffectPoint);
        if (fx)
        {
            fx.transform.position = m_bestEffectPoint.position + effectOffstet;
        }
    }

    public override void OnCatch(Character target, Character initiator, bool mpForce = false)
    {
        base.OnCatch(target, initiator, mpForce);

#if MP_CLIENT
        if (!mpForce || (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && SingletonGameObject<MultiPlayerManager>.Instance.IsServer()))
        {
            return;
        }

        if (target.GetHealth().IsDead())
        {
            FakeActivate();
            return;
        }

        if (target.StateIsTrap() || (target.StateIsTrapEnd() && target.GetLastTrap() != null))
        {
            if (target.GetLastTrap().GetTrapType().IsFoothold())
            {
                TrapFoothold foothold = target.GetLastTrap() as TrapFoothold;
                foothold.FreeTargetImideatly(false);
                foothold.m_detach = true;
                foothold.m_victim = null;
                foothold.m_activated = true;
            }
        }
        m_active = m_activated = true;
        Transform boneHandTrap = Utils.FindChildRecursive(target.GetTransform(), "tag_trap_foothold");
        gameObject.transform.parent = boneHandTrap;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;

        PlayGraphicsEffects(target);

        CharacterHuman victimHuman = target as CharacterHuman;

        m_damageEndTime = Time.time + m_invertRate;
        m_playTime = 0f;
        if (m_state == State.Number)
        {
            m_state = State.Closing;
            m_soundState = State.Closing;
        }

        CharacterHelper.DisableInput(victimHuman);

        m_victim = target;
        m_currentTapCount = int.MaxValue;
        m_activated = true;
        ActionExt.SafeInvoke(EventTrapActivated, this);
#endif
    }

    public void SetOwner(Character owner, bool withoutCheck = false)
    {
        m_owner = owner;
        m_isNeedOwnerCheck = !withoutCheck && owner!=null;
    }

}
