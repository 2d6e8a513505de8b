/*
 * Holds an ordered list of animated objects for a cutscene. Each item can rebuild its clip-name
 * list from every animation state on Animation components under its object.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationCollector : MonoBehaviour
{
	public int m_startIndex = 0;
	public List<AnimationItem> m_animationItems = new List<AnimationItem>();
}

public class AnimationItem : ScriptableObject
{
	public GameObject m_animatedObject = null;
	public string m_startAnimation = "";
	public List<string> m_animationClips = new List<string>();

	public int m_currentAnimationIndex = 0;

	public void ParseAnimations()
	{
		if(m_animatedObject)
		{
			Animation[] anims = m_animatedObject.GetComponentsInChildren<Animation>();
			// Clearing first means repeated calls replace the list rather than adding duplicates.
			m_animationClips.Clear();

			foreach(Animation curAnimGroup in anims)
			{
				foreach(AnimationState state in curAnimGroup)
				{
					m_animationClips.Add(state.name);
				}
			}
		}
	}
}
