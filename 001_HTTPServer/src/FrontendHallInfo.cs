using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hall of fame's info page: the hall's level out of its highest, the fame points, and the
/// points still needed for the next level. Its OK button hides it and raises EventOnHide.
/// </summary>
[Serializable]
public class FrontendHallInfo : FrontendSubpanel
{
    [SerializeField]
    private HUDLabel m_title = new HUDLabel();
    [SerializeField]
    private HUDLabel m_level = new HUDLabel();
    [SerializeField]
    private HUDLabel m_famePoints = new HUDLabel();
    [SerializeField]
    private HUDLabel m_nextLevel = new HUDLabel();
    [SerializeField]
    private ButtonOneStateWithText m_okButton = new ButtonOneStateWithText();

    public Action EventOnHide;

    public void Init(Atlas atlas, Atlas newAtlas)
    {
        base.Init(atlas);
        m_title.Init();
        m_level.Init();
        m_famePoints.Init();
        m_nextLevel.Init();
        m_okButton.Init(newAtlas != null ? newAtlas : atlas);
    }

    public override void Init(Atlas atlas)
    {
        Init(atlas, null);
    }

    /// <summary>
    /// Texts from the hall: "{0}" in the level label takes the level and "{1}" the highest;
    /// "{0}" in the next level label takes the points still needed (or the label is empty at the
    /// top level).
    /// </summary>
    public void UpdateTexts(HallOfFame hall)
    {
        m_level.SetText(string.Format(m_level.GetID().Translate(), hall.CurrentHallLevel, hall.MaxHallLevel));
        m_famePoints.SetText(string.Format(m_famePoints.GetID().Translate(), hall.FamePoints));
        if (hall.CurrentHallLevel >= hall.MaxHallLevel)
        {
            m_nextLevel.SetText(string.Empty);
        }
        else
        {
            int needed = Mathf.Max(0, hall.NeededForNextHallLevel - hall.CurrentHallProgress);
            m_nextLevel.SetText(string.Format(m_nextLevel.GetID().Translate(), needed));
        }
    }

    public override void OnAppearingStart()
    {
        UpdateTexts(SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame());
        base.OnAppearingStart();
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> items = base.GetSelectableItems();
        items.Add(m_okButton);
        return items;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        return m_okButton;
    }

    public override bool Tick(float delta)
    {
        if (m_active && !m_isHiding)
        {
            m_okButton.Tick();
        }
        return base.Tick(delta);
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }
        float alpha = GetCurAlpha();
        m_title.DrawWithAlpha(alpha);
        m_level.DrawWithAlpha(alpha);
        m_famePoints.DrawWithAlpha(alpha);
        m_nextLevel.DrawWithAlpha(alpha);
        if (m_okButton.DrawWithTextAlpha(alpha) && alpha >= 1.0f)
        {
            Hide();
            EventOnHide.SafeInvoke();
        }
    }
}
