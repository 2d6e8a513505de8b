/*
 * Wraps one character task for playback. Target refers to either a Character or a Cutter and
 * forwards position and name to whichever one it holds. CharacterTask builds one reference-counted
 * flag per animation listed in its description and drives the current flag through the locomotion
 * blend tree. Init must run before any other animation call, because it fills the flags and picks
 * the first one as current; DeInit releases every flag. AddAnimation and DelAnimation pair each
 * flag with at most one IncRefCount/DecRefCount on its shared stream state, and most readers of
 * the current state load it on demand.
 */
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Each constructor leaves the other reference null, so GetPosition and GetName fall back to the
/// cutter whenever no character is held.
/// </summary>
public class Target {
    private Character m_character;
    private Cutter m_cutter;

    public Target(Character character) {
        m_character = character;
        m_cutter = null;
    }

    public Target(Cutter cutter) {
        m_cutter = cutter;
        m_character = null;
    }

    public Target(Target target) {
        m_cutter = target.m_cutter;
        m_character = target.m_character;
    }

    public Vector3 GetPosition() {
        if (m_character) {
            return m_character.GetPosition();
        } else {
            return m_cutter.GetPosition();
        }
    }

    public Character GetCharacter() {
        return m_character;
    }

    public Cutter GetCutter() {
        return m_cutter;
    }

    public string GetName() {
        if (m_character) {
            return m_character.GetName();
        } else {
            return m_cutter.GetName();
        }
    }
}

public class CharacterTask {
	/// <summary>
	/// Order matters: the dispatcher compares priorities with &gt;, == and &gt;=, so later members
	/// outrank earlier ones.
	/// </summary>
	public enum Priority {
		Low,
		BelowNormal,
		Normal,
		AboveNormal,
		Hight,
		Realtime
	};

	/// <summary>
	/// Pairs a shared stream state with whether this task currently holds a reference on it, so the
	/// count is raised and lowered at most once per task.
	/// </summary>
	public class StreamAnimStateFlag {
		public StreamAnimState m_state = null;
		public bool m_used = false;
	
		public string GetName() {
			return m_state.GetName();
		}
	};

	/// <summary>
	/// Starts true, so a task that was never started reads as finished; Start clears it and Finish
	/// sets it again.
	/// </summary>
	private bool m_finished = true;
	private bool m_canBreak = false;
	private Priority m_priority = Priority.Normal;
	private StreamAnimStateFlag[] m_animations = null;
	private StreamAnimStateFlag m_curAnimation = null;
	private Animation m_blendTree = null;
	private CharacterLocomotion m_locomotion = null;
	private CharacterTaskDesc m_desc = null;

	public CharacterTask(CharacterLocomotion locomotion, CharacterTaskDesc desc) {
		m_desc = desc;
		SetCanBreak(m_desc.GetCanBreak());

		m_locomotion = locomotion;
		m_blendTree = m_locomotion.GetBlendTree();
	}

    /// <summary>
    /// Calls to this method are removed at compile time unless DEBUG_ANIMATION_SYSTEM is defined.
    /// </summary>
    [Conditional("DEBUG_ANIMATION_SYSTEM")]
	private void Log(string msg) {
		if (m_locomotion.GetCharacter().IsPlayer()) {
		}
	}

	public void Init() {
		// One flag per description entry, resolved through the locomotion, with no reference taken
		// yet.
		m_animations = new StreamAnimStateFlag[GetDesc().GetAnimations().Length];
		
		int j = 0;
		for(int i = 0; i < GetDesc().GetAnimations().Length; i++) {

			m_animations[j] = new StreamAnimStateFlag();
			m_animations[j].m_state = m_locomotion.GetAnimState(GetDesc().GetAnimations()[i]);

			j++;
		}

		// The description must list at least one animation, because the first entry becomes the
		// current one and GetMainAnimation returns it.
		m_curAnimation = m_animations[0];
	}

	public virtual void DeInit () {
		for(int i = 0; i < m_animations.Length; i++) {
			DelAnimation(m_animations[i]);
		}
		m_animations = null;
		m_curAnimation = null;
	}

	public void AddAnimation(StreamAnimStateFlag animState) {
		if(!animState.m_used) {
			// Looped tasks load with Loop wrap mode and every other type with ClampForever, via
			// CharacterTaskDesc.ToWrapMode.
			WrapMode mode = CharacterTaskDesc.ToWrapMode(CharacterTaskHelper.GetTaskType(this));
			// Loading happens only when the state is not loaded yet; the reference is counted in
			// either case.
			if(!animState.m_state.IsLoaded()) {
				animState.m_state.LoadImmediate(m_blendTree, mode);
			}
            animState.m_used = true;
			animState.m_state.IncRefCount();
		}
	}

	public void AddMixingTransform(string boneName, bool recursive) {
		Transform transform = Utils.FindChildRecursive(m_blendTree.transform, boneName);
		GetCurAnimationState().AddMixingTransform(transform, recursive);
	}

	public bool CheckIfCanTransitFrom(int zoneID) {
		float curFrame = GetCurrentTime();
		// Both bounds are inclusive and are compared to normalized time, so a zone of 0.2..0.5
		// accepts 0.2, 0.35 and 0.5.
		return (CharacterTaskHelper.GetTransits(this)[zoneID].m_startTime <= curFrame) && (curFrame <= CharacterTaskHelper.GetTransits(this)[zoneID].m_endTime);
	}

	public static void DelAnimation(StreamAnimStateFlag animState) {
		if(animState.m_used) {
            animState.m_used = false;
			animState.m_state.DecRefCount();
		}
	}

	public void Finish() {
		m_finished = true;
	}

	/// <summary>
	/// Releases held states whose Unity AnimationState has been disabled, for example by
	/// StopBlending once the weight reached zero.
	/// </summary>
	public void FreeAnimStates () {
		foreach (StreamAnimStateFlag animFlag in m_animations) {
			if (animFlag.m_used && !animFlag.m_state.GetData().enabled) {
				animFlag.m_used = false;
				animFlag.m_state.DecRefCount ();
			}
		}
	}

	public StreamAnimStateFlag[] GetAnimations() {
		return m_animations;
	}

	public bool GetCanBreak() {
		return m_canBreak;
	}

	/// <summary>
	/// Loads and references the current animation on first use, so GetCurrentTime, SetCurrentTime,
	/// Start and the other readers may trigger a synchronous load.
	/// </summary>
	private AnimationState GetCurAnimationState() {
		if(m_curAnimation.m_used) {
			return m_curAnimation.m_state.GetData();
		} else {
			AddAnimation (m_curAnimation);
			return m_curAnimation.m_state.GetData ();
		}
	}

	public string GetCurAnimationName() {
		return m_curAnimation.GetName();
	}
	
	public StreamAnimStateFlag GetCurAnimationStateFlag() {
		return m_curAnimation;
	}

    public float GetCurrentTime() {
		return GetCurAnimationState().normalizedTime;
	}

	public CharacterTaskDesc GetDesc() {
		return m_desc;
	}

	public StreamAnimStateFlag GetMainAnimation() {
		return m_animations[0];
	}

	public Priority GetPriority() {
		return m_priority;
	}

	public float GetTimeLeftInSeconds() {
		// Seconds, not normalized: a 2 s clip at time 1.5 leaves 0.5.
		return GetCurAnimationState().length - GetCurAnimationState().time;
	}

	public float GetAnimationLength() {
		return GetCurAnimationState().length;
	}

	public bool IsFinished() {
		return m_finished;
	}

	public void LoadImmediateAllAnims() {
		foreach(StreamAnimStateFlag state in m_animations) {
			AddAnimation(state);
		}
	}

	public void LoadImmediateCurAnim() {
		AddAnimation(m_curAnimation);
	}

	public void SetCanBreak(bool canBreak) {
		m_canBreak = canBreak;
	}

	public void SetCurrentTime(float frame) {
        GetCurAnimationState().normalizedTime = frame;
	}

	public void SetPriority(Priority priority) {
		m_priority = priority;
	}

	public void Start(float switchingTime, float speed) {
		// Speed is set on the state before CrossFade starts it; switchingTime is the fade
		// duration.
		m_finished = false;
        GetCurAnimationState().speed = speed;
		m_blendTree.CrossFade(m_curAnimation.GetName(), switchingTime);
	}

	public void StartBlending(float weight, float time) {
        m_blendTree.Blend(GetCurAnimationState().name, weight, time);
	}

	public void StopBlending(float time) {
		if(!m_curAnimation.m_used) {
			return;
		}
		
		// A state already at zero weight is disabled at once instead of blended, which lets
		// FreeAnimStates release it.
		if(GetCurAnimationState().weight == 0) {
			GetCurAnimationState().enabled = false;
			return;
		}

		m_blendTree.Blend(m_curAnimation.GetName(), 0.0f, time);
	}
	
	public void SwitchAnimation(int oldIndex, int index, bool autoplay) {
		// When the task tag has the bit at oldIndex set, the current animation is released first,
		// so oldAnim then reads as unused and no autoplay crossfade happens below; for example,
		// tag 4 with oldIndex 2 releases it.
		if (CharacterTaskHelper.HasTagShift(this, oldIndex)) {
			DelAnimation(m_curAnimation);
		}

		// Out-of-range indices fall back to the main animation.
		if(index < 0 || index >= m_animations.Length) {
			index = 0;
		}
		
		if(m_curAnimation == m_animations[index]) {
			return;
		}
		
        StreamAnimStateFlag oldAnim = m_curAnimation;
        m_curAnimation = m_animations[index];
		
		if(oldAnim.m_used) {
			if(autoplay) {
                AddAnimation(m_curAnimation);
                // Copying normalized time keeps the new clip at the same phase as the old one,
                // before a 0.3 s crossfade at its own speed.
                m_curAnimation.m_state.GetData().normalizedTime = oldAnim.m_state.GetData().normalizedTime;
				Start(0.3f, m_curAnimation.m_state.GetData().speed);
			}
			DelAnimation(oldAnim);
		}
	}
}
