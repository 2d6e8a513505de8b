/*
 * Displays the player's combo count and a caption for the combo type. Init places the labels and
 * fetches the player's combo controller. Tick polls that controller each frame, restarts a display
 * timer whenever the count changes and picks the caption label from the last action type. Draw
 * shows both labels while the timer runs, and SetCurrentState lets other code set the display
 * directly. Tick and Draw do nothing while paused or on the Macler screen, so the timer is frozen
 * there.
 */
using System;
using UnityEngine;

[Serializable]
public class ComboCounter
{
    [SerializeField]
    private float m_duration;
    [SerializeField]
    private float m_wreathSize = 0.2f;
    [SerializeField]
    private HUDLabel m_comboCounter;
    [SerializeField]
    private HUDLabel m_comboText0;
    [SerializeField]
    private HUDLabel m_comboText1;
    [SerializeField]
    private HUDLabel m_comboText2;
    [SerializeField]
    private HUDLabel m_comboText3;

    private Color m_yellowColor;
    CharacterComboController m_playerComboController;
    CharacterComboControllerDesc.ActionType m_lastActionType = CharacterComboControllerDesc.ActionType.Number;
    HUDLabel m_comboTextForDraw;
    float m_time;
    int m_punchCount;
    bool m_active = false;

    public void Init()
    {
        m_comboCounter.Init();
        m_comboText0.Init();
        m_comboText1.Init();
        m_comboText2.Init();
        m_comboText3.Init();

        // Labels are pushed down by m_wreathSize times the screen width, e.g. 0.2 × 1024 = 204.8
        // pixels. All four caption labels share the rect of m_comboText0.
        Rect r = m_comboCounter.GetRect();
        r.y = m_wreathSize * Screen.width;
        m_comboCounter.SetRect(r);

        r = m_comboText0.GetRect();
        r.y = m_wreathSize * Screen.width;
        m_comboText0.SetRect(r);
        m_comboText1.SetRect(r);
        m_comboText2.SetRect(r);
        m_comboText3.SetRect(r);

        // Fixes the counter font from the sample "8" so the size holds steady as the digits
        // change.
        m_comboCounter.CalcFixedFont("8");

        // The first caption's font color at Init is kept as the yellow used for PreMaster.
        m_yellowColor = m_comboText0.GetFontColor();

        m_playerComboController = SingletonManual<CharacterManager>.Instance.GetPlayer().GetComboController();
    }

    public void DeInit()
    {
        m_playerComboController = null;
    }

    public void Tick()
    {
        if (SingletonManual<PauseManager>.Instance.IsPause() || SingletonManual<PauseManager>.Instance.IsMaclerScreen())
        {
            return;
        }
        int com = m_playerComboController.GetComboCounter();
        // Combos shorter than two hits are not shown.
        if (com >= 2)
        {
            // Refreshes when the count changes. While the stored count is 2, this also runs every
            // tick and restarts the timer each frame.
            if (m_punchCount != com || m_punchCount == 2)
            {
                m_active = true;
                m_time = 0f;
                m_punchCount = com;
                m_comboCounter.SetText(m_punchCount.ToString(), false);
                CharacterComboControllerDesc.ActionType at = m_playerComboController.GetLastActionType();
                // The caption is chosen again when the action type changes or when it is Number.
                // Number is also the reset value after a display expires, so the next combo picks
                // its caption anew.
                if (m_lastActionType != at || at == CharacterComboControllerDesc.ActionType.Number)
                {
                    m_lastActionType = at;
                    if (m_lastActionType == CharacterComboControllerDesc.ActionType.ComboFin || 
                        m_lastActionType == CharacterComboControllerDesc.ActionType.MasterFin || 
                        m_lastActionType == CharacterComboControllerDesc.ActionType.GrandMasterFin)
                    {
                        // Finishing moves are logged to Flurry analytics under the action name.
                        Flurry.LogEvent(m_lastActionType.ToString());
                    }
                    SetComboTextForDraw(m_lastActionType);
                }
            }
        }
        // Hides the display after m_duration seconds without a refresh.
        if (m_time >= m_duration)
        {
            m_active = false;
            m_lastActionType = CharacterComboControllerDesc.ActionType.Number;
        }
        else
        {
            m_time += Time.deltaTime;
        }
    }

    void SetComboTextForDraw(CharacterComboControllerDesc.ActionType forAction)
    {
        // Regular, Final and Number use the first caption in white, and PreMaster uses the same
        // caption in yellow. Any type not listed keeps the label chosen before.
        switch (forAction)
        {
            case CharacterComboControllerDesc.ActionType.Regular:
            case CharacterComboControllerDesc.ActionType.Final:
            case CharacterComboControllerDesc.ActionType.Number:
                m_comboText0.SetColor(Color.white);
                m_comboTextForDraw = m_comboText0;
                break;
            case CharacterComboControllerDesc.ActionType.PreMaster:
                m_comboText0.SetColor(m_yellowColor);
                m_comboTextForDraw = m_comboText0;
                break;
            case CharacterComboControllerDesc.ActionType.Combo:
            case CharacterComboControllerDesc.ActionType.ComboFin:
                m_comboTextForDraw = m_comboText1;
                break;
            case CharacterComboControllerDesc.ActionType.Master:
            case CharacterComboControllerDesc.ActionType.MasterFin:
                m_comboTextForDraw = m_comboText2;
                break;
            case CharacterComboControllerDesc.ActionType.GrandMaster:
            case CharacterComboControllerDesc.ActionType.GrandMasterFin:
                m_comboTextForDraw = m_comboText3;
                break;
        }
    }

    public void Draw()
    {
        if (SingletonManual<PauseManager>.Instance.IsPause() || SingletonManual<PauseManager>.Instance.IsMaclerScreen())
        {
            return;
        }
        if (m_active)
        {
            m_comboCounter.Draw();
            m_comboTextForDraw.Draw();
        }
    }

    public void SetCurrentState(bool active, int punchCount, CharacterComboControllerDesc.ActionType punchType)
    {
        // Leaves m_punchCount and m_lastActionType as they were, so the next Tick refreshes the
        // display only if the controller's count differs from m_punchCount.
        m_time = 0f;
        m_active = active;
        m_comboCounter.SetText(punchCount.ToString(), false);
        SetComboTextForDraw(punchType);
    }
}
