/*
 * Drives a human character's animations on the game-over screen. OnActivate picks the opening
 * animation from the outcome: a triumph on victory, a shame pose for a surviving player, and
 * otherwise a bribe scene in which the character is moved to the bribe tag and a killer is given
 * an executor weapon. StartSpare and StartExecution are called afterwards to pick the spare or
 * execution animation that fits the killer's body type. Each Tick then runs a small Wait-to-Number
 * state machine that queues a standing loop once a bribe animation is current, and raises
 * OnHandsUpOptions when the triumph animation reaches its hands-up marker.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerHumanGameOver : CharacterModeControllerHuman
{
    /// <summary>
    /// Wait is the starting value because m_state is never initialized and enum fields default to
    /// 0; Number is reached after the standing loop is queued, and nothing in this class leaves it.
    /// </summary>
    public enum State
    {
        Wait = 0,
        Number
    }

    /// <summary>
    /// Raised through OnHandsUp from Tick, once per pending marker, when the player's triumph
    /// animation passes its hands-up marker.
    /// </summary>
    public event Action OnHandsUpOptions;

    State m_state;

    #region LegacyAnimation indexes
    /// <summary>
    /// Task indices, -1 until Init looks them up by name. The unsuffixed Spare and Execution fields
    /// are not looked up; StartSpare and StartExecution copy one of the per-body-type variants into
    /// them.
    /// </summary>
    int m_idTriumphLong = -1;
    int m_idShamePower = -1;
    int m_idShameLow = -1;
    int m_idBribePlayerStand = -1;
    int m_idBribePlayerSpare = -1;
    int m_idBribePlayerSpareByStandard = -1;
    int m_idBribePlayerSpareByFat = -1;
    int m_idBribePlayerSpareByGiant = -1;
    int m_idBribePlayerExecution = -1;
    int m_idBribePlayerExecutionByStandard = -1;
    int m_idBribePlayerExecutionByFat = -1;
    int m_idBribePlayerExecutionByGiant = -1;
    int m_idBribeKillerFightStand = -1;
    int m_idBribeKillerSpare = -1;
    int m_idBribeKillerExecution = -1;
    int m_idBribeKillerNeutralStand = -1;
    #endregion

    /// <summary>
    /// Playback time of the mrk_hands_up marker within Triumph Long, read in OnActivate on victory.
    /// A negative value means no hands-up event is pending, and Tick resets it to -1 after firing
    /// so the event is raised only once.
    /// </summary>
    float m_mrkTimeHandsUp = -1f;

    public CharacterModeControllerHumanGameOver()
        : base(CharacterModeControllerHuman.Type.GameOver)
    {
    }

    /// <summary>
    /// A living player gets the low shame animation and a dead player the spare animation matching
    /// the killer's body type; any other character plays the killer's spare animation. The killer
    /// argument is only read in the dead-player branch.
    /// </summary>
    public void StartSpare(Character killer = null)
    {
        if (GetCharacter().IsPlayer())
        {
            if (GetCharacter().GetHealth().IsAlive())
            {
                QueueTask(m_idShameLow);
            }
            else
            {
                switch (killer.GetCharacterType())
                {
                    // Thin, AI standard and multiplayer standard killers share the standard
                    // animation set.
                    case Character.Type.AI_Thin:
                    case Character.Type.AI_Standard:
                    case Character.Type.MP_Standard:
                        m_idBribePlayerSpare = m_idBribePlayerSpareByStandard;
                        break;
                    case Character.Type.AI_Giant:
                        m_idBribePlayerSpare = m_idBribePlayerSpareByGiant;
                        break;
                    case Character.Type.AI_Fat:
                        m_idBribePlayerSpare = m_idBribePlayerSpareByFat;
                        break;
                        
                    default:
                        Assert.Throw("Unknown type of character " + killer.GetCharacterType());
                        break;
                }
                // Stored in m_idBribePlayerSpare as well as queued, because TickPlayer compares
                // the current task with this field to know when to switch to the standing loop.
                QueueTask(m_idBribePlayerSpare);
            }
        }
        else
        {
            QueueTask(m_idBribeKillerSpare);
        }
    }

    /// <summary>
    /// Same body-type selection as StartSpare, but the player branch does not check whether the
    /// player is alive, so the killer argument is read whenever this character is the player.
    /// </summary>
    public void StartExecution(Character killer = null)
    {
        if (GetCharacter().IsPlayer())
        {
            switch (killer.GetCharacterType())
            {
                case Character.Type.AI_Thin:
                case Character.Type.AI_Standard:
                case Character.Type.MP_Standard:
                    m_idBribePlayerExecution = m_idBribePlayerExecutionByStandard;
                    break;
                case Character.Type.AI_Giant:
                    m_idBribePlayerExecution = m_idBribePlayerExecutionByGiant;
                    break;
                case Character.Type.AI_Fat:
                    m_idBribePlayerExecution = m_idBribePlayerExecutionByFat;
                    break;

                default:
                    Assert.Throw("Unknown type of character " + killer.GetCharacterType());
                    break;
            }
            QueueTask(m_idBribePlayerExecution);
        }
        else
        {
            QueueTask(m_idBribeKillerExecution);
        }
    }

    /// <summary>
    /// base.Tick runs first so m_curTask and m_curID are up to date before the hands-up check and
    /// the state machines read them.
    /// </summary>
    public override void Tick()
    {
        base.Tick();

        if (GetCharacter().IsPlayer())
        {
            if (m_mrkTimeHandsUp >= 0f)
            {
                // Fires only while Triumph Long itself is playing and its time is past the marker;
                // e.g. with a marker at 1.2, the first tick whose playback time exceeds 1.2 fires
                // it.
                if (m_curTask == m_tasks[m_idTriumphLong] && m_curTask.GetCurrentTime() > m_mrkTimeHandsUp)
                {
                    m_mrkTimeHandsUp = -1f;
                    OnHandsUp();
                }
            }
            TickPlayer();
        }
        else
        {
            TickKiller();
        }
        ProcessBreath();
    }

    /// <summary>
    /// Once either of the killer's bribe animations is current, queues the neutral stand loop one
    /// time and moves to Number so it is not queued again.
    /// </summary>
    public void TickKiller()
    {
        switch (m_state)
        {
            case State.Wait:
                if (m_curID == m_idBribeKillerExecution || m_curID == m_idBribeKillerSpare)
                {
                    QueueTask(m_idBribeKillerNeutralStand);
                    m_state = State.Number;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Player counterpart of TickKiller; here only the spare animation leads to the standing loop.
    /// </summary>
    public void TickPlayer()
    {
        switch (m_state)
        {
            case State.Wait:
                if (m_curID == m_idBribePlayerSpare)
                {
                    QueueTask(m_idBribePlayerStand);
                    m_state = State.Number;
                }
                break;
            default:
                break;
        }
    }

    public override void Init(CharacterLocomotion locomotion)
    {
        // base.Init runs before the name lookups below.
        base.Init(locomotion);

        m_idTriumphLong = GetTaskID("Triumph Long");
        m_idShamePower = GetTaskID("Shame Power");
        m_idShameLow = GetTaskID("Shame Low");

        m_idBribePlayerStand = GetTaskID("Bribe Player Stand");

        m_idBribePlayerSpareByStandard = GetTaskID("Bribe Player Spare by Standard");
        m_idBribePlayerExecutionByStandard = GetTaskID("Bribe Player Execution by Standard");

        m_idBribePlayerSpareByFat = GetTaskID("Bribe Player Spare by Fat");
        m_idBribePlayerExecutionByFat = GetTaskID("Bribe Player Execution by Fat");

        m_idBribePlayerSpareByGiant = GetTaskID("Bribe Player Spare by Giant");
        m_idBribePlayerExecutionByGiant = GetTaskID("Bribe Player Execution by Giant");

        m_idBribeKillerFightStand = GetTaskID("Bribe Killer Fight Stand");
        m_idBribeKillerSpare = GetTaskID("Bribe Killer Spare");
        m_idBribeKillerExecution = GetTaskID("Bribe Killer Execution");
        m_idBribeKillerNeutralStand = GetTaskID("Bribe Killer Neutral Stand");
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // The victory check comes first, so the triumph plays for any character when the game is
        // won, player or not.
        if (SingletonManual<GameOverManager>.Instance.IsVictory())
        {
            QueueTask(m_idTriumphLong);

            // Reads the hands-up marker time of the triumph task directly into m_mrkTimeHandsUp
            // for Tick to compare against.
            CharacterTaskHelper.GetMarkerFrameTry(
                m_tasks[m_idTriumphLong],
                "mrk_hands_up",
                out m_mrkTimeHandsUp);
        }
        else if (GetCharacter().IsPlayer() && GetCharacter().GetHealth().IsAlive())
        {
            QueueTask(m_idShamePower);
        }
        else
        {
            // Bribe scene: the character is reset to unit scale, placed at the bribe tag and
            // turned along the tag's forward vector.
            GetCharacter().SetScale(Vector3.one);
            GetCharacter().SetPosition(SingletonManual<GameOverManager>.Instance.GetTagBribe().position);
            
            // Turning off the Unity CharacterController stops it from moving or colliding the
            // character while it stands at the tag.
            GetCharacter().GetLocomotion().GetCharacterController().enabled = false;
            GetCharacter().SetDirection(SingletonManual<GameOverManager>.Instance.GetTagBribe().forward);

            if (GetCharacter().IsPlayer())
            {
                QueueTask(m_idBribePlayerStand);
            }
            else
            {
                QueueTask(m_idBribeKillerFightStand);
                // The killer drops whatever it holds in either hand; each detached weapon is also
                // deactivated so it is hidden rather than left in the scene.
                Weapon shieldLeft = GetCharacter().GetWeaponLeft();
                Weapon shieldRight = GetCharacter().GetWeaponRight();
                if (shieldLeft != null)
                {
                    GetCharacter().DetachWeapon(shieldLeft);
                    shieldLeft.gameObject.SetActive(false);
                    shieldLeft = null;
                }
                if (shieldRight != null)
                {
                    GetCharacter().DetachWeapon(shieldRight);
                    shieldRight.gameObject.SetActive(false);
                    shieldRight = null;
                }
                // Standard and thin killers receive the dagger prefab and every other body type
                // the mace; the weapon is created as Executor-sourced and owned by this character.
                string str = (GetCharacter().IsStandard() || GetCharacter().IsThin())
                                ? "Prefabs/Weapons/Bosses/SpiculusDagger"
                                : "Prefabs/Weapons/Maces/HadesMace";
                SingletonManual<WeaponManager>.Instance.CreateWeapon(
                    str,
                    Weapon.SourceType.Executor,
                    GetCharacter());
            }
        }
    }

    public void OnHandsUp()
    {
        // The null check is needed because an event with no subscribers is null.
        if (OnHandsUpOptions != null)
        {
            OnHandsUpOptions();
        }
    }
}
