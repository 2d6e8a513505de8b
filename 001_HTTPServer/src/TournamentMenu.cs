using System;
using UnityEngine;

/// <summary>
/// The single-player menu (Panels.Single), where a tournament fight also returns to: the story's
/// levels in the tournament table, on the chapter of the player's current level. A level chosen
/// there is fought as a tournament fight; the first button goes back to the main menu.
/// </summary>
[Serializable]
public class TournamentMenu : FrontendPanel, ITournamentTableListener
{
    private const int LevelsInChapter = 20;

    [SerializeField]
    private TournamentTable m_table = new TournamentTable();

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        m_table.Init(atlas);
        m_table.SetOwner(this);
        m_table.GetListeners().AddListener(this);
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);
        m_table.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_table.DeInitSelectableItems(processor);
        base.DeInitSelectableItems(processor);
    }

    public override void OnStart()
    {
        base.OnStart();
        // The table counts a chapter's levels from 1.
        m_table.SetChapter((SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel() - 1) / LevelsInChapter);
        SwitchSubpanel(m_table);
    }

    public override void OnHidingStart()
    {
        base.OnHidingStart();
        m_table.Hide();
    }

    public void OnLevelChoosed(int level)
    {
        Hide();
        m_listener.CallMethod(i => i.OnPlayTournament(level));
    }

    public override bool Back()
    {
        Hide();
        m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.MainMenu, FrontendManager.SoundType.MoveBack));
        return true;
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }
        m_table.Draw();
        if (m_buttons.Draw(!m_isHiding) == 0)
        {
            Back();
        }
        m_joystickKeyboardHelpButton.DrawWithText();
    }
}
