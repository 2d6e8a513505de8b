/*
 * Shows the player's lifetime statistics as a vertical scroll list of title and value pairs. Init
 * builds one StatItem per key in the static key arrays, in array order, gives each its translated
 * title, and sizes the scroll list to that count. OnAppearingStart then reads the current numbers
 * from the profile's statistics and matches them to items by the key's enum name. Tick passes
 * input to the scroll list, and Draw lays out every item inside the scroll frame, with arrows when
 * more items lie above or below. Both Tick and Draw do nothing while the panel is inactive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StatisticsScreen : FrontendSubpanel
{
    [SerializeField]
    private HUDFont m_font;
    [SerializeField]
    private HUDFont m_fontNumbers;

    [SerializeField]
    private HUDTexture m_upArrow;
    [SerializeField]
    private HUDTexture m_downArrow;

    [SerializeField]
    private UniversalScrollList m_scrollList = new UniversalScrollList();

    private Color m_guiColor;
    private Color m_tmpColor;

    private GUIStyle m_style1 = new GUIStyle();
    private GUIStyle m_style2 = new GUIStyle();

    /// <summary>
    /// One list entry. m_key is the enum name used to look up the value, and m_text is the
    /// translated title drawn above it.
    /// </summary>
    private struct StatItem
    {
        public string m_key;
        public string m_text;
        public int m_value;

        public StatItem(string key, string text)
        {
            m_key = key;
            m_text = text;
            m_value = 0;
        }
    }

    /// <summary>
    /// Only Init fills this list, so calling Init again appends a second copy of every entry.
    /// </summary>
    private List<StatItem> m_items = new List<StatItem>();

    ISelectableItem m_selectableItem;

    /// <summary>
    /// Each array picks which keys of one statistics group are shown, and in what order. A key left
    /// out is still read in OnAppearingStart but is never displayed.
    /// </summary>
    public static StGeneral.Key[] sm_stGeneral =
    {
        StGeneral.Key.st_game_time,
        StGeneral.Key.st_vict_all,
        StGeneral.Key.st_def_fighting,
        StGeneral.Key.st_money_sum,
        StGeneral.Key.st_gold_sum,
        StGeneral.Key.st_exp_sum,
        StGeneral.Key.st_money_spent_sum,
        StGeneral.Key.st_gold_spent_sum,
        StGeneral.Key.st_stars_count,
        StGeneral.Key.st_death_count,
        StGeneral.Key.st_used_different_weapons,
        StGeneral.Key.st_calories,
        StGeneral.Key.st_meters_run
        
    };

    public static StGoodFighting.Key[] sm_stGoodFighting =
    {
        StGoodFighting.Key.st_kill_all,
        StGoodFighting.Key.st_dmg_all,
        StGoodFighting.Key.st_gore_all,
        StGoodFighting.Key.st_kill_lion,
        StGoodFighting.Key.st_evasion_lion,
        StGoodFighting.Key.st_kill_statue,
        StGoodFighting.Key.st_gore_handoffate,
        StGoodFighting.Key.st_penetrate_block,
        StGoodFighting.Key.st_stun_mace,
        StGoodFighting.Key.st_bleed_enemy,
        StGoodFighting.Key.st_lost_blood_enemy
    };

    public static StTraps.Key[] sm_stTraps =
    {
        StTraps.Key.st_kill_trap_stake_of_vengence,
        StTraps.Key.st_kill_trap_foothold,
        StTraps.Key.st_sent_trap_hands_of_fate,
        StTraps.Key.st_kill_trap_fire_flame,
        StTraps.Key.st_kill_trap_vortex
    };

    public static StCrowd.Key[] sm_stCrowd =
    {
        StCrowd.Key.st_tears_of_joy,
        StCrowd.Key.st_booded_crowd,
        StCrowd.Key.st_rose_leaf_cnt
    };

    public static StBadFighting.Key[] sm_stBadFighting =
    {
        StBadFighting.Key.st_flight_distance,
        StBadFighting.Key.st_received_damage
    };

    public static StChain.Key[] sm_stChain =
    {
        StChain.Key.st_max_combo_chain
    };

    public static StInventory.Key[] sm_stInventory =
    {
        StInventory.Key.st_macler_items
    };

    public override void Init(Atlas atlas)
    {
        m_font.Init();
        m_fontNumbers.Init();

        m_upArrow.Init(atlas);
        m_downArrow.Init(atlas);

        m_style1.normal.textColor = m_font.GetColor();
        m_style1.alignment = TextAnchor.UpperCenter;

        m_style2.normal.textColor = m_fontNumbers.GetColor();
        m_style2.alignment = TextAnchor.UpperCenter;

        // GUI.color is captured here so Draw can fade with m_curAlpha and then restore the
        // original color.
        m_guiColor = GUI.color;
        m_tmpColor = GUI.color;

        foreach (StGeneral.Key key in sm_stGeneral)
        {
            AddItem(key.ToString());
        }
        foreach (StGoodFighting.Key key in sm_stGoodFighting)
        {
            AddItem(key.ToString());
        }
        foreach (StTraps.Key key in sm_stTraps)
        {
            AddItem(key.ToString());
        }
        foreach (StCrowd.Key key in sm_stCrowd)
        {
            AddItem(key.ToString());
        }
        foreach (StBadFighting.Key key in sm_stBadFighting)
        {
            AddItem(key.ToString());
        }
        foreach (StChain.Key key in sm_stChain)
        {
            AddItem(key.ToString());
        }
        foreach (StInventory.Key key in sm_stInventory)
        {
            AddItem(key.ToString());
        }

        // The list gets one slot per item, and Draw later asks it for each slot's rect by index.
        m_scrollList.Init(m_items.Count , 2);
        m_scrollList.SetAxisName(new KeyValuePair<string, int>("UIButtonRB", 1), new KeyValuePair<string, int>("UITriggers", -1));

        // The fonts are sized once from the top half of the first slot, which reads m_items[0], so
        // this needs at least one item.
        Rect rect = m_scrollList.GetRect(0);
        rect.height *= 0.5f;
        m_font.SetFont(rect, new GUIContent(m_items[0].m_text), ref m_style1);          
        m_fontNumbers.SetFont(rect, new GUIContent(m_items[0].m_value.ToString()), ref m_style2);
    }

    /// <summary>
    /// Adds the scroll list so gamepad input reaches it as well as the base panel's items.
    /// </summary>
    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> list = base.GetInputableGamepadItems();
        list.Add(m_scrollList);
        return list;
    }

    /// <summary>
    /// The start selection is whatever the caller sets, and it stays null until then.
    /// </summary>
    public void SetStartSelectableItem(ISelectableItem item) {
        m_selectableItem = item;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        return m_selectableItem;
    }

    #region private

    private void AddItem(string key)
    {
        // Titles are translated once at Init, so a language change after Init does not reach them.
        m_items.Add(new StatItem(key, StringExt.Translate(key)));
    }

    #endregion private

    public override void OnAppearingStart()
    {
        base.OnAppearingStart();

        // Every group is flattened into one map from enum name to value. Dictionary.Add throws if
        // two groups give the same name.
        Dictionary<string, int> values = new Dictionary<string, int>();

        Dictionary<StGeneral.Key, int> general = SingletonGameObject<Profile>.Instance.GetStatistics().GetGeneral().GetValues();
        foreach (var kvp in general)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }

        Dictionary<StGoodFighting.Key, int> gf = SingletonGameObject<Profile>.Instance.GetStatistics().GetGoodFighting().GetValues();
        foreach (var kvp in gf)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }

        Dictionary<StBadFighting.Key, int> bf = SingletonGameObject<Profile>.Instance.GetStatistics().GetBadFighting().GetValues();
        foreach (var kvp in bf)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }

        Dictionary<StInventory.Key, int> inv = SingletonGameObject<Profile>.Instance.GetStatistics().GetInventory().GetValues();
        foreach (var kvp in inv)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }

        Dictionary<StChain.Key, int> chain = SingletonGameObject<Profile>.Instance.GetStatistics().GetChain().GetValues();
        foreach (var kvp in chain)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }

        Dictionary<StCrowd.Key, int> crowd = SingletonGameObject<Profile>.Instance.GetStatistics().GetCrowd().GetValues();
        foreach (var kvp in crowd)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }

        Dictionary<StTraps.Key, int> traps = SingletonGameObject<Profile>.Instance.GetStatistics().GetTraps().GetValues();
        foreach (var kvp in traps)
        {
            values.Add(kvp.Key.ToString(), kvp.Value);
        }
        
        // Each weapon key adds the count of its string list, not a stored number.
        Dictionary<StInventory.WeaponKey, List<string>> weap = SingletonGameObject<Profile>.Instance.GetStatistics().GetInventory().GetWeapons();
        foreach (var kvp in weap)
        {
            values.Add(kvp.Key.ToString(), kvp.Value.Count);
        }

        // Values are written back by copying the struct, changing it and storing it again, because
        // a List indexer returns a copy of a value type.
        for (int i = 0; i < m_items.Count; ++i)
        {
            int val = 0;
            if (values.TryGetValue(m_items[i].m_key, out val))
            {
                var item = m_items[i];
                item.m_value = val;
                m_items[i] = item;
            }
            else
            {
                // A displayed key that has no value in any group is reported through Assert.Throw.
                Assert.Throw("can't find statistics text");
            }
        }
        
        // The event is logged on every appearance of the panel.
        Flurry.LogEvent("Statistics viewed");
    }

    public override bool Tick(float delta)
    {
        if (m_active == false)
        {
            return false;
        }

        m_scrollList.Tick(delta);

        return base.Tick(delta);
    }

    Rect m_curRect = new Rect();
    public override void Draw()
    {
        if (m_active == false)
        {
            return;
        }

        // Only alpha changes, so everything drawn fades with the panel's current alpha.
        m_tmpColor.a = m_curAlpha;
        GUI.color = m_tmpColor;

        // Inside the group, label rects are relative to the scroll frame's top-left corner.
        GUI.BeginGroup(m_scrollList.GetFrame());
        {
            for (int i = 0; i < m_items.Count; ++i) {
                // update rect 
                m_curRect = m_scrollList.GetRect(i);
                // Each slot is split in half. For a slot at y 200 with height 80, the title fills
                // 200 to 240 and the value fills 240 to 280.
                m_curRect.height *= 0.5f;
                GUI.Label(m_curRect, m_items[i].m_text, m_style1);
                
                m_curRect.y += m_curRect.height;
                GUI.Label(m_curRect, m_items[i].m_value.ToString(), m_style2);
            }
        }
        GUI.EndGroup();

        // An arrow is drawn only when the list is not at that end, so it shows that more rows are
        // off screen.
        if (m_scrollList.IsTheFirst() == false) 
        {
            m_upArrow.Draw();
        }

        if (m_scrollList.IsTheLast() == false)
        {
            m_downArrow.Draw();
        }

        GUI.color = m_guiColor;
    }
}
