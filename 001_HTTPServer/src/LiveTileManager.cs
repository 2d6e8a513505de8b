/*
 * Holds inspector-set settings for a live tile in a scene-wide singleton: title and back-title
 * text, tile image paths relative to Assets, tip strings and a list of dated event tiles. Init and
 * DeInit hand control to the singleton base class.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LiveTileManager : SingletonGameObject<LiveTileManager>
{
    [SerializeField] string m_title = string.Empty;
    [SerializeField] string m_backTitle = string.Empty;

    [SerializeField, Tooltip("Path starting from Assets/...")] string m_smallImageTile = string.Empty;
    [SerializeField, Tooltip("Path starting from Assets/...")] string m_mediumImageTile = string.Empty;
    [SerializeField, Tooltip("Path starting from Assets/...")] string m_wideImageTileFrond = string.Empty;
    [SerializeField, Tooltip("Path starting from Assets/...")] string m_wideImageTileBack = string.Empty;
    [SerializeField, Tooltip("Path starting from Assets/...")] List<string> m_wideImageTilesMetro = new List<string>();

    [SerializeField, Tooltip("Path starting from Assets/...")] List<string> m_gaintImageTiles = new List<string>();

    [SerializeField] List<string> m_tips = new List<string>();

    /// <summary>
    /// Serializable so that each entry of m_eventTiles can be edited in the inspector; the Range
    /// attributes limit only inspector input, not values set from code.
    /// </summary>
    [System.Serializable]
    public class EventTile
    {
        [SerializeField, Range(1, 12), Tooltip("Month (1 - 12)")]
        public int FireMonth;

        [SerializeField, Range(1, 31), Tooltip("Day of month (1 - 31)")]
        public int FireDay;

        [SerializeField]
        public int DurationDays;

        [SerializeField, Tooltip("Culture name from http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx or ISO 3166 format. Keep empty for any region")]
        public string Region = string.Empty;

        [SerializeField, Tooltip("Path starting from Assets/...")]
        public string PathToTile = string.Empty;
    }

    [SerializeField]
    List<EventTile> m_eventTiles = new List<EventTile>();


    /// <summary>
    /// Calls to Log, and the evaluation of their arguments, are dropped unless
    /// DEBUG_LIVE_TILE_MANAGER is defined at build time.
    /// </summary>
    [System.Diagnostics.Conditional ( "DEBUG_LIVE_TILE_MANAGER" )]
    static void Log ( string msg )
    {
    }

    protected override void Init ()
    {
        base.Init ();
    }

    protected override void DeInit ()
    {
        base.DeInit ();
    }

    public void UpdateLiveTile ()
    {
        
    }

    #region Event handler
    /// <summary>
    /// Unity passes true when the application pauses and false when it resumes.
    /// </summary>
    void OnApplicationPause ( bool isPause )
    {
    }
    #endregion
}
