/*
 * MonoBehaviour for the menu shown before the game starts: a full-screen background, a guest
 * button, a Tango button and the message board. Start sets the static IsActive flag and
 * initialises the background, atlas, buttons and cached managers. OnGUI draws the background and
 * the message board, and Update ticks the message board, both only while IsActive holds. LoadGame
 * keeps the message board and loading screen alive across the scene change, loads the loader scene
 * and clears IsActive so this menu stops drawing.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class TangoPreStartGameMenu : MonoBehaviour
{
	[Serializable]
	public class BackgroundSetup
	{
		[SerializeField]	private ScaleMode		m_scaleMode;
		[SerializeField]	private string			m_backgroundTexturePath = string.Empty;

		private				FEImage						m_backgroundImage = new FEImage();
		
		public void Init()
		{
			LoadBackgroundTextures();
		}
		
		public void Draw()
		{
			m_backgroundImage.Draw(m_scaleMode);
		}
		
		public void LoadBackgroundTextures()
		{
			// Loads the texture synchronously from the configured path, then places the image to
			// cover the whole screen at the current resolution.
			Texture2D backroundTexture = ResourcesProvider.LoadSync(m_backgroundTexturePath) as Texture2D;
			
			m_backgroundImage.SetImage(backroundTexture);
			m_backgroundImage.Init();
			m_backgroundImage.SetConcreteFieldPlacement(new Rect(0, 0, Screen.width, Screen.height));
			m_backgroundImage.SetVisibleState(true);
		}
	}
	
	[Conditional("TANGO_PREGAME_START_MENU_DEBUG")]
		private void Log(string message){}
			
		private	bool					m_isSDKInited;
		private	LoadingScreen			m_loadingScreen;
		private	MessageBoardManager		m_messageBoadrManager;
		
		private	bool					m_isAuntificationStarted;
		private	bool					m_isInstalationStarted;
			
	[SerializeField]	private Atlas					m_atlas;
	[SerializeField]	private BackgroundSetup			m_backgound;
	[SerializeField]	private	ButtonOneStateWithText			m_guestGameButton = new ButtonOneStateWithText();
	[SerializeField]	private	TangoButton				m_tangoGameButton = new TangoButton();

						/// <summary>
						/// Static flag that gates OnGUI and Update. Start sets it and LoadGame
						/// clears it.
						/// </summary>
						public	static	bool			IsActive{ get; set; }
				
	private readonly	string			m_loadSceneName = "BuildLoader";

	private void Start()
	{
		// Re-applies the current width and height with fullscreen set to false, which puts the app
		// in windowed mode at its present size.
		Screen.SetResolution(UnityEngine.Screen.width, UnityEngine.Screen.height, false);
		
		IsActive = true;
		m_backgound.Init();
		m_atlas.Init();
		m_guestGameButton.Init(m_atlas);
		m_tangoGameButton.Init(m_atlas);
		// Cached once here because OnGUI and Update use them every frame.
		m_messageBoadrManager = SingletonGameObject<MessageBoardManager>.Instance;
		m_loadingScreen = SingletonGameObject<LoadingScreen>.Instance;
	}
	
	private void OnGUI()
	{
		if(!IsActive)
		{
			return;
		}
		
		m_backgound.Draw();
		m_messageBoadrManager.Draw(true);
		
		if(m_isAuntificationStarted || m_isInstalationStarted)
		{
			return;
		}
	}
	
	private void Update()
	{
		if(!IsActive)
		{
			return;
		}
		m_messageBoadrManager.Tick();
	}

	bool IsInternetReachable()
	{
        return Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	private void TickFrontendElements()
	{
		m_tangoGameButton.Tick();
		m_guestGameButton.Tick();
	}

	private void OnMessageButtonClicked(MessageBoardManager.Messages messageType, MessageBoardManager.MessageBoardState state)
	{
		// Only OK responses act, and either Tango error then quits the application.
		if(!EnumHelpers.IsOk(state))
		{
			return;
		}
		
		switch(messageType)
		{
			case MessageBoardManager.Messages.TangoError:
			case MessageBoardManager.Messages.AnotherTangoError:
				Application.Quit();
				break;
		}
	}
	
	private void StartGame(bool isTangoGame)
	{
	}
	
	private void LoadGame()
	{
		// Both flags are cleared before loading, so these two singletons stay alive through the
		// switch to the loader scene.
		SingletonGameObject<MessageBoardManager>.IsDestroyOnLoad = false;
		SingletonGameObject<LoadingScreen>.IsDestroyOnLoad = false;
		m_loadingScreen.Load(m_loadSceneName, true);
		IsActive = false;
	}
}
