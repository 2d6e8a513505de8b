/*
 * Drives the front-end sword. Init looks up a blood particle system and a camera animation by
 * scene object name and takes this object's Animation. Play maps each requested animation type to
 * a named clip and, for the moving states, sets the audio clip and plays the sound. The marker
 * methods fire the blood effect, tell listeners to show the buttons, or start the camera
 * animation. Init must run before Play or any marker method, because they use the fields it fills.
 */
using UnityEngine;

public class FrontendSword : MonoBehaviour
{
	[SerializeField] protected Sound m_sound = new Sound();
	[SerializeField] protected AudioClip m_upAndDownClip = new AudioClip();
	[SerializeField] protected AudioClip m_upClip = new AudioClip();
	[SerializeField] protected AudioClip m_downClip = new AudioClip();
	[SerializeField] protected AudioClip m_lettersOutClip = new AudioClip();
	
	private Animation m_animation = null;
	private Animation m_cameraAnimation = null;
	private ParticleSystem m_bloodEffect = null;

	private ListenersContainer<IFrontendSwordListener> m_listener = new ListenersContainer<IFrontendSwordListener>();
	
	public void Init()
	{
		m_bloodEffect = GameObject.Find("fe_bloodHi").GetComponent<ParticleSystem>();		
		m_animation = GetComponent<Animation>();
		m_cameraAnimation = GameObject.Find("fe_main_camera").GetComponent<Animation>();
	}
	
	public void Play(FrontendManager.AnimationType animation)
	{
        // SwordIdle only swaps the clip and plays no sound. Any type not listed keeps the current
        // clip and still reaches m_animation.Play below.
        switch(animation)
		{
		case FrontendManager.AnimationType.SwordIdle:
			m_animation.clip = m_animation.GetClip("Sword_Down_04");
			break;

		case FrontendManager.AnimationType.SwordDown:
			m_animation.clip = m_animation.GetClip("Sword_Down_01");
			audio.clip = m_downClip;
			m_sound.Play();
			break;

		case FrontendManager.AnimationType.SwordUp:
			m_animation.clip = m_animation.GetClip("Sword_Down_02"); 
			audio.clip = m_upClip;
			m_sound.Play();
			break;
			
		case FrontendManager.AnimationType.SwordUpAndDown:
			m_animation.clip = m_animation.GetClip("Sword_Down_03");
			audio.clip = m_upAndDownClip;
			m_sound.Play();
			break;
		
		// Default skips the sword animation and returns before m_animation.Play, so it only tells
		// listeners to show the buttons.
		case FrontendManager.AnimationType.Default:
			m_listener.CallMethod((i) => {i.OnButtonsShow();});
			return;
		}

		m_animation.Play();
	}
	
	public void ApplyAudioSettings(bool mute)
	{
		audio.mute = mute;
	}
	
	public void OnMarker1()
	{
		m_bloodEffect.Play();
	}
	
	public void OnMarker2()
	{
		m_listener.CallMethod((i) => {i.OnButtonsShow();});
	}
	
	public void OnMarker3()
	{
		m_cameraAnimation.Play();
	}

	/// <summary>
	/// True only while the current clip is Sword_Down_02, the clip Play assigns for SwordUp.
	/// </summary>
	public bool IsUp()
	{
		return m_animation.clip.name == "Sword_Down_02";
	}
	
	public bool IsPlaying()
	{
		return m_animation.isPlaying;
	}
	
	public void PlayLettersOutSound()
	{
		audio.clip = m_lettersOutClip;
		m_sound.Play();
	}

	public ListenersContainer<IFrontendSwordListener> GetListeners()
	{
		return m_listener;
	}
}
