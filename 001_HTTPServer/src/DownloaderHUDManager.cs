/*
 * Drives a full-screen immediate-mode GUI built from three serialized views (start, download,
 * loading) plus a set of images that rotate on a timer. Init names the views, registers them in a
 * list in that fixed order, initialises each and activates the serialized view number. After that,
 * Tick and Draw forward to the timed images and to the single active view. Switching goes through
 * SetActiveView, which deactivates the old view before activating the new one. Init must run
 * before Tick or Draw, since both dereference the active view it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DownloaderHUDManager : SingletonManual<DownloaderHUDManager>
{
	[System.Serializable]
	private class ChangeByTimeImageSetup : IGUIElement
	{
		[UnityEngine.SerializeField]
		private List<FEImage> m_changeByTimeImageList;

		[UnityEngine.SerializeField]
		private float delayTime;

		private float m_startDisplayedImageTime;

		private int m_currentDisplayeImageNumber;

		private bool m_isVisible = true;

		public void Init()
		{
			this.m_startDisplayedImageTime = UnityEngine.Time.time;
			if (this.m_changeByTimeImageList.Count == 0)
			{
				return;
			}
			foreach (FEImage current in this.m_changeByTimeImageList)
			{
				current.Init();
			}
		}

		public void Draw()
		{
			if (this.m_changeByTimeImageList.Count == 0 && !this.m_isVisible)
			{
				return;
			}
			// Only the image at the current index is drawn; Tick keeps that index inside the list
			// by wrapping it back to 0.
			if (this.m_changeByTimeImageList != null && this.m_changeByTimeImageList.Count >= 0 && this.m_changeByTimeImageList.Count > this.m_currentDisplayeImageNumber)
			{
				this.m_changeByTimeImageList[this.m_currentDisplayeImageNumber].Draw();
			}
		}

		public void Tick()
		{
			if (this.m_changeByTimeImageList.Count == 0)
			{
				return;
			}
			// The index advances once per elapsed delay and then the timer restarts. With three
			// images and delayTime 2, the index goes 0, 1, 2, 0, changing a little after every 2
			// seconds.
			if (UnityEngine.Time.time - this.m_startDisplayedImageTime > this.delayTime)
			{
				if (this.m_currentDisplayeImageNumber + 1 < this.m_changeByTimeImageList.Count)
				{
					this.m_currentDisplayeImageNumber++;
				}
				else
				{
					this.m_currentDisplayeImageNumber = 0;
				}
				this.m_startDisplayedImageTime = UnityEngine.Time.time;
			}
		}

		public void SetVisibleState(bool state)
		{
			foreach (FEImage current in this.m_changeByTimeImageList)
			{
				current.SetVisibleState(state);
			}
		}

		public void SetActiveState(bool state)
		{
			foreach (FEImage current in this.m_changeByTimeImageList)
			{
				current.SetVisibleState(state);
			}
		}
	}

	private System.Collections.Generic.List<View> m_viewsList = new System.Collections.Generic.List<View>();

	private View sm_activeView;

	[UnityEngine.SerializeField]
	private DownloaderHUDManager.ChangeByTimeImageSetup m_changeByTimeImagesSetup;

	[UnityEngine.SerializeField]
	private StartView m_startView;

	[UnityEngine.SerializeField]
	private DownloadView m_downloadView;

	[UnityEngine.SerializeField]
	private LoadingView m_loadingView;

	[UnityEngine.SerializeField]
	private UnityEngine.Texture2D m_backgroundPixel;

	[UnityEngine.SerializeField]
	private int m_numberActiveView;

	private UnityEngine.Rect m_screenRect;

	public DownloadView DownloaderView
	{
		get
		{
			return this.m_downloadView;
		}
	}

	public StartView StartView
	{
		get
		{
			return this.m_startView;
		}
	}

	public void Init()
	{
		this.m_startView.SetName("Start view");
		this.m_downloadView.SetName("Download View");
		this.m_loadingView.SetName("Loading view");
		// Captured once, so the background covers the screen size as it was at Init time.
		this.m_screenRect = new UnityEngine.Rect(0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height);
		this.m_changeByTimeImagesSetup.Init();
		// The insertion order fixes view numbers: start is 0, download is 1 and loading is 2.
		// SetActiveView and m_numberActiveView index into this list.
		this.m_viewsList.Add(this.m_startView);
		this.m_viewsList.Add(this.m_downloadView);
		this.m_viewsList.Add(this.m_loadingView);
		foreach (View current in this.m_viewsList)
		{
			current.Init();
		}
		this.SetActiveView(this.m_numberActiveView);
	}

	public void Tick()
	{
		this.m_changeByTimeImagesSetup.Tick();
		this.sm_activeView.Tick();
	}

	public void Draw()
	{
		// The GUI calls Draw for layout and input events as well as for Repaint; drawing only on
		// Repaint paints each frame once.
		if (UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
		{
			return;
		}
		if (this.m_backgroundPixel != null)
		{
			UnityEngine.GUI.DrawTexture(this.m_screenRect, this.m_backgroundPixel);
		}
		this.m_changeByTimeImagesSetup.Draw();
		this.sm_activeView.Draw();
	}

	public void HideChangedImages()
	{
		this.m_changeByTimeImagesSetup.SetVisibleState(false);
	}

	public void ShowChangedImages()
	{
		this.m_changeByTimeImagesSetup.SetVisibleState(true);
	}

	public void SetActiveView(int nubmerOfView)
	{
		this.m_numberActiveView = nubmerOfView;
		this.ChangeActiveView();
	}

	private void AddViewAtList(View view)
	{
		this.m_viewsList.Add(view);
	}

	private void ChangeActiveView()
	{
		// Out-of-range numbers are logged and the current view stays active.
		if (this.m_numberActiveView >= this.m_viewsList.Count || this.m_numberActiveView < 0)
		{
			UnityEngine.Debug.LogError("View with number " + this.m_numberActiveView + "wasn't found");
			return;
		}
		// On the first activation from Init there is no previous view to deactivate.
		if (this.sm_activeView != null)
		{
			this.sm_activeView.OnDeactivate();
		}
		this.sm_activeView = this.m_viewsList[this.m_numberActiveView];
		this.sm_activeView.OnActivate();
	}

	public int GetActiveViewNumber()
	{
		return this.m_numberActiveView;
	}

	public View GetViewByName(string name)
	{
		// Matching is case-insensitive because both sides are lowercased, so "start VIEW" finds
		// the view named "Start view" in Init.
		string name2 = name.ToLower();
		foreach (View current in this.m_viewsList)
		{
			if (current.GetName().ToLower() == name2)
			{
				return current;
			}
		}
		// With no match the failure goes through Assert.Throw; the null return is reached only if
		// that call returns.
		Assert.Throw("View with name \"" + name + "\" wasn't found!", null);
		return null;
	}
}
