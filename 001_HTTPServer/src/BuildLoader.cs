/*
 * Boots the game. Awake and Start create the first singletons and start the updater, whose part
 * percentages advance the update screen drawn in OnGUI. The completion callback only sets a flag.
 * The next Update consumes it: it unsubscribes, frees unused assets, creates the remaining
 * managers and starts the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class BuildLoader : MonoBehaviour
{
	/// <summary>
	/// Splash system that, after the base Init, loads each configured texture path synchronously
	/// and appends the resulting image to the base image list.
	/// </summary>
	[Serializable]
	public class ChinaTelecomSplashSystemWithPathes : ChinaTelecomSplashSystemBase
	{	
		[SerializeField] private List<string> m_texturesPathes = new List<string>();
		
		public override void Init(Action onEndCallback = null)
		{
			base.Init(onEndCallback);
			
			m_texturesPathes.ForEach(path => m_images.Add(LoadImageByPath(path)));
		}
		
		public FEImage LoadImageByPath(string path) 
		{
			Texture2D tex = ResourcesProvider.LoadSync(path) as Texture2D;
			return LoadImageByTexture(tex);
		}
	}
	
	[SerializeField] private UpdateScreen m_updateScreen;
	[SerializeField] private ChinaTelecomSplashSystemWithPathes m_chinaTelecomSplashSystem = new ChinaTelecomSplashSystemWithPathes();
	
	private UpdaterLoader m_updateLoader;
	private bool m_isUpdateComplete = false;
	
	private void Awake()
	{
		CursorController.InitInstance();
		CrashReporter.InitInstance();
	}
	
	private void Start()
	{
		Singleton<EventTrackerManager>.InitInstance();
		StartUpdate();
	}
	
	private void StartUpdate()
	{
		m_updateScreen.Init();
		m_updateLoader = GetComponent<UpdaterLoader>();
		m_updateLoader.EventUpdateComplite += OnUpdateCompleted;
		m_updateLoader.EventEndOfUpdatePart += OnEndOfUpdatePart;
		m_updateLoader.Init();
	}
	
	private void OnUpdateCompleted()
	{
		m_updateScreen.Resetpercents();
		m_isUpdateComplete = true;
	}
	
	private void OnGUI()
	{
		m_updateScreen.Draw();
	}
	
	private void Update()
	{
		m_updateLoader.Tick();
		
		// The flag is cleared right after StartGame, so one completion report starts the game
		// once.
		if (m_isUpdateComplete)
		{
			StartGame();
			m_isUpdateComplete = false;
		}
	}
	
	private void StartGame()
	{
		m_updateLoader.EventUpdateComplite -= OnUpdateCompleted;
		m_updateLoader.EventEndOfUpdatePart -= OnEndOfUpdatePart;
		// Leftover update-stage assets are freed before the game managers are created.
		// AdvertisementManager is created only after GameManager has started the game.
		ResourcesProvider.UnloadUnusedAssets();
		
		SNManager.InitInstance();
		SceneHelper.InitInstance();
		Singleton<EveryplayManager>.InitInstance();
        GameManager.Instance.StartGame();

		AdvertisementManager.InitInstance();
	
	}
	
	private void OnEndOfUpdatePart(int percents, bool nextPart)
	{
		m_updateScreen.AddPercents(percents);
	}
}
