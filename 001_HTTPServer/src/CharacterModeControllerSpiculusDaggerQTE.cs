/*
 * Runs Spiculus's dagger QTE against the opponent as a three-phase sequence driven from Tick.
 * Attack plays the grab task and attaches the opponent at the task's markers. Fight plays a
 * struggle kept in sync with the opponent's own dagger mode for a fixed time. Win deals the
 * finishing hit and detaches. LateTick pulls the attached opponent toward Spiculus's arm tag each
 * frame once the attach marker passes. OnActivate finds the bone tags and switches camera,
 * OnDeactivate restores the camera and resets to Attack, and StartFromFight enters the sequence
 * directly at Fight.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerSpiculusDaggerQTE : CharacterModeControllerSpiculus
{
    /// <summary>
    /// Phase of the sequence. Number is the end state reached after the win, which ProcessAttack
    /// treats as doing nothing.
    /// </summary>
    public enum State
    {
        Attack = 0,
        Fight ,
        Win ,

        Number
    }

    private CharacterModeControllerSpiculusDaggerQTE.State m_state;

	/// <summary>
	/// Maximum horizontal speed, in units per second, at which Magnite drags the opponent.
	/// </summary>
	[SerializeField] private float m_magnetPower = 10f;
    /// <summary>
    /// Seconds the Fight phase lasts before Win is chosen.
    /// </summary>
    [SerializeField] private float m_winTimer = 4f;
    /// <summary>
    /// Fraction of Spiculus's maximum health that becomes his current health when the win lands;
    /// the default 0.1 with a maximum of 500 gives 50.
    /// </summary>
    [SerializeField] private float m_setHealthPersent = 0.1f;

    private Transform m_tagDagger;
    private Transform m_tagArm;
    private Transform m_rightHand;
    private Character m_opponent;
    private Transform m_tagSelfDagger;

    private int m_idAttack = -1;
    private int m_idFight = -1;
    private int m_idWin = -1;

    /// <summary>
    /// Turns the pull on once the opponent is attached; m_magnetDone records that the opponent has
    /// reached the arm tag.
    /// </summary>
    private bool m_magnite;
    private bool m_magnetDone;
    private bool m_damageDone;
    private float m_fightStartTime;

    private bool m_defeat;
    private bool m_tagSelfDaggerEnabled;

    public CharacterModeControllerSpiculusDaggerQTE()
        : base(Type.DaggerQTE)
    {
    }

    public override void Init(CharacterLocomotion locomotion)
    {
        base.Init(locomotion);

        m_idAttack = GetTaskID("Special 2 1");
		m_idFight = GetTaskID("Special 2 2");
        m_idWin = GetTaskID("Special 2 3");

        m_tagSelfDagger = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_dagger");
        // The self dagger stays hidden until the attack task's mrk_dagger marker passes or
        // StartFromFight shows it.
        m_tagSelfDagger.gameObject.SetActive(false);
    }

    public override void OnActivate()
    {
        // The lock targets the player, while the dagger tag and the stored opponent come from
        // GetOpponent.
        SingletonManual<LockManager>.Instance.Lock(GetCharacter(), new Target(SingletonManual<CharacterManager>.Instance.GetPlayer()), false);

        Character opponent = GetCharacter().GetOpponent().GetCharacter();
        m_tagDagger = Utils.FindChildRecursive(opponent.GetTransform(), "tag_dagger_left_arm");
        m_tagArm = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_arm");
        m_rightHand = Utils.FindChildRecursive(GetCharacter().GetTransform(), "tag_right_hand");
        m_opponent = GetCharacter().GetOpponent().GetCharacter();

        SingletonManual<CameraManager>.Instance.SetCamera("CameraQTESpiculusDagger", false);

        m_defeat = false;
    }

    public override void OnDeactivate()
    {
        // Leaving the mode picks the neutral camera when the opponent is no longer fighting or is
        // dead, and the fight camera otherwise.
        if(!m_opponent.IsFighting() || m_opponent.GetHealth().IsDead())
        {
            SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral", false);
        }
        else
        {
            SingletonManual<CameraManager>.Instance.SetCamera("CameraFight", false);
        }

        m_opponent = null;
        m_tagDagger = null;
        m_tagArm = null;
        m_rightHand = null;
        m_tagSelfDagger.gameObject.SetActive(false);

        m_tagSelfDaggerEnabled = false;
        // Resetting here means the next activation starts from the Attack phase with the self
        // dagger hidden.
        m_state = State.Attack;
    }

	protected void Magnite()
	{
		if(m_magnite)
		{
			// Direction from the opponent to Spiculus, flattened, so the opponent is turned to
			// face him.
			Vector3 direction = GetCharacter().GetPosition() - m_opponent.GetPosition();
			direction.y = 0f;
			direction.Normalize();
			
			m_opponent.SetDirection(direction);
			
			Vector3 sub = m_tagArm.position - m_tagDagger.position;
			sub.y = 0;
			
			// Moves at most deltaTime × m_magnetPower per frame. With power 10 at 0.02 s per frame
			// that is 0.2 units, so a gap of 1.0 closes over five frames. Once the gap fits in one
			// step, the full offset is applied and m_magnetDone is set, after which every frame
			// snaps the tag onto the arm.
			if (!m_magnetDone && sub.magnitude > Time.deltaTime * m_magnetPower)
			{
				m_opponent.Move(sub.normalized * Time.deltaTime * m_magnetPower);
			}
			else
			{
				m_opponent.Move(sub);
				m_magnetDone = true;
			}
		}
	}

    public override void Tick()
    {
        ProcessAttack();
    }

	public bool StateIsFiting()
	{
		return(m_curID == m_idFight);
	}	

    public void LateTick()
    {
        Magnite();
    }

    private void Attach()
    {
        // Links the opponent as the dagger QTE human and turns off collision and capsule
        // application for both characters; the pull itself waits for DeferredAttach.
        m_magnetDone = false;

        GetCharacter().SetDaggerQTEHuman(GetCharacter().GetOpponent().GetCharacter() as CharacterHuman);
		GetCharacter().GetDaggerQTEHuman().GetDetachController().CollisionOff(GetCharacter(), GetCharacter().GetDaggerQTEHuman());

		GetCharacter().GetDaggerQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(false);
		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(false);
    }

    private void DeferredAttach()
    {
        // Starts the pull and tells the opponent which Spiculus holds it.
        m_magnite = true;

        (GetCharacter().GetOpponent().GetCharacter() as CharacterHuman).SetQTESpiculusDagger(GetCharacter());
    }

    public void Detach()
    {
        // Returns at once when no opponent is attached. Otherwise it reverses Attach and
        // DeferredAttach: capsules and collision go back on, both links are cleared and the pull
        // stops.
        if (GetCharacter().GetDaggerQTEHuman() == null)
        {
            return;
        }

		GetCharacter().GetLocomotion().SetApplyStrelaToCapsule(true);
		GetCharacter().GetDaggerQTEHuman().GetLocomotion().SetApplyStrelaToCapsule(true);

		GetCharacter().GetDaggerQTEHuman().GetDetachController().CollisionOn(GetCharacter(), GetCharacter().GetDaggerQTEHuman(), 0f);
        GetCharacter().GetDaggerQTEHuman().SetQTESpiculusDagger(null);
        GetCharacter().SetDaggerQTEHuman(null);

		m_magnetDone = false;
		m_magnite = false;
    }

    private bool ProcessAttack()
    {
        switch (m_state)
        {
            case State.Attack:
                // Attach runs on the first Attack tick that finds no opponent linked.
                if (GetCharacter().GetDaggerQTEHuman() == null)
                {
                    Attach();
                }

                // Queueing only when the task is neither running nor next avoids restarting it on
                // every tick; the other phases use the same guard.
                if (m_curID != m_idAttack && m_nextID != m_idAttack)
                {
                    QueueTask(m_idAttack, true);
                }
                else if (m_curID == m_idAttack)
                {
                    float currentTime = m_curTask.GetCurrentTime();
                    float attachFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_attach");

                    // DeferredAttach fires on the first tick past mrk_attach, and the opponent's
                    // link check stops it from repeating.
                    if (currentTime > attachFrame && GetCharacter().GetDaggerQTEHuman().GetQTESpiculusDagger() == null)
                    {
                        DeferredAttach();
                    }

                    if (!m_tagSelfDaggerEnabled)
                    {
                        currentTime = m_curTask.GetCurrentTime();
                        float selfDaggerFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_dagger");

                        if (currentTime > selfDaggerFrame)
                        {
                            m_tagSelfDagger.gameObject.SetActive(true);

                            m_tagSelfDaggerEnabled = true;
                        }
                    }
                }

                // The Fight phase's timer starts when the attack task finishes, not when the Fight
                // task is queued.
                if (m_curID == m_idAttack && m_curTask.IsFinished())
                {
                    m_state = State.Fight;
                    m_fightStartTime = Time.time;
                }

                break;
            case State.Fight:
                if (m_curID != m_idFight && m_nextID != m_idFight)
                {
                    QueueTask(m_idFight, true);
                }

                if (m_curID == m_idFight)
                {
                    // Each tick passes the fight task's time to the opponent's dagger mode so both
                    // animations stay in step.
                    GetCharacter().GetDaggerQTEHuman().GetLocomotion().GetModeQTESpiculusDagger().SyncFight(m_curTask.GetCurrentTime());
                }

                // After m_winTimer seconds in Fight (4 by default), while m_defeat is false,
                // Spiculus wins and the opponent's dagger mode is told it lost.
                if (m_curID == m_idFight && !m_defeat && (Time.time - m_fightStartTime) > m_winTimer)
                {
                    m_state = State.Win;
                    GetCharacter().GetDaggerQTEHuman().GetLocomotion().GetModeQTESpiculusDagger().SetDefeat(true);
                    m_damageDone = false;
                }

                break;
            case State.Win:
                if (m_curID != m_idWin && m_nextID != m_idWin)
                {
                    QueueTask(m_idWin, true);
                }

                if (m_curID == m_idWin && !m_damageDone)
                {
                    float currentTime = m_curTask.GetCurrentTime();
                    float damageFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_do_damage");

                    // Damage is dealt once, on the first tick past mrk_do_damage. Afterwards the
                    // state moves to Number so nothing more is queued, and the opponent is
                    // detached.
                    if (currentTime > damageFrame)
                    {
                        DoDamage(GetCharacter().GetDaggerQTEHuman());
                        float newMaxHealth = GetCharacter().GetHealth().GetMaxHealth() * m_setHealthPersent;
                        GetCharacter().GetHealth().SetCurrentHealth(newMaxHealth);

                        m_damageDone = true;

                        m_state = State.Number;

                        Detach();
                    }
                }

                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// Skips the Attack phase: both attach steps run at once, the fight timer starts and the self
    /// dagger is shown.
    /// </summary>
    public void StartFromFight()
    {
        Attach();
        DeferredAttach();

        m_fightStartTime = Time.time;
        m_state = State.Fight;

        m_tagSelfDagger.gameObject.SetActive(true);

        m_tagSelfDaggerEnabled = true;
    }

    protected void DoDamage(Character target)
	{
		// Blood appears only when violence is enabled in the current settings, at the target
		// effect point chosen relative to Spiculus's right hand; the hit sound plays either way.
		if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsViolenceEnable)
		{
			int blood = -1;
			EffectManager effectManager = SingletonGameObject<EffectManager>.Instance;
			
			List<Transform> points = target.GetEffectPoints();
			
			Transform bestPoint = Utils.GetBestEffectPoint(m_rightHand, points);
			blood = effectManager.GetEffectId("BloodHitClub");
			effectManager.PlayEffect(blood, bestPoint);
		}
		
		GetCharacter().GetHandfight().GetSounds().PlaySound(WeaponSoundController.SoundType.hitBody);
	}
}
