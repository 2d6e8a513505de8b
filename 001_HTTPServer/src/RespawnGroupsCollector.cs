/*
 * Holds a serialized, scene-edited list of named spawn groups, each with its own list of respawn
 * points, and lets other code find a group by name or read the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

public class RespawnGroupsCollector : MonoBehaviour, ICollector
{
    public RespawnGroupsCollector()
    {
    }

    public void Init()
    {
    }

    /// <summary>
    /// Linear search returning the first group whose name matches exactly, or null if none does.
    /// </summary>
    public RespawnGroupsCollector.SpawnGroup GetSpawnGroup(string name)
    {
        RespawnGroupsCollector.SpawnGroup spawnGroup = this.m_respawnGroupsPoints.Find((RespawnGroupsCollector.SpawnGroup i) => i.Name == name);
        return spawnGroup;
    }

    /// <summary>
    /// Returns the stored list itself, so callers who change it change this collector's groups;
    /// SpawnGroups returns the same list.
    /// </summary>
    public List<RespawnGroupsCollector.SpawnGroup> GetSpawnGroups()
    {
        return this.m_respawnGroupsPoints;
    }

    public List<RespawnGroupsCollector.SpawnGroup> SpawnGroups
    {
        get
        {
            return this.m_respawnGroupsPoints;
        }
    }

    [SerializeField]
    private List<RespawnGroupsCollector.SpawnGroup> m_respawnGroupsPoints = new List<RespawnGroupsCollector.SpawnGroup>();

    [System.Serializable]
    public class SpawnGroup
    {
        public SpawnGroup()
        {
        }

        /// <summary>
        /// A group built with the parameterless constructor keeps an empty name.
        /// </summary>
        public SpawnGroup(string name)
        {
            this.m_name = name;
        }

        public string Name
        {
            get
            {
                return this.m_name;
            }
        }

        public List<RespawnPoint> RespawnPoints
        {
            get
            {
                return this.m_respawnPoints;
            }
        }

        /// <summary>
        /// Имя главной группы
        /// </summary>
        [SerializeField]
        private string m_name = string.Empty;

        /// <summary>
        /// Точки респавна для ключа.
        /// </summary>
        [SerializeField]
        private List<RespawnPoint> m_respawnPoints = new List<RespawnPoint>();
    }
}
