/*
 * Animates a HUD wreath that fills with crowd mood and reacts to the crowd's two triumph levels.
 * Tick advances separate timers for a sun flash, the stage overlays, a fading glow, and a back
 * animation that lowers the drawn fill frame to the current mood; Draw renders the frames those
 * timers chose. Reset, reached through a click or the activation methods, spends the triumph: the
 * sun replays while the stage frames run backwards and the fill drains. At game end,
 * SetActiveInGameEnd enables TickGameEnd and DrawGameEnd, which also show the end-game tip buttons
 * until the money pack dropped by ActivateSingle is collected.
 */
using System;
using UnityEngine;

[Serializable]
public class Wreath
{
    public float m_firstStageAnimSpeed = 0.06f;
    public float m_secondStageAnimSpeed = 0.09f;
    public float m_nikaAnimSpeed = 0.12f;
    public float m_backAnimSpeed = 0.06f;
    public float m_sunAnimationSpeed = 0.02f;
    public float m_glowDampingSpeed = 0.8f;

    /// <summary>
    /// Triumph level already shown: 0 none, 1 first, 2 second. Tick only raises it, and Reset
    /// returns it to 0.
    /// </summary>
    int m_state;
    public HudAnimation m_wreath;
    public HudAnimation m_wreathWithGlow;
    public HudAnimation m_firstStage;
    public HudAnimation m_secondStage;
    public HudAnimation m_sun;

    private float m_animationTime;
    private float m_sunAnimationTime;
    private float m_backAnimationTime;

    private bool m_isFirstStageAnimation;
    private bool m_isSecondStageAnimation;
    private bool m_isBackAnimation;
    private bool m_isSunAnimation;
    /// <summary>
    /// Set by Reset while a triumph is being spent; cleared when the sun animation ends or passes
    /// two thirds of its frames.
    /// </summary>
    private bool m_isUse;
    private bool m_isNeedDraw;

    private bool m_animForward = true;

    /// <summary>
    /// Frame index drawn for the wreath and its glow. It follows mood, jumps to the last frame on a
    /// triumph, and the back animation lowers it one step at a time.
    /// </summary>
    private int m_prevMood;
    private float m_glowOpacity;

    private int m_sunAnimFrame;
    private int m_wreathAnimFrame;

    private bool m_isActive;
    MoneyPack m_dropedMoneyOnEnd;
    Color m_guiColor;
    Color m_tmpColor;

    /// <summary>
    /// The current GUI.color is captured so Draw can restore it after tinting the glow.
    /// </summary>
    public void Init()
    {
        var atlas = SingletonManual<HudManager>.Instance.GetAtlas();
        m_wreath.Init(atlas);
        m_wreathWithGlow.Init(atlas);
        m_firstStage.Init(atlas);
        m_secondStage.Init(atlas);
        m_sun.Init(atlas);
        m_guiColor = GUI.color;
        m_tmpColor = GUI.color;
        m_tmpColor.a = m_glowOpacity;
    }

    public void DeInit()
    {

    }

    public void Tick()
    {
        if (CrowdManager.TryInstance == null)
        {
            return;
        }

        // One timer paces the stage frames in both directions, and each step zeroes it.
        m_animationTime += Time.deltaTime;

        if (CrowdManager.Instance.GetTriumphFirstLevel() && m_state == 0)
        {
            m_state = 1;
            m_isSunAnimation = true;
            m_sunAnimFrame = 0;
            m_sunAnimationTime = 0;
            m_isFirstStageAnimation = true;
            m_wreathAnimFrame = 0;
            m_isBackAnimation = false;
            m_glowOpacity = 1;
            // The fill starts at the last wreath frame so the back animation can lower it toward
            // the current mood.
            m_prevMood = m_wreath.GetFrameCount() - 1;
        }

        // Also taken when the first level was entered in the same tick, so a jump straight to the
        // second level ends in state 2.
        if (CrowdManager.Instance.GetTriumphSecondLevel() && m_state <= 1)
        {
            m_state = 2;
            m_isSunAnimation = true;
            m_sunAnimFrame = 0;
            m_sunAnimationTime = 0;
            m_isFirstStageAnimation = false;
            m_isSecondStageAnimation = true;
            m_wreathAnimFrame = 0;
            m_isBackAnimation = false;
            m_glowOpacity = 1;
            m_prevMood = m_wreath.GetFrameCount() - 1;
        }

        if (m_isSunAnimation)
        {
            m_sunAnimationTime += Time.deltaTime;

            // Sun frames advance one per m_sunAnimationSpeed seconds; e.g. 0.02 allows about 50
            // frames a second, limited by the frame rate.
            if (m_sunAnimationTime > m_sunAnimationSpeed)
            {
                m_sunAnimFrame++;
                m_sunAnimationTime = 0;

                // Sun finished: a spent triumph stops drawing at game end, and the fill drains
                // back unless an unspent second stage is still showing.
                if (m_sunAnimFrame == m_sun.GetFrameCount())
                {
                    m_isSunAnimation = false;
                    if (m_isUse)
                    {
                        m_isNeedDraw = false;
                    }
                    m_backAnimationTime = 0;
                    if (m_isUse || (!m_isUse && !m_isSecondStageAnimation))
                    {
                        m_isBackAnimation = true;
                    }
                    m_isUse = false;
                }

                // Integer math: with 30 sun frames the threshold is 30 * 2 / 3 = 20. Past it a
                // spent triumph drops its stage overlays; before it an unspent one holds the stage
                // at frame 0, so the stage starts after the flash.
                if (m_sunAnimFrame >= m_sun.GetFrameCount() * 2 / 3)
                {
                    if (m_isUse)
                    {
                        m_isFirstStageAnimation = false;
                        m_isSecondStageAnimation = false;
                        m_isUse = false;
                    }
                }
                else
                {
                    if (!m_isUse)
                    {
                        if (m_isFirstStageAnimation || m_isSecondStageAnimation)
                        {
                            m_wreathAnimFrame = 0;
                        }
                    }
                }
            }

            // While spending, the stage frames play backwards at their stage speed until frame 0.
            if (m_isUse && m_wreathAnimFrame > 0)
            {
                if (m_isFirstStageAnimation)
                {
                    if (m_animationTime > m_firstStageAnimSpeed)
                    {
                        m_animationTime = 0;
                        m_wreathAnimFrame--;
                    }
                }
                else if (m_isSecondStageAnimation)
                {
                    if (m_animationTime > m_secondStageAnimSpeed)
                    {
                        m_animationTime = 0;
                        m_wreathAnimFrame--;
                    }
                }
            }
        }
        else
        {
            if (m_isBackAnimation)
            {
                m_backAnimationTime += Time.deltaTime;

                // Lowers the drawn fill one frame per m_backAnimSpeed until it reaches the current
                // mood.
                if (m_backAnimationTime > m_backAnimSpeed)
                {
                    m_prevMood--;
                    m_backAnimationTime = 0;
                    if (m_prevMood <= CrowdManager.Instance.GetMood())
                    {
                        m_isBackAnimation = false;
                    }
                }
            }
        }

        if (!m_isUse)
        {
            // Forward stage playback waits for the sun to finish or pass two thirds of its frames.
            if (!m_isSunAnimation || m_sunAnimFrame > m_sun.GetFrameCount() * 2 / 3)
            {
                if (m_isFirstStageAnimation)
                {
                    var animSpeed = m_firstStageAnimSpeed;
                    // Early frames use m_nikaAnimSpeed; from the third-to-last frame on,
                    // m_firstStageAnimSpeed is used.
                    if (m_wreathAnimFrame < m_firstStage.GetFrameCount() - 3)
                    {
                        animSpeed = m_nikaAnimSpeed;
                    }

                    if (m_animationTime > animSpeed)
                    {
                        // Ping-pong on the last two frames: e.g. with 10 frames it plays 0 to 8
                        // once, then alternates 9, 8, 9, 8.
                        if (m_wreathAnimFrame < m_firstStage.GetFrameCount() - 2)
                        {
                            m_wreathAnimFrame++;
                        }
                        else
                        {
                            if (m_wreathAnimFrame == m_firstStage.GetFrameCount() - 1)
                            {
                                m_animForward = false;
                            }
                            else if (m_wreathAnimFrame == m_firstStage.GetFrameCount() - 2 && !m_animForward)
                            {
                                m_animForward = true;
                            }

                            if (m_animForward)
                            {
                                m_wreathAnimFrame++;
                            }
                            else
                            {
                                m_wreathAnimFrame--;
                            }
                        }
                        m_animationTime = 0;
                    }
                }
                else if (m_isSecondStageAnimation)
                {
                    if (m_animationTime > m_secondStageAnimSpeed)
                    {
                        m_wreathAnimFrame++;
                        m_animationTime = 0;

                        // Loops the second stage over frames 4 to the last; e.g. 12 frames cycle 4
                        // to 11.
                        if (m_wreathAnimFrame == m_secondStage.GetFrameCount())
                        {
                            m_wreathAnimFrame = 4;
                        }
                    }
                }
            }
        }

        // Glow fades by m_glowDampingSpeed per second, so 0.8 takes 1.25 seconds from 1 to 0. It
        // may dip slightly below zero, which Draw treats as hidden.
        if (m_isSunAnimation || m_isBackAnimation)
        {
            if (m_glowOpacity >= 0)
            {
                m_glowOpacity -= Time.deltaTime * m_glowDampingSpeed;
            }

            m_tmpColor.a = m_glowOpacity;
        }
        else
        {
            // Outside the sun and back animations, a rise in mood flashes the glow again and the
            // drawn fill follows the mood, except during the second stage.
            if (m_prevMood < CrowdManager.Instance.GetMood())
            {
                m_glowOpacity = 1;
            }

            if (!m_isSecondStageAnimation)
            {
                m_prevMood = CrowdManager.Instance.GetMood();
            }

            if (m_glowOpacity >= 0)
            {
                m_glowOpacity -= Time.deltaTime * m_glowDampingSpeed;
            }

            m_tmpColor.a = m_glowOpacity;
        }
    }

    /// <summary>
    /// Only runs after SetActiveInGameEnd(true). If the crowd cannot activate, the wreath goes
    /// inactive and false is returned. Otherwise the money pack is computed from the triumph
    /// levels, glory points and max mood before ResetGlory is called, and true is returned.
    /// </summary>
    public bool ActivateSingle()
    {
        if (!m_isActive)
        {
            return false;
        }

        var crowd = CrowdManager.Instance;
        if (!crowd.CanActivate())
        {
            m_isActive = false;
            return m_isActive;
        }

        Reset();

        m_dropedMoneyOnEnd = crowd.m_crowdAward.DropMoneyForGlory(crowd.GetTriumphFirstLevel(), crowd.GetTriumphSecondLevel(), 
                            crowd.GetGloryPoints(), crowd.GetMaxMood());
        crowd.ResetGlory();

        return m_isActive;
    }

    /// <summary>
    /// Raises the player's EventTriumph with the current triumph levels and glory points. It must
    /// precede ActivateTimeShift, which resets glory without its own CanActivate check; a false
    /// CanActivate here clears m_isActive, so that call returns false.
    /// </summary>
    public void PrepareActivateTimeShift()
    {
        var crowd = CrowdManager.Instance;
        if (!crowd.CanActivate())
        {
            m_isActive = false;
            return;
        }
        ActionExt.SafeInvoke<bool, bool, int>(CharacterManager.Instance.GetPlayer().EventTriumph, crowd.GetTriumphFirstLevel(),
                                               crowd.GetTriumphSecondLevel(), crowd.GetGloryPoints());
    }

    public bool ActivateTimeShift()
    {
        if (!m_isActive)
        {
            return false;
        }

        var crowd = CrowdManager.Instance;

        Reset();
        crowd.ResetGlory();

        return m_isActive;
    }

    public void TickGameEnd()
    {
        if (!m_isActive)
        {
            return;
        }

        // The tip buttons stay active while a dropped pack exists and has not been spun.
        if (m_dropedMoneyOnEnd && !m_dropedMoneyOnEnd.IsSpun())
        {
            HudManager.Instance.m_tipButtons.SetActiveEndGame(true);
            HudManager.Instance.m_tipButtons.TickEndGame();
        }

        if (m_isNeedDraw)
        {
            this.Tick();
        }
    }

    public void DrawGameEnd()
    {
        if (!m_isActive)
        {
            return;
        }
        if (m_isNeedDraw)
        {
            this.Draw();
        }
        // DrawEndGame returning true collects the pack and deactivates the wreath, ending both
        // end-game methods.
        if (HudManager.Instance.m_tipButtons.DrawEndGame())
        {
            MoneyPackManager.Instance.PickUp(m_dropedMoneyOnEnd);
            HudManager.Instance.m_tipButtons.SetActiveEndGame(false);
            m_dropedMoneyOnEnd = null;

            m_isActive = false;
        }
    }

    public void Draw()
    {
        // Hidden while paused unless the pause manager reports IsMaclerScreen.
        if (PauseManager.Instance.IsPause() && !PauseManager.Instance.IsMaclerScreen())
        {
            return;
        }
        if (m_isFirstStageAnimation)
        {
            this.CheckButton();
            m_firstStage.Draw(m_wreathAnimFrame);
        }
        else if (m_isSecondStageAnimation)
        {
            this.CheckButton();
            m_secondStage.Draw(m_wreathAnimFrame);
        }

        // The fill frame index is m_prevMood, not the live mood, so the back animation and glow
        // logic decide what is shown.
        m_wreath.Draw(m_prevMood);

        if (m_glowOpacity > 0)
        {
            // Tint only the glow layer with the fading alpha, then restore the color captured in
            // Init.
            GUI.color = m_tmpColor;
            m_wreathWithGlow.Draw(m_prevMood);
            GUI.color = m_guiColor;
        }

        if (m_isSunAnimation)
        {
            m_sun.Draw(m_sunAnimFrame);
        }
    }

    /// <summary>
    /// Sets the state and turns the sun flash on without rewinding its frame or timer.
    /// </summary>
    public void SetState(int state)
    {
        m_state = state;

        m_isSunAnimation = true;
    }

    public void SetActiveInGameEnd(bool value)
    {
        m_isNeedDraw = value;
        m_isActive = value;
        // Turning off while a pack is pending hides the end-game tip buttons.
        if (m_dropedMoneyOnEnd && !value)
        {
            HudManager.Instance.m_tipButtons.SetActiveEndGame(false);
        }
    }

    /// <summary>
    /// Invisible button over the wreath rectangle, live only in Normal or Fight mode. A click
    /// spends the triumph through Reset, but only while the player is in the triumph state.
    /// </summary>
    void CheckButton()
    {
        CharacterLocomotion locomotion = CharacterManager.Instance.GetPlayer().GetLocomotion();
        CharacterModeControllerHuman.Type type = (CharacterModeControllerHuman.Type) locomotion.GetActiveMode();
        if (type == CharacterModeControllerHuman.Type.Normal || type == CharacterModeControllerHuman.Type.Fight)
        {
            if (GUI.Button(m_wreath.GetRect(), string.Empty, GUIStyle.none))
            {
                if (!CharacterManager.Instance.GetPlayer().StateIsTriumph())
                {
                    return;
                }

                Reset();
            }
        }
    }

    public void Reset()
    {
        // Nothing to spend with no triumph state and zero mood.
        if (m_state == 0 && CrowdManager.Instance.GetMood() == 0)
        {
            return;
        }

        // Starts spending: state returns to 0 so Tick can enter a still-active triumph again.
        // m_isUse makes the sun replay run the stage backwards and then drain the fill.
        m_animationTime = 0;
        m_state = 0;
        m_isSunAnimation = true;
        m_isBackAnimation = false;
        m_sunAnimFrame = 0;
        m_isUse = true;
    }
}
