/*
 * Drives a cutscene by playing the AnimationCollector items in sequence. When the current object's
 * animation stops, it starts the next item's start animation. While the sequence runs, it also
 * ticks material animation options and the slow-motion manager. Start installs the slow-motion
 * singleton and gives every CutsceneFunctions the SwitchCamera callback and the scene's
 * animations. It also sizes the skip button from screen fractions and applies quality settings.
 * After m_timeToShowButton seconds a blinking skip button appears; a short click inside it, or the
 * SkipCutscene input, calls GameManager.FinishCutscene. OnDestroy restores audio volume and frees
 * the singletons Start set up.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutsceneManager : MonoBehaviour
{
	[SerializeField]
	private Texture2D m_skipButtonImage = null;

	[SerializeField]
	private Vector2 m_position = Vector2.zero;
	[SerializeField]
	private Vector2 m_size = Vector2.zero;

	[SerializeField]
	private float m_timeToShowButton = 1.0f;
	[SerializeField]
	private float m_skipBlinkTime = 0.6f;
	[SerializeField]
	private float m_timeForClickSkipButton = 0.3f;
	/// <summary>
	/// Largest distance in pixels between press and release for a click to count; it is compared as
	/// a squared magnitude.
	/// </summary>
	[SerializeField]
	private float m_deltaForClick = 18.0f;
	[SerializeField]
	private HUDLabel m_skipButtonText = null;

	private Vector2 m_downPos = Vector2.zero;
	private float m_timeStartCutscene = 0.0f;
	private float m_blinkTime = 0.0f;
	private float m_fingerDownTime = 0.0f;
	private Color m_guiColor = new Color();
	private Color m_tmpColor = new Color();
	private Rect m_buttonRect = new Rect();
	/// <summary>
	/// -1 means no press is tracked; 0 marks a mouse press that began inside the skip button.
	/// </summary>
	private int m_downFingerId = -1;
	private Vector2 m_mousePos = Vector2.zero;
	
	private AnimationCollector m_animationCollector = null;
	private bool m_active = true;
	private int m_eventIndex = 0;
	public SlowmotionManager	m_slowmoManager = null;

	private List<CutsceneFunctions> m_functions = new List<CutsceneFunctions>();
	private List<Camera> m_cameras = new List<Camera>();
	private List<Animation> m_animations = new List<Animation>();
	private List<MaterailAnimatedOptions> m_options = new List<MaterailAnimatedOptions>();
	private List<MaterialAnimatedOptionsExtended> m_optionsExtended = new List<MaterialAnimatedOptionsExtended>();
	/// <summary>
	/// Update sets this every frame once the show delay has passed, and OnGUI clears it after each
	/// repaint.
	/// </summary>
	private bool m_isButtonVisible = false;

	private void Start()
	{
		// The manual singleton is taken from the serialized reference and must be assigned before
		// Init is called; OnDestroy frees it.
		SingletonManual<SlowmotionManager>.Instance = m_slowmoManager;
		SingletonManual<SlowmotionManager>.Instance.Init();

		m_animationCollector = (AnimationCollector)GameObject.FindObjectOfType(typeof(AnimationCollector));
		// Playback begins at m_startIndex, so items before it are never played.
		m_eventIndex = m_animationCollector.m_startIndex;
		m_animationCollector.m_animationItems[m_eventIndex].m_animatedObject.animation.Play(m_animationCollector.m_animationItems[m_eventIndex].m_startAnimation);


		m_animations = Utils.GetAllComponentsInScene<Animation>();
		m_cameras = Utils.GetAllComponentsInScene<Camera>();

		// A global mute through AudioListener.volume; OnDestroy sets the volume back to 1.
		if(!SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn())
			AudioListener.volume = 0;

		m_functions = Utils.GetAllComponentsInScene<CutsceneFunctions>();
		foreach(CutsceneFunctions function in m_functions)
		{
			function.Init(SwitchCamera, m_animations);
		}

		// Position and size are fractions of the screen. For example, m_position (0.8, 0.9) on
		// 1920x1080 places the button at x 1536, y 972.
		float xPos = Screen.width * m_position.x;
		float yPos = Screen.height * m_position.y;
		float Width = Screen.width * m_size.x;
		float Height = Screen.height * m_size.y;

		m_buttonRect = new Rect(xPos, yPos, Width, Height);
		m_skipButtonText.Init();

		m_timeStartCutscene = Time.time;

		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(Utils.GetAllComponentsInScene<Renderer>().ToArray());
		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(Utils.GetAllComponentsInScene<SkinnedMeshRenderer>().ToArray());

		m_options = Utils.GetAllComponentsInScene<MaterailAnimatedOptions>();
		foreach(MaterailAnimatedOptions option in m_options)
		{
			if(!option.IsInited())
			{
				option.Init();
			}
		}

		m_optionsExtended = Utils.GetAllComponentsInScene<MaterialAnimatedOptionsExtended>();
		foreach(MaterialAnimatedOptionsExtended option in m_optionsExtended)
		{
			if(!option.IsInited())
			{
				option.Init();
			}
		}

		// The current GUI color is saved so OnGUI can restore it after drawing the faded button.
		m_guiColor = GUI.color;
		m_tmpColor = new Color(1, 1, 1, 1);
		SingletonGameObject<CutsceneTitleManager>.InitInstance();
	}

	private void Update()
	{
		if(SingletonGameObject<MessageBoardManager>.Instance.IsActive())
			SingletonGameObject<MessageBoardManager>.Instance.Tick();

		if(m_active)
		{
			// On the frame the list runs out, m_active turns off and Update returns early. Later
			// frames skip this block but still handle the skip button.
			if(!m_animationCollector.m_animationItems[m_eventIndex].m_animatedObject.animation.isPlaying)
			{
				++m_eventIndex;

				if(m_eventIndex == m_animationCollector.m_animationItems.Count)
				{
					m_active = false;
					return;
				}
				m_animationCollector.m_animationItems[m_eventIndex].m_animatedObject.animation.Play(m_animationCollector.m_animationItems[m_eventIndex].m_startAnimation);
			}
			// Material options and slow motion are ticked only while the sequence is still
			// running.
			foreach(MaterailAnimatedOptions o_option in m_options)
			{
				o_option.Tick();
			}

			foreach(MaterialAnimatedOptionsExtended o_option in m_optionsExtended)
			{
				o_option.Tick();
			}

			SingletonManual<SlowmotionManager>.Instance.Tick();
		}

		if(Time.time - m_timeStartCutscene > m_timeToShowButton)
		{
			m_isButtonVisible = true;
		}

		if(m_isButtonVisible)
		{
			if(m_downFingerId == -1)
			{
				if(Input.GetMouseButtonDown(0) && SingletonGameObject<CursorController>.Instance.IsNeedShowCursor)
				{
					// Input.mousePosition counts Y from the bottom, so Y is flipped to the
					// top-left GUI space that m_buttonRect uses.
					m_mousePos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

					if(m_buttonRect.Contains(m_mousePos))
					{
						m_downPos = m_mousePos;
						m_fingerDownTime = Time.time;
						m_downFingerId = 0;
					}
				}
			}
			// A release counts as a skip only if it is inside the rect, within
			// m_timeForClickSkipButton seconds and within m_deltaForClick pixels. With the
			// defaults that is 0.3 s and a squared distance of 324. Tracking resets on any
			// release.
			if(m_downFingerId != -1)
			{
				if(Input.GetMouseButtonUp(0))
				{
					m_mousePos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

					if(m_buttonRect.Contains(m_mousePos) && (Time.time - m_fingerDownTime) <= m_timeForClickSkipButton)
					{
						if((m_downPos - m_mousePos).sqrMagnitude <= (m_deltaForClick * m_deltaForClick))
						{
							SingletonGameObject<GameManager>.Instance.FinishCutscene(true);
						}
					}

					m_downFingerId = -1;
				}
			}
			else
			{
				// The axis-based skip is checked only while no mouse press is being tracked.
				if(InputUtils.GetAxisRawInt("SkipCutscene") != 0)
				{
					SingletonGameObject<GameManager>.Instance.FinishCutscene(true);
				}
			}
		}
	}

	public void SwitchCamera(string activeCamera)
	{
		// This local hides the field of the same name. It records whether a matching camera is
		// already on, so only the first camera with that name is enabled and all others are
		// disabled.
		bool m_active = false;
		foreach(Camera camera in m_cameras)
		{
			if(camera.name == activeCamera && !m_active)
			{
				camera.gameObject.SetActive(true);
				m_active = true;
			}
			else
			{
				camera.gameObject.SetActive(false);
			}
		}
	}

	private void OnGUI()
	{
		SingletonGameObject<MessageBoardManager>.Instance.Draw(true);

		// Blink time advances only on Repaint events, so it moves once per frame however many
		// layout events occur.
		if(m_isButtonVisible && Event.current.type == EventType.Repaint)
		{
			m_blinkTime += Time.deltaTime;
			// Alpha falls from 1 to 0 over the first m_skipBlinkTime seconds, rises back over the
			// next, then the cycle restarts. For example, a blink time of 0.6 and an elapsed 0.9
			// give alpha 0.5.
			if(m_blinkTime > m_skipBlinkTime * 2)
			{
				m_blinkTime = 0;
			}
			else if(m_blinkTime > m_skipBlinkTime)
			{
				m_tmpColor.a = (m_blinkTime - m_skipBlinkTime) / m_skipBlinkTime;
				GUI.color = m_tmpColor;
			}
			else
			{
				m_tmpColor.a = 1 - m_blinkTime / m_skipBlinkTime;
				GUI.color = m_tmpColor;
			}

			GUI.Button(m_buttonRect, m_skipButtonImage, GUIStyle.none);
			m_skipButtonText.Draw();
			GUI.color = m_guiColor;

			// Cleared here, so the button is drawn only on frames where Update has set it again.
			m_isButtonVisible = false;
		}
	}

	private void OnDestroy()
	{
		AudioListener.volume = 1;
		SingletonManual<SlowmotionManager>.Instance.DeInit();
		SingletonManual<SlowmotionManager>.FreeInstance();
		SingletonGameObject<CutsceneTitleManager>.FreeInstance();
	}
}
