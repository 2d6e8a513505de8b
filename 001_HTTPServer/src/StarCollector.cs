/*
 * Tracks the easy, medium and hard star conditions of the current level and writes the result into
 * the player's saved story progress. A single StarCollector component is added under the scene
 * object that SceneEditorUtils returns, and Instance() finds it by searching the loaded objects.
 * SessionBegin initialises the conditions and turns on per-frame ticking in Update. SessionEnd on
 * victory, and OnBribe, merge the conditions' results into the stored Progress, and SessionEnd
 * then deinitialises the conditions. Progress packs the three flags and the best star count into
 * one decimal integer for storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StarCollector: MonoBehaviour {
	/// <summary>
	/// Decimal packing: a units digit of 1 means easy, a nonzero tens digit means medium, a nonzero
	/// hundreds digit means hard, and the thousands and up hold the best star count. For 2111 the
	/// constructor sets easy, medium and hard to true and max to 2, and ToInt rebuilds 2111.
	/// </summary>
	public struct Progress {
		private bool m_easyDone;
		private bool m_mediumDone;
		private bool m_hardDone;
		private int m_maxDone;

	    public Progress(int progress) {
       		// Easy needs the units digit to be exactly 1, so a units digit of 2 reads as not done.
       		m_easyDone = progress % 10 == 1;
        	m_mediumDone = progress % 100 >= 10;
        	m_hardDone = progress % 1000 >= 100;
			m_maxDone = progress / 1000;
		}

		public int ToInt() {
	        int sum = 0;

	        if (m_easyDone)
	            sum += 1;
	        if (m_mediumDone)
	            sum += 10;
	        if (m_hardDone)
	            sum += 100;
			sum += m_maxDone * 1000;
	
	        return sum;
	    }

		/// <summary>
		/// Counts the set flags only. Unlike ToInt it ignores m_maxDone, so the result is between 0
		/// and 3.
		/// </summary>
		public int GetStarsCount() {
			int sum = 0;

	        if (m_easyDone)
	            sum += 1;
	        if (m_mediumDone)
	            sum += 1;
	        if (m_hardDone)
	            sum += 1;
		
	        return sum;
		}

	    public bool GetEasyDone() {
	        return m_easyDone;
	    }

	    public bool GetHardDone() {
	        return m_hardDone;
	    }

	    public bool GetMediumDone() {
	        return m_mediumDone;
	    }

	    public void SetHardDone(bool hardDone) {
	        m_hardDone = hardDone;
	    }

	    public void SetEasyDone(bool easyDone) {
	        m_easyDone = easyDone;
	    }

	    public void SetMediumDone(bool mediumDone) {
	        m_mediumDone = mediumDone;
	    }

		public int GetMaxDone() {
			return m_maxDone;
		}

		public void SetMaxDone(int max) {
			m_maxDone = max;
		}

		public bool GetDone() {
			return m_easyDone && m_mediumDone && m_hardDone;
		}
	}

	[SerializeField]
	private StarCondition m_easyCondition;

	[SerializeField]
	private StarCondition m_mediumCondition;

	[SerializeField]
	private StarCondition m_hardCondition;

	/// <summary>
	/// Stars gained over the stored best in the last merge. SessionBegin resets it to 0, and it
	/// stays 0 when the merge brings no improvement.
	/// </summary>
	private int m_newStarsCount;

	private bool m_achievedAllStars;

	private bool m_sessionStarted;

	/// <summary>
	/// Adds the component only when none exists yet; a second call reaches Assert.Throw.
	/// </summary>
	public static void Create() {
		if (Instance() == null) {
			GameObject go = SceneEditorUtils.GetComponentFromRoot("Star Conditions");
			go.AddComponent<StarCollector>();
		} else {
			Assert.Throw("StarCollector already created");
		}
	}

	private void Update() {

		if (!m_sessionStarted) {
			return;
		}

		GameSession session = SingletonGameObject<GameManager>.Instance.GetCurrentSession();
		if (session == null) {
			return;
		}

		// UnityEngine.Object's bool conversion is false for null or destroyed objects, so empty
		// slots are skipped.
		if (m_easyCondition) {
			m_easyCondition.Tick();
		}
		if (m_mediumCondition) {
			m_mediumCondition.Tick();
		}
		if (m_hardCondition) {
			m_hardCondition.Tick();
		}
	}
	
	/// <summary>
	/// Searches all loaded StarCollector objects on every call. With more than one, Assert.Throw is
	/// called and the first one found is returned.
	/// </summary>
	public static StarCollector Instance() {
		List<StarCollector> conditions = FindObjectsOfType(typeof(StarCollector)).
										Select(i => i as StarCollector).
										ToList();

		switch (conditions.Count) {
			case 0: 
				return null;
			
			case 1:
				return conditions[0];
			
			default:
				Assert.Throw("Multiple instance StarCollector");
				return conditions[0];
		}
	}
	
	/// <summary>
	/// Destroys every StarCondition that is not held in one of the instance's three slots, or all
	/// of them when no instance exists.
	/// </summary>
	public static void DeleteUnused() {
		if (Instance() != null) {
			foreach (UnityEngine.Object star in FindObjectsOfType(typeof(StarCondition))) {
				if (star != Instance().m_easyCondition && 
					star != Instance().m_mediumCondition && 
					star != Instance().m_hardCondition) {
					
					DestroyImmediate(star);
				}
			}
		
		} else {
			foreach (UnityEngine.Object star in FindObjectsOfType(typeof(StarCondition))) {
				DestroyImmediate(star);
			}
		}
	}

	public void SessionBegin() {
		if (m_easyCondition) {
			m_easyCondition.Init();
		}
		if (m_mediumCondition) {
			m_mediumCondition.Init();
		}
		if (m_hardCondition) {
			m_hardCondition.Init();
		}

		m_newStarsCount = 0;
		m_achievedAllStars = false;
		m_sessionStarted = true;
	}
	
	public void SessionEnd(GameEndOptions endOptions) {
		// Merging happens on victory even if SessionBegin was never called. DeInit runs only for a
		// started session, so a second SessionEnd does not deinitialise twice.
		if (endOptions.IsVictory()) {
			MergeStarStatistics();
		}

		if (m_sessionStarted) {
			if (m_easyCondition) {
				m_easyCondition.DeInit();
			}
			if (m_mediumCondition) {
				m_mediumCondition.DeInit();
			}
			if (m_hardCondition) {
				m_hardCondition.DeInit();
			}
			m_sessionStarted = false;
		}
	}

	public void OnBribe() {
		MergeStarStatistics();
	}

	private void MergeStarStatistics() {
		{
				
			int level = SingletonGameObject<GameManager>.Instance.GetCurrentLevel();
			Progress oldProgress = SingletonGameObject<Profile>.Instance.GetStoryProgress().GetLevelProgress(level);

			// Once the stored best reaches 3 stars, the level's progress is never rewritten.
			if (oldProgress.GetMaxDone() < 3) {

				int progress = 0;

				if (m_easyCondition.Check()) {
					++progress;
				}
				if (m_mediumCondition.Check()) {
					++progress;
				}
				if (m_hardCondition.Check()) {
					++progress;
				}

				Progress newProgress = new Progress(0);
				// The current result is saved only if it beats the stored best count. With a
				// stored max of 1 and 3 conditions passing, the new flags and max 3 are saved and
				// m_newStarsCount becomes 2. With a stored max of 2 and 1 condition passing, the
				// old flags are copied unchanged.
				if (oldProgress.GetMaxDone() >= progress) {
					newProgress.SetEasyDone(oldProgress.GetEasyDone());
					newProgress.SetMediumDone(oldProgress.GetMediumDone());
					newProgress.SetHardDone(oldProgress.GetHardDone());
					newProgress.SetMaxDone(oldProgress.GetMaxDone());
											
				} else {
					newProgress.SetEasyDone(m_easyCondition.Check());
					newProgress.SetMediumDone(m_mediumCondition.Check());
					newProgress.SetHardDone(m_hardCondition.Check());

					newProgress.SetMaxDone(progress);

					m_newStarsCount = progress - oldProgress.GetMaxDone();
				}

				// Set only when all three flags, whether current or kept, are true; SessionBegin
				// clears it.
				if (newProgress.GetDone()) {
					m_achievedAllStars = true;
				}
				SingletonGameObject<Profile>.Instance.GetStoryProgress().SetLevelProgress(level, newProgress);
			}	
		}
	}
	
	public StarCondition GetEasyCondition() {
		return m_easyCondition;
	}
	
	/// <summary>
	/// Destroys the previous condition object before storing the new one.
	/// </summary>
	public void SetEasyCondition(StarCondition easyCondition) {
		DeleteEasyCondition();
		m_easyCondition = easyCondition;
	}
	
	public void DeleteEasyCondition() {
		DeleteCondition(m_easyCondition);
	}
	
	public StarCondition GetMediumCondition() {
		return m_mediumCondition;
	}
	
	public void SetMediumCondition(StarCondition mediumCondition) {
		DeleteMediumCondition();
		m_mediumCondition = mediumCondition;
	}
	
	public void DeleteMediumCondition() {
		DeleteCondition(m_mediumCondition);
	}

	public StarCondition GetHardCondition() {
		return m_hardCondition;
	}

	public void SetHardCondition(StarCondition hardCondition) {
		DeleteHardCondition();
		m_hardCondition = hardCondition;
	}
	
	public void DeleteHardCondition() {
		DeleteCondition(m_hardCondition);
	}

	private void DeleteCondition(StarCondition condition) {
		if (condition != null) {
			DestroyImmediate(condition);
		}

		condition = null;
	}

	public int GetNewStarsCount() {
		return m_newStarsCount;
	}

	public bool IsAchievedAllStars() {
		return m_achievedAllStars;	
	}
}
