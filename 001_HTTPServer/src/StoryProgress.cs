/*
 * Stores story progress: the index of the next level to play and a star progress per level, saved
 * as one int per level under a key ending in the level index. Level indices run over the
 * GameManager scene list, whose count also bounds Load and decides when the story is over.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoryProgress : IStorable
{
    int m_nextLevel;

    Dictionary<int, StarCollector.Progress> m_progress = new Dictionary<int, StarCollector.Progress>();

    static string sm_story_next_level = "story_next_level";
    static string sm_story_level_progress_ = "story_level_progress_";

    public void Save(IStorage storage)
    {
        storage.SetInt(sm_story_next_level, m_nextLevel);
        // Every level key is cleared first, so progress that a reset dropped does not come back at
        // the next Load.
        for (int i = 0; i < SingletonGameObject<GameManager>.GetCommponentOnly().GetScenes().Count; ++i)
        {
            storage.DeleteKey(sm_story_level_progress_ + i);
        }
        foreach (KeyValuePair<int, StarCollector.Progress> item in m_progress)
        {
            storage.SetInt(sm_story_level_progress_ + item.Key, item.Value.ToInt());
        }
    }

    /// <summary>
    /// A level with no stored key gets no entry, so IsFirstLaunch reports it as true until its
    /// progress is set.
    /// </summary>
    public void Load(IStorage storage)
    {   
        m_nextLevel = storage.GetInt(sm_story_next_level, 0);
        m_progress.Clear();
        
        for (int i = 0; i < SingletonGameObject<GameManager>.GetCommponentOnly().GetScenes().Count; ++i)
        {
            string name = sm_story_level_progress_ + i;
            if (storage.HasKey(name))
                m_progress.Add(i, new StarCollector.Progress(storage.GetInt(name)));
        }
    }

    public void Reset()
    {
        m_nextLevel = 0;
        m_progress.Clear();
    }

    public int GetCurrentLevel()
    {
        return m_nextLevel;
    }

    public bool IsGameOver()
    {
        return m_nextLevel >= SingletonGameObject<GameManager>.Instance.GetScenes().Count;
    }

    public void UpdateNextLevel()
    {
        ++m_nextLevel;
    }

    public void SetNextLevel(int nextLevel)
    {
        m_nextLevel = nextLevel;
    }

    /// <summary>
    /// A missing level yields a new zero progress, which is not added to the map.
    /// </summary>
    public StarCollector.Progress GetLevelProgress(int level)
    {
        if (m_progress.ContainsKey(level))
            return m_progress[level];

        return new StarCollector.Progress(0);
    }
    
    public bool IsFirstLaunch(int level)
    {
        return !m_progress.ContainsKey(level);
    }

    /// <summary>
    /// With m_nextLevel at 3, levels 0, 1 and 2 count as passed.
    /// </summary>
    public bool IsLevelPassed(int level)
    { 
        return level < m_nextLevel;
    }

    /// <summary>
    /// Replaces any earlier progress for the level or adds a new entry.
    /// </summary>
    public void SetLevelProgress(int level, StarCollector.Progress progress)
    {
        m_progress[level] = progress;
    }    
}
