/*
 * Singleton that, on Init, collects and initializes every CutsceneTitles in the scene, then ticks
 * and draws them every frame. It also holds the shared shadow color and offsets that titles read
 * during their own Init. It is not kept across scene loads. DeInit deregisters titles until none
 * remain, and a registered title also deregisters itself when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneTitleManager : SingletonGameObject<CutsceneTitleManager>
{
	// Shadow
	[SerializeField]
	private Color m_shadowColor = Color.black; 
	[SerializeField]
	private int m_shadowXOffset = 2;
	[SerializeField]
	private int m_shadowYOffset = 2;

	private List<CutsceneTitles> m_currentTitles = new List<CutsceneTitles>();

	static CutsceneTitleManager()
	{
		sm_dontDestoyOnLoad = false;
	}

	protected override void Init()
	{
		List<CutsceneTitles> m_allTitles = Utils.GetAllComponentsInScene<CutsceneTitles>();

		foreach(CutsceneTitles title in m_allTitles)
		{
			Register(title);	
		}
	}
	protected override void DeInit()
	{
		// Deregister removes the element at index 0 on each pass, so the loop ends once the list
		// is empty.
		while(m_currentTitles.Count != 0)
		{
			Deregister(m_currentTitles[0]);	
		}
	}

	private void Register(CutsceneTitles title)
	{
		m_currentTitles.Add(title);
		title.Init();

		if(!Helper.activeInHierarchy(title.gameObject))
		{
			title.gameObject.SetActive(true);
			title.gameObject.SetActive(false);
		}
	}

	public void Deregister(CutsceneTitles title)
	{
		m_currentTitles.Remove(title);
		title.DeInit();
	}

	public int GetShadowXOffset()
	{
		return m_shadowXOffset;
	}

	public int GetShadowYOffset()
	{
		return m_shadowYOffset;
	}

	public Color GetShadowColor()
	{
		return m_shadowColor;
	}

	private void Update()
	{
		foreach(CutsceneTitles title in m_currentTitles)
		{
			title.Tick();
		}
	}

	private void OnGUI()
	{
		foreach(CutsceneTitles title in m_currentTitles)
		{
			title.Draw();
		}
	}
}
