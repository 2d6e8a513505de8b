/*
 * Shows icons for the boosters of whichever opponent the local player is targeting. Tick checks
 * the player's opponent every frame and calls OnLock or OnUnlock when the target appears, changes
 * or is lost. Locking copies the opponent's booster list, shows the ones already running, and
 * subscribes to the opponent's BoosterController events so later activations and completions add
 * or remove icons. Each icon lives in an OpponentSlot cloned from the m_downSlot template. Init
 * must run before Tick because it caches the player.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class HUDOpponentBoosters
{
    [Serializable]
    public class OpponentSlot
    {
        [SerializeField]
        private Vector3 m_boosterPos;
        private HUDTexture m_booster;
        private Booster.BoosterType m_type = Booster.BoosterType.Number;
        private bool m_active = false;

        private Atlas m_atlas;

        public OpponentSlot() {}

        /// <summary>
        /// Copies only the position and atlas, so a clone shows nothing until SetBooster gives it
        /// an icon and marks it active.
        /// </summary>
        public OpponentSlot(OpponentSlot copy)
        {
            m_boosterPos = copy.m_boosterPos;
            m_atlas = copy.m_atlas;
        }

        public void Init(Atlas atlas)
        {
            m_atlas = atlas;
        }

        public void SetBooster(Booster b, float offset)
        {
            m_type = b.BoostType;
            m_booster = new HUDTexture(SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.GetBooster(b).m_image.GetName());
            m_booster.SetPos(m_boosterPos);
            m_booster.Init(m_atlas);
            // The icon starts at m_boosterPos, and Move then lowers it: a base y of 0.7 with an
            // offset of 0.1 ends at y 0.6.
            Move(offset);
            m_active = true;
        }

        public void Reset()
        {
            m_type = Booster.BoosterType.Number;
            m_booster = null;
            m_active = false;
        }

        public void Draw()
        {
            if (m_active)
                m_booster.Draw();
        }

        /// <summary>
        /// Reads m_booster, so it is only valid after SetBooster.
        /// </summary>
        public void Move(float offset)
        {
            Vector3 tempPos = m_booster.GetPos();
            tempPos.y -= offset;
            m_booster.SetPosCoord(tempPos);
        }

        public void RecalcPos(float border, float offset)
        {
            // Places the slot below a border line by the gap plus the z component, e.g. border
            // 0.8, offset -0.02 and z 0.05 give y = 0.8 - 0.03 = 0.77.
            m_boosterPos.y = border - (offset + m_boosterPos.z);
        }

        public bool IsEmpty()
        {
            return m_booster == null;
        }

        public bool IsType(Booster.BoosterType type)
        {
            return m_type == type;
        }
    }

    //*************************************************
    // PUBLIC METHODS
    //*************************************************

    public event Action EventInvincibleEffect;

    public void Init(Atlas atlas)
    {
        m_downSlot.Init(atlas);
        // The health bar circle's y is divided by the screen height, so the border is a fraction
        // of the screen.
        m_downSlot.RecalcPos(SingletonManual<HudManager>.Instance.m_enemyHealthbar.GetCircleRect().y / Screen.height, m_betweenHealthAndBooster);
        m_player = SingletonManual<CharacterManager>.Instance.GetPlayer();
    }

    public void DeInit()
    {
        
    }

    public void Draw()
    {
        // The previous GUI colour is restored afterwards so the half-transparent tint affects only
        // these icons.
        Color prevCol = GUI.color;
        GUI.color = m_color;

        m_activeSlots.ForEach((OpponentSlot s) => { s.Draw(); });
        
        GUI.color = prevCol;
    }

    public void Tick()
    {
        if (m_player.GetOpponent() != null)
        {
            if (m_opponent == null)
                OnLock(m_player, m_player.GetOpponent());
            else if (m_opponent != m_player.GetOpponent().GetCharacter())
            {
                OnUnlock(m_player);
                OnLock(m_player, m_player.GetOpponent());
            }
        }
        else if (m_opponent != null && m_player.GetOpponent() == null)
        {
            // The null opponent is ignored; this overload only checks that the player is the local
            // one.
            OnUnlock(m_player, m_player.GetOpponent());
        }
    }

    //*************************************************
    // PRIVATE FIELDS
    //*************************************************

    [SerializeField]
    private OpponentSlot m_downSlot = new OpponentSlot();
    
    [SerializeField]
    private Color m_color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    [SerializeField]
    private float m_offset = 0.05f;
    [SerializeField]
    private float m_betweenHealthAndBooster = -0.02f;

    private List<OpponentSlot> m_activeSlots = new List<OpponentSlot>();
    private List<Booster> m_boosters = new List<Booster>();
    private BoosterController m_opponentController;
    private CharacterHuman m_opponent;
    private CharacterHuman m_player;

    //*************************************************
    // PRIVATE METHODS
    //*************************************************

    private void OnLock(Character player, Target opponent)
    {
        Character myPlayer = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (myPlayer != player)
            return;

        if ((opponent != null) && (opponent.GetCharacter() != null) && (opponent.GetCharacter() is CharacterHuman))
        {
            m_opponent = opponent.GetCharacter() as CharacterHuman;
            m_opponentController = SingletonManual<BoosterManager>.Instance.GetBoosterController(m_opponent);

            // m_boosters keeps the controller's order, because the event handlers look boosters up
            // by index in this list.
            m_boosters.AddRange(m_opponentController.GetBoosters());

            if ((m_boosters != null) && (m_boosters.Count > 0))
            {
                List<Booster> activeBoosters = new List<Booster>();
                // Only boosters that are active and not cooling down are shown at lock time.
                activeBoosters.AddRange(m_boosters.FindAll(b => ((b != null) && (b.IsActive)) && !b.IsCooldown));

                if (activeBoosters.Count > 1)
                    activeBoosters.Sort(new Booster.Comparer());
                activeBoosters.ForEach(AddBooster);
            }

            m_opponentController.EventBoosterComplete += OnBoosterComplete;
            m_opponentController.EventBoosterActivated += OnBoosterActivate;
        }
    }

    private void OnUnlock(Character player, Target opponent)
    {
        Character myPlayer = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (myPlayer != player)
            return;

        OnUnlock(player);
    }

    private void OnUnlock(Character player)
    {
        m_boosters.ForEach((Booster b) =>
            {
                // Only boosters whose type has a slot are removed, so trapper boosters and
                // inactive ones are skipped.
                if ((b != null) && (m_activeSlots.Exists(slot => slot.IsType(b.BoostType))))
                    RemoveBooster(b);
            });
        m_boosters.Clear();

        m_opponentController.EventBoosterActivated -= OnBoosterActivate;
        m_opponentController.EventBoosterComplete -= OnBoosterComplete;
        m_opponentController = null;
        m_opponent = null;
    }

    private void AddBooster(Booster b)
    {
        // Trapper boosters never get an icon.
        if (b.BoostType == Booster.BoosterType.TrapperBooster)
            return;

        OpponentSlot opponent = new OpponentSlot(m_downSlot);
        // Each new icon is lowered by the count already shown: with two slots showing, the third
        // moves 2 × 0.05 = 0.1.
        opponent.SetBooster(b, m_offset * m_activeSlots.Count);

        // While an invincible booster is shown, hits the opponent ignores raise
        // EventInvincibleEffect.
        if (b.BoostType == Booster.BoosterType.InvincibleBooster)
            m_opponent.EventIgnoreHit += OnOwnerPunched;

        // The newest slot goes to index 0, so slots before a given index were added after it.
        m_activeSlots.Insert(0, opponent);
    }

    private void RemoveBooster(Booster b)
    {
        if (b.BoostType == Booster.BoosterType.TrapperBooster)
            return;

        OpponentSlot slotForRemove = m_activeSlots.Find(s => s.IsType(b.BoostType));
        if (slotForRemove != null)
        {
            int index = m_activeSlots.IndexOf(slotForRemove);

            // Slots added after the removed one move back up by one step to close the gap. For
            // example, with [C, B, A], removing B at index 1 raises only C.
            m_activeSlots.GetRange(0, index).ForEach((OpponentSlot s) => { s.Move(-m_offset); });
            m_activeSlots.Remove(slotForRemove);
            

            if (b.BoostType == Booster.BoosterType.InvincibleBooster)
                m_opponent.EventIgnoreHit -= OnOwnerPunched;
        }
        else
            Assert.Throw("You try remove inactive booster!");
    }

    private void OnBoosterComplete(int index)
    {
        // The index comes from the controller and is used as a position in m_boosters, the list
        // copied at lock time.
        RemoveBooster(m_boosters[index]);
    }

    private void OnBoosterActivate(int index)
    {
        AddBooster(m_boosters[index]);
    }

    private void OnOwnerPunched(Character opponent)
    {
        EventInvincibleEffect.SafeInvoke();
    }
}
