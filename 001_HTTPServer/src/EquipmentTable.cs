/*
 * Shows a scrollable shop panel of armor sets, weapon sets, boosters and booster packs, where the
 * player can equip sets, equip or unequip boosters in three slots, and buy boosters. Init must run
 * first: it sets up widgets and converts the normalized frame rects to pixels. OnStart then builds
 * m_itemList for the current game mode, loads its icons, works out which sets are equipped and
 * fills the booster slots from the mode settings. Draw runs every GUI pass and only starts
 * purchases or raises m_isNeedEquip, which Tick consumes to change equipment. OnHide writes the
 * chosen sets back through ApplyParameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;


[Serializable]
public class EquipmentTable : IPanel {
    /// <summary>
    /// Serialized layout values handed unchanged to FrontendScrollList.Init, one instance for
    /// weapon-set rows and one for armor-set rows.
    /// </summary>
    [Serializable]
    public class SetSettings {
        public float m_x;
        public float m_y;
        public float m_wight;
        public float m_height;
        public float m_angle;
    }
    //--------------------------------------------------
    public event Action<IPanel> EventAppearStart;
    /// <summary>
    /// EventAppearStart fires at the end of OnStart and EventHideFinish at the end of OnHide, each
    /// with this panel as argument.
    /// </summary>
    public event Action<IPanel> EventHideFinish;

    /// <summary>
    /// Widgets and slots are initialized with the shared atlas before RecalcRects, because slot
    /// positions are derived from the pixel-space bottom rect that RecalcRects produces.
    /// </summary>
    public void Init(Atlas atlas, IPanel owner) {
        m_owner = owner;
        //лейблы
        m_name.Init();
        m_itemName.Init();
        m_itemState.Init();
        m_itemLockedState.Init();
        m_boosterDescription.Init();
        m_summaryFeature.Init();
        m_weaponAttackSpeed.Init();
        m_weaponDurability.Init();
        m_weaponEffect.Init();
        m_armorFeature.Init();
        //кнопки
        m_buyButton.Init(atlas);
        m_equipButton.Init(atlas);
        m_top.Init(atlas);
        m_left.Init(atlas);

        m_slots.ForEach(s => s.Init(atlas));

        m_atlas = atlas;
        RecalcRects();
        // m_bottomScreen has a negative height, so y + height gives m_bottom.y * Screen.height;
        // e.g. m_bottom.y 0.8 on a 720-pixel screen gives 576.
        float slotBottom = m_bottomScreen.y + m_bottomScreen.height;
        m_slots.ForEach(s => s.RecalcPos(slotBottom));
    }


    /// <summary>
    /// Subscribed just before each booster or pack purchase starts; refreshes labels such as owned
    /// counts, then unsubscribes so one purchase causes one refresh.
    /// </summary>
    public void OnPurchaseClosed() {
        SetLabels();
        Singleton<StoreManager>.Instance.PurchaseClosedEvent -= OnPurchaseClosed;
    }

    /// <summary>
    /// timeShiftItems of -1 shows everything; 0 keeps armor sets, 1 weapon sets, 2 boosters and
    /// booster packs; any other value leaves the list unfiltered. The filter applies only outside
    /// real-time multiplayer.
    /// </summary>
    public void OnStart(int timeShiftItems = -1) {
        // for thumzap2029
        if (timeShiftItems == 0)
            ThumzapSDK.enterShopEvent();
        
        m_itemList.Clear();
        //очищаем текстуры
        m_secondTextures.Clear();

        FrontendUtils.ClearCachedFrontendServerData();

        m_state = SingletonGameObject<GameManager>.Instance.GetState();
        m_isEquipNewWeaponSet = EnumHelpers.IsMainMenu(m_state); //мы в лобби, сработает save () у TimeShiftTableMenu и newWeaponSet будет одет даже если выйти без OK
        if (EnumHelpers.IsMPRealTimeMode(m_state)) {
            m_settings = SingletonGameObject<Profile>.Instance.GetRealTimeSettings();
            // The shop call receives true when the PvP HUD is not on its pregame screens.
            m_itemList = Singleton<ShopManager>.Instance.GetMultiplayerShopItems(!SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.IsPregameScreens);
  
        } else {
            m_settings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
            m_itemList = Singleton<ShopManager>.Instance.GetTimeshiftShopItems();

            switch (timeShiftItems) {
                case -1: break;
                case 0: m_itemList = m_itemList.FindAll(item => item.m_group == ShopItem.Group.ArmorSet); break;
                case 1: m_itemList = m_itemList.FindAll(item => item.m_group == ShopItem.Group.WeaponSet); break;
                case 2: m_itemList = m_itemList.FindAll(item => item.m_group == ShopItem.Group.BoosterPack || item.m_group == ShopItem.Group.Booster); break;
            }
        }

        // textures1 and textures2 are parallel to m_itemList, one entry per item, with null in
        // textures2 when the item has no second icon.
        List<Texture2D> textures1 = new List<Texture2D>();
        List<Texture2D> textures2 = new List<Texture2D>();
        string texture1Name = string.Empty;
        string texture2Name = string.Empty;
        foreach (ShopItem item in m_itemList) {

            // For a two-weapon set the second weapon's icon goes into the first list and the first
            // weapon's icon into the second; a one-weapon set uses only the first weapon's icon.
            if (item.m_group == ShopItem.Group.WeaponSet) {
                ShopItemWeaponSet itemWeaponSet = (ShopItemWeaponSet) item;
                ShopItemWeapon itemWeapon = Singleton<ShopManager>.Instance.GetItemById<ShopItemWeapon>(itemWeaponSet.FirstWeaponId);
                if (itemWeaponSet.SecondWeaponId != -1) {
                    ShopItem itemSecondWeapon = Singleton<ShopManager>.Instance.GetItemById<ShopItem>(itemWeaponSet.SecondWeaponId);
                    texture1Name = itemSecondWeapon.m_icon;
                    texture2Name = itemWeapon.m_icon;
                }
                else {
                    texture1Name = itemWeapon.m_icon;
                }
            }
            else if (item.m_group == ShopItem.Group.ArmorSet) {
                ShopItemArmorSet itemArmorSet = (ShopItemArmorSet) item;
                ShopItemArmor itemArmor = Singleton<ShopManager>.Instance.GetItemById<ShopItemArmor>(itemArmorSet.ArmorItemID);
                texture1Name = itemArmor.m_icon;

                ShopItemHelmet itemHelmet = Singleton<ShopManager>.Instance.GetItemById<ShopItemHelmet>(itemArmorSet.HelmetItemID);
                texture2Name = itemHelmet.m_icon;
            }
            else {
                texture1Name = item.m_icon;
            }

            Texture2D t1 = ResourcesProvider.LoadSync(texture1Name) as Texture2D;
            textures1.Add(t1);
            // Only armor sets and two-weapon sets fill texture2Name; it is reset to empty after
            // loading so the next item does not reuse the previous second icon.
            if (texture2Name == string.Empty) {
                textures2.Add(null);
            }
            else {
                Texture2D t2 = ResourcesProvider.LoadSync(texture2Name) as Texture2D;
                textures2.Add(t2);
                texture2Name = string.Empty;
            }
        }
        // The scroll list gets both texture lists plus the two layouts, so its item indices match
        // m_itemList.
        m_scrollList.Init(textures1, textures2, m_weaponSetSettings, m_armorSetSettings);
        //текущие наряды
        if (EnumHelpers.IsMainMenu(m_state) || (EnumHelpers.IsMPRealTimeMode(m_state) && SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.IsPregameScreens)) {
            
            // In the lobby or PvP pregame, equipped IDs come from saved settings; if the saved set
            // is not in the possibly filtered list, the first set of that kind in the list is
            // taken. Each kind is resolved only when the filter includes it.
            if (timeShiftItems == -1 || timeShiftItems == 1) {
                m_weaponSetID = m_settings.WeaponSetID;
                if (!m_itemList.Exists(item => item.m_id == m_weaponSetID)) {
                    m_weaponSetID = m_itemList.Find(s => s is ShopItemWeaponSet).m_id;
                }
            }
            if (timeShiftItems == -1 || timeShiftItems == 0) {
                m_armorSetID = m_settings.ArmorSetID;
                if (!m_itemList.Exists(item => item.m_id == m_armorSetID)) {
                    m_armorSetID = m_itemList.Find(s => s is ShopItemArmorSet).m_id;
                }
            }
        } else {
            // During a match the weapon set is found from the names of the objects in the player's
            // hands; with no match the ID becomes -1 and no weapon set shows as equipped. Armor
            // still comes from settings.
            CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
            string rightWeaponObjectName = player.GetWeaponRight() ? player.GetWeaponRight().name : null;
            string leftWeaponObjectName = player.GetWeaponLeft() ? player.GetWeaponLeft().name : null;
            ShopItemWeaponSet weaponSet = Singleton<ShopManager>.Instance.GetWeaponSetByNames(rightWeaponObjectName, leftWeaponObjectName, m_state);

            m_weaponSetID = weaponSet != null ? weaponSet.m_id : -1;
            m_armorSetID = m_settings.ArmorSetID;
        }



        // m_lastCurItem must match the scroll list before SetItemType, which indexes m_itemList
        // with it.
        m_lastCurItem = m_scrollList.GetCurItem();
        SetItemType();
        m_scrollList.OnShow();
        // Clearing the hide flag lets Draw render the panel again.
        m_isHiding = false;


        //загоняем бустеры
        if (m_settings.FirstBoosterID != 0) {
            // A booster ID of 0 means an empty slot; the First, Second and Third IDs map to slots
            // 0, 1 and 2.
            m_slots[0].SetBooster(m_atlas, GetBoosterSettings(m_settings.FirstBoosterID));
        }
        if (m_settings.SecondBoosterID != 0) {
            m_slots[1].SetBooster(m_atlas, GetBoosterSettings(m_settings.SecondBoosterID));
        }
        if (m_settings.ThirdBoosterID != 0) {
            m_slots[2].SetBooster(m_atlas, GetBoosterSettings(m_settings.ThirdBoosterID));
        }

        // Button visibility depends on m_currentType and the equipped IDs, so it is computed after
        // both are set.
        SetButtonsVsibile();
        if (EventAppearStart != null) {
            EventAppearStart(this);
        }
    }

    /// <summary>
    /// Hands this panel to the joystick processor, which uses the item lists below for navigation.
    /// </summary>
    public void InitSelectableItems(UIJoystickProcessor processor) {
        processor.RegisterOwner(this);
    }

    public void DeInitSelectableItems(UIJoystickProcessor processor) {
        processor.DeRegisterOwner(this);
    }

    /// <summary>
    /// Appends the scroll list to the list the owner returns, so gamepad input reaches the scroll
    /// list as well as the owner's items.
    /// </summary>
    public List<IInputableGamepadItem> GetInputableGamepadItems() {
        List<IInputableGamepadItem> items = m_owner.GetInputableGamepadItems();
        items.Add(m_scrollList);
        return items;
    }

    /// <summary>
    /// Navigation order is the owner's items, then buy, equip, and each booster slot in list order.
    /// </summary>
    public List<ISelectableItem> GetSelectableItems() {
        List<ISelectableItem> items = m_owner.GetSelectableItems();
        items.Add(m_buyButton);
        items.Add(m_equipButton);
        foreach (var item in m_slots) {
            items.Add(item);
        }
        return items;
    }

    /// <summary>
    /// The buy button receives initial gamepad focus.
    /// </summary>
    public ISelectableItem GetStartSelectableItem() {
        return m_buyButton;
    }

    public virtual ISelectableItem GetItemForButtonStart() {
        return m_owner.GetItemForButtonStart();
    }


    [SerializeField]
    private FrontendScrollList m_scrollList = new FrontendScrollList();
    [SerializeField]
    private HUDLabel m_name = new HUDLabel();
    //профиль
    [SerializeField]
    private HUDLabel m_itemName = new HUDLabel();
    [SerializeField]
    private HUDLabel m_itemState = new HUDLabel();
    [SerializeField]
    private HUDLabel m_itemLockedState = new HUDLabel();
    //бустер
    [SerializeField]
    private HUDLabel m_boosterDescription = new HUDLabel();
    //характеристики
    [SerializeField]
    private HUDLabel m_summaryFeature = new HUDLabel();
    [SerializeField]
    private HUDLabel m_weaponAttackSpeed = new HUDLabel();
    [SerializeField]
    private HUDLabel m_weaponDurability = new HUDLabel();
    [SerializeField]
    private HUDLabel m_weaponEffect = new HUDLabel();
    [SerializeField]
    private HUDLabel m_armorFeature = new HUDLabel();
    //кнопки
    [SerializeField]
    private ButtonOneStateWithText m_buyButton = new ButtonOneStateWithText();
    [SerializeField]
    private ButtonOneStateWithText m_equipButton = new ButtonOneStateWithText();
    //top и bottom рамки
    [SerializeField]
    private HUDTextureWH m_top = new HUDTextureWH();
    [SerializeField]
    private HUDTextureWH m_left = new HUDTextureWH();
    /// <summary>
    /// m_bottom and m_right hold fractions of the screen size; RecalcRects scales them to pixels.
    /// </summary>
    [SerializeField]
    private Rect m_bottom = new Rect(); //lt
    [SerializeField]
    private Rect m_right = new Rect(); //lt

    //бустеры
    [SerializeField]
    private List<FrontendBoosterSlot> m_slots = new List<FrontendBoosterSlot>();

    [SerializeField]
    private SetSettings m_weaponSetSettings = new SetSettings();
    [SerializeField]
    private SetSettings m_armorSetSettings = new SetSettings();

//-----------------------------------------
//ТЕКСТ
    [SerializeField]
    private string m_speedText = "SPEED";
    [SerializeField]
    private string m_durabilityText = "STRENGTH";
    [SerializeField]
    private string m_attackText = "ATTACK";    
    [SerializeField]
    private string m_defenceText = "lbl_defence";
    [SerializeField]
    private string m_highText = "btn_hi";
    [SerializeField]
    private string m_mediumText = "btn_medium";
    [SerializeField]
    private string m_lowText = "btn_low";
//-----------------------------------------

    [SerializeField]
    private Sound m_equipSound = new Sound();
    [SerializeField]
    private AudioClip m_equipWeaponClip = new AudioClip();
    [SerializeField]
    private AudioClip m_equipArmorClip = new AudioClip();
    [SerializeField]
    private AudioClip m_equipBoosterClip = new AudioClip();
    [SerializeField]
    private AudioClip m_allSlotsFilledClip = new AudioClip();

    //много текста для ресурс пака =(
    [SerializeField]
    private HUDLabel m_TStoreDescription = new HUDLabel();
    //--------------------------------------
    private List<ShopItem> m_itemList = new List<ShopItem>();
    private int m_lastCurItem = 0;
    /// <summary>
    /// Set by Draw when the equip button is clicked, then consumed and cleared by the next Tick.
    /// </summary>
    private bool m_isNeedEquip = false;
    /// <summary>
    /// Group of the current item; stays Unknown until SetItemType matches a type.
    /// </summary>
    private ShopItem.Group m_currentType = ShopItem.Group.Unknown;

    //текущие айдишники у одетых нарядов
    private int m_armorSetID = -1;
    /// <summary>
    /// -1 means no set is equipped; ApplyParameters in the main menu buys only IDs above 0.
    /// </summary>
    private int m_weaponSetID = -1;

    /// <summary>
    /// While true, Draw renders only the waiting overlay.
    /// </summary>
    private bool m_isHiding = false;
    private Atlas m_atlas;

    /// <summary>
    /// Pixel rects with a negative height and width, used to draw mirrored copies of the frame
    /// textures.
    /// </summary>
    private Rect m_bottomScreen;
    private Rect m_rightScreen;

    /// <summary>
    /// True from the start in the main menu, otherwise only after the equip button is clicked on a
    /// weapon set; ApplyParameters and ApplyPVPParameters apply the weapon set only when it is set.
    /// </summary>
    private bool m_isEquipNewWeaponSet = false;

    private Dictionary<int, Texture2D> m_secondTextures = new Dictionary<int, Texture2D>();
    private GameManager.State m_state = GameManager.State.Number;
    /// <summary>
    /// Raised while a pending equip is handled in Tick and cleared once the sound plays.
    /// </summary>
    private bool m_isNeedPlaySound = false;
    /// <summary>
    /// Settings object for the current mode; booster slot IDs are written directly into it when
    /// boosters are equipped or removed.
    /// </summary>
    private ModeSettingsBase m_settings;
    //-----------------------------------------------
    public bool IsEquipNewWeaponSet {
        get {
            return m_isEquipNewWeaponSet;
        }
    }

    private IPanel m_owner = null;

    //---------------------------------------
    private void OnFacebookLogined() {
        // After login, does the same as the already-logged-in branch: shows the page, then runs
        // the like check 0.5 seconds later.
        SingletonGameObject<SNManager>.Instance.ShowFacebookSite();
        SingletonGameObject<SceneHelper>.Instance.ScheduleAction(SingletonGameObject<SNManager>.Instance.CheckIsLikeIt, 0.5f, SceneHelper.ActionType.Simple);
    }
    /// <summary>
    /// Maps the current item's runtime type to its group; if none match, m_currentType keeps its
    /// previous value. Labels are refreshed in either case.
    /// </summary>
    private void SetItemType() {
        if (m_itemList[m_lastCurItem] is ShopItemArmorSet) {
            m_currentType = ShopItem.Group.ArmorSet;
        }
        else if (m_itemList[m_lastCurItem] is ShopItemWeaponSet) {
            m_currentType = ShopItem.Group.WeaponSet;
        }
        else if (m_itemList[m_lastCurItem] is ShopItemBooster) {
            m_currentType = ShopItem.Group.Booster;
        }
        else if (m_itemList[m_lastCurItem] is ShopItemBoosterPack) {
            m_currentType = ShopItem.Group.BoosterPack;
        }

        SetLabels();

    }
    /// <summary>
    /// Scales normalized rects to pixels with the origin moved to the far edge and a negative size.
    /// E.g. m_bottom (0, 0.8, 1, 0.2) on 1280x720 gives x 0, y 720, width 1280, height -144;
    /// m_right (0.9, 0, 0.1, 1) gives x 1280, width -128.
    /// </summary>
    private void RecalcRects() {
        //tops
        m_bottomScreen.Set(m_bottom.x * Screen.width,
                            (m_bottom.y + m_bottom.height) * Screen.height,
                            m_bottom.width * Screen.width,
                           -m_bottom.height * Screen.height);
        m_rightScreen.Set(
                           (m_right.x + m_right.width) * Screen.width,
                           m_right.y * Screen.height,
                           -m_right.width * Screen.width,
                            m_right.height * Screen.height);
    }
    /// <summary>
    /// Message board callback. It does nothing unless the player answered OK, and shows a
    /// no-network alert and stops when there is no connection.
    /// </summary>
    private void OnGetWeaponsSetMessage(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state) {
        if (!EnumHelpers.IsOk(state)) {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            EtceteraAndroid.showAlert(StringExt.Translate("title_nnr"), StringExt.Translate("message_nnr"), StringExt.Translate("btn_ok"));
            return;
        }

        switch (message) {

            case MessageBoardManager.Messages.FreeTweetGetWeaponSet:
                // Opens a fixed social profile URL, then unlocks the reward one second later
                // without checking that the follow happened.
                Application.OpenURL("https://twitter.com/ExampleStudio");
                SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(UnlockItemsAfterTwitterFollow, 1f, SceneHelper.ActionType.Simple);
                break;
            case MessageBoardManager.Messages.FreeLikeFacebookGetWeaponSet:
                // Logs in first if needed; the gift is granted right after the page is requested,
                // without waiting for the like check.
                if (!SingletonGameObject<SNManager>.Instance.IsLoggedIn()) {
                    SingletonGameObject<SNManager>.Instance.Login(OnFacebookLogined);
                }
                else {
                    SingletonGameObject<SNManager>.Instance.ShowFacebookSite();
                    SingletonGameObject<SceneHelper>.Instance.ScheduleAction(SingletonGameObject<SNManager>.Instance.CheckIsLikeIt, 0.5f, SceneHelper.ActionType.Simple);
                }
                SingletonGameObject<SNManager>.Instance.GiftForLikeFacebook();
                break;

            default:
                // Only the two free-weapon-set messages are handled here.
                Assert.Throw("invalid message " + message.ToString());
                break;
        }
    }

    /// <summary>
    /// Shows the follow-result message and records the follow as 1 in the current mode's settings.
    /// </summary>
    private void UnlockItemsAfterTwitterFollow() {
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ResultTwitterFollow, 0, 0);
        SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetTwittInTwitter(1);
    }

    /// <summary>
    /// Per-frame update. It ticks widgets, detects scrolling by comparing indices, applies any
    /// pending equip, and refreshes buttons only when something changed.
    /// </summary>
    public void Tick(float delta) {
        m_scrollList.Tick(delta);
        m_slots.ForEach(s => s.Tick());

        // The equip button is not ticked while the current item is a booster the player does not
        // own, since Draw hides that button then.
        if (!(m_currentType == ShopItem.Group.Booster && SingletonGameObject<Profile>.Instance.GetInventory().GetBooster(m_itemList[m_lastCurItem].m_id) == null)) {
            m_equipButton.Tick();
        }

        // The buy button exists only for boosters and booster packs.
        if (m_currentType == ShopItem.Group.Booster || m_currentType == ShopItem.Group.BoosterPack) {
            m_buyButton.Tick();
        }

        bool isElementsCountChange = false;
        // A new current item clears the slot highlighting left by an earlier attempt to equip into
        // full slots.
        if (m_lastCurItem != m_scrollList.GetCurItem()) {
            m_lastCurItem = m_scrollList.GetCurItem();
            SetItemType();

            isElementsCountChange = true;
            m_slots.ForEach(s => s.IsLighting = false);
        }


        if (m_isNeedEquip) {
            isElementsCountChange = true;
            switch (m_currentType) {
                case ShopItem.Group.ArmorSet:
                    // Equipping a set just replaces its ID; the equip button is hidden for the set
                    // already equipped, so a set is never unequipped here.
                    m_armorSetID = m_itemList[m_lastCurItem].m_id;

                    m_equipSound.m_audioSource.clip = m_equipArmorClip;
                    m_isNeedPlaySound = true;
                    break;
                case ShopItem.Group.WeaponSet:
                    m_weaponSetID = m_itemList[m_lastCurItem].m_id;

                    m_equipSound.m_audioSource.clip = m_equipWeaponClip;
                    m_isNeedPlaySound = true;
                    break;
                // Boosters toggle. An equipped booster is removed with no sound. Otherwise it goes
                // into the first free slot; if all three are full, every slot lights up and the
                // full-slots clip plays, and clicking a lit slot in Draw then replaces that slot.
                case ShopItem.Group.Booster:
                    if (IsBoosterEquipped(m_itemList[m_lastCurItem].m_id)) {
                        UnequipBooster(m_itemList[m_lastCurItem].m_id);
                    }
                    else {
                        if (!EquipBooster(m_itemList[m_lastCurItem].m_id)) {
                            m_slots.ForEach(s => s.IsLighting = true);
                            m_equipSound.m_audioSource.clip = m_allSlotsFilledClip;
                        }
                        else {
                            m_equipSound.m_audioSource.clip = m_equipBoosterClip;
                        }
                        m_isNeedPlaySound = true;
                    }
                    break;
                default:
                    // Booster packs never raise m_isNeedEquip in Draw, so this branch is reached
                    // only for unexpected types.
                    Assert.Throw("In equipment table not supported type " + m_currentType);
                    break;
            }

            if (m_isNeedPlaySound) {
                m_equipSound.Play();
                m_isNeedPlaySound = false;
            }


            SetLabels();

            m_isNeedEquip = false;
        }

        // Equip visibility depends on the selection and the equipped IDs, so it is rechecked only
        // when either changes.
        if (isElementsCountChange) {
            SetButtonsVsibile();
        }
    }

    /// <summary>
    /// Equip shows for an armor or weapon set that is not equipped, and for a booster in the
    /// inventory; it never shows for packs or an empty list. Buy shows for boosters and packs.
    /// </summary>
    private void SetButtonsVsibile() {
        bool equipButtonIsVisible = (m_itemList.Count > 0);
        equipButtonIsVisible = equipButtonIsVisible && (m_currentType != ShopItem.Group.BoosterPack);
        if (equipButtonIsVisible) {
            int id = m_itemList[m_lastCurItem].m_id;
            if (m_currentType == ShopItem.Group.ArmorSet) {
                equipButtonIsVisible = m_armorSetID != id;
            }
            else if (m_currentType == ShopItem.Group.WeaponSet) {
                equipButtonIsVisible = m_weaponSetID != id;
            }
            else {
                equipButtonIsVisible = equipButtonIsVisible
                    && m_currentType == ShopItem.Group.Booster
                        && SingletonGameObject<Profile>.Instance.GetInventory().GetBooster(id) != null;
            }
        }

        bool buyButtonIsVisible = (m_itemList.Count > 0);
        buyButtonIsVisible = buyButtonIsVisible && (m_currentType == ShopItem.Group.Booster || m_currentType == ShopItem.Group.BoosterPack);

        m_equipButton.SetVisible(equipButtonIsVisible);
        m_buyButton.SetVisible(buyButtonIsVisible);
    }

    /// <summary>
    /// True when the ID is in any of the three booster slots of the mode settings.
    /// </summary>
    private bool IsBoosterEquipped(int id) {
        if (m_settings.FirstBoosterID == id ||
            m_settings.SecondBoosterID == id ||
                m_settings.ThirdBoosterID == id) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called every GUI pass; a button's DrawWithText draws it and returns true when it is clicked.
    /// The waiting overlay is always drawn, even while hiding.
    /// </summary>
    public void Draw() {
        SingletonGameObject<WaitingManager>.Instance.Draw();
        if (m_isHiding) {
            return;
        }

        if (m_itemList.Count > 0) {
            //убираем баги, когда происходит клик во время сообщения или лоадинга
            bool isClick = !SingletonGameObject<WaitingManager>.Instance.IsActive() && !SingletonGameObject<MessageBoardManager>.Instance.IsActive();
            // Always passed as false to the scroll list here.
            bool needFillHardcoreWeaponSets = false;

            // The scroll list gets the groups of the previous, current and next items, with
            // Unknown for a missing neighbor. E.g. 5 items at index 4 give items 3, 4 and Unknown;
            // at index 0 the last branch gives Unknown, 0 and 1.
            if (m_lastCurItem > 0 && m_lastCurItem < m_itemList.Count - 1) {
                m_scrollList.Draw(m_itemList[m_lastCurItem - 1].m_group, m_itemList[m_lastCurItem].m_group,
                    m_itemList[m_lastCurItem + 1].m_group, needFillHardcoreWeaponSets);
            }
            else if (m_lastCurItem == m_itemList.Count - 1 && m_itemList.Count != 1) {
                m_scrollList.Draw(m_itemList[m_lastCurItem - 1].m_group, m_itemList[m_lastCurItem].m_group,
                    ShopItem.Group.Unknown, needFillHardcoreWeaponSets);
            }
            else if (m_itemList.Count == 1) {
                m_scrollList.Draw(ShopItem.Group.Unknown, m_itemList[m_lastCurItem].m_group,
                    ShopItem.Group.Unknown, needFillHardcoreWeaponSets);
            }
            else {
                m_scrollList.Draw(ShopItem.Group.Unknown, m_itemList[m_lastCurItem].m_group,
                    m_itemList[m_lastCurItem + 1].m_group, needFillHardcoreWeaponSets);
            }
            //метка куплено или куплено
            m_itemName.Draw();

            switch (m_currentType) {
                case ShopItem.Group.ArmorSet:
                    m_summaryFeature.Draw();
                    // The armor feature line is drawn only when the armor set has a description.
                    if (((ShopItemArmorSet) m_itemList[m_lastCurItem]).Description != string.Empty) {
                        m_armorFeature.Draw();
                    }
                    
                    if (m_equipButton.DrawWithText() && isClick) {
                        m_isNeedEquip = true;
                    }

                    // The equipped label appears only when the shown set is the equipped one.
                    if (m_itemList[m_lastCurItem].m_id == m_armorSetID) {
                        m_itemState.Draw();
                    }
                    break;
                case ShopItem.Group.WeaponSet:
                    m_summaryFeature.Draw();
                    m_weaponAttackSpeed.Draw();
                    m_weaponDurability.Draw();
                    m_weaponEffect.Draw();

                    if (m_equipButton.DrawWithText() && isClick) {
                        m_isNeedEquip = true;
                        // Marks the weapon change so ApplyParameters applies it on hide.
                        m_isEquipNewWeaponSet = true;
                    }

                    if (m_itemList[m_lastCurItem].m_id == m_weaponSetID) {
                        m_itemState.Draw();
                    }
                    break;
                case ShopItem.Group.Booster:
                    m_boosterDescription.Draw();

                    // The purchase starts at once; labels are refreshed now and again when the
                    // store closes.
                    if (m_buyButton.DrawWithText() && isClick) {
                        BuyBooster();
                        SetLabels();
                    }
                    // The state label and equip button show only for boosters the player owns.
                    if (SingletonGameObject<Profile>.Instance.GetInventory().GetBooster(m_itemList[m_lastCurItem].m_id) != null) {
                        m_itemState.Draw();
                        if (m_equipButton.DrawWithText() && isClick) {
                            m_isNeedEquip = true;
                        }
                    }
                    break;
                case ShopItem.Group.BoosterPack:
                    m_boosterDescription.Draw();

                    if (m_buyButton.DrawWithText() && isClick) {
                        BuyBoosterPack();
                    }
                    break;

            }

            // Only lit slots react, which happens after equipping into three full slots failed.
            // The clicked slot is cleared by its 1-based number, and the current booster goes into
            // the first free slot, which is that one. Then all highlighting is cleared.
            for (int i = 0; i < m_slots.Count; i++) {
                if (m_slots[i].Draw() && isClick && m_slots[i].IsLighting) {
                    UnequipBooster(-1, i + 1);
                    if (EquipBooster(m_itemList[m_lastCurItem].m_id)) {
                        m_equipSound.m_audioSource.clip = m_equipBoosterClip;
                        m_equipSound.Play();
                    }
                    m_slots.ForEach(s => s.IsLighting = false);
                    SetLabels();
                }
            }
        }

        // Each frame texture is drawn at its own rect, then mirrored into the negatively sized
        // screen rect.
        m_left.Draw();
        m_left.Draw(m_rightScreen);
        m_top.Draw();
        m_top.Draw(m_bottomScreen);

        m_name.Draw();
    }

    /// <summary>
    /// Returns the booster's frontend icon string, which the slots use to show it.
    /// </summary>
    private string GetBoosterSettings(int id) {
        ShopItemBooster booster = Singleton<ShopManager>.Instance.GetItemById<ShopItemBooster>(id);
        return booster.FrontendIcon;
    }

    private void BuyBooster() {
        // The close handler is subscribed before the store call so that closing this purchase
        // refreshes the labels.
        ShopItemBooster booster = (ShopItemBooster) m_itemList[m_lastCurItem];
        Singleton<StoreManager>.Instance.PurchaseClosedEvent += OnPurchaseClosed;
        Singleton<StoreManager>.Instance.BuyWithAskAlternativeInApp(Singleton<StoreManager>.Instance.GetStoreID(booster), OnStartBuy);
    }
    
    /// <summary>
    /// If the alternative path is taken, the close handler is removed, so no refresh follows.
    /// </summary>
    private void OnStartBuy(bool isAlternative) {
        if (isAlternative) {
            Singleton<StoreManager>.Instance.PurchaseClosedEvent -= OnPurchaseClosed;
        }
    }

    private void BuyBoosterPack() {
        ShopItemBoosterPack pack = (ShopItemBoosterPack) m_itemList[m_lastCurItem];
        Singleton<StoreManager>.Instance.PurchaseClosedEvent += OnPurchaseClosed;
        Singleton<StoreManager>.Instance.BuyWithAskAlternativeInApp(Singleton<StoreManager>.Instance.GetStoreID(pack), OnStartBuy);
    }

    /// <summary>
    /// Fills the first empty slot (ID 0) in order first, second, third, and returns false when all
    /// three are taken. The slot icon comes from the current item.
    /// </summary>
    private bool EquipBooster(int id) {
        string levelObject = GetBoosterSettings(m_itemList[m_lastCurItem].m_id);
        if (m_settings.FirstBoosterID == 0) {
            m_settings.FirstBoosterID = id;
            m_slots[0].SetBooster(m_atlas, levelObject);
            return true;
        }
        else if (m_settings.SecondBoosterID == 0) {
            m_settings.SecondBoosterID = id;
            m_slots[1].SetBooster(m_atlas, levelObject);
            return true;
        }
        else if (m_settings.ThirdBoosterID == 0) {
            m_settings.ThirdBoosterID = id;
            m_slots[2].SetBooster(m_atlas, levelObject);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears at most one slot: the first whose ID matches id or whose 1-based number matches
    /// number. E.g. (-1, 2) clears the second slot when the first does not hold -1. Clearing sets
    /// the ID to 0 and marks the slot widget empty.
    /// </summary>
    private void UnequipBooster(int id, int number = -1) {
        if (m_settings.FirstBoosterID == id || number == 1) {
            m_settings.FirstBoosterID = 0;
            m_slots[0].IsBoosterExist = false;
        }
        else if (m_settings.SecondBoosterID == id || number == 2) {
            m_settings.SecondBoosterID = 0;
            m_slots[1].IsBoosterExist = false;
        }
        else if (m_settings.ThirdBoosterID == id || number == 3) {
            m_settings.ThirdBoosterID = 0;
            m_slots[2].IsBoosterExist = false;
        }
    }

    //нe выполняет никакой sanity checks
    private void SetLabels() {
        // Fills the labels and button texts for m_currentType from the current item; other groups
        // change nothing.
        switch (m_currentType) {
            case ShopItem.Group.ArmorSet:
                ShopItemArmorSet currentArmor = ((ShopItemArmorSet) m_itemList[m_lastCurItem]);
                // The item name joins the translated armor and helmet names with " + ".
                m_itemName.SetText(StringExt.Translate(Singleton<ShopManager>.Instance.GetItemById<ShopItemArmor>(currentArmor.ArmorItemID).m_name)
                    + " + " + StringExt.Translate(Singleton<ShopManager>.Instance.GetItemById<ShopItemHelmet>(currentArmor.HelmetItemID).m_name), true);
                // Defence and damage values depend on whether the mode is real-time multiplayer.
                m_summaryFeature.SetText(StringExt.Translate(m_defenceText) + ": " + currentArmor.GetArmorSet().GetDefence(EnumHelpers.IsMPRealTimeMode(m_state)), true);
                if (currentArmor.Description != string.Empty) {
                    m_armorFeature.SetTextById(currentArmor.Description);
                }
                m_itemState.SetText(StringExt.Translate("btn_equiped"), true);

                // The equip button reads unequip for the equipped set and equip otherwise.
                m_equipButton.SetTextById(currentArmor.m_id == m_armorSetID ? "btn_unequip" : "btn_equip");

                break;
            case ShopItem.Group.WeaponSet:
                ShopItemWeaponSet curWeapon = ((ShopItemWeaponSet) m_itemList[m_lastCurItem]);
                if (curWeapon.SecondWeaponId == -1) {
                    m_itemName.SetText(StringExt.Translate(Singleton<ShopManager>.Instance.GetItemById<ShopItemWeapon>(curWeapon.FirstWeaponId).m_name), true);
                }
                else {
                    ShopItem secondWeapon = Singleton<ShopManager>.Instance.GetItemById<ShopItem>(curWeapon.SecondWeaponId);
                    m_itemName.SetText(StringExt.Translate(Singleton<ShopManager>.Instance.GetItemById<ShopItemWeapon>(curWeapon.FirstWeaponId).m_name)
                        + " + " + StringExt.Translate(secondWeapon.m_name), true);
                }

                m_summaryFeature.SetText(StringExt.Translate(m_attackText) + curWeapon.GetWeaponSet().GetDamage(EnumHelpers.IsMPRealTimeMode(m_state)), true);
                WeaponSet.Rate rate = curWeapon.GetWeaponSet().Speed;
                switch (rate) {
                    case WeaponSet.Rate.Hight:
                        m_weaponAttackSpeed.SetText(StringExt.Translate(m_speedText) + StringExt.Translate(m_highText), true);
                        break;
                    case WeaponSet.Rate.Low:
                        m_weaponAttackSpeed.SetText(StringExt.Translate(m_speedText) + StringExt.Translate(m_lowText), true);
                        break;
                    case WeaponSet.Rate.Medium:
                        m_weaponAttackSpeed.SetText(StringExt.Translate(m_speedText) + StringExt.Translate(m_mediumText), true);
                        break;
                    default:
                        Assert.Throw("Unknown rate: " + rate.ToString());
                        break;
                }

                WeaponSet.Effect effect = curWeapon.GetWeaponSet().SetEffect;
                string localizedWeaponEffect = string.Empty;
                switch (effect) {
                    case WeaponSet.Effect.Antiblocking:
                        localizedWeaponEffect = StringExt.Translate("PENETRATION");
                        break;
                    case WeaponSet.Effect.Bleeding:
                        localizedWeaponEffect = StringExt.Translate("BLEEDING");
                        break;
                    case WeaponSet.Effect.Stunning:
                        localizedWeaponEffect = StringExt.Translate("STUNNING");
                        break;
                    default:
                        Assert.Throw("Unknown effect: " + effect.ToString());
                        break;
                }
                
                // Only the text before the first ':' of the translated effect is shown.
                m_weaponEffect.SetText(localizedWeaponEffect.Split(':')[0], true);

                rate = curWeapon.GetWeaponSet().Durability;
                switch (rate) {
                    case WeaponSet.Rate.Hight:
                        m_weaponDurability.SetText(StringExt.Translate(m_durabilityText) + StringExt.Translate(m_highText), true);
                        break;
                    case WeaponSet.Rate.Low:
                        m_weaponDurability.SetText(StringExt.Translate(m_durabilityText) + StringExt.Translate(m_lowText), true);
                        break;
                    case WeaponSet.Rate.Medium:
                        m_weaponDurability.SetText(StringExt.Translate(m_durabilityText) + StringExt.Translate(m_mediumText), true);
                        break;
                    default:
                        Assert.Throw("Unknown rate: " + rate.ToString());
                        break;
                }

                m_itemState.SetText(StringExt.Translate("btn_equiped"), true);

                m_equipButton.SetTextById(curWeapon.m_id == m_weaponSetID ? "btn_unequip" : "btn_equip");
                break;

            case ShopItem.Group.Booster:

                ShopItemBooster booster = (ShopItemBooster) m_itemList[m_lastCurItem];
                m_itemName.SetText(StringExt.Translate(booster.m_name), true);
                Booster b = booster.GetBooster();
                m_boosterDescription.SetText(b.Replace(StringExt.Translate(booster.Description)), true);

                // The buy label shows how many boosters the purchase gives, e.g. "x3".
                m_buyButton.SetText(StringExt.Translate("btn_buy") + " x" + booster.Count);

                // Equipped takes priority over bought; a booster that is neither keeps its
                // previous state and button text.
                if (IsBoosterEquipped(booster.m_id)) {
                    m_itemState.SetText(StringExt.Translate("btn_equiped") + " x" + SingletonGameObject<Profile>.Instance.GetInventory().GetBoosterCount(booster.m_id), true);
                    m_equipButton.SetTextById("btn_unequip");
                }
                else if (SingletonGameObject<Profile>.Instance.GetInventory().GetBooster(booster.m_id) != null) {
                    m_itemState.SetText(StringExt.Translate("btn_bought") + " x" + SingletonGameObject<Profile>.Instance.GetInventory().GetBoosterCount(booster.m_id), true);
                    m_equipButton.SetTextById("btn_equip");
                }
                break;
            case ShopItem.Group.BoosterPack:

                ShopItemBoosterPack pack = (ShopItemBoosterPack) m_itemList[m_lastCurItem];
                m_itemName.SetText(StringExt.Translate(pack.m_name), true);

                m_boosterDescription.SetText(StringExt.Translate(pack.Description), true);
                // The booster type count is the enum length minus one. E.g. with 5 enum values and
                // pack.Count 3, {t} becomes 12 and {n} becomes 3.
                int numBoosers = Enum.GetValues(typeof(Booster.BoosterType)).Length - 1; // -1 "нитакусик"
                m_boosterDescription.SetText(m_boosterDescription.GetText().Replace("{t}", (numBoosers * pack.Count).ToString()).Replace("{n}", pack.Count.ToString()), true);

                m_buyButton.SetText(StringExt.Translate("btn_buy"));

                break;
        }

    }

    /// <summary>
    /// In real-time multiplayer it updates respawn data. In the main menu it calls Buy on the
    /// timeshift items for the set IDs above 0. In a match it calls Buy(player) on the chosen
    /// weapon set, only when a new one was equipped.
    /// </summary>
    public void ApplyParameters() {
        if (EnumHelpers.IsMPRealTimeMode(m_state)) {
            ApplyPVPParameters();
        }
        else if (EnumHelpers.IsMainMenu(m_state)) {
            if (m_weaponSetID > 0) {
                Singleton<ShopManager>.Instance.GetTimeshiftShopItems().Find(si => si.m_id == m_weaponSetID).Buy();
            }
            if (m_armorSetID > 0) {
                Singleton<ShopManager>.Instance.GetTimeshiftShopItems().Find(si => si.m_id == m_armorSetID).Buy();
            }
        }
        else if (m_isEquipNewWeaponSet) {
            CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
            m_itemList.Find(si => si.m_id == m_weaponSetID).Buy(player);
        }
    }

    public void OnHide() {
        // Runs first, while the equipped IDs still hold the player's choices.
        ApplyParameters();
        //бустеры
        m_slots.ForEach(s => s.IsLighting = s.IsBoosterExist = false);

        m_isHiding = true;
        m_scrollList.OnHide();
        if (EventHideFinish != null) {
            EventHideFinish(this);
        }
    }

    /// <summary>
    /// Reads the player's respawn data from the session lobby, swaps in both weapon IDs only when a
    /// new weapon set was chosen, always sets the armor, writes the data back, and saves both set
    /// IDs to the real-time settings.
    /// </summary>
    public void ApplyPVPParameters() {
        CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        MultiPlayerSessionBase session = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        RespawnData data = session.GetLobby().GetRespawnData(session.GetHumanId(player)); //silent

        if (m_isEquipNewWeaponSet) {
            ShopItemWeaponSet ws = m_itemList.Find(item => item.m_id == m_weaponSetID) as ShopItemWeaponSet;
            data.m_firstWeaponID = ws.FirstWeaponId;
            data.m_secondWeaponID = ws.SecondWeaponId;
        }
        data.m_armorSetID = m_armorSetID;

        session.GetLobby().SetRespawnData(session.GetHumanId(player), data);
        //Сохраняем сеты в профиль
        SingletonGameObject<Profile>.Instance.GetRealTimeSettings().WeaponSetID = m_weaponSetID;
        SingletonGameObject<Profile>.Instance.GetRealTimeSettings().ArmorSetID = m_armorSetID;
    }




    /// <summary>
    /// Hides the panel visually like OnHide, but applies no parameters and raises no
    /// EventHideFinish.
    /// </summary>
    public void HideElements() {
        //бустеры
        m_slots.ForEach(s => s.IsLighting = s.IsBoosterExist = false);

        m_isHiding = true;
        m_scrollList.OnHide();
    }
}
