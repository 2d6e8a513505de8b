using System;
using UnityEngine;

/// <summary>
/// The skill points screen as the PvP HUD shows it between fights: the character screen's skill
/// page, where going back returns to the HUD's own menu instead of the frontend's last panel.
/// </summary>
[Serializable]
public class SkillsScreen : CharacterScreen
{
    public override bool Back()
    {
        m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack));
        return true;
    }
}
