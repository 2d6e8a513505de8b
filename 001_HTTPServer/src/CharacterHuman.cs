/*
 * Runs a human fighter that tracks which weapon is in each hand, derives an ArmingType from that
 * pair and switches the combo controller and locomotion animations whenever that type changes. In
 * real-time multiplayer, AttachWeapon and DetachWeapon only raise EventMPAttachWeapon or
 * EventMPDetachWeapon unless mpForce is true, so the change is applied only when it comes back
 * through a call with mpForce set. Init fetches and starts the sibling components and, outside
 * real-time multiplayer, creates the bare-hands weapon. Tick advances those components and then
 * counts down the stun and breathing timers. Most StateIs* queries classify the locomotion task
 * dispatcher's current task through the active mode controller.
 */
using LORROTEC.MultiplayerCommands;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(StaminaControllerHuman))]
public class CharacterHuman : Character
{
    /// <summary>
    /// The cast to int of these values is passed as the combo mode and the animation set index in
    /// UpdateArmingType. Number is the count of real types and also the "none" result of
    /// GetArmingType and GetArmingTypeByName.
    /// </summary>
    public enum ArmingType
    {
        Handfight = 0,
        Sword = 1,
        Mace = 2,
        Spear = 3,
        Shield = 4,
        SwordSword = 5,
        SwordShield = 6,
        MaceShield = 7,
        Number = 8,
    }

    int m_level;
    int m_levelForShow;

#pragma warning disable 67
    /// <summary>
    /// Raised instead of changing the hands when real-time multiplayer is on and mpForce is false.
    /// The bool is doubleSwords for attach and noFreeHand for detach.
    /// </summary>
    public event Action<CharacterHuman, Weapon, bool> EventMPAttachWeapon;
    public event Action<CharacterHuman, Weapon, bool> EventMPDetachWeapon;
#pragma warning restore 67

    public event Action<CharacterHuman> EventFallDown;
    /// <summary>
    /// A plain public delegate, not an event, invoked through SafeInvoke in OnHitImmune.
    /// </summary>
    public Action<Character> EventIgnoreHit;

    [SerializeField]
    private Armor m_armor = null;
    [SerializeField]
    private Helmet m_helmet = null;
    [SerializeField]
    private DetachController m_detachController = new DetachController();
    [SerializeField]
    private SoundController m_sounds = null;

    /// <summary>
    /// Starts at Number so the first UpdateArmingType always sees a change and switches the combo
    /// mode and animations.
    /// </summary>
    private ArmingType m_armingType = ArmingType.Number;
    private WeaponHandfight m_handfight = null;
    private CharacterLocomotionHuman m_locomotion = null;
    private StaminaControllerHuman m_staminaController = null;
    private CharacterStateControllerHuman m_stateController = null;
    private MultipleEventController m_multipleEventController = null;
    private HitsInfo m_hitsInfo = null;
    /// <summary>
    /// Negative means not breathing. Tick counts it down only while it is at least zero, and
    /// re-enables the character once it drops below zero.
    /// </summary>
    private float m_breathingTime = -1;

    /// <summary>
    /// QTE partners are only stored here through the SetQTE* and GetQTE* pairs.
    /// </summary>
    private CharacterLion m_qteLion = null;
    private CharacterKolhid m_qteKolhid = null;
    private CharacterBerserker m_qteBerserker = null;
    private CharacterSpiculus m_qteSpiculus = null;
    private CharacterSpiculus m_qteSpiculusDagger = null;
    private Trap m_lastTrap = null;

    /// <summary>
    /// Calls to this are removed at compile time unless DEBUG_CHARACTER_HUMAN is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_CHARACTER_HUMAN")]
    private void Log(string msg)
    {
    }

    public void AttachWeapon(Weapon weapon)
    {
        // For AI, NeedTakeWeapon decides the outcome: 1 attaches normally, -1 attaches with
        // doubleSwords so a sword can go to the left hand, and any other result drops the pickup.
        if (IsAI())
        {
            int nRes = WeaponComparer.NeedTakeWeapon(this, weapon);
            if (nRes == 1)
            {
                AttachWeapon(weapon, false);
            }
            else if (nRes == -1)
            {
                AttachWeapon(weapon, true);
            }
        }
        else
        {
            AttachWeapon(weapon, false);
        }
    }

    /// <summary>
    /// Hand rules by weapon type. A spear empties both hands and takes the right. A mace replaces
    /// the right hand and drops a left-hand sword but keeps a shield. A shield replaces the left
    /// hand and drops a right-hand spear. The inner detaches pass noFreeHand false and mpForce
    /// true, so they apply locally at once without moving swords between hands or recomputing the
    /// arming type halfway through.
    /// </summary>
    public void AttachWeapon(Weapon weapon, bool doubleSwords, bool mpForce = false)
    {
        // Without mpForce in real-time multiplayer the hands are left unchanged and only the event
        // is raised.
        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            if (EventMPAttachWeapon != null)
            {
                EventMPAttachWeapon(this, weapon, doubleSwords);
            }
            return;
        }

        switch (weapon.GetWeaponType())
        {
            case Weapon.Type.Spear:
                PlayDetachSound(m_rightHand);
                DetachWeapon(m_leftHand, false, true);
                DetachWeapon(m_rightHand, false, true);
                m_rightHand = weapon;
                break;
            case Weapon.Type.Sword:
                // A second sword goes to the left hand when the right already holds a sword and
                // either doubleSwords is set or the left also holds a sword. Example: right sword,
                // empty left, doubleSwords true gives SwordSword. With doubleSwords false and an
                // empty left, the right sword is replaced instead.
                if (m_rightHand != null && m_rightHand.IsSword())
                {
                    if (doubleSwords || m_leftHand && m_leftHand.IsSword())
                    {
                        PlayDetachSound(m_leftHand);
                        DetachWeapon(m_leftHand, false, true);
                        m_leftHand = weapon;
                    }
                    else
                    {
                        PlayDetachSound(m_rightHand);
                        DetachWeapon(m_rightHand, false, true);
                        m_rightHand = weapon;
                    }
                }
                else
                {
                    PlayDetachSound(m_rightHand);
                    DetachWeapon(m_rightHand, false, true);
                    m_rightHand = weapon;
                }
                break;
            case Weapon.Type.Mace:
                PlayDetachSound(m_rightHand);
                if (m_leftHand != null && m_leftHand.IsSword())
                {
                    DetachWeapon(m_leftHand, false, true);
                }
                DetachWeapon(m_rightHand, false, true);
                m_rightHand = weapon;
                break;
            case Weapon.Type.Shield:
                PlayDetachSound(m_leftHand);
                if (m_rightHand != null && m_rightHand.IsSpear())
                {
                    PlayDetachSound(m_rightHand);
                    DetachWeapon(m_rightHand, false, true);
                }
                DetachWeapon(m_leftHand, false, true);
                m_leftHand = weapon;
                break;
            case Weapon.Type.Handfight:
            default:
                Assert.Throw("Logic error!");
                break;
        }
        // Attaching comes before NormalizeSwords and UpdateArmingType because both read the final
        // state of the hands.
        weapon.Attach(this);
        NormalizeSwords();
        UpdateArmingType();
        UpdateRespawnData();
        SaveBaseColor();
    }

    /// <summary>
    /// Writes the shop ids of the current hand weapons into this player's lobby respawn data, and
    /// only in real-time multiplayer. Each weapon is matched to a shop item by comparing its name
    /// with the item's m_name. An empty hand or a weapon with no matching item gives -1.
    /// </summary>
    private void UpdateRespawnData()
    {
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            return;
        }

        MultiPlayerSessionBase curSession = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        LORROTEC.MultiplayerCommands.PlayerInfo playerInfo = curSession.GetPlayerInfo(this);
        if (playerInfo != null)
        {
            // The data is read from the lobby, edited and then stored back with SetRespawnData.
            LORROTEC.MultiplayerCommands.RespawnData data = curSession.GetLobby().GetRespawnData(playerInfo.Id);
            if (m_rightHand != null)
            {
                ShopItem item = Singleton<ShopManager>.Instance.GetItems<ShopItem>().Find(item1 => item1.m_name == m_rightHand.GetName());
                data.m_firstWeaponID = item != null ? item.m_id : -1;
            }
            else
            {
                data.m_firstWeaponID = -1;
            }
            if (m_leftHand != null)
            {
                ShopItem item = Singleton<ShopManager>.Instance.GetItems<ShopItem>().Find(item1 => item1.m_name == m_leftHand.GetName());
                data.m_secondWeaponID = item != null ? item.m_id : -1;
            }
            else
            {
                data.m_secondWeaponID = -1;
            }

            curSession.GetLobby().SetRespawnData(playerInfo.Id, data);
        }
        else
        {
            Assert.Throw("Character " + name + " wasn't found in current session!");
        }
    }

    /// <summary>
    /// The multiple event controller exists only for players, so it is released only when it was
    /// created.
    /// </summary>
    public override void DeInit()
    {
        base.DeInit();
        m_stateController.DeInit();
        if (m_multipleEventController != null)
        {
            m_multipleEventController.DeInit();
            m_multipleEventController = null;
        }
        m_detachController.DeInit();
        m_sounds.DeInit();
        GetMeshController().DeInit();
    }

    /// <summary>
    /// Goes through noFreeHand true, so a left-hand sword moves over to the freed right hand and
    /// the arming type is recomputed.
    /// </summary>
    public override void DetachWeapon(Weapon weapon)
    {
        DetachWeapon(weapon, true);
    }

    /// <summary>
    /// A null weapon is ignored. A weapon held in neither hand changes nothing, but with noFreeHand
    /// set the arming type is still recomputed.
    /// </summary>
    public void DetachWeapon(Weapon weapon, bool noFreeHand, bool mpForce = false)
    {
        if (weapon == null)
        {
            return;
        }

        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            if (EventMPDetachWeapon != null)
            {
                EventMPDetachWeapon(this, weapon, noFreeHand);
            }
            return;
        }

        if (m_rightHand == weapon)
        {
            weapon.Detach();
            m_rightHand = null;

            // When the right hand is freed and the left holds a sword, that sword is detached and
            // reattached with doubleSwords. Because the right hand is now empty, the Sword case
            // puts it in the right hand. Example: SwordSword losing its right sword becomes Sword,
            // held in the right hand.
            if (noFreeHand && m_leftHand != null && m_leftHand.IsSword())
            {
                Weapon hand = m_leftHand;
                DetachWeapon(hand, true, mpForce);
                AttachWeapon(hand, true, mpForce);
            }
        }
        else if (m_leftHand == weapon)
        {
            weapon.Detach();
            m_leftHand = null;
        }

        if (noFreeHand)
        {
            UpdateArmingType();
        }
    }

    public ArmingType GetArmingType()
    {
        return m_armingType;
    }

    /// <summary>
    /// The right hand decides the type, with Number meaning an empty hand. Examples: right Mace
    /// with left Shield gives MaceShield; right empty with left Shield gives Shield; both empty
    /// give Handfight; a right Spear gives Spear whatever the left holds. A shield or Handfight in
    /// the right hand asserts and returns Number.
    /// </summary>
    static public ArmingType GetArmingType(Weapon.Type left, Weapon.Type right)
    {
        switch (right)
        {
            case Weapon.Type.Mace:
                return left != Weapon.Type.Shield ? ArmingType.Mace : ArmingType.MaceShield;
            case Weapon.Type.Spear:
                return ArmingType.Spear;
            case Weapon.Type.Sword:
                if (left == Weapon.Type.Sword)
                {
                    return ArmingType.SwordSword;
                }
                return left != Weapon.Type.Shield ? ArmingType.Sword : ArmingType.SwordShield;
            case Weapon.Type.Shield:
                Assert.Throw("Shield must be in left hand!");
                return ArmingType.Number;
            case Weapon.Type.Number:
                if (left == Weapon.Type.Shield)
                {
                    return ArmingType.Shield;
                }
                return ArmingType.Handfight;
            case Weapon.Type.Handfight:
            default:
                Assert.Throw("WTF!?");
                return ArmingType.Number;
        }
    }
    
    static public int GetArmingTypeByName(string name)
    {
        // Compares name with each enum name in order and returns the index of the first match. An
        // unknown name asserts and returns the count.
        for (ArmingType type = ArmingType.Handfight; type < ArmingType.Number; ++type)
        {
            if (type.ToString() == name)
            {
                return (int)type;
            }
        }
        Assert.Throw("Unknown arming type name '" + name + "'!");
        return (int)ArmingType.Number;
    }

    static public int GetArmingTypeNumber()
    {
        return (int)ArmingType.Number;
    }

    public override bool GetGodMode()
    {
        // Reports god mode only when both the base character and the stamina controller have it
        // on. SetGodMode sets both.
        return base.GetGodMode() && m_staminaController.GetGodMode();
    }

    private bool m_gameOver = false;
    public bool GetGameOver() { return m_gameOver; }

    public override WeaponHandfight GetHandfight()
    {
        return m_handfight;
    }

    public void SetHandfight(WeaponHandfight handfight)
    {
        m_handfight = handfight;
    }

    public HitsInfo GetHitsInfo()
    {
        return m_hitsInfo;
    }

    public override Trap GetLastTrap()
    {
        return m_lastTrap;
    }

    public int GetLevel()
    {
        return m_level;
    }

    public int GetLevelForShow()
    {
        return m_levelForShow;
    }

    public CharacterLocomotionHuman GetLocomotion()
    {
        return m_locomotion;
    }

    protected override CharacterLocomotion GetLocomotionInside()
    {
        return GetLocomotion();
    }

    public SoundController GetSounds()
    {
        return m_sounds;
    }

    public StaminaControllerHuman GetStamina()
    {
        return m_staminaController;
    }

    protected override StaminaController GetStaminaInside()
    {
        return GetStamina();
    }

    public CharacterStateControllerHuman GetStateController()
    {
        return m_stateController;
    }

    protected override CharacterStateController GetStateControllerInside()
    {
        return GetStateController();
    }

    public MultipleEventController GetMultipleEventController()
    {
        return m_multipleEventController;
    }

    public DetachController GetDetachController()
    {
        return m_detachController;
    }

    private float m_stunningTime;

    public float GetStunningTime()
    {
        return m_stunningTime;
    }

    public CharacterLion GetQTELion()
    {
        return m_qteLion;
    }

    public CharacterKolhid GetQTEKolhid()
    {
        return m_qteKolhid;
    }

    public CharacterBerserker GetQTEBerserker()
    {
        return m_qteBerserker;
    }

    public CharacterSpiculus GetQTESpiculus()
    {
        return m_qteSpiculus;
    }

    public CharacterSpiculus GetQTESpiculusDagger()
    {
        return m_qteSpiculusDagger;
    }

    public override Weapon GetWeaponMain()
    {
        // Priority is right hand, then left hand, then bare hands. In real-time multiplayer, bare
        // hands are only present if SetHandfight supplied them, because Init does not create them
        // there.
        if ( m_rightHand != null )
            return m_rightHand;
        if ( m_leftHand != null )
            return m_leftHand;
        return m_handfight;
    }

    public override void Init()
    {
        // The multiple event controller and HitsInfo exist only for players. The mesh controller
        // and sounds are set up before base.Init, and the sibling components are fetched after it.
        if ( IsPlayer() )
        {
            m_multipleEventController = new MultipleEventController();
            m_multipleEventController.Init(this);
        }

        m_meshController = new CharacterMeshControllerHuman();

        m_sounds.Init(this);

        base.Init();

        m_locomotion = GetComponent<CharacterLocomotionHuman>();
        m_staminaController = GetComponent<StaminaControllerHuman>();
        m_stateController = GetComponent<CharacterStateControllerHuman>();

        if ( IsPlayer() )
        {
            m_hitsInfo = new HitsInfo();
            m_hitsInfo.Init( GetCharacterType() );
        }

        m_locomotion.Init();

        m_staminaController.Init(this);
        m_stateController.Init();
        m_detachController.Init();

        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            string handfight;
            // The bare-hands prefab depends on body type: giant, then fat, then the standard one.
            // With both hands empty, the following UpdateArmingType yields Handfight.
            if (IsGiant())
            {
                handfight = "Prefabs/Weapons/HandfightGiant";
            }
            else if (IsFat())
            {
                handfight = "Prefabs/Weapons/HandfightFat";
            }
            else
            {
                handfight = "Prefabs/Weapons/Handfight";
            }
            m_handfight = SingletonManual<WeaponManager>.Instance.CreateWeapon(handfight, Weapon.SourceType.Native) as WeaponHandfight;
            m_handfight.Attach(this);
            UpdateArmingType();
        }
    }

    /// <summary>
    /// When both hands hold swords and CompareWeapon(right, left) is negative, the right sword is
    /// detached, which moves the left sword to the right hand, and is then reattached with
    /// doubleSwords, which puts it in the left hand. Example: right A and left B with
    /// CompareWeapon(A, B) &lt; 0 end as right B and left A. mpForce true keeps this local even in
    /// multiplayer.
    /// </summary>
    private void NormalizeSwords()
    {
        if (m_rightHand != null && m_leftHand != null)
        {
            if (m_rightHand.IsSword() && m_leftHand.IsSword())
            {
                if (WeaponComparer.CompareWeapon(m_rightHand, m_leftHand) < 0)
                {
                    Weapon swap = m_rightHand;
                    DetachWeapon(m_rightHand, true, true);
                    AttachWeapon(swap, true, true);
                }
            }
        }
    }
    protected override void OnDoAttack()
    {
        base.OnDoAttack();
        m_sounds.PlaySound(SoundController.SoundType.attack);
    }

    /// <summary>
    /// Each list holds an attacker at most once per attack. The handler subscribed to that
    /// attacker's EventAttackEnd removes it and unsubscribes itself, so the dodge or ignore
    /// notification fires only once per attack.
    /// </summary>
    List<Character> m_opponentsDodge = new List<Character>();
    List<Character> m_opponentsImmuneHit = new List<Character>();
    public void OnAttackEnd(Character current)
    {
        m_opponentsDodge.Remove(current);
        current.EventAttackEnd -= OnAttackEnd;
    }
    public void OnHitImmuneListRemove(Character current)
    {
        m_opponentsImmuneHit.Remove(current);
        current.EventAttackEnd -= OnHitImmuneListRemove;
    }

    public void OnDodge(Character attacker)
    {
        if (m_opponentsDodge.Contains(attacker))
            return;

        m_opponentsDodge.Add(attacker);
        attacker.EventAttackEnd += OnAttackEnd;

        // EventSuccessfulPlayerDodge is raised only on the first dodge of each attacker's attack.
        if (this.EventSuccessfulPlayerDodge != null)
            this.EventSuccessfulPlayerDodge(attacker, this);
    }

    public void OnHitImmune(Character attacker)
    {
        if (m_opponentsImmuneHit.Contains(attacker))
            return;

        m_opponentsImmuneHit.Add(attacker);
        attacker.EventAttackEnd += OnHitImmuneListRemove;

        EventIgnoreHit.SafeInvoke(this);
    }

    protected override void OnTakeHit()
    {
        base.OnTakeHit();
        // A foothold trap turns head look off until OnFreeFromTrap turns it back on.
        if (m_receivePunchInfo.m_trap)
        {
            m_lastTrap = m_receivePunchInfo.m_trap;
            if (m_lastTrap.GetTrapType().IsFoothold() && GetHeadLookController())
                GetHeadLookController().IsEnabled = false;
        }

        if (!m_receivePunchInfo.m_beBlocked)
        {
            // The hurt sound plays for every unblocked hit except one from the Spiculus boss
            // during its sand attack.
            if ( m_receivePunchInfo.m_enemy == null ||
                !m_receivePunchInfo.m_enemy.IsBossSpiculus() ||
                !m_receivePunchInfo.m_enemy.StateIsSandAttack() )
            {
                m_sounds.PlaySound(SoundController.SoundType.hurt);
            }
        }

        // A main-weapon super-hit sound that was playing is faded when the hit lands.
        WeaponSoundController sound = GetWeaponMain().GetSounds();
		if ( sound.GetLastSound() == WeaponSoundController.SoundType.superHitStart ||
			 sound.GetLastSound() == WeaponSoundController.SoundType.superHitEnd )
		{
			sound.FadeSound( sound.GetLastSound() );
		}
    }

    /// <summary>
    /// A positive time disables the character. Players are re-enabled right after, so only
    /// non-players stay disabled until Tick counts the time below zero. A time of zero disables
    /// nothing, and the next Tick takes it below zero and calls Enable.
    /// </summary>
    public void SetBreathingTime(float time)
    {
        if (time > 0.0f)
        {
            CharacterHelper.Disable(this);
        }
        if (IsPlayer())
        {
            CharacterHelper.Enable(this);
        }
        m_breathingTime = time;
    }

    public override void SetGodMode(bool godMode)
    {
        base.SetGodMode(godMode);
        m_staminaController.SetGodMode(godMode);
    }

    public void SetGameOver(bool val) { m_gameOver = val;}

    public override void SetLevel(int level)
    {
        base.SetLevel(level);
        m_level = level;
    }

    public override void SetLevelForShow(int level)
    {
        base.SetLevelForShow(level);
        m_levelForShow = level;
    }

    public void SetStunningTime(float time)
    {
        // A new stun can only lengthen the current one, except that zero clears it. Example: with
        // 1.5 remaining, 1.0 is ignored and 2.0 is taken.
        if (time == 0.0f || time > m_stunningTime )
        {
            m_stunningTime = time;
        }
    }

    public void SetQTELion(CharacterLion value) { m_qteLion = value;}
    public void SetQTEKolhid(CharacterKolhid value) { m_qteKolhid = value;}
    public void SetQTEBerserker(CharacterBerserker value) { m_qteBerserker = value; }
    public void SetQTESpiculus(CharacterSpiculus value) { m_qteSpiculus = value; }
    public void SetQTESpiculusDagger(CharacterSpiculus value) { m_qteSpiculusDagger = value; }
    public override bool StateIsAttacking()
    {
        return GetLocomotion().GetState().m_isAttackTask;
    }

    public override bool StateIsBlocking()
    {
        // m_valid marks a punch received during this tick and is cleared at the end of Tick. While
        // it is set, the punch's blocked flag is the answer. Otherwise the current task must be a
        // blocking task, or the character must be AI, and the Block action must be nonzero.
        if (GetReceivePunch().m_valid)
        {
            return GetReceivePunch().m_beBlocked;
        }
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        bool blocking = GetLocomotion().GetActiveModeController().IsBlocking(currentTask) || IsAI();
        return blocking && m_stateController.State(CharacterStateControllerHuman.Action.Block) != 0.0f;
    }

    public override bool StateIsBreathing()
    {
        if (m_breathingTime > 0.0f)
        {
            return true;
        }
        return false;
    }

    public bool StateIsDodgeBack()
    {
        if (IsFighting() && !GetHealth().IsDead())
        {
            int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
            return GetLocomotion().GetModeFight().IsDodgeBack(currentTask);
        }
        return false;
    }

    public bool StateIsDodgeSide()
    {
        if (IsFighting() && !GetHealth().IsDead())
        {
            int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
            return GetLocomotion().GetModeFight().IsDodgeSide(currentTask);
        }
        return false;
    }

    public override bool StateIsFlying()
    {
        // Flying means being in a hit task caused by a special punch that was not blocked.
        if ( GetLocomotion().GetState().m_isHitTask && m_receivePunchInfo.IsSpecial() && !m_receivePunchInfo.m_beBlocked )
        {
            return true;
        }
        return false;
    }

    public override bool StateIsFunny()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetActiveModeController().IsFunnyTask(currentTask);
    }

    public bool StateIsHitting()
    {
        return GetLocomotion().GetState().m_isHitTask;
    }

    public override bool StateIsHittingAndBlockAllowed()
    {
        CharacterLocomotionHuman.State state = GetLocomotion().GetState();
        float time = GetLocomotion().GetTaskDispather().GetCurrentTask().GetCurrentTime();
        // True once the current hit task's time has reached its no-hit-end marker. A negative
        // marker means there is none, so the result is false.
        return state.m_isHitTask && state.m_mrkNohitEnd >= 0.0f && time >= state.m_mrkNohitEnd;
    }

    public override bool StateIsMoving()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        int nextTask = GetLocomotion().GetTaskDispather().GetNextTaskID();
        // Counts a run-to-target, and a move task that is either current or queued next.
        return this.GetStateController().IsRunToTarget ||
            GetLocomotion().GetActiveModeController().IsMoveTask(currentTask) ||
            GetLocomotion().GetActiveModeController().IsMoveTask(nextTask);
    }

    public override bool StateIsRun()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        int nextTask = GetLocomotion().GetTaskDispather().GetNextTaskID();
        return GetLocomotion().GetActiveModeController().IsRunTask(currentTask) ||
            GetLocomotion().GetActiveModeController().IsRunTask(nextTask);
    }

    public override bool StateIsStanding()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetActiveModeController().IsStandTask(currentTask) && !this.GetStateController().IsRunToTarget;
    }

    public override bool StateIsStunning()
    {
        return m_stunningTime > 0.0f;
    }


    /// <summary>
    /// Set on the tick the stun countdown reaches zero and cleared on the next tick with no stun,
    /// so it stays true for one tick unless a new stun starts.
    /// </summary>
    bool m_stunningEnd = false;
    public bool StateIsStunningEnd()
    {
        return m_stunningEnd;
    }

    public bool StateIsTaskEnd()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetActiveModeController().IsEndTask(currentTask);
    }
 
    /// <summary>
    /// Uses the same end-task test as StateIsTaskEnd.
    /// </summary>
    public bool StateIsFootholdEnd()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetActiveModeController().IsEndTask(currentTask);
    }
   
    public bool StateIsTaskEndHandsOfFate()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetActiveModeController().IsEndHandsOfFateTask(currentTask);
    }

    public bool StateIsTriumph()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetActiveModeController().IsTriumphTask(currentTask);
    }

    public override bool StateIsWin()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        return GetLocomotion().GetModeNormal().IsWinTask(currentTask);
    }

    public override bool StateIsDead()
    {
        int currentTask = GetLocomotion().GetTaskDispather().GetCurrentTaskID();
        // Dead only once the dead task's time has passed its "mrk_death" marker frame. Earlier in
        // that task this returns false.
        if (GetLocomotion().GetActiveModeController().IsDeadTask(currentTask))
        {
            float time = GetLocomotion().GetTaskDispather().GetCurrentTask().GetCurrentTime();
            float deathFrame = CharacterTaskHelper.GetMarkerFrame(GetLocomotion().GetTaskDispather().GetCurrentTask(), "mrk_death");
            if (time > deathFrame)
            {
                return true;
            }
        }
        return false;
    }

    

    void PlayDetachSound(Weapon weapon)
    {
        if (weapon != null)
        {
            weapon.GetSounds().PlaySound(WeaponSoundController.SoundType.putOff);
        }
    }

    public void OnFallDown()
    {
        if (this.EventFallDown != null)
        {
            this.EventFallDown(this);
        }
    }

    /// <summary>
    /// The stun and breathing timers count down after the components tick. The punch validity is
    /// cleared last, so the punch is visible to StateIsBlocking only during the tick it arrived.
    /// </summary>
    public override void Tick()
    {
        base.Tick();

        GetHealth().Tick();
        m_staminaController.Tick();
        m_sounds.Tick();
        m_stateController.Tick();
        m_locomotion.Tick();
        m_detachController.Tick();

        if (m_stunningTime > 0.0f)
        {
            m_stunningTime -= Time.deltaTime;
            if (m_stunningTime <= 0.0f)
            {
                m_stunningEnd = true;
            }
        }
        else
        {
            m_stunningEnd = false;
        }

        if (m_breathingTime >= 0.0f)
        {
            m_breathingTime -= Time.deltaTime;
            if (m_breathingTime < 0.0f)
            {
                CharacterHelper.Enable(this);
            }
        }

        GetReceivePunch().m_valid = false;
    }

    void UpdateArmingType()
    {
        ArmingType oldArmingType = m_armingType;
        // An empty hand is passed as Number. The combo mode and the animation set are switched
        // only when the result differs from the previous type.
        Weapon.Type left = m_leftHand != null ? m_leftHand.GetWeaponType() : Weapon.Type.Number;
        Weapon.Type right = m_rightHand != null ? m_rightHand.GetWeaponType() : Weapon.Type.Number;
        m_armingType = GetArmingType(left, right);
        if (m_armingType != oldArmingType)
        {
            GetComboController().SwichMode((int)GetArmingType());
            GetLocomotion().SwitchAnimationsInSwitchTask((int)GetArmingType());
        }
    }

    public CharacterMeshControllerHuman GetMeshController()
    {
        // Init always assigns a CharacterMeshControllerHuman, so this cast holds after Init.
        return m_meshController as CharacterMeshControllerHuman;
    }

    public override void OnFreeFromTrap()
    {
        // Turns back on the head look that OnTakeHit turned off for foothold traps.
        base.OnFreeFromTrap();
        if (GetHeadLookController())
            GetHeadLookController().IsEnabled = true;
    }
}
