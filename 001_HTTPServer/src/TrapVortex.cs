/*
 * A rotating vortex trap that repeatedly damages human characters standing inside its trigger.
 * Init caches child components, builds the cut-off body-part mask and either starts the trap
 * permanently (m_activeAlways) or leaves it idle. SetActive starts or stops a timed activation.
 * Each Tick spins the visual, deals damage every 1/m_rate seconds to eligible bound targets, fades
 * the sound during the final 0.7 s and shuts down when m_activityEndTime passes. The trigger
 * callbacks bind entering characters to this trap through TrapManager and unbind them on exit.
 * DisableEffects also releases every bound target.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;

public class TrapVortex : Trap
{
	[SerializeField]
	private float                   m_damageRadius              = 1f;
	[SerializeField]
	private float                   m_speedRotation             = 1f;
	[SerializeField]
	private float                   m_damage                    = 10f;
	[SerializeField]
	private float                   m_activityTime              = 3f;
	[SerializeField]
	private float                   m_rate                      = 1f;
	[SerializeField]
	private bool                    m_activeAlways              = false;
	[SerializeField]
	private AudioSource             m_audioSource               = null;
	[SerializeField]
	private AudioSource             m_audioSourceHit            = null;
	[SerializeField]
	private AudioClip               m_sound                     = null;
	[SerializeField]
	private AudioClip               m_soundHit                  = null;
	/// <summary>
	/// Inspector flags. Init turns them into the m_partsCutoffSet mask that is passed to DoDamage.
	/// </summary>
	[SerializeField]
	private CutOffParts             m_cutOffParts;
	private Transform               m_movableTransformation     = null;
	private NavMeshAgent            m_navMesh                   = null;
	private CharacterPart           m_partsCutoffSet            = 0;
	private Transform               m_effectPoint               = null;
	private GameObject              m_effectTail                = null;
	private BoxCollider             m_boxCollider               = null;
	private Quaternion               m_rotation                  = Quaternion.identity;
	private Quaternion               m_startRotation             = Quaternion.identity;
	/// <summary>
	/// Characters currently bound to this trap. Filled by OnTriggerEnter and emptied by
	/// OnTriggerExit or DisableEffects.
	/// </summary>
	private List<Character>          m_potentialTargets      = new List<Character>();
	private float                   m_activityEndTime           = 0f;
	private float                   m_damageEndTime             = 0f;
	/// <summary>
	/// Seconds between damage passes, equal to 1 / m_rate. For example, m_rate of 2 gives 0.5 s.
	/// </summary>
	private float                   m_invertRate                = 1f;
	private bool                    m_canDamage                 = false;
	private int                     m_effectId                  = -1;
	/// <summary>
	/// Zero means the fade has not started. Any other value is the time the fade began.
	/// </summary>
	private float                   m_fadeTime                  = 0f;


	public TrapVortex() : base(Trap.Type.Vortex) { }

	/// <summary>
	/// The Conditional attribute removes calls to Log unless the DEBUG_TRAP symbol is defined.
	/// </summary>
	[Conditional("DEBUG_TRAP")]
	private void Log(string msg) { }


	//=============================== FUNCTIONS ============================
	public float                                GetDamageRadius() { return m_damageRadius; }


	//=============================== UPDATE ==============================
	//virtual
	public      override void                   SetActive(bool active)
	{
		// The nav-mesh agent follows the requested state even when the early return below skips
		// everything else.
		m_navMesh.enabled   = active;

		// For an always-active trap, a repeat activation does nothing more. It does not restart
		// effects or reset any timers.
		if (m_activeAlways == true && m_active == true)
			return;

		// A timed trap runs for m_activityTime seconds from now. Its next damage is also scheduled
		// one damage interval ahead.
		if (m_activeAlways == false)
		{
			m_activityEndTime   = Time.time + m_activityTime;
			m_damageEndTime     = Time.time + m_invertRate;
		}

		if (active == true)
			EnableEffects();
		else
			DisableEffects();

		// Because activation sets this flag to true, the first Tick that has targets deals damage
		// immediately. The scheduled interval only applies afterwards.
		m_canDamage         	= active;
        // The collider follows the requested state; DisableEffects also turns it off.
        m_boxCollider.enabled   = active;
        
		base.SetActive(active);
	}

	public override void                        Init()
	{
		base.Init();

		// Computed here, and again in EnableEffects, so that SetActive can use it during Init.
		m_invertRate            = 1f / m_rate;
		m_navMesh               = gameObject.transform.GetComponentInChildren<NavMeshAgent>();
		m_movableTransformation = transform.FindChild("TrapVortex");
		m_startRotation         = m_movableTransformation.localRotation;
		m_effectPoint           = Utils.FindChildRecursive(m_movableTransformation, "tag_tail");
		// Each checked flag ORs its part into the mask. Head and left arm together give Head |
		// LeftArm.
		if (m_cutOffParts.m_head == true)
			m_partsCutoffSet |= CharacterPart.Head;
		if (m_cutOffParts.m_leftArm == true)
			m_partsCutoffSet |= CharacterPart.LeftArm;
		if (m_cutOffParts.m_rightArm == true)
			m_partsCutoffSet |= CharacterPart.RightArm;
		if (m_cutOffParts.m_leftLeg == true)
			m_partsCutoffSet |= CharacterPart.LeftLeg;
		if (m_cutOffParts.m_rightLeg == true)
			m_partsCutoffSet |= CharacterPart.RightLeg;
		// The collider starts off, so no target can bind before activation.
		m_boxCollider                       = gameObject.transform.GetComponentInChildren<BoxCollider>();
        m_boxCollider.enabled               = false;
		m_audioSourceHit.clip               = m_soundHit;
		if (m_activeAlways == true)
		{
			SetActive(true);
		}
		else
		{
			m_navMesh.enabled               = false;
		}
		// Only the effect id is looked up here. The tail effect itself is created lazily in Tick.
		m_effectId                          = SingletonGameObject<EffectManager>.Instance.GetEffectId("TailTrapVortex");
	}

	public override void                        Tick()
	{
		base.Tick();

		if (m_active == false)
			return;
		
		// Cleared by DisableEffects, so each activation plays a fresh tail effect.
		if (m_effectTail == null)
			m_effectTail = SingletonGameObject<EffectManager>.Instance.PlayEffect(m_effectId, m_effectPoint);

		// m_speedRotation is measured in full turns per second. A value of 1 turns the vortex 360°
		// per second around its local forward axis.
		m_rotation                          = Quaternion.AngleAxis(m_speedRotation * 360f * Time.deltaTime, Vector3.forward);
		m_movableTransformation.localRotation *= m_rotation;

        // Re-arms damage once the interval since the last pass has elapsed.
        if (m_canDamage == false && Time.time >= m_damageEndTime)
            m_canDamage = true;
        
		// A pass happens whenever any target is bound. The timer is reset after the loop even when
		// every target was skipped.
		if (m_canDamage == true && m_potentialTargets.Count > 0)
		{
			foreach (Character target in m_potentialTargets)
			{
				if (target.IsHitImmune() == true)
					continue;
				if (target.StateIsTrap() == true || target.StateIsTrapEnd() == true)
					continue;
				if (target.GetHealth().IsDead() == true || target.GetHealth().IsFaint() == true)
					continue;
                // Only humans are damaged. The cast below depends on this check.
                if (target.IsHuman() == false)
                    continue;
                var h = (CharacterHuman) target;
                if (h.StateIsFootholdEnd() == true)
                    continue;

                TriggerDamage(h);
            }

            m_damageEndTime                 = Time.time + m_invertRate;
            m_canDamage                     = false;
		}

		if (m_activeAlways == true)
			return;

		// Starts the 0.7 s fade once, at the first tick inside the final 0.7 s of the activation.
		if (Time.time >= m_activityEndTime - 0.7f && m_fadeTime == 0f)
			m_fadeTime 						= Time.time;

		// Ends the activation by clearing m_active directly. DisableEffects then stops sound and
		// effects and releases all targets.
		if (Time.time >= m_activityEndTime)
		{
			m_active      					= false;
            
			DisableEffects();
		}

		// A fade in progress lowers the volume on every tick that reaches this point.
		if (m_fadeTime != 0f)
			FadeSound();
	}

	void    OnTriggerEnter(Collider other)
	{
		// In real-time multiplayer a client does not bind targets, so binding only happens on the
		// host or outside that mode.
		if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() &&
		    SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
			return;
		
		var character = other.GetComponent<Character>();
		// A character is bound only if it is alive, is not already held by any trap, and is not
		// yet in the list.
		if (character != null &&
            character.GetHealth().IsAlive() &&
            SingletonManual<TrapManager>.Instance.GetTrapBindedTo(character) == null && //Do not bind to those who already trapped
            m_potentialTargets.Contains(character) == false)
		{
		    m_potentialTargets.Add(character);
            SingletonManual<TrapManager>.Instance.Bind(this, character);
        }
    }

	void    OnTriggerExit(Collider other)
	{
		if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() &&
		    SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
			return;
		
		var character = other.GetComponent<Character>();
		// A character is released only if this trap holds it, so leaving does not unbind it from a
		// different trap.
		if (character != null && SingletonManual<TrapManager>.Instance.GetTrapBindedTo(character) == this &&
            m_potentialTargets.Contains(character) == true) 
		{
			m_potentialTargets.Remove(character);
			SingletonManual<TrapManager>.Instance.Unbind(this, character);
			SingletonManual<TrapManager>.Instance.OnFreeTrap(character);
		}
	}

	//============================ PRIVATE FUNCTIONS ==============================
	private void                TriggerDamage(Character c)
	{
		if (c.GetHealth().IsDead() == true)
			return;
		
		if (c.GetHealth().IsFaint() == true)
			return;
		
		// The credited killer is chosen in order. First is the Distributor's target for the victim
		// if it is a multiplayer player, then the button's active character if that is a
		// multiplayer player, then that target, then the button's character. Otherwise it is null.
		Character killer = null;
		var target = SingletonManual<Distributor>.Instance.GetTarget(c);
		if (target != null && target.IsMPPlayer() == true)
			killer = target;
    	else if (m_button != null && m_button.GetCharacterActive().IsMPPlayer() == true)
			killer = m_button.GetCharacterActive();
		else if (target != null)
			killer = target;
		else if (m_button != null)
			killer = m_button.GetCharacterActive();

		SingletonManual<TrapManager>.Instance.OnCatchTrap(this, c, killer);
		
		DoDamage(c, m_damage, PunchType.Vortex, 0.1f, m_partsCutoffSet);

		PlayHitSound();
	}

	private void                FadeSound()
	{
		// The volume drops linearly from 1 to 0 over 0.7 s. For example, 0.35 s into the fade it
		// is 0.5.
		float elapsed                       = (Time.time - m_fadeTime) / 0.7f;
		m_audioSource.volume                = 1f - elapsed;
	}

	private void                EnableEffects()
	{
		m_audioSource.clip                  = m_sound;
		m_audioSource.Play();
		// Resets the fade state so that a restarted or extended activation plays at full volume.
		m_fadeTime                          = 0f;
		m_audioSource.volume                = 1f;
		m_invertRate                        = 1f / m_rate;
    }

	private void                DisableEffects()
	{
		m_navMesh.enabled                   = false;
		
		if (m_effectTail != null)
		{
			m_effectTail.SetActive(false);
			m_effectTail                    = null;
		}
		
		// Restores the rotation saved in Init, so the next activation starts from the same pose.
		m_movableTransformation.localRotation = m_startRotation;
		
		m_audioSource.Stop();
		m_audioSource.clip                  = null;
        m_boxCollider.enabled               = false;

		// Every bound target is unbound and freed before the list is cleared.
		foreach (var v in m_potentialTargets)
		{
			SingletonManual<TrapManager>.Instance.Unbind(this, v);
			SingletonManual<TrapManager>.Instance.OnFreeTrap(v);
		}
		
		m_potentialTargets.Clear();
	}

	public void                 PlayHitSound()
	{
		m_audioSourceHit.Play ();
	}

	//============================ INSPECTOR ==============================
	[System.Serializable]
	public class CutOffParts
	{
		public bool m_head;
		public bool m_leftArm;
		public bool m_rightArm;
		public bool m_leftLeg;
		public bool m_rightLeg;
	}

	public float    ActivityEndTime
	{
		get
		{
			return m_activityEndTime;
		}
		set
		{
			// Moving the end time later, as when the activation is extended, restarts the sound
			// and clears any fade already in progress. Moving it earlier only changes the time.
			if (value > m_activityEndTime)
			{
				EnableEffects();
			}
			m_activityEndTime = value;
		}
	}
}
