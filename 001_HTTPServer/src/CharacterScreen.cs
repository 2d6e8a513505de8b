/*
 * Runs the character stats panel, where the player spends unspent skill points on health, stamina,
 * attack or defence, resets spent points for gold, buys more points for gold, and sees the attack
 * and defence totals that follow. Init lays out the frames and buttons once, caches the bare-hand
 * attack power and maps the prices of soft-money packs to shop item ids. Each frame, Tick advances
 * button input, a blinking points label and a pulsing tint on the skill buttons. Draw renders the
 * panel, applies any confirmed message-board choice and handles clicks. Both read and change the
 * shared Profile, and SetResetButtonVisible keeps button visibility in step with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterScreen : FrontendPanel
{
    [SerializeField]
    private float m_buttonsAlpha = 0.2f;
    [SerializeField]
    private float m_gamepadButtonsAlpha = 0.5f;

    [SerializeField]
    private ButtonOneState m_healthButton;
    [SerializeField]
    private ButtonOneState m_staminaButton;
    [SerializeField]
    private ButtonOneState m_attackButton;
    [SerializeField]
    private ButtonOneState m_defenceButton;

    [SerializeField]
    private ButtonOneStateWithText m_resetButton;
    [SerializeField]
    private ButtonOneStateWithText m_buySkillPointsButton;

    [SerializeField]
    private HUDLabel m_healthLabel;
    [SerializeField]
    private HUDLabel m_staminaLabel;
    [SerializeField]
    private HUDLabel m_attackLabel;
    [SerializeField]
    private HUDLabel m_defenceLabel;

    [SerializeField]
    private HUDLabel m_total1;
    [SerializeField]
    private HUDLabel m_total2;

    [SerializeField]
    private HUDLabel m_attackTotal;
    [SerializeField]
    private HUDLabel m_defenceTotal;

    [SerializeField]
    private HUDLabel m_healthLabelPoints;
    [SerializeField]
    private HUDLabel m_staminaLabelPoints;
    [SerializeField]
    private HUDLabel m_attackLabelPoints;
    [SerializeField]
    private HUDLabel m_defenceLabelPoints;

    [SerializeField]
    private HUDLabel m_skilPointsLabel;
    [SerializeField]
    private HUDLabel m_pointsLabel;

    [SerializeField]
    private FrontendProgressBar m_progressBar;

    [SerializeField]
    private float m_skilPointsBlinkTime;

    [SerializeField]
    private HUDTextureWH m_frameLeft;
    [SerializeField]
    private Rect m_frameRight;
    [SerializeField]
    private HUDTextureWH m_frameTop;
    [SerializeField]
    private HUDTextureWH m_frameBottom;
    [SerializeField]
    private HUDTextureWH m_frameMiddle01;
    [SerializeField]
    private HUDTextureWH m_frameMiddle02;
    [SerializeField]
    private HUDTextureWH m_frameMiddle03;
    [SerializeField]
    private HUDTextureWH m_frameMiddle04;
    [SerializeField]
    private HUDTextureWH m_frameRightSmall;

    [SerializeField]
    private HUDTextureWH m_layout1;
    [SerializeField]
    private HUDTextureWH m_layout2;

    MessageBoardManager m_messageBoardManager;

    /// <summary>
    /// Tint for the four skill buttons. It is seeded from GUI.color in Init, its alpha is animated
    /// by Tick, and Draw applies it and then restores the previous GUI color.
    /// </summary>
    Color m_alphaColor;
   
    private float m_blinkTime;

    [SerializeField]
    private float m_skilPointsRateUp;
    [SerializeField]
    private float m_skilPointsRateDown;

    /// <summary>
    /// Attack shown when neither hand holds a valid item. It is read once in Init from the
    /// bare-hand weapon prefab.
    /// </summary>
    private float m_handfightPower;

    /// <summary>
    /// Maps the discounted gold price of each Denarius pack to its shop item id. It is filled in
    /// Init and searched when the player lacks gold for a reset or a purchase.
    /// </summary>
    Dictionary<int, int> m_payDictionary = new Dictionary<int, int>();

    public override void Init(Atlas atlas)
    {
        // The base panel is initialised first. Then every button, frame and label gets the same
        // atlas.
        base.Init(atlas);

        m_healthButton.Init(atlas);
        m_healthButton.IgnoreSelectableState = true;

        m_staminaButton.Init(atlas);
        m_staminaButton.IgnoreSelectableState = true;

        m_attackButton.Init(atlas);
        m_attackButton.IgnoreSelectableState = true;

        m_defenceButton.Init(atlas);
        m_defenceButton.IgnoreSelectableState = true;

        m_resetButton.Init(atlas);
        m_buySkillPointsButton.Init(atlas);

        m_frameLeft.Init(atlas);
        m_frameRight.Set((m_frameRight.x + m_frameRight.width) * Screen.width, (m_frameRight.y) * Screen.height, -m_frameRight.width * Screen.width, m_frameRight.height * Screen.height);
        m_frameTop.Init(atlas);
        m_frameBottom.Init(atlas);
        m_frameMiddle01.Init(atlas);
        m_frameMiddle02.Init(atlas);
        m_frameMiddle03.Init(atlas);
        m_frameMiddle04.Init(atlas);
        m_frameRightSmall.Init(atlas);

        // Layout spans from the left frame's origin across both frames. The button rects below are
        // computed relative to it, so the frames must be initialised before this line.
        UnityEngine.Rect layout = new UnityEngine.Rect(m_frameLeft.GetRect().x, m_frameLeft.GetRect().y, m_frameLeft.GetRect().width + m_frameRight.x + m_frameRight.width, m_frameLeft.GetRect().height);

        UnityEngine.Rect buttonRect = m_healthButton.GetRelativeRect(layout);

        m_healthButton.SetRectAndPos(buttonRect);

        buttonRect = m_staminaButton.GetRelativeRect(layout);

        m_staminaButton.SetRectAndPos(buttonRect);

        buttonRect = m_attackButton.GetRelativeRect(layout);

        m_attackButton.SetRectAndPos(buttonRect);

        buttonRect = m_defenceButton.GetRelativeRect(layout);

        m_defenceButton.SetRectAndPos(buttonRect);

        m_healthLabel.Init();
        m_staminaLabel.Init();
        m_attackLabel.Init();
        m_defenceLabel.Init();

        m_healthLabelPoints.Init();
        m_staminaLabelPoints.Init();
        m_attackLabelPoints.Init();
        m_defenceLabelPoints.Init();

        m_total1.Init();
        m_total2.Init();
        
        m_attackTotal.Init();
        m_defenceTotal.Init();

        m_skilPointsLabel.Init();
        m_pointsLabel.Init();



        m_layout1.Init(atlas);
        m_layout2.Init(atlas);

        m_progressBar.Init(atlas);

        m_pointsLabel.CalcFixedFont("8");

        m_healthLabelPoints.CalcFixedFont("8");
        m_staminaLabelPoints.CalcFixedFont("8");
        m_attackLabelPoints.CalcFixedFont("8");
        m_defenceLabelPoints.CalcFixedFont("8");

        m_attackTotal.CalcFixedFont("8");
        m_defenceTotal.CalcFixedFont("8");
        m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;

        // Loaded synchronously, once per Init. Only the power value is kept.
        UnityEngine.GameObject handFightPrefab = ResourcesProvider.LoadSync("Prefabs/Weapons/Handfight") as UnityEngine.GameObject;

        m_handfightPower = handFightPrefab.GetComponent<WeaponHandfight>().GetPower();

        List<ShopItemMoney> payList = Singleton<ShopManager>.Instance.GetMoneyPackages();

        // Only Denarius packs are recorded. Dictionary.Add throws if two of them share a
        // discounted price.
        foreach (ShopItemMoney moneyPack in payList)
        {
            if (moneyPack.m_type == MoneyPack.MoneyType.Denarius)
            {
                m_payDictionary.Add(moneyPack.DiscountedGoldPrice, moneyPack.m_shopItemId);
            }
            
        }


        m_alphaColor = GUI.color;

        // Each rate becomes a period and then the rate again. For rate 2, m_invertRateUp is 0.5 s
        // and m_invertTimeUp is 2, so in Tick the 0.5 s of accumulated time scales to a fraction
        // from 0 to 1.
        m_invertRateUp = 1.0f / m_skilPointsRateUp;
        m_invertTimeUp = 1 / m_invertRateUp;

        m_invertRateDown = 1.0f / m_skilPointsRateDown;
        m_invertTimeDown = 1 / m_invertRateDown;

       
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        // The skill buttons are appended after the base items in the order health, attack,
        // stamina, defence, then reset and buy.
        List<ISelectableItem> items = base.GetSelectableItems();

        items.Add(m_healthButton);
        items.Add(m_attackButton);
        items.Add(m_staminaButton);
        items.Add(m_defenceButton);
        items.Add(m_resetButton);
        items.Add(m_buySkillPointsButton);

        return items;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        // Focus starts on the buy-skill-points button.
        return m_buySkillPointsButton;
    }

    public override void Tick(float delta)
    {
        // Nothing advances while the panel is inactive or the waiting overlay is up, including the
        // blink and the pulse.
        if (!m_active || SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            return;
        }

        // While a message board is open, only it receives input ticks. The label blink and the
        // button pulse below still run.
        if (m_messageBoardManager.IsActive())
        {
            m_messageBoardManager.Tick();
        }
        else
        {
            base.Tick(delta);
            m_attackButton.Tick();
            m_defenceButton.Tick();
            m_healthButton.Tick();
            m_staminaButton.Tick();
            m_resetButton.Tick();
            m_buySkillPointsButton.Tick();
        }
        // The blink and the pulse run only while unspent points remain. The blink uses the delta
        // argument, and the pulse uses Time.deltaTime.
        if (SingletonGameObject<Profile>.Instance.GetExperience().GetSkillPoints() > 0)
        {
            // For a blink time of 0.5, alpha is 0.5 at 0.25 s as it fades out, 0.5 again at 0.75 s
            // as it fades in, and the cycle restarts after 1.0 s.
            m_blinkTime += delta;
            if (m_blinkTime > m_skilPointsBlinkTime * 2)
            {
                m_blinkTime = 0;
            }
            else if (m_blinkTime > m_skilPointsBlinkTime)
            {
                m_pointsLabel.SetAlpha((m_blinkTime - m_skilPointsBlinkTime) / m_skilPointsBlinkTime);
            }
            else
            {
                m_pointsLabel.SetAlpha(1 - m_blinkTime / m_skilPointsBlinkTime);
            }

            if (!m_direction)
            {
                // The loop wraps the accumulated time into one fade period before adding this
                // frame, so the fraction stays near the 0 to 1 range after a long frame.
                while (m_timePass > m_invertRateUp)
                {
                    m_timePass -= m_invertRateUp;
                }
                m_timePass += Time.deltaTime;
                m_deltaTime = m_timePass * m_invertTimeUp;
                // Alpha ramps from 0 up to m_buttonsAlpha. Once it reaches the peak, the direction
                // flips to fade out.
                m_alphaColor.a = m_buttonsAlpha * m_deltaTime;
                m_direction = m_alphaColor.a >= m_buttonsAlpha ? true : false;

            }
            else
            {
                while (m_timePass > m_invertRateDown)
                {
                    m_timePass -= m_invertRateDown;
                }
                m_timePass += Time.deltaTime;
                m_deltaTime = m_timePass * m_invertTimeDown;
                // Alpha falls from m_buttonsAlpha toward 0. At 0 or below, the direction flips
                // back to fade in.
                m_alphaColor.a = m_buttonsAlpha * (1 - m_deltaTime);
                m_direction = m_alphaColor.a <= 0 ? false : true;
            }
         
        }
        else
        {
            // With no points left, the label is shown fully opaque and the button tint is cleared.
            if (m_pointsLabel.GetTextColor().a != 1)
            {
                m_pointsLabel.SetAlpha(1);
            }

            if (m_alphaColor.a != 0)
            {
                m_alphaColor.a = 0;
            }
        }
    }

    /// <summary>
    /// False while the skill-button tint fades in and true while it fades out.
    /// </summary>
    private bool m_direction;
    /// <summary>
    /// Set once a skill button has applied a point in the current Draw, so at most one point is
    /// spent per frame.
    /// </summary>
    private bool m_oneKlick;
    /// <summary>
    /// Time accumulated in the current fade, wrapped into one period by Tick.
    /// </summary>
    private float m_timePass;
    private float m_deltaTime;

    /// <summary>
    /// Hold the configured rates again, 1 / (1 / rate), and scale m_timePass to a fraction of a
    /// period.
    /// </summary>
    private float m_invertTimeUp;
    private float m_invertTimeDown;

    /// <summary>
    /// Length of one fade in seconds, 1 / rate.
    /// </summary>
    private float m_invertRateUp;
    private float m_invertRateDown;



    
    public FrontendProgressBar GetProgressBar()
    {
        return m_progressBar;
    }

    void ChangePoints()
    {
        Profile profile = SingletonGameObject<Profile>.Instance;

        // Plays a click without changing panels.
        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.ButtonClick); });

        // Spends one unspent point. The caller has already raised the chosen skill.
        profile.GetExperience().SetSkillPoints(profile.GetExperience().GetSkillPoints() - 1);
        SetResetButtonVisible(true);
    }

    void SetResetButtonVisible(bool isVisible)
    {
        // The argument only controls the reset button. The four skill buttons are shown exactly
        // while unspent points remain, so spending the last point hides them.
        m_resetButton.SetVisible(isVisible);

        bool isButtonsVisible = SingletonGameObject<Profile>.Instance.GetExperience().GetSkillPoints() > 0;

        m_healthButton.SetVisible(isButtonsVisible);
        m_staminaButton.SetVisible(isButtonsVisible);
        m_attackButton.SetVisible(isButtonsVisible);
        m_defenceButton.SetVisible(isButtonsVisible);

    }
    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }
        // Background layouts and frames are drawn first, so the buttons and labels below appear on
        // top.
        m_layout1.Draw();
        m_layout2.Draw();

        m_frameLeft.Draw();

        m_frameLeft.Draw(m_frameRight);

        m_frameTop.Draw();
        m_frameBottom.Draw();
        m_frameMiddle01.Draw();
        m_frameMiddle02.Draw();
        m_frameMiddle03.Draw();
        m_frameMiddle04.Draw();
        m_frameRightSmall.Draw();

        Profile profile = SingletonGameObject<Profile>.Instance;
       
        SingletonGameObject<WaitingManager>.Instance.Draw();

        // When the board reports a result, its state and message type decide what changes in the
        // profile.
        if (m_messageBoardManager.Draw(true))
        {
            if (m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Ok)
            {
                switch (m_messageBoardManager.GetMessageType())
                {
                    case MessageBoardManager.Messages.ResetSkillMessage:
                        // Refunds every spent point into the pool. For example, attack 2, health
                        // 1, stamina 0, defence 3 and 1 unspent give 7 points. Skills are then
                        // reset, the reset price is charged and everything is saved.
                        int skillPoints = profile.GetSkills().GetSkillAttack() + profile.GetSkills().GetSkillHealth() + profile.GetSkills().GetSkillStamina() + profile.GetSkills().GetSkillDefence();
                        skillPoints += profile.GetExperience().GetSkillPoints();
                        profile.GetExperience().SetSkillPoints(skillPoints);
                        profile.GetSkills().Reset();
                        profile.GetMoney().RemoveGold(profile.GetMoney().GetGoldResetSkill());
                        profile.SaveAll();

                        // Everything is now unspent, so the reset button is hidden. The skill
                        // buttons stay visible if the pool is above 0.
                        SetResetButtonVisible(false);

                        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });
                        break;
                    case MessageBoardManager.Messages.BuyGoldMessageResetSkill:
                        // Picks the cheapest soft-money pack whose price plus current gold covers
                        // the reset price. If none covers it, nothing is bought.
                        int payPackageCost = Int32.MaxValue;
                        // Example: with a reset price of 100, 30 gold and packs priced 50, 80 and
                        // 200, 50 fails because 30+50 < 100, while 80 qualifies and beats 200.
                        foreach (int value in m_payDictionary.Keys)
                        {
                            if (profile.GetMoney().GetGoldResetSkill() - (profile.GetMoney().GetGold() + value) <= 0 && payPackageCost >= value)
                            {
                                payPackageCost = value;
                            }
                        }

                        if (!m_payDictionary.ContainsKey(payPackageCost))
                        {
                            break;
                        }
                        ShopItemMoney telemetryItem = Singleton<ShopManager>.Instance.GetItemById(m_payDictionary[payPackageCost]) as ShopItemMoney;

                        BuyProduct(Singleton<StoreManager>.Instance.GetStoreID(telemetryItem));
                        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });
                        break;
                    case MessageBoardManager.Messages.BuySkillPointsMessage:
                        // Adds the fixed bundle of points, charges its gold price and saves before
                        // visibility is updated.
                        profile.GetExperience().SetSkillPoints(profile.GetExperience().GetSkillPoints() + Experience.sm_buySkillPointsCount);
                        profile.GetMoney().RemoveGold(profile.GetMoney().GetGoldBuySkillPoints());
                        profile.SaveAll();
                        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });

                        int skillPointsTotal = profile.GetSkills().GetSkillAttack() + profile.GetSkills().GetSkillHealth() + profile.GetSkills().GetSkillStamina() + profile.GetSkills().GetSkillDefence();

                        // The reset button is shown only if some skill already holds spent points.
                        SetResetButtonVisible(skillPointsTotal != 0);
                        break;
                    case MessageBoardManager.Messages.BuyGoldBuySkillPointsMessage:
                        // Same selection as for the reset: the cheapest pack that brings current
                        // gold up to the skill-points price. If none qualifies, the cost stays at
                        // Int32.MaxValue and the lookup below exits.
                        int skillPointsPackCost = Int32.MaxValue;

                        foreach (int value in m_payDictionary.Keys)
                        {
                            if (profile.GetMoney().GetGoldBuySkillPoints() - (profile.GetMoney().GetGold() + value) <= 0 && skillPointsPackCost >= value)
                            {
                                skillPointsPackCost = value;
                            }
                        }

                        if (!m_payDictionary.ContainsKey(skillPointsPackCost))
                        {
                            break;
                        }
                        ShopItemMoney skillPointsPackItem = Singleton<ShopManager>.Instance.GetItemById(m_payDictionary[skillPointsPackCost]) as ShopItemMoney;

                        BuyProduct(Singleton<StoreManager>.Instance.GetStoreID(skillPointsPackItem));
                        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward); });
                        break;
                }


            }
            // On Cancel, only the two reset-related messages give audio feedback. Other message
            // types end silently.
            if (m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Cancel)
            {
                switch (m_messageBoardManager.GetMessageType())
                {
                    case MessageBoardManager.Messages.ResetSkillMessage:
                        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack); });
                        break;
                    case MessageBoardManager.Messages.BuyGoldMessageResetSkill:
                        m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack); });
                        break;

                }
            }
        }

        // Panel buttons accept input only while the panel is not hiding and no overlay or board is
        // open.
        bool canDraw = !m_isHiding &&
           !SingletonGameObject<WaitingManager>.Instance.IsActive() &&
           !SingletonGameObject<MessageBoardManager>.Instance.IsActive();

        int buttonIndex = m_buttons.Draw(canDraw);

        if (buttonIndex != -1 && !m_isHiding && canDraw)
        {
            switch (buttonIndex)
            {

                // Index 0 goes back to the panel stored in m_prevPanel and clears it, or to the
                // Workshop if none was stored. The profile is saved either way.
                case 0:
                    {
                        Hide();
                        if (m_prevPanel != FrontendManager.Panels.Default)
                        {                            
                            m_listener.CallMethod((i) => { i.OnButtonPressed(m_prevPanel, FrontendManager.SoundType.MoveBack); });
                            m_prevPanel = FrontendManager.Panels.Default;
                        }
                        else
                        {
                            m_listener.CallMethod((i) => { i.OnButtonPressed(FrontendManager.Panels.Workshop, FrontendManager.SoundType.MoveBack); });
                        }
                        SingletonGameObject<Profile>.Instance.SaveAll();
                    }
                    break;
            }
        }

        // Cleared each frame before the skill buttons are checked.
        m_oneKlick = false;

        Color prevColor = GUI.color;
        if (SingletonGameObject<JoystickInputController>.Instance.IsKeyboardJoystickAvailable)
        {
            // In keyboard or joystick mode, the pulsing alpha is replaced by a steady one, and
            // Tick recomputes it next frame.
            m_alphaColor.a = m_gamepadButtonsAlpha;
        }
        GUI.color = m_alphaColor;

        bool isJoystickInputMode = SingletonGameObject<JoystickInputController>.Instance.IsKeyboardJoystickAvailable;

        if (profile.GetExperience().GetSkillPoints() > 0)
        {
            // In keyboard or joystick mode, only the selected skill button is drawn and can be
            // pressed. With a mouse, all four are drawn.
            if (!isJoystickInputMode || m_healthButton.GetSelectionState() == SelectionState.Selected)
            {
                if (m_healthButton.Draw())
                {
                    profile.GetSkills().IncHealthSkill(1);
                    ChangePoints();
                    m_oneKlick = true;
                }
            }

            if (!isJoystickInputMode || m_staminaButton.GetSelectionState() == SelectionState.Selected)
            {
                if (m_staminaButton.Draw() && !m_oneKlick)
                {
                    profile.GetSkills().IncStaminaSkill(1);
                    ChangePoints();
                    m_oneKlick = true;
                }
            }

            if (!isJoystickInputMode || m_attackButton.GetSelectionState() == SelectionState.Selected)
            {
                if (m_attackButton.Draw() && !m_oneKlick)
                {
                    profile.GetSkills().IncAttackSkill(1);
                    ChangePoints();
                    m_oneKlick = true;
                }
            }

            if (!isJoystickInputMode || m_defenceButton.GetSelectionState() == SelectionState.Selected)
            {
                // Defence is checked last, so it needs no flag of its own.
                if (m_defenceButton.Draw() && !m_oneKlick)
                {
                    profile.GetSkills().IncDefenseSkill(1);
                    ChangePoints();
                }
            }

        }
        else
        {
            // With no points left, the buttons are still drawn, but a press has no effect.
            m_healthButton.Draw();
            m_staminaButton.Draw();
            m_attackButton.Draw();
            m_defenceButton.Draw();
        }
        GUI.color = prevColor;

        // Reset and buy each open a confirmation message if the player can afford them, and
        // otherwise an offer to buy gold, which is handled above on a later frame.
        if (m_resetButton.DrawWithText())
        {
            if (Singleton<BuyManager>.Instance.IsCanResetSkill())
            {
                m_messageBoardManager.SetActive(MessageBoardManager.Messages.ResetSkillMessage);
            }
            else
            {
                m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyGoldMessageResetSkill);
            }
        }

        if (m_buySkillPointsButton.DrawWithText())
        {
            if (Singleton<BuyManager>.Instance.IsCanBuySkillPoints())
            {
                m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuySkillPointsMessage);
            }
            else
            {
                m_messageBoardManager.SetActive(MessageBoardManager.Messages.BuyGoldBuySkillPointsMessage);
            }
        }

        m_healthLabel.Draw();
        m_staminaLabel.Draw();
        m_attackLabel.Draw();
        m_defenceLabel.Draw();

        m_skilPointsLabel.Draw();
        m_pointsLabel.Draw(profile.GetExperience().GetSkillPoints().ToString(), false);
        m_healthLabelPoints.Draw(profile.GetSkills().GetHealth().ToString(), false);
        m_staminaLabelPoints.Draw(profile.GetSkills().GetStamina().ToString(), false);
        m_attackLabelPoints.Draw("+" + (profile.GetSkills().GetStartAttack() + profile.GetSkills().GetSkillAttack()) + "%", false);
        m_defenceLabelPoints.Draw("+" + (profile.GetSkills().GetStartDefence() + profile.GetSkills().GetSkillDefence()) + "%", false);

        m_progressBar.Draw();

        m_total1.Draw();
        m_total2.Draw();

        float attack = 0;
        // Bare hands use the cached power. Otherwise the right-hand weapon's power is added to the
        // power of the left-hand weapon or shield.
        if (!profile.GetInventory().GetRightHand().IsValid() && !profile.GetInventory().GetLeftHand().IsValid())
        {
            attack = m_handfightPower;
        }
        else
        {
            if (profile.GetInventory().GetRightHand().IsValid())
            {
                ShopItemWeapon pack = (profile.GetInventory().GetRightHand().GetShopItem() as ShopItemWeapon);
                attack += pack.m_power;
            }

            if (profile.GetInventory().GetLeftHand().IsValid())
            {
                if (profile.GetInventory().GetLeftHand().GetShopItem().m_group == ShopItem.Group.HandWeapon)
                {
                    ShopItemWeapon pack = (profile.GetInventory().GetLeftHand().GetShopItem() as ShopItemWeapon);
                    attack += pack.m_power;
                }
                else
                {
                    ShopItemShield pack = (profile.GetInventory().GetLeftHand().GetShopItem() as ShopItemShield);
                    attack += pack.m_power;
                }
            }
        }


        // Defence is the sum of the equipped armor and helmet values.
        float defence = 0;

        ShopItemArmor armorPack = (profile.GetInventory().GetArmor().GetShopItem() as ShopItemArmor);
        defence += armorPack.m_defence;

        ShopItemHelmet headPack = (profile.GetInventory().GetHelmet().GetShopItem() as ShopItemHelmet);
        defence += headPack.m_defence;

        // The percentage bonus rounds up. For example, attack 30 at 15% gives 4.5, which rounds up
        // to 5 for a total of 35.
        int addAttack = (int)Math.Ceiling(attack * profile.GetSkills().GetAttack() / 100.0f);
        int addDefence = (int)Math.Ceiling(defence * profile.GetSkills().GetDefence() / 100.0f);

        m_attackTotal.Draw((attack + addAttack).ToString(), false);
        m_defenceTotal.Draw((defence + addDefence).ToString(), false);

        m_joystickKeyboardHelpButton.DrawWithText();
    }

    void BuyProduct(string storeId)
    {
        var store = Singleton<StoreManager>.Instance;
        // The storeId is the platform store id taken from the chosen pack's shop item.
        store.BuyWithAskAlternativeInApp(storeId);
    }

    public override void OnStart()
    {
        base.OnStart();
        // The first level-up message is shown once: the setting is cleared before the board opens.
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().NeedShowFirstLevelUpPlayer)
        {
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().NeedShowFirstLevelUpPlayer = false;
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FirstLevelUpPlayer);
        }
        // Resets the character preview, calls Equip(false) on it and makes it visible.
        SingletonGameObject<CharacterManagerFrontend>.Instance.Reset();
        SingletonGameObject<CharacterManagerFrontend>.Instance.Equip(false);
        SingletonGameObject<CharacterManagerFrontend>.Instance.OnOffVisible(true);
        Profile profile = SingletonGameObject<Profile>.Instance;

        int skillPointsTotal = profile.GetSkills().GetSkillAttack() + profile.GetSkills().GetSkillHealth() + profile.GetSkills().GetSkillStamina() + profile.GetSkills().GetSkillDefence();

        // The reset button is shown only when some points have already been spent.
        SetResetButtonVisible(skillPointsTotal != 0);
    }

    public override void OnHidingEnd()
    {
        // Hides the character preview before the base panel finishes hiding.
        SingletonGameObject<CharacterManagerFrontend>.Instance.OnOffVisible(false);
        base.OnHidingEnd();
    }

   

    


}
