/*
 * A button slot that shows whichever BoosterGUI the HUD maps its booster to. It hands that
 * BoosterGUI the slot's own serialized timer and forwards booster state events to it. A click
 * counts only while that booster is active, not cooling down and not timing.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

[Serializable]
public class BoosterSlotGUI : ButtonOneState
{
    #region Content
    [SerializeField]
    private BoosterGUI.TimerSetup m_boostersTimer;

    private BoosterGUI m_boosterGui;        // Отображимый элемент GUI для бустера
    #endregion

    #region Unity functions

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        if (m_boosterGui != null)
        {
            m_boosterGui.Init(atlas);
        }
        m_boostersTimer.Init();
        
        
    }

    public override bool Draw()
    {
        // Returns true only when the base button was pressed, a booster is assigned and that
        // booster is available.
        bool isPressed = base.Draw();

        if (m_boosterGui == null)
        {
            return false;
        }
		
		m_boosterGui.Draw();

        if (!IsCanClick())
        {
            return false;
        }
		
        return isPressed;
    }
    #endregion

    public bool IsCanClick()
    {
        if (m_boosterGui == null || !m_boosterGui.IsActive || m_boosterGui.IsCooldown || m_boosterGui.IsTimerActive)
        {
            return false;
        }
        return true;
    }

    public BoosterGUI BoosterGUIElement
    {
        get { return m_boosterGui; }
    }

    public int Number { get; set; }

    public void Reset()
    {
		m_boosterGui = null;
    }

    public void SetUpSlot(Booster b)
    {
		BoosterGUI boosterGUI = SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.GetBooster(b);
		Reset();
        
		m_boosterGui = boosterGUI;
		
        // Order matters here. SetTimer must precede IsTimerActive, whose setter reads the timer's
        // Duration. SetRect must precede IsCooldown, whose false branch resets the overlay to the
        // rect's top.
        m_boosterGui.Cooldown = b.GetCooldown();
        float timerDuration = b.GetDuration();
        m_boosterGui.SetTimer(m_boostersTimer, timerDuration);
        m_boosterGui.SetRect(m_normal.GetRect());
        m_boosterGui.IsActive = b.IsAllow;
        m_boosterGui.IsCooldown = b.IsCooldown;
		m_boosterGui.IsTimerActive = b.IsActive && !b.IsCooldown;
        if (m_boosterGui.IsTimerActive)
        {
            // The setter above started the timer from zero; this restarts it with the booster's
            // elapsed time, truncated to whole seconds (3.7 becomes 3).
            m_boosterGui.GUITimerSetup.StartTimer((int)b.CurTime);
        }
    }

    #region Booster EVENT reaction
    // Проиходит в случае активации бустера
    public void OnBoosterActivated()
    {
        m_boosterGui.IsTimerActive = true;
    }

    public void OnBoosterComplite()
    {
        m_boosterGui.IsTimerActive = false;
    }

    // Происходит в случае завершения последней итерации
    public void OnBoosterCompleteLast()
    {
		// After Reset, Draw returns false and Tick skips the booster until SetUpSlot runs again.
		Reset();
    }
    #endregion

    #region Booster EVENT LISTENERS

    // Происходит в случае изменения возможности вызова бустера
    public void OnBoosterAllowChange(bool value)
    {
        m_boosterGui.IsActive = value;
    }

    // Происходит в случае изменения состояния перезарядки бустера
    public void OnBoosterCooldownChange(bool value)
    {
        m_boosterGui.IsCooldown = value;
    }

    #endregion

    public override void Tick()
    {
        base.Tick();
        if (m_boosterGui == null)
        {
            return;
        }
        m_boosterGui.Tick();
    }

}
