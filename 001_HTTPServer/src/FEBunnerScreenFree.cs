/*
 * Shows a panel over a parallax background with two buttons. Both hide the panel and ask the
 * listener to open the main menu, and the first also logs an analytics event and starts the app
 * purchase. OnStart loads the parallax prefab and sets its material quality, and OnHidingEnd tears
 * it down, so each showing needs OnStart before hiding ends. While the message board is active,
 * Tick forwards to it after the base tick.
 */
using System;
using UnityEngine;

[Serializable]
public class FEBunnerScreenFree : FrontendPanel
{
	MessageBoardManager m_messageBoardManager;
	BackgroundParallax m_parallax;
	
	[SerializeField] string m_parallaxPath = "Prefabs/SpecialObjects/ParallaxBunner";
	[SerializeField] string m_skipButtonIdForFull = "mainmenu";

	#region -------------- helpers -----------------
	public FEBunnerScreenFree() : base()
	{
	}

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);

		m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;

	    // Needs at least two buttons; index 1 is the skip button, relabelled with the translated
	    // text of m_skipButtonIdForFull.
	    m_buttons.GetButtons()[1].SetText(m_skipButtonIdForFull.Translate());
	}
	
	public override void DeInit()
	{
		base.DeInit();
	}
	#endregion
	
	#region ---------------- interface Manager ----------------
	public override void Tick(float delta)
	{
		base.Tick(delta);

		if(m_messageBoardManager.IsActive())
		{
			m_messageBoardManager.Tick();
		    return;
		}
	}
	public override void Draw()
	{
		if (!m_active)
		{
			return;
		}

		m_messageBoardManager.Draw(true);

		// The buttons are still drawn, but presses are ignored while hiding or while the waiting
		// overlay is shown.
		bool buttonPressAvaiable = ( (!m_isHiding)
		                          && (!SingletonGameObject<WaitingManager>.Instance.IsActive()) );

		int item = -1;
		
		item = m_buttons.Draw(true);
		
		if (item != -1 && (buttonPressAvaiable))
		{
			switch (item)
			{
				case 0:
					Hide();
					m_listener.CallMethod((i) => i.OnButtonPressed(GetPanelForOpen(), FrontendManager.SoundType.MoveForward));
					Flurry.LogEvent("BuyFullGameFromTrial");
					TrialApplicationManager.PurchaseApp();
					break;
				case 1:
					Hide();
					m_listener.CallMethod((i) => i.OnButtonPressed(GetPanelForOpen(), FrontendManager.SoundType.MoveForward));
					break;
				default:
					return;
			}
		}
		
		m_joystickKeyboardHelpButton.DrawWithText();
	}
	#endregion
	
	#region ---------------- implement Manager ----------------
	#endregion

	#region ---------------- interface FrontendPanel ----------------
	public override void OnStart()
	{
		base.OnStart();

		// The "as" cast yields null if the loaded asset is not a GameObject.
		GameObject go = GameObject.Instantiate(ResourcesProvider.LoadSync(m_parallaxPath)) as GameObject;
		m_parallax = go.GetComponent<BackgroundParallax>();
		m_parallax.Init();
		
		Renderer[] renderers = m_parallax.GetComponentsInChildren<Renderer>();
		
		if(SingletonGameObject<QualityManager>.Instance.GetQuality().m_highMaterial)
			SingletonGameObject<QualityManager>.Instance.ApplyHighMaterialQuality(renderers);
		else
			SingletonGameObject<QualityManager>.Instance.ApplyLowMaterialQuality(renderers);
	}

	public override void OnHidingEnd()
	{
		base.OnHidingEnd();
		// m_parallax is assigned only in OnStart.
		m_parallax.DeInit();
	}
	#endregion

	#region ----------- implement FrontendPanel methods ---------
	#endregion
	
	#region ---------------- helpers ----------------
	FrontendManager.Panels GetPanelForOpen()
	{
		return FrontendManager.Panels.MainMenu;
	}
	#endregion
}
