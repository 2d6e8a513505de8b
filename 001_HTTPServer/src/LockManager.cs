/*
 * Tracks which opponent (a character or a cutter) each character is locked onto, and decides when
 * the player locks, unlocks or re-picks a target. Lock and Unlock check the request first. In
 * real-time multiplayer mode without mpForce they only raise the MP events and return. Otherwise
 * they store or clear the opponent, switch the player's fight or neutral camera and outline, and
 * notify events and listeners. Tick runs the single-player pass each frame in a fixed order:
 * AutoUnlock, then AutoLock, then AutoReroll. On a real-time multiplayer server Tick hands the
 * work to the MultiPlayerLockController created in Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LockManager : SingletonManual<LockManager>
{
    [SerializeField]
    private float   m_lockDistance                = 0.7f;
    [SerializeField]
    private float   m_playerLockDistance          = 5.0f;
    [SerializeField]
    private float   m_playerUnlockDistance        = 5.0f;
    [SerializeField]
    private float   m_playerUnlockLionDistance    = 7.1f;
    [SerializeField]
    private float   m_playerGroupLockDistance     = 15.0f;
    [SerializeField]
    private float   m_autoLockDelay               = 1.0f;
    [SerializeField]
    private float   m_rerollTime                  = 2.0f;
    [SerializeField]
    private float   m_pvpAutoLockDistanceAfterUnlock = 2.3f;

    /// <summary>
    /// Shared by SetAutoLock, Unlock (which clears it when it is the released opponent) and Tick,
    /// which passes it by ref to AutoUnlock and AutoLock.
    /// </summary>
    private Character   m_autoLockTarget          = null;
    private float       m_autoLockTimer           = 0.0f;
    /// <summary>
    /// AutoReroll countdown. It is reset to m_rerollTime in Init and on every frame the player has
    /// a character opponent.
    /// </summary>
    private float       m_time;

    /// <summary>
    /// Created only in Init on a real-time multiplayer server and null otherwise. Tick and DeInit
    /// touch it only under the same mode and server checks.
    /// </summary>
    private MultiPlayerLockController m_MPLockController = null;

    public event        Action<Character, Target> EventOnLock;
    public event        Action<Character, Target> EventOnUnlock;
    /// <summary>
    /// Raised instead of applying a lock when in real-time multiplayer mode and mpForce is false.
    /// </summary>
    public event        Action<Character, Target> EventMPOnLock;
    public event        Action<Character, Target> EventMPOnUnlock;
    protected ListenersContainer<ILockListener> m_lockListeners = new ListenersContainer<ILockListener>();
    public ListenersContainer<ILockListener> LockListeners()
    {
        return m_lockListeners;
    }

    public float PlayerGroupLockDistance { get { return m_playerGroupLockDistance; } }
    public MultiPlayerLockController MPLockController { get { return m_MPLockController; } }
    public float LockDistance { get { return m_lockDistance; } }

    /// <summary>
    /// The Conditional attribute removes every call unless DEBUG_LOCK_MANAGER is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LOCK_MANAGER")]
    void Log(string msg)
    {
    }

    public void Init()
    {
        m_time = m_rerollTime;
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            return;
        if (!SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
            return;
        m_MPLockController = new MultiPlayerLockController();
        m_MPLockController.Init();
    }

    /// <summary>
    /// Repeats Init's two checks, so the controller is deinitialised only where Init would have
    /// created it.
    /// </summary>
    public void DeInit()
    {
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            return;
        if (!SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
            return;
        m_MPLockController.DeInit();
    }

    /// <summary>
    /// While fighting, an opponent beyond the group distance passes only if the Distributor already
    /// counts it as an opponent. When not fighting, anything beyond m_playerLockDistance fails
    /// unless it is a lion. Example: not fighting, a human 6 units away gives 6 &gt; 5, so false; a
    /// lion at 6 gives true.
    /// </summary>
    public bool CheckPlayerDistances(Character character, Target newOpponent)
    {
        if (character.IsFighting())
        {
            if (!SingletonManual<Distributor>.Instance.IsOpponentExist(character, newOpponent.GetCharacter()) &&
                (Vector3.Distance(character.GetPosition(), newOpponent.GetPosition()) > m_playerGroupLockDistance))
            {
                return false;
            }
        }
        else if (Vector3.Distance(character.GetPosition(), newOpponent.GetPosition()) > m_playerLockDistance)
        {
            // A cutter target has no character, so it cannot use the lion exception.
            if (newOpponent.GetCharacter() == null || !newOpponent.GetCharacter().IsLion())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Checks run in order: dead locker, a human target held in a lion QTE (player only), distance
    /// rules (player only), then whether the target is the same as the current opponent.
    /// </summary>
    public bool IsCanLock(Character character, Target newOpponent, bool isPlayerLock)
    {
        if (character.GetHealth().IsDead())
            return false;

        if (isPlayerLock && newOpponent.GetCharacter() != null && newOpponent.GetCharacter().IsHuman())
        {
            if ((newOpponent.GetCharacter() as CharacterHuman).GetQTELion() != null)
                return false;
        }

        if (isPlayerLock && !CheckPlayerDistances(character, newOpponent))
            return false;

        // Refusing the current character or cutter stops Lock from unlocking and relocking the
        // same target.
        Target currentOpponent = character.GetOpponent();
        if (currentOpponent != null)
        {
            if (currentOpponent.GetCharacter() != null &&
                currentOpponent.GetCharacter() == newOpponent.GetCharacter())
            {
                return false;
            }

            if (currentOpponent.GetCutter() != null &&
                currentOpponent.GetCutter() == newOpponent.GetCutter())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// With mpForce true, both validation and the multiplayer redirect are skipped and the lock is
    /// applied locally.
    /// </summary>
    public void Lock(Character character, Target target, bool mpForce = false)
    {
        bool isPlayerLock = character.IsPlayer();
        // A new Target built from the argument is what gets stored as the opponent. The MP event
        // instead receives the caller's target.
        Target newOpponent = new Target(target);

        if (!mpForce)
        {
            if (!IsCanLock(character, newOpponent, isPlayerLock))
                return;

            if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {
                if (EventMPOnLock != null)
                    EventMPOnLock(character, target);
                return;
            }
        }
                
        Target currentOpponent = character.GetOpponent();
        // The old opponent is released with mpForce true, so its camera, outline and unlock events
        // run locally before the new lock, even in multiplayer mode.
        if (currentOpponent != null)
            Unlock(character, true);

        character.SetOpponent(newOpponent);

        if (isPlayerLock)
        {
            SingletonGameObject<QualityManager>.Instance.ApplyOutlineShader(newOpponent, true);

            if (newOpponent.GetCharacter() != null)
            {
                SingletonManual<Distributor>.Instance.SetTarget(character, newOpponent.GetCharacter());
                // A locked character also becomes the pending auto lock target, and its timer
                // restarts.
                SetAutoLock(newOpponent.GetCharacter());
            }
            else
                SingletonManual<Distributor>.Instance.SetTarget(character, newOpponent.GetCutter());

            SingletonManual<CameraManager>.Instance.SetCamera("CameraFight", false);

            // The character is tested through Unity's object-to-bool conversion. When there is
            // none, the cutter's outline controllers are used. Unlock resets the same controllers
            // with false.
            List<OutlineAnimationController> controllers = newOpponent.GetCharacter() ? newOpponent.GetCharacter().GetMeshController().OutlineControllers : newOpponent.GetCutter().OutlineControllers;
            controllers.ForEach((OutlineAnimationController c) => c.ResetAnimation(true));
        }

        // Events fire after the opponent is set, for non-players as well as the player.
        ActionExt.SafeInvoke(EventOnLock, character, newOpponent);
        m_lockListeners.CallMethod(i => i.OnLock(character, newOpponent));
    }

    public void SetAutoLock(Character autolock)
    {
        m_autoLockTarget = autolock;
        m_autoLockTimer = 0.0f;
    }

    /// <summary>
    /// Does nothing when there is no opponent. In multiplayer mode without mpForce, only
    /// EventMPOnUnlock is raised and the opponent stays set.
    /// </summary>
    public void Unlock(Character character, bool mpForce = false)
    {
        Target opponent = character.GetOpponent();
        if (opponent == null)
            return;

        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            if (EventMPOnUnlock != null)
                EventMPOnUnlock(character, opponent);
            return;
        }

        if (character.IsPlayer())
        {
            // Clearing the pending target when it is the released opponent keeps AutoLock from
            // locking straight back onto it.
            if (m_autoLockTarget == opponent.GetCharacter())
                m_autoLockTarget = null;

            SingletonGameObject<QualityManager>.Instance.ApplyOutlineShader(opponent, false);
            SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral", false);

            List<OutlineAnimationController> controllers = opponent.GetCharacter() ? opponent.GetCharacter().GetMeshController().OutlineControllers : opponent.GetCutter().OutlineControllers;
            controllers.ForEach((OutlineAnimationController c) => c.ResetAnimation(false));
        }
        else if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && character == m_autoLockTarget)
            m_autoLockTarget = null;

        // The opponent is cleared before the events, so listeners see the character unlocked but
        // still receive the released target as an argument.
        character.SetOpponent(null);

        ActionExt.SafeInvoke(EventOnUnlock, character, opponent);
        m_lockListeners.CallMethod(i => i.OnUnlock(character, opponent));
    }

    /// <summary>
    /// The argument is ignored. Any fall triggers a Distributor reroll.
    /// </summary>
    public void SomeBodyFallDown(Character who)
    {
        SingletonManual<Distributor>.Instance.ReRoll();
    }

    /// <summary>
    /// AutoUnlock runs before AutoLock, so a replacement auto lock target chosen this frame is
    /// already seen by AutoLock. A multiplayer client does nothing here.
    /// </summary>
    public void Tick()
    {
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            AutoUnlock(SingletonManual<CharacterManager>.Instance.GetPlayer(), ref m_autoLockTarget);
            AutoLock(SingletonManual<CharacterManager>.Instance.GetPlayer(), ref m_autoLockTarget, ref m_autoLockTimer);
            AutoReroll();
        }
        else if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
             m_MPLockController.Tick();
    }

    /// <summary>
    /// Each release case calls Unlock and then replaces the auto lock target with the Distributor's
    /// active opponent. Distance example: a human opponent at 5.5 is released (5.5 &gt; 5.0), while
    /// a lion at 5.5 stays locked until it passes 7.1.
    /// </summary>
    public void AutoUnlock(CharacterHuman character, ref Character autoLockTarget)
    {
        Target opponent = character.GetOpponent();
        if (opponent == null)
            return;

        float unlockDistance = m_playerUnlockDistance;
        if (opponent.GetCharacter() != null && opponent.GetCharacter().IsLion())
            unlockDistance = m_playerUnlockLionDistance;

        if (character.GetHealth().IsDead())
        {
            Unlock(character);
            autoLockTarget = GetNewAutoLockTarget(character);
            return;
        }

        // Both dead health and the dead state are required, so a dying opponent stays locked until
        // it enters its death state.
        if (opponent.GetCharacter() && opponent.GetCharacter().GetHealth().IsDead() && opponent.GetCharacter().StateIsDead())
        {
            Unlock(character);
            autoLockTarget = GetNewAutoLockTarget(character);
            return;
        }

        if (opponent.GetCutter())
        {
            if (opponent.GetCutter().IsBroken() || !opponent.GetCutter().IsCanLock())
            {
                Unlock(character);
                autoLockTarget = GetNewAutoLockTarget(character);
                return;
            }
        }

        // Dodging back releases at m_playerLockDistance, sooner than the general unlock distance.
        if (Vector3.Distance(character.GetPosition(), opponent.GetPosition()) > m_playerLockDistance && character.StateIsDodgeBack())
        {
            Unlock(character);
            autoLockTarget = GetNewAutoLockTarget(character);
            return;
        }

        if (Vector3.Distance(character.GetPosition(), opponent.GetPosition()) > unlockDistance)
        {
            Unlock(character);
            autoLockTarget = GetNewAutoLockTarget(character);
            return;
        }
        // Same rule as in IsCanLock: a human held in a lion QTE cannot stay locked.
        if (opponent.GetCharacter() && opponent.GetCharacter().IsHuman() && (opponent.GetCharacter() as CharacterHuman).GetQTELion() != null)
        {
            Unlock(character);
            autoLockTarget = GetNewAutoLockTarget(character);
            return;
        }
    }

    private Character GetNewAutoLockTarget(CharacterHuman character)
    {
        return SingletonManual<Distributor>.Instance.GetActiveOpponent(character);
    }

    /// <summary>
    /// First handles a run-to-target order, locking once within m_lockDistance and dropping the
    /// order if the target is held by a lion. Then the timed auto lock runs. The timer grows only
    /// while both characters are alive, the player is not already on this target or on a cutter, is
    /// standing still and is within m_playerLockDistance. Any failed condition resets it. Example:
    /// a 1.0 s delay at 60 fps locks after about 60 still frames.
    /// </summary>
    public void AutoLock(Character character, ref Character autoLockTarget, ref float autoLockTimer)
    {
        if (character.GetStateController().IsRunToTarget)
        {
            CharacterStateController state = character.GetStateController();
            // A cutter target yields a null character, which IsFightWithLion treats as false.
            if (IsFightWithLion(state.TargetOpp.GetCharacter()))
            {
                state.TargetOpp = null;
            }
            else
            {
                float distance = CharacterHelper.Distance(character, state.TargetOpp);
                if (distance < m_lockDistance)
                {
                    Target tmp = state.TargetOpp;
                    // TargetOpp is cleared before Lock, so the order is used up even if Lock
                    // refuses it.
                    state.TargetOpp = null;
                    SingletonManual<LockManager>.Instance.Lock(character, tmp);
                }
            }
            autoLockTimer = 0.0f;
        }
        if (autoLockTarget == null)
            return;

        if (autoLockTarget.GetHealth().IsDead())
        {
            autoLockTarget = null;
            return;
        }
        if (character.GetHealth().IsDead())
        {
            autoLockTimer = 0.0f;
            autoLockTarget = null;
            return;
        }
        if (character.GetOpponent() != null && character.GetOpponent().GetCharacter() == autoLockTarget)
        {
            autoLockTimer = 0.0f;
            return;
        }
        if (character.GetOpponent() != null && character.GetOpponent().GetCutter() != null)
        {
            autoLockTimer = 0.0f;
            return;
        }
        if (character.StateIsMoving())
        {
            autoLockTimer = 0.0f;
            return;
        }

        if (Vector3.Distance(character.GetPosition(), autoLockTarget.GetPosition()) > m_playerLockDistance)
        {
            autoLockTimer = 0.0f;
            return;
        }

        // The timer resets after Lock even if IsCanLock rejects the target, so the next try waits
        // another full delay.
        autoLockTimer += Time.deltaTime;
        if (autoLockTimer >= m_autoLockDelay)
        {
            Target t = new Target(autoLockTarget);
            Lock(character, t);
            autoLockTimer = 0.0f;
        }
    }

    /// <summary>
    /// Counts down only while the player's opponent is missing or is a cutter. Example: with 2.0 s,
    /// two seconds without a character opponent triggers ReRoll and restarts the countdown.
    /// </summary>
    private void AutoReroll()
    {
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        Target opponent = player.GetOpponent();
        if (opponent != null && opponent.GetCharacter() != null)
        {
            m_time = m_rerollTime;
            return;
        }

        m_time -= Time.deltaTime;
        if (m_time <= 0.0f)
        {
            SingletonManual<Distributor>.Instance.ReRoll();
            m_time = m_rerollTime;
        }
    }

    private bool IsFightWithLion(Character target)
    {
        // Null or non-human targets give false.
        CharacterHuman ch = target as CharacterHuman;
        return (ch != null) && (ch.GetQTELion() != null);
    }

    public float PlayerUnlockDistance
    {
        get { return m_playerUnlockDistance; }
    }

    public float PvpAutoLockDistanceAfterUnlock
    {
        get { return m_pvpAutoLockDistanceAfterUnlock; }
    }
}
