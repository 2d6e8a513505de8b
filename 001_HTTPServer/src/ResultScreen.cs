/*
 * Shows the end-of-level result panel for victory, spare or defeat, and drives it with the
 * immediate-mode Unity GUI. SetActive is called with the game-end options and picks the heading,
 * defeat reason and star-condition colours, and it captures the XP, gold and denarii won. Tick
 * then counts those rewards up one after another, blinks the passed conditions while a bribe is
 * offered, and swings the bribery button. Draw renders the panel each GUI pass and reacts to
 * button presses and to message-board answers. Init must run before the first SetActive, and
 * DeInit removes the listeners that Init added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Panel which appear when game over
/// </summary>
[System.Serializable]
public class ResultScreen : IPanel, IBuyManagerListener, IExperienceListener
{
    /// <summary>
    /// Values passed to GameOverManager.OnButtonPressed. From this panel, MainMenu, Restart and
    /// Continue come from the buttons' ad callbacks, and Bribe comes from a confirmed bribery
    /// message.
    /// </summary>
    public enum Buttons
    {
        MainMenu,
        Restart,
        Continue,
        Bribe,
        BloodSkillPoint,
        Number,
    }

    /// <summary>
    /// Swing limits in degrees for the bribery button. Tick swaps the two at the end of each sweep,
    /// so their stored order changes while the panel runs.
    /// </summary>
    [SerializeField]
    private float m_startAngle = -90;
    [SerializeField]
    private float m_endAngle = 90;
    /// <summary>
    /// Seconds for one sweep of the bribery button. Init takes its reciprocal, so it must not be
    /// zero.
    /// </summary>
    [SerializeField]
    private float m_bribeTime = 1;

    [SerializeField]
    private HUDTexture m_bloodSkillPoint;
    [SerializeField]
    private HUDTexture m_oliveBranch3_3;
    [SerializeField]
    private HUDTexture m_oliveBranch1_3;
    [SerializeField]
    private HUDTexture m_oliveBranch2_3;
    [SerializeField]
    private HUDTexture m_oliveBranch0_3;

    [SerializeField]
    private HUDTextureWH m_background;

    [SerializeField]
    private HUDTextureWH m_topLine;
    /// <summary>
    /// Authored as screen fractions. Init turns it into pixels, anchors it at its bottom edge and
    /// gives it a negative height, and Draw uses it as a second placement for the top-line texture.
    /// </summary>
    [SerializeField]
    private Rect m_bottomLine;
    [SerializeField]
    private HUDTextureWH m_middleLine;
    [SerializeField]
    private HUDTextureWH m_leftLine;
    [SerializeField]
    private HUDTextureWH m_miniLeftLine;
    /// <summary>
    /// Authored as screen fractions. Init turns it into pixels, anchors it at its right edge and
    /// gives it a negative width, and Draw uses it as a second placement for the left-line texture.
    /// </summary>
    [SerializeField]
    private Rect m_rightLine;

    [SerializeField]
    private HUDTexture m_dinariusTextureAll;
    [SerializeField]
    private HUDTexture m_goldsTextureAll;
    [SerializeField]
    private HUDTexture m_dinariusTextureCurrent;
    [SerializeField]
    private HUDTexture m_goldsTextureCurrent;

    [SerializeField]
    private ButtonOneStateWithText m_mainMenuButton;
    [SerializeField]
    private ButtonOneStateWithText m_restartButton;
    [SerializeField]
    private ButtonOneStateWithText m_continueButton;
    [SerializeField]
    private ButtonOneState m_briberyButton;

    [SerializeField]
    private ShowReplayButton m_showRepButton;

    [SerializeField]
    private HUDLabel m_winDefeatLabel;
    [SerializeField]
    private HUDLabel m_xpLabel;
    [SerializeField]
    private HUDLabel m_dinariusLabelAll;
    [SerializeField]
    private HUDLabel m_goldsLabelAll;
    [SerializeField]
    private HUDLabel m_dinariusLabelCurrent;
    [SerializeField]
    private HUDLabel m_goldsLabelCurrent;
    [SerializeField]
    private HUDLabel m_easyConditionLabel;
    [SerializeField]
    private HUDLabel m_mediumConditionLabel;
    [SerializeField]
    private HUDLabel m_hardConditionLabel;
    [SerializeField]
    private HUDTexture m_silverTwigSteam;
    [SerializeField]
    private HUDTexture m_goldTwigSteam;
    [SerializeField]
    private Vector2 m_easyTwigPositionSteam;
    [SerializeField]
    private Vector2 m_mediumTwigPositionSteam;
    [SerializeField]
    private Vector2 m_hardTwigPositionSteam;
    [SerializeField]
    private HUDLabel m_easyConditionLabelSteamReceived;
    [SerializeField]
    private HUDLabel m_mediumConditionLabelSteamReceived;
    [SerializeField]
    private HUDLabel m_hardConditionLabelSteamReceived;
    [SerializeField]
    private HUDLabel m_easyConditionLabelSteamReward;
    [SerializeField]
    private HUDLabel m_mediumConditionLabelSteamReward;
    [SerializeField]
    private HUDLabel m_hardConditionLabelSteamReward;
    [SerializeField]
    private HUDLabel m_easyConditionLabelSteamReceivedLabel;
    [SerializeField]
    private HUDLabel m_mediumConditionLabelSteamReceivedLabel;
    [SerializeField]
    private HUDLabel m_hardConditionLabelSteamReceivedLabel;
    [SerializeField]
    private HUDLabel m_easyConditionLabelSteamGold;
    [SerializeField]
    private HUDTexture m_easyConditionLabelSteamGoldTexture;
    [SerializeField]
    private HUDLabel m_mediumConditionLabelSteamGold;
    [SerializeField]
    private HUDTexture m_mediumConditionLabelSteamGoldTexture;
    [SerializeField]
    private HUDLabel m_hardConditionLabelSteamGold;
    [SerializeField]
    private HUDTexture m_hardConditionLabelSteamGoldTexture;
    [SerializeField]
    private HUDLabel m_easyConditionLabelSteamDenarii;
    [SerializeField]
    private HUDTexture m_easyConditionLabelSteamDenariiTexture;
    [SerializeField]
    private HUDLabel m_mediumConditionLabelSteamDenarii;
    [SerializeField]
    private HUDTexture m_mediumConditionLabelSteamDenariiTexture;
    [SerializeField]
    private HUDLabel m_hardConditionLabelSteamDenarii;
    [SerializeField]
    private HUDTexture m_hardConditionLabelSteamDenariiTexture;
    [SerializeField]
    private HUDLabel m_reasonDefeatLabel;
    [SerializeField]
    private HUDLabel m_tutorialDefeat;
    [SerializeField]
    private FrontendProgressBar m_progressBar;

    [SerializeField]
    private Color m_winColor;
    [SerializeField]
    private Color m_defeatColor;

    [SerializeField]
    private ButtonOneStateWithText m_rateUsButton;

    /// <summary>
    /// Alpha passed with the 1x1 layout texture to Util.DrawWithAlpha, drawn before anything else
    /// in the panel.
    /// </summary>
    [SerializeField]
    private float m_layoutAlpha = 0.7f;
    /// <summary>
    /// Seconds of fade-in after activation. When it ends, Tick starts the reward count-up.
    /// </summary>
    [SerializeField]
    private float m_appearTime = 1.0f;

    /// <summary>
    /// Divisors that set each count-up rate: the whole win divided by this value, per second. With
    /// a win of 300 and a value of 1.5, the rate is 200 per second, so the count takes about 1.5 s.
    /// </summary>
    [SerializeField]
    private float m_upTimeXp = 1.0f;
    [SerializeField]
    private float m_upTimeGold = 1.0f;
    [SerializeField]
    private float m_upTimeDinarius = 1.0f;

    /// <summary>
    /// Half-period of the condition-label blink. A full light-dark cycle takes twice this value.
    /// </summary>
    [SerializeField]
    private float m_starTextBlinkTime = 0.1f;

    [SerializeField]
    private string m_trialTextInNotAvailableLvl;

    [SerializeField]
    private Color m_conditionCompleteColor;
    [SerializeField]
    private Color m_conditionNotCompleteColor;

    /// <summary>
    /// Time elapsed since the last SetActive with options. Draw uses it for the fade alpha, and
    /// Tick uses it for the start delay.
    /// </summary>
    private float m_curTime = 0f;

    /// <summary>
    /// GUI colour recorded in Init. Draw restores it at the end so the fade alpha does not leak
    /// into later GUI drawing.
    /// </summary>
    private Color m_guiColor;
    private Color m_tmpColor;

    /// <summary>
    /// Maps a gold pack's GoldPrice to its shop item id. Gold packs come from the shop in Init. Two
    /// packs with the same GoldPrice would make Dictionary.Add throw.
    /// </summary>
    private Dictionary<int, int> m_payDictionary = new Dictionary<int, int>();

    private Texture2D m_layout;
    private MessageBoardManager m_messageBoardManager;

    /// <summary>
    /// Olive-branch texture chosen by SetActive: the 0/3 texture on defeat, otherwise one picked by
    /// ApplyOliveBranch from the passed condition count.
    /// </summary>
    private HUDTexture m_oliveBranchCurrent;

    /// <summary>
    /// Centre of the bribery button's rect, computed once in Init. GUI rotation turns around this
    /// point.
    /// </summary>
    private Vector2 m_pivot;
    private Color m_indicateColor;

    /// <summary>
    /// Translated strings cached by Init so Draw does not translate every frame.
    /// </summary>
    private string m_winString;
    private string m_spareString;
    private string m_defeatString;
    private string m_xpString;
    private string m_reasonDefeatString;

    /// <summary>
    /// True until the first SetActive with options that is not in a tutorial. That call fixes the
    /// win amounts and the count rates for the life of this instance.
    /// </summary>
    private bool m_firstOn = true;
    private bool m_active;
    /// <summary>
    /// m_win covers victory and spare and gates the win colour on condition labels. m_clearWin is
    /// victory only and gates the rate-us button and its Tick.
    /// </summary>
    private bool m_win;
    private bool m_clearWin;
    private float m_currentAngle;
    private float m_invertBribeTime;
    private float m_deltaBribeTime;
    private float m_starBlinkTime;
    /// <summary>
    /// Number of level-ups reported by the experience listener since Init. It is never reset here,
    /// so every SetActive sees the running total.
    /// </summary>
    private int m_levelUp;
    private bool m_startXpAnimate;
    private bool m_startGoldAnimate;
    private bool m_startDinariusAnimate;
    private bool m_needAnimate;
    private bool m_needStarsIndicate;

    /// <summary>
    /// For each reward, the per-resource fields work the same way. The win is the total to show,
    /// delta is the rate per second, added is the raw progress and may overshoot, and current is
    /// the displayed amount, clamped to the win.
    /// </summary>
    private float m_winXp;
    private float m_currentXP;
    private float m_deltaXp;
    private float m_addedXp;

    private float m_winGold;
    private float m_currentGold;
    private float m_deltaGold;
    private float m_addedGold;
    /// <summary>
    /// Profile balance before this win was credited, so the start plus the current count climbs to
    /// the real balance. BuyGold also raises this value.
    /// </summary>
    private float m_startGold;

    private float m_winDinarius;
    private float m_currentDinarius;
    private float m_deltaDinarius;
    private float m_addedDinarius;
    private float m_startDinarius;

    private Vector2 m_easyPos;
    private Vector2 m_mediumPos;
    private Vector2 m_hardPos;
    private bool m_isEasyAchieved;
    private bool m_isMediumAchieved;
    private bool m_isHardAchieved;

    /// <summary>
    /// Read once in Init for the current level. When true, Draw hides the XP and current-denarii
    /// readouts.
    /// </summary>
    private bool m_isLevelPassed;

    /// <summary>
    /// Passed to every ShowAdvertisement call and set true after the first press of main menu,
    /// restart or continue. Later presses therefore pass true.
    /// </summary>
    private bool m_isAdvertisingShown;

    #region IPanel implementation

    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    public void InitSelectableItems(UIJoystickProcessor processor)
    {
        processor.RegisterOwner(this);
    }

    public void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        processor.DeRegisterOwner(this);
    }

    /// <summary>
    /// No gamepad-input items are offered. A new empty list is returned on each call.
    /// </summary>
    public List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        return new List<IInputableGamepadItem>();
    }

    public List<ISelectableItem> GetSelectableItems()
    {
        // A new list is built on each call. It holds the five buttons whether or not they are
        // visible at that moment.
        return new List<ISelectableItem> { m_mainMenuButton, m_restartButton, m_continueButton, m_briberyButton, m_rateUsButton };
    }

    public ISelectableItem GetStartSelectableItem()
    {
        return m_continueButton;
    }

    public virtual ISelectableItem GetItemForButtonStart()
    {
        return m_continueButton;
    }

    /// <summary>
    /// On a null options argument, this only stores the flag and clears the blink. Everything else,
    /// including the appear and hide events, is set only when options are given.
    /// </summary>
    public void SetActive(bool active, GameEndOptions e)
    {
        // Compared before the field is overwritten, so the appear and hide events fire only on a
        // real change of state.
        bool equalAactives = (m_active == active);

        m_active = active;
        m_needStarsIndicate = false;
        // Resets the blink colour to opaque. Tick only overwrites its RGB channels.
        m_indicateColor.a = 1.0f;

        if (m_active) {
            Singleton<BunnersManager>.Instance.ShowAds(null, true);
        }

        if (e != null) {
            m_clearWin = e.IsVictory();
            // On a trial build, a clear win at or beyond the last trial level relabels the
            // continue button with the configured text id.
            if (m_clearWin && TrialApplicationManager.IsOnAppTrial && (SingletonGameObject<GameManager>.Instance.GetCurrentLevel() >=
                SingletonGameObject<Profile>.Instance.GetCurrentSettings().TrialVersionAvailableLevels)) {
                m_continueButton.SetTextById(m_trialTextInNotAvailableLvl);
            }
            // A spare counts as a win for condition colouring, but not for m_clearWin.
            m_win = e.IsVictory() || e.IsSpare();
            // Restarts the fade-in and the delay before the count-up.
            m_curTime = 0f;
            switch (e.GetEndType()) {
                case GameEndOptions.EndType.Defeat:
                    m_winDefeatLabel.SetText(m_defeatString, true);
                    m_oliveBranchCurrent = m_oliveBranch0_3;
                    // Only CutterDestroyed and TimeEnded show their own translated reason. Every
                    // other defeat type shows the DeathFromHuman text.
                    switch (SingletonManual<GameOverManager>.Instance.GetDefeatType()) {
                        case GameOverManager.DefeatType.CutterDestroyed:
                        case GameOverManager.DefeatType.TimeEnded:
                            m_reasonDefeatString = SingletonManual<GameOverManager>.Instance.GetDefeatType().ToString().Translate();
                            break;
                        default:
                            m_reasonDefeatString = GameOverManager.DefeatType.DeathFromHuman.ToString().Translate();
                            break;
                    }
                    // Conditions blink only on a defeat where a bribe is allowed.
                    if (SingletonManual<GameOverManager>.Instance.IsAllowBribe()) {
                        m_needStarsIndicate = true;
                    }
                    break;
                case GameEndOptions.EndType.Victory:
                    m_winDefeatLabel.SetText(m_winString, true);
                    m_reasonDefeatString = string.Empty;
                    ApplyOliveBranch();
                    break;
                case GameEndOptions.EndType.Spare:
                    m_winDefeatLabel.SetText(m_spareString, true);
                    m_reasonDefeatString = string.Empty;
                    ApplyOliveBranch();
                    break;
                default:
                    Assert.Throw("Unknown GameEndType " + e.GetEndType(), null);
                    break;
            }

            // The XP progress bar is shown only if at least one level-up was reported since Init.
            m_progressBar.SetActive(m_levelUp != 0);

            m_briberyButton.SetVisible(SingletonManual<GameOverManager>.Instance.IsAllowBribe());

            GameManager manager = SingletonGameObject<GameManager>.Instance;
            // Counts as a tutorial only while playing the story's current level. In that case
            // rate-us, continue and main menu are hidden.
            bool isTutorial = manager.IsTutorial() && manager.GetCurrentLevel() ==
                SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel();
            // Rate-us needs a clear victory; a spare does not show it.
            m_rateUsButton.SetVisible(!isTutorial && m_clearWin);
            m_continueButton.SetVisible(!isTutorial);
            m_mainMenuButton.SetVisible(!isTutorial);

            if (!equalAactives) {
                if (active) {
                    ActionExt.SafeInvoke(EventAppearStart, this);
                }
                else {
                    ActionExt.SafeInvoke(EventHideFinish, this);
                }
            }

            // In a tutorial, conditions and rewards are left untouched, and m_firstOn stays true
            // for a later call.
            if (SingletonGameObject<GameManager>.Instance.IsTutorial()) {
                return;
            }

            ExperienceCollector experienceModifier = SingletonGameObject<GameManager>.Instance.GetExperienceCollector();
            StarCollector starModifier = StarCollector.Instance();
            SetupConditionLabel(m_easyConditionLabel, starModifier.GetEasyCondition());
            SetupConditionLabel(m_mediumConditionLabel, starModifier.GetMediumCondition());
            SetupConditionLabel(m_hardConditionLabel, starModifier.GetHardCondition());
            // Rewards are captured only on the first activation. Later calls take the live profile
            // totals minus the win as the start, so amounts already added are not counted twice.
            if (m_firstOn) {
                m_winXp = experienceModifier.GetExperience();
                m_deltaXp = (int)(m_winXp / m_upTimeXp);
                m_winGold = experienceModifier.GetGameEndGold();
                int profileExp = SingletonGameObject<Profile>.Instance.GetExperience().GetLevel();
                // Adds the per-level gold bonus for each level gained, counting down from the
                // profile level. At level 7 with two level-ups this adds GetGoldPerLevel(7) and
                // GetGoldPerLevel(6). With no level-ups the lower bound is level + 1 and the loop
                // does not run.
                for (int i = profileExp; i >=  profileExp - m_levelUp + 1; i--) {
                    m_winGold += SingletonGameObject<Profile>.Instance.GetMoney().GetGoldPerLevel(i);
                }
                // Assumes the profile already holds this win. For example, with 500 gold and 120
                // won, the start is 380 and the total label climbs from 380 to 500.
                m_startGold = SingletonGameObject<Profile>.Instance.GetMoney().GetGold() - m_winGold;

                m_winDinarius = experienceModifier.GetGameEndMoney();
                m_startDinarius = SingletonGameObject<Profile>.Instance.GetMoney().GetDenarius() - m_winDinarius;

                // Rates are truncated to whole units per second. For example, 250 gold over 1.0 s
                // gives 250 per second.
                m_deltaGold = (int)(m_winGold / m_upTimeGold);
                m_deltaDinarius = (int)(m_winDinarius / m_upTimeDinarius);

                m_firstOn = false;
            } else {
                m_startGold = SingletonGameObject<Profile>.Instance.GetMoney().GetGold() - m_winGold;
                m_startDinarius = SingletonGameObject<Profile>.Instance.GetMoney().GetDenarius() - m_winDinarius;
            }
        }
    }

    /// <summary>
    /// Colours a condition label with the win colour only when the game was won or spared and the
    /// condition passes. Otherwise it uses the defeat colour.
    /// </summary>
    private void SetupConditionLabel(HUDLabel conditionLabel, StarCondition star)
    {
        conditionLabel.SetText(star.DescriptionEnd, true);
        if (m_win && star.Check()) {
            conditionLabel.SetColor(m_winColor);
        }
        else {
            conditionLabel.SetColor(m_defeatColor);
        }
    }

    #endregion

    #region IPanelItem implementation

    /// <summary>
    /// One-time setup: it caches strings, binds textures to the HUD atlas, converts layout rects to
    /// pixels, and registers as an experience and buy listener. It must run before SetActive,
    /// because SetActive needs the level-up count and the cached strings.
    /// </summary>
    public void Init()
    {
        m_winString = "WIN".Translate();
        m_spareString = "SPARE".Translate();
        m_defeatString = "DEFEAT".Translate();
        m_xpString = "XP".Translate();

        Atlas atlas = SingletonManual<HudManager>.Instance.GetAtlas();

        m_bloodSkillPoint.Init(atlas);
        m_oliveBranch3_3.Init(atlas);
        m_oliveBranch1_3.Init(atlas);
        m_oliveBranch2_3.Init(atlas);
        m_oliveBranch0_3.Init(atlas);

        m_topLine.Init(SingletonManual<HudManager>.Instance.GetAtlas());
        // Fraction to pixel conversion with the origin moved to the bottom edge. With y 0.8,
        // height 0.05 and a screen 1000 px high, the rect starts at y 850 with height -50.
        m_bottomLine.Set(m_bottomLine.x * Screen.width, (m_bottomLine.y + m_bottomLine.height) * Screen.height,
            m_bottomLine.width * Screen.width, -m_bottomLine.height * Screen.height);

        m_miniLeftLine.Init(SingletonManual<HudManager>.Instance.GetAtlas());
        m_middleLine.Init(SingletonManual<HudManager>.Instance.GetAtlas());
        m_leftLine.Init(SingletonManual<HudManager>.Instance.GetAtlas());

        // Same idea horizontally. With x 0.9, width 0.05 and a screen 1000 px wide, x becomes 950
        // and width -50.
        m_rightLine.Set((m_rightLine.x + m_rightLine.width) * Screen.width, m_rightLine.y * Screen.height,
            -m_rightLine.width * Screen.width, m_rightLine.height * Screen.height);

        m_dinariusTextureAll.Init(atlas);
        m_goldsTextureAll.Init(atlas);
        m_dinariusTextureCurrent.Init(atlas);
        m_goldsTextureCurrent.Init(atlas);

        m_mainMenuButton.Init(atlas);
        m_restartButton.Init(atlas);
        m_continueButton.Init(atlas);
        m_briberyButton.Init(atlas);
        m_rateUsButton.Init(atlas);

        m_showRepButton.Init(atlas);

        m_winDefeatLabel.Init();
        m_xpLabel.Init();
        m_dinariusLabelAll.Init();
        m_goldsLabelAll.Init();
        m_dinariusLabelCurrent.Init();
        m_goldsLabelCurrent.Init();
        m_easyConditionLabel.Init();
        // Condition texts can be long, so these labels wrap instead of running past their rect.
        m_easyConditionLabel.GetGuiStyle().wordWrap = true;
        m_mediumConditionLabel.Init();
        m_mediumConditionLabel.GetGuiStyle().wordWrap = true;
        m_hardConditionLabel.Init();
        m_hardConditionLabel.GetGuiStyle().wordWrap = true;
        m_reasonDefeatLabel.Init();
        m_tutorialDefeat.Init();
        m_progressBar.Init(atlas);

        m_background.Init(atlas);

        m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;

        m_layout = new Texture2D(1, 1, TextureFormat.RGB24, false);

        SingletonGameObject<Profile>.Instance.GetExperience().GetListeners().AddListener(this);

        m_xpLabel.CalcFixedFont("8");
        m_dinariusLabelAll.CalcFixedFont("8");
        m_goldsLabelAll.CalcFixedFont("8");
        m_dinariusLabelCurrent.CalcFixedFont("8");
        m_goldsLabelCurrent.CalcFixedFont("8");

        // Uses the bribery button rect as it is after Init, so a later move or resize of that
        // button is not reflected in the pivot.
        m_pivot.Set(m_briberyButton.GetRect().x + m_briberyButton.GetRect().width / 2, m_briberyButton.GetRect().y + m_briberyButton.GetRect().height / 2);

        // Stored as a rate so Tick can multiply per frame. A bribe time of 2 s gives 0.5 progress
        // per second.
        m_invertBribeTime = 1 / m_bribeTime;

        List<ShopItemMoney> list = Singleton<ShopManager>.Instance.GetMoneyPackages();
        foreach (ShopItemMoney item in list) {
            if (item.m_type == MoneyPack.MoneyType.Gold) {
                m_payDictionary.Add(item.GoldPrice, item.m_shopItemId);
            }
        }

        Singleton<BuyManager>.Instance.AddListener(this);

        m_guiColor = GUI.color;
        m_tmpColor = GUI.color;

        m_goldTwigSteam.Init(atlas);
        m_silverTwigSteam.Init(atlas);

        // Twig positions are screen fractions turned into pixels once, at the screen size current
        // at Init.
        m_easyPos.Set(
            m_easyTwigPositionSteam.x * Screen.width,
            m_easyTwigPositionSteam.y * Screen.height
        );
        m_mediumPos.Set(
            m_mediumTwigPositionSteam.x * Screen.width,
            m_mediumTwigPositionSteam.y * Screen.height
        );
        m_hardPos.Set(
            m_hardTwigPositionSteam.x * Screen.width,
            m_hardTwigPositionSteam.y * Screen.height
        );

        // Sampled once in Init, so passing the level later does not change this flag for this
        // panel.
        m_isLevelPassed = SingletonGameObject<Profile>.Instance.GetStoryProgress().IsLevelPassed(
            SingletonGameObject<GameManager>.Instance.GetCurrentLevel()
        );

        m_isAdvertisingShown = false;
    }

    /// <summary>
    /// The Conditional attribute strips calls to this method unless the IG_STEAM symbol is defined.
    /// </summary>
    [Conditional("IG_STEAM")]
    private void InitSteamAwardConditions(Atlas atlas)
    {
        m_easyConditionLabelSteamGold.Init();
        m_easyConditionLabelSteamGoldTexture.Init(atlas);
        m_easyConditionLabelSteamDenarii.Init();
        m_easyConditionLabelSteamDenariiTexture.Init(atlas);
        m_easyConditionLabelSteamReceived.Init();
        m_easyConditionLabelSteamReward.Init();
        m_easyConditionLabelSteamReceivedLabel.Init();
        // Each extra label or texture is placed relative to its condition label's rect, so the
        // condition labels must be laid out first.
        Rect rect = m_easyConditionLabelSteamGold.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamGold.SetRect(rect);
        rect = m_easyConditionLabelSteamGoldTexture.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamGoldTexture.SetRect(rect);
        rect = m_easyConditionLabelSteamDenarii.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamDenarii.SetRect(rect);
        rect = m_easyConditionLabelSteamDenariiTexture.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamDenariiTexture.SetRect(rect);
        rect = m_easyConditionLabelSteamReceived.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamReceived.SetRect(rect);
        rect = m_easyConditionLabelSteamReward.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamReward.SetRect(rect);
        rect = m_easyConditionLabelSteamReceivedLabel.GetRelativeRect(m_easyConditionLabel.GetRect());
        m_easyConditionLabelSteamReceivedLabel.SetRect(rect);

        m_mediumConditionLabelSteamGold.Init();
        m_mediumConditionLabelSteamGoldTexture.Init(atlas);
        m_mediumConditionLabelSteamDenarii.Init();
        m_mediumConditionLabelSteamDenariiTexture.Init(atlas);
        m_mediumConditionLabelSteamReceived.Init();
        m_mediumConditionLabelSteamReward.Init();
        m_mediumConditionLabelSteamReceivedLabel.Init();
        rect = m_mediumConditionLabelSteamGold.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamGold.SetRect(rect);
        rect = m_mediumConditionLabelSteamGoldTexture.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamGoldTexture.SetRect(rect);
        rect = m_mediumConditionLabelSteamDenarii.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamDenarii.SetRect(rect);
        rect = m_mediumConditionLabelSteamDenariiTexture.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamDenariiTexture.SetRect(rect);
        rect = m_mediumConditionLabelSteamReceived.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamReceived.SetRect(rect);
        rect = m_mediumConditionLabelSteamReward.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamReward.SetRect(rect);
        rect = m_mediumConditionLabelSteamReceivedLabel.GetRelativeRect(m_mediumConditionLabel.GetRect());
        m_mediumConditionLabelSteamReceivedLabel.SetRect(rect);

        m_hardConditionLabelSteamGold.Init();
        m_hardConditionLabelSteamGoldTexture.Init(atlas);
        m_hardConditionLabelSteamDenarii.Init();
        m_hardConditionLabelSteamDenariiTexture.Init(atlas);
        m_hardConditionLabelSteamReceived.Init();
        m_hardConditionLabelSteamReward.Init();
        m_hardConditionLabelSteamReceivedLabel.Init();
        rect = m_hardConditionLabelSteamGold.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamGold.SetRect(rect);
        rect = m_hardConditionLabelSteamGoldTexture.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamGoldTexture.SetRect(rect);
        rect = m_hardConditionLabelSteamDenarii.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamDenarii.SetRect(rect);
        rect = m_hardConditionLabelSteamDenariiTexture.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamDenariiTexture.SetRect(rect);
        rect = m_hardConditionLabelSteamReceived.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamReceived.SetRect(rect);
        rect = m_hardConditionLabelSteamReward.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamReward.SetRect(rect);
        rect = m_hardConditionLabelSteamReceivedLabel.GetRelativeRect(m_hardConditionLabel.GetRect());
        m_hardConditionLabelSteamReceivedLabel.SetRect(rect);
    }

    /// <summary>
    /// Undoes the two listener registrations from Init. Without it, the profile and buy manager
    /// would keep calling this panel.
    /// </summary>
    public void DeInit()
    {
        SingletonGameObject<Profile>.Instance.GetExperience().GetListeners().RemoveListener(this);
        Singleton<BuyManager>.Instance.RemoveListener(this);
        m_showRepButton.DeInit();
    }

    /// <summary>
    /// Per-frame update for an active panel. It runs the count-up, starts it after the fade, blinks
    /// passed conditions, swings the bribery button and ticks the widgets.
    /// </summary>
    public void Tick()
    {
        if (!m_active) {
            return;
        }

        AnimateParam();
        m_progressBar.Tick();

        // Counting starts only once the fade-in time has elapsed. The guard keeps an XP stage
        // already in progress from being restarted.
        if (m_curTime < m_appearTime) {
            m_curTime += Time.deltaTime;
        }
        else if (!m_startXpAnimate && !m_needAnimate) {
            m_startXpAnimate = true;
            m_needAnimate = true;
        }

        if (m_needStarsIndicate) {
            m_starBlinkTime += Time.deltaTime;
            // Blink period is twice the half-period. With a half-period of 0.1 s, the timer wraps
            // after 0.2 s.
            if (m_starBlinkTime > m_starTextBlinkTime * 2) {
                m_starBlinkTime = 0;
            }
            else if (m_starBlinkTime > m_starTextBlinkTime) {
                // Second half of the period: the colour runs from the defeat colour at one
                // half-period back to the win colour at two half-periods.
                m_indicateColor.r = (((m_winColor.r - m_defeatColor.r) * (m_starBlinkTime - m_starTextBlinkTime)) / m_starTextBlinkTime) + m_defeatColor.r;
                m_indicateColor.g = (((m_winColor.g - m_defeatColor.g) * (m_starBlinkTime - m_starTextBlinkTime)) / m_starTextBlinkTime) + m_defeatColor.g;
                m_indicateColor.b = (((m_winColor.b - m_defeatColor.b) * (m_starBlinkTime - m_starTextBlinkTime)) / m_starTextBlinkTime) + m_defeatColor.b;
            }
            else {
                // First half of the period: the colour runs from the win colour at 0 to the defeat
                // colour at one half-period. At 0.05 s with a 0.1 s half-period, it is the
                // midpoint of the two.
                m_indicateColor.r = ((m_winColor.r - m_defeatColor.r) * (1 - m_starBlinkTime / m_starTextBlinkTime)) + m_defeatColor.r;
                m_indicateColor.g = ((m_winColor.g - m_defeatColor.g) * (1 - m_starBlinkTime / m_starTextBlinkTime)) + m_defeatColor.g;
                m_indicateColor.b = ((m_winColor.b - m_defeatColor.b) * (1 - m_starBlinkTime / m_starTextBlinkTime)) + m_defeatColor.b;
            }

            StarCollector instance = StarCollector.Instance();

            // Only labels whose condition passes blink. The others keep the colour set by
            // SetupConditionLabel.
            if (instance.GetEasyCondition().Check()) {
                m_easyConditionLabel.SetColor(m_indicateColor);
            }
            if (instance.GetMediumCondition().Check()) {
                m_mediumConditionLabel.SetColor(m_indicateColor);
            }
            if (instance.GetHardCondition().Check()) {
                m_hardConditionLabel.SetColor(m_indicateColor);
            }
        }

        m_deltaBribeTime += Time.deltaTime * m_invertBribeTime;
        // On reaching the end of a sweep, progress drops to 0 and the limits swap, so the button
        // swings back. Any overshoot past 1 is discarded.
        if (m_deltaBribeTime >= 1) {
            m_deltaBribeTime = 0;
            float tmp = m_startAngle;
            m_startAngle = m_endAngle;
            m_endAngle = tmp;
        }

        // Linear blend between the limits. With -90 and 90 at progress 0.25, the angle is -45.
        m_currentAngle = (m_startAngle * (1 - m_deltaBribeTime)) + (m_endAngle * m_deltaBribeTime);

        m_briberyButton.Tick();
        m_showRepButton.Tick();
        m_mainMenuButton.Tick();
        m_continueButton.Tick();

        if (m_clearWin) {
            m_rateUsButton.Tick();
        }
        m_restartButton.Tick();

        if (m_messageBoardManager.IsActive())
        {
            m_messageBoardManager.Tick();
        }
    }

    /// <summary>
    /// Immediate-mode drawing for an active panel. It also handles clicks, because the GUI draw
    /// calls return whether their button was pressed this pass.
    /// </summary>
    public void Draw()
    {
        if (!m_active) {
            return;
        }

        GameManager gameManager = SingletonGameObject<GameManager>.Instance;
        Profile profile = SingletonGameObject<Profile>.Instance;

        // During the fade, the alpha grows from 0 to 1 over m_appearTime. It is applied to
        // everything drawn until the colour is restored at the end.
        if (m_curTime < m_appearTime) {
            m_tmpColor.a = m_curTime / m_appearTime;
            GUI.color = m_tmpColor;
        }

        Util.DrawWithAlpha(m_layout, m_layoutAlpha);

        m_background.Draw();

        m_topLine.Draw();
        m_topLine.Draw(m_bottomLine);
        m_middleLine.Draw();
        m_leftLine.Draw();
        m_leftLine.Draw(m_rightLine);
        m_miniLeftLine.Draw();

        SingletonGameObject<WaitingManager>.Instance.Draw();

        // Acts only when the board reports a finished answer of Yes. The outcome depends on which
        // message was shown.
        if (m_messageBoardManager.Draw(true) && m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Yes) {
            switch (m_messageBoardManager.GetMessageType()) {
                case MessageBoardManager.Messages.BriberyMessage:
                    SingletonManual<GameOverManager>.Instance.OnButtonPressed(Buttons.Bribe);
                    break;
                case MessageBoardManager.Messages.BuyGoldMessageBribe:
                    // Picks the smallest gold pack that covers the bribe cost. With cost 50, gold
                    // 20 and packs 10, 40 and 100, pack 10 leaves 20 short, while 40 and 100 cover
                    // it, so 40 is chosen.
                    int minAvaliable = Int32.MaxValue;
                    foreach (int packMoneyId in m_payDictionary.Keys) {
                        if (profile.GetMoney().GetGoldBribery() - (profile.GetMoney().GetGold() + packMoneyId) <= 0 &&
                            minAvaliable >= packMoneyId) {
                            minAvaliable = packMoneyId;
                        }
                    }

                    // When no pack covers the cost, the sentinel Int32.MaxValue is not a key, and
                    // nothing is bought.
                    if (!m_payDictionary.ContainsKey(minAvaliable)) {
                        break;
                    }
                    ShopItemMoney shopItem = Singleton<ShopManager>.Instance.GetItemById(m_payDictionary[minAvaliable]) as ShopItemMoney;
                    string storeId = Singleton<StoreManager>.Instance.GetStoreID(shopItem);
                    StoreBuyingExt.BuyWithAskAlternativeInApp(Singleton<StoreManager>.Instance, storeId, null);
                    break;
                case MessageBoardManager.Messages.NotEnoughMoney:
                    break;
            }
        }

        // Presses act only when no message board, waiting overlay or advertisement is up. This
        // stops clicks from reaching the panel through an overlay.
        bool direct = (!m_messageBoardManager.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive() && !SingletonGameObject<AdvertisementManager>.Instance.IsAdvertisementShowing);
        m_winDefeatLabel.Draw();
        if (m_reasonDefeatString != string.Empty) {
            m_reasonDefeatLabel.Draw(m_reasonDefeatString, true);
        }

        if (gameManager.IsTutorial()) {
            m_tutorialDefeat.Draw();
            m_progressBar.Draw();
        }
        else {
            if (StarCollector.Instance().IsAchievedAllStars()) {
                m_bloodSkillPoint.Draw();
            }
            m_oliveBranchCurrent.Draw();

            m_showRepButton.Draw();

            // Rotation applies only to the bribery button. The saved matrix is restored right
            // after, so later widgets are drawn upright.
            Matrix4x4 matrix = GUI.matrix;
            GUIUtility.RotateAroundPivot(m_currentAngle, m_pivot);
            if (m_briberyButton.Draw() && direct) {
                // Goes straight to the bribe confirmation when the buy manager allows it.
                // Otherwise it offers to buy gold, which leads to the pack choice above.
                if (Singleton<BuyManager>.Instance.IsCanBribery()) {
                    m_messageBoardManager.SetActive(MessageBoardManager.Messages.BriberyMessage, 0, 0, null);
                }
                else {
                    m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyGoldMessageBribe, 0, 0, null);
                }

                Flurry.LogEvent("Bribe button pressed");
            }
            GUI.matrix = matrix;

            m_easyConditionLabel.Draw();
            m_mediumConditionLabel.Draw();
            m_hardConditionLabel.Draw();

            if (!m_isLevelPassed) {
                m_xpLabel.Draw(m_xpString + " " + (int)m_currentXP, false);
                m_dinariusLabelCurrent.Draw(((int)m_currentDinarius).ToString(), false);
                m_dinariusTextureCurrent.Draw();
            }

            // Totals add the starting balance to the truncated animated amount, so they reach the
            // profile balance when the count-up ends.
            m_dinariusLabelAll.Draw((m_startDinarius + (int)m_currentDinarius).ToString(), false);
            m_goldsLabelAll.Draw((m_startGold + (int)m_currentGold).ToString(), false);
            m_goldsLabelCurrent.Draw(((int)m_currentGold).ToString(), false);
            m_dinariusTextureAll.Draw();
            m_goldsTextureAll.Draw();
            m_goldsTextureCurrent.Draw();

            m_progressBar.Draw();
        }

        // Each of these three buttons first requests a result-screen advertisement. The actual
        // game-over action runs in its callback.
        if (m_mainMenuButton.DrawWithText() && direct) {
            SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(
                AdvertisementManager.AdsPlace.ResultScreen, m_isAdvertisingShown, delegate()
                {
                    SingletonManual<GameOverManager>.Instance.OnButtonPressed(Buttons.MainMenu);
                });
            m_isAdvertisingShown = true;
        }

        if (m_restartButton.DrawWithText() && direct) {
            SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(
                AdvertisementManager.AdsPlace.ResultScreen, m_isAdvertisingShown, delegate()
                {
                    SingletonManual<GameOverManager>.Instance.OnButtonPressed(Buttons.Restart);
                });
            m_isAdvertisingShown = true;
        }
        if (m_continueButton.DrawWithText() && direct) {

            SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(
                AdvertisementManager.AdsPlace.ResultScreen, m_isAdvertisingShown, delegate()
                {
                    SingletonManual<GameOverManager>.Instance.OnButtonPressed(Buttons.Continue);
                });
            m_isAdvertisingShown = true;
        }

        if (m_rateUsButton.DrawWithText() && direct) {
            StoreManager.OpenLikeAppStorePage();
        }

        // Restores the colour recorded in Init, undoing the fade alpha set above.
        GUI.color = m_guiColor;

        // Drawn last so an advertisement appears over the whole panel.
        SingletonGameObject<AdvertisementManager>.Instance.Draw();
    }

    /// <summary>
    /// Compiled in only with IG_STEAM, like the init counterpart.
    /// </summary>
    [Conditional("IG_STEAM")]
    private void DrawSteamAwardConditions()
    {
        if (m_isEasyAchieved) {
            // One gold and one silver twig instance serve all three rows. Each use sets the
            // position, recomputes the rect and draws before the next row reuses the instance.
            m_goldTwigSteam.SetPos(m_easyPos.x, m_easyPos.y);
            Rect rectTwig = m_goldTwigSteam.GetRelativeRect(m_easyConditionLabel.GetRect());
            m_goldTwigSteam.SetRect(rectTwig);
            m_goldTwigSteam.Draw();
        }
        else {
            m_silverTwigSteam.SetPos(m_easyPos.x, m_easyPos.y);
            Rect rectTwig = m_silverTwigSteam.GetRelativeRect(m_easyConditionLabel.GetRect());
            m_silverTwigSteam.SetRect(rectTwig);
            m_silverTwigSteam.Draw();
        }

        if (m_isMediumAchieved) {
            m_goldTwigSteam.SetPos(m_mediumPos.x, m_mediumPos.y);
            Rect rectTwig = m_goldTwigSteam.GetRelativeRect(m_mediumConditionLabel.GetRect());
            m_goldTwigSteam.SetRect(rectTwig);
            m_goldTwigSteam.Draw();
        }
        else {
            m_silverTwigSteam.SetPos(m_mediumPos.x, m_mediumPos.y);
            Rect rectTwig = m_silverTwigSteam.GetRelativeRect(m_mediumConditionLabel.GetRect());
            m_silverTwigSteam.SetRect(rectTwig);
            m_silverTwigSteam.Draw();
        }

        if (m_isHardAchieved) {
            m_goldTwigSteam.SetPos(m_hardPos.x, m_hardPos.y);
            Rect rectTwig = m_goldTwigSteam.GetRelativeRect(m_hardConditionLabel.GetRect());
            m_goldTwigSteam.SetRect(rectTwig);
            m_goldTwigSteam.Draw();
        }
        else {
            m_silverTwigSteam.SetPos(m_hardPos.x, m_hardPos.y);
            Rect rectTwig = m_silverTwigSteam.GetRelativeRect(m_hardConditionLabel.GetRect());
            m_silverTwigSteam.SetRect(rectTwig);
            m_silverTwigSteam.Draw();
        }

        m_easyConditionLabelSteamGold.Draw();
        m_easyConditionLabelSteamGoldTexture.Draw();
        m_mediumConditionLabelSteamGold.Draw();
        m_mediumConditionLabelSteamGoldTexture.Draw();
        m_hardConditionLabelSteamGold.Draw();
        m_hardConditionLabelSteamGoldTexture.Draw();
        m_easyConditionLabelSteamDenarii.Draw();
        m_easyConditionLabelSteamDenariiTexture.Draw();
        m_mediumConditionLabelSteamDenarii.Draw();
        m_mediumConditionLabelSteamDenariiTexture.Draw();
        m_hardConditionLabelSteamDenarii.Draw();
        m_hardConditionLabelSteamDenariiTexture.Draw();

        m_easyConditionLabelSteamReceived.Draw();
        m_mediumConditionLabelSteamReceived.Draw();
        m_hardConditionLabelSteamReceived.Draw();
        m_easyConditionLabelSteamReceivedLabel.Draw();
        m_mediumConditionLabelSteamReceivedLabel.Draw();
        m_hardConditionLabelSteamReceivedLabel.Draw();
        m_easyConditionLabelSteamReward.Draw();
        m_mediumConditionLabelSteamReward.Draw();
        m_hardConditionLabelSteamReward.Draw();
    }

    public bool IsEnabled()
    {
        return m_active;
    }

    #endregion

    #region IExperienceListener implementation

    /// <summary>
    /// Called by the profile experience listener. The count feeds the per-level gold bonus and the
    /// progress-bar visibility in SetActive.
    /// </summary>
    public void OnLevelUp(int level)
    {
        ++m_levelUp;
    }

    #endregion

	public void BuyMaclerItem(ShopItem item, bool isRent)
	{
	}

	public void SellMaclerItem(ShopItem item)
	{
	}

	public void BuyAllHelmetsAndArmors()
	{
	}

    /// <summary>
    /// Purchased gold is added to the starting balance, so the total label includes it at once
    /// while the win amount keeps counting on top.
    /// </summary>
    public void BuyGold(int sum)
    {
        m_startGold += sum;
    }

    public void BuyDenarius(int sum)
    {
    }

    /// <summary>
    /// Counts passed star conditions, 0 to 3, and selects the matching olive-branch texture. For
    /// example, only easy and hard passing gives 2, which selects the 2/3 texture.
    /// </summary>
    private void ApplyOliveBranch()
    {
        int currentBranches = 0;
        StarCollector starCollector = StarCollector.Instance();
        currentBranches += (starCollector.GetEasyCondition().Check()) ? 1 : 0;
        currentBranches += (starCollector.GetMediumCondition().Check()) ? 1 : 0;
        currentBranches += (starCollector.GetHardCondition().Check()) ? 1 : 0;
        switch (currentBranches) {
            case 0:
                m_oliveBranchCurrent = m_oliveBranch0_3;
                break;
            case 1:
                m_oliveBranchCurrent = m_oliveBranch1_3;
                break;
            case 2:
                m_oliveBranchCurrent = m_oliveBranch2_3;
                break;
            case 3:
                m_oliveBranchCurrent = m_oliveBranch3_3;
                break;
        }
    }

    /// <summary>
    /// Runs the XP, gold and denarii counts one after another. Each stage finishes on the frame
    /// after its progress reaches the win, then hands over to the next, and the last stage clears
    /// m_needAnimate.
    /// </summary>
    private void AnimateParam()
    {
        if (!m_needAnimate) {
            return;
        }

        if (m_startXpAnimate) {
            if (m_addedXp < m_winXp) {
                float delta = m_deltaXp * Time.deltaTime;
                m_addedXp += delta;
                // Trims the final step so the displayed value stops exactly at the win. With a win
                // of 100, added 90 and a step of 30, added becomes 120 and the step shrinks to 10.
                if (m_addedXp > m_winXp) {
                    delta -= (m_addedXp - m_winXp);
                }
                m_currentXP += delta;
                // The progress bar follows the displayed XP each frame of the XP stage.
                m_progressBar.UpdateProgressBar((int)m_currentXP);
            }
            else {
                m_startXpAnimate = false;
                m_startGoldAnimate = true;
            }
        }
        else if (m_startGoldAnimate) {
            if (m_addedGold < m_winGold) {
                float delta = m_deltaGold * Time.deltaTime;
                m_addedGold += delta;
                if (m_addedGold > m_winGold) {
                    delta -= (m_addedGold - m_winGold);
                }
                m_currentGold += delta;
            }
            else {
                m_startGoldAnimate = false;
                m_startDinariusAnimate = true;
            }
        }
        else if (m_startDinariusAnimate) {
            if (m_addedDinarius < m_winDinarius) {
                float delta = m_deltaDinarius * Time.deltaTime;
                m_addedDinarius += delta;
                if (m_addedDinarius > m_winDinarius) {
                    delta -= (m_addedDinarius - m_winDinarius);
                }
                m_currentDinarius += delta;
            }
            else {
                m_startDinariusAnimate = false;
                m_needAnimate = false;
            }
        }
    }

    /// <summary>
    /// Continues through the banner manager's ad call. The Continue press is sent from its
    /// callback, not through the AdvertisementManager path used by the drawn button.
    /// </summary>
    public void ClickContinue()
    {
        Singleton<BunnersManager>.Instance.ShowAds(delegate()
        {
            SingletonManual<GameOverManager>.Instance.OnButtonPressed(Buttons.Continue);
        }, false);
    }
}
