/*
 * Decides which character targets which character or cutter, and which role (Active, HalfActive,
 * Passive) each attacker plays against its target. Each registered character or cutter is wrapped
 * in an Item that keeps both sides of every link: its own target, the attackers aiming at it, and
 * the defenders guarding it. Init registers existing characters and cutters and subscribes to
 * manager, lock and game events. Tick runs a timed reassignment in survival mode and removes items
 * marked dead. Death, breakage, lock and unlock callbacks redirect attackers and hand roles out
 * of, or back into, the target's pool of free roles.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Distributor : SingletonManual<Distributor>, ILockListener, ICutterListener, ICutterManagerListener
{
    /// <summary>
    /// Free-role lists are sorted by enum value, so this order makes PopRole hand out Active first,
    /// then HalfActive, then Passive.
    /// </summary>
    public enum Role
    {
        Unknown,
        Active,
        HalfActive,
        Passive
    }

    /// <summary>
    /// Wraps either a Character or a Cutter, with the other field null. A link is always written on
    /// both sides: m_target on the attacker, and the attacker in the target's opponent or
    /// lion-opponent list.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// Orders items by squared distance from the player's position, nearest first. Squared
        /// magnitude keeps the order without a square root.
        /// </summary>
        protected class ItemComparer : IComparer<Item>
        {
            public int Compare(Item x, Item y)
            {
                Vector3 playerPos = SingletonManual<CharacterManager>.Instance.GetPlayer().GetPosition();
                Vector3 xPos = x.GetCharacter().GetPosition();
                Vector3 yPos = y.GetCharacter().GetPosition();
                Vector3 xVec = xPos - playerPos;
                Vector3 yVec = yPos - playerPos;
                return xVec.sqrMagnitude < yVec.sqrMagnitude ? -1 : 1;
            }

        }

        /// <summary>
        /// Non-lion attackers, capped at the distributor's maximum by FreeSpaceForOpponent.
        /// </summary>
        private List<Item> m_opponents = new List<Item>();
        /// <summary>
        /// Lion attackers, which do not count toward the cap.
        /// </summary>
        private List<Item> m_lionOpponents = new List<Item>();
        private List<Item> m_defenders = new List<Item>();

        /// <summary>
        /// Roles this item can still give to attackers that lock onto it. It starts with all three.
        /// </summary>
        private List<Role> m_freeRoles = new List<Role>();
        private Role m_role;

        private Character m_character;
        private Cutter m_cutter;
        private Item m_target;
        private Item m_defCutter;

        /// <summary>
        /// The first lion that targeted this item. When that lion is removed the field is cleared,
        /// and it is not refilled from m_lionOpponents.
        /// </summary>
        private Item m_activeLion;

        /// <summary>
        /// Set by OnCharacterDead or OnCutterBroken. Tick then removes the item from the
        /// distributor.
        /// </summary>
        private bool m_dead;

        private static ItemComparer m_itemComparer = new ItemComparer();

        [System.Diagnostics.Conditional("DEBUG_DISTRIBUTOR")]
        private void Log(string msg)
        {
        }

        public Item(Character character)
        {
            m_character = character;
            m_cutter = null;
            m_activeLion = null;
            m_role = Role.Unknown;
            InitRoles();
        }

        public Item(Cutter cutter)
        {
            m_character = null;
            m_activeLion = null;
            m_cutter = cutter;
            m_role = Role.Unknown;
            InitRoles();
        }

        private void InitRoles()
        {
            m_freeRoles.Clear();
            m_freeRoles.Add(Role.Active);
            m_freeRoles.Add(Role.HalfActive);
            m_freeRoles.Add(Role.Passive);
            m_freeRoles.Sort();
        }

        public bool IsFighter()
        {
            // Valid only for character items, because it reads the IController component of
            // m_character.
            IController c = (IController)m_character.GetComponent(typeof(IController));
            return c.IsFighter();
        }

        public bool IsDestructor()
        {
            IController c = (IController)m_character.GetComponent(typeof(IController));
            return c.IsDestructor();
        }

        public bool IsDefender()
        {
            IController c = (IController)m_character.GetComponent(typeof(IController));
            return c.IsDefender();
        }

        public Character GetCharacter()
        {
            return m_character;
        }

        public Cutter GetCutter()
        {
            return m_cutter;
        }

        public string GetName()
        {
            if (m_character)
                return m_character.GetName();
            else
                return m_cutter.GetName();
        }

        public Character GetTarget()
        {
            if (m_target == null)
                return null;
            return m_target.GetCharacter();
        }

        public Item GetTargetItem()
        {
            return m_target;
        }

        public Item GetActiveLion()
        {
            return m_activeLion;
        }

        /// <summary>
        /// Clearing the previous link first keeps this item in at most one cutter's defender list.
        /// </summary>
        public void SetDefendCutter(Item target)
        {
            ResetDefendCutter();

            m_defCutter = target;
            target.AddDefender(this);
         
            IController c = (IController)m_character.GetComponent(typeof(IController));
            c.SetDefendedCutter( target.GetCutter() );
        }

        /// <summary>
        /// Resetting first removes this item from its old target's opponent list before it joins
        /// the new one. A character target takes precedence over a cutter target. The AI controller
        /// of a multiplayer-player character is not driven from here.
        /// </summary>
        public void SetTarget(Item target)
        {
            ResetTarget();

            m_target = target;
            target.AddOpponent(this);

            if (!m_character.IsMPPlayer())
            {
                IController c = (IController)m_character.GetComponent(typeof(IController));
                if (target.GetCharacter() != null)
                {
                    c.SetTarget(target.GetCharacter());
                }
                else
                if (target.GetCutter() != null)
                {
                    c.SetTarget(target.GetCutter());
                }
            }
         }

        public void ResetTarget()
        {
            if (m_target == null)
                return;

            m_target.RemoveOpponent(this);
            m_target = null;
        }

        public void ResetDefendCutter()
        {
            if (m_defCutter == null)
                return;

            m_defCutter.RemoveDefender(this);
            m_defCutter = null;
        }

        /// <summary>
        /// Only characters are expected as attackers, because GetCharacter is dereferenced. Before
        /// a non-lion is added, an existing opponent may be redirected to keep the list within the
        /// cap.
        /// </summary>
        private void AddOpponent(Item opponent)
        {
            if (opponent.GetCharacter().IsLion())
            {
                if (m_activeLion == null)
                {
                    m_activeLion = opponent;
                }

                m_lionOpponents.Add(opponent);
            }
            else
            {
                FreeSpaceForOpponent();
                m_opponents.Add(opponent);
            }
        }

        public void RemoveOpponent(Item opponent)
        {
            if (opponent.GetCharacter().IsLion())
            {
                m_lionOpponents.Remove( opponent );
                if (m_activeLion == opponent)
                    m_activeLion = null;
            }
            else
            {
                m_opponents.Remove(opponent);
            }
        }

        private void AddDefender(Item defender)
        {
            m_defenders.Add(defender);
        }

        private void RemoveDefender(Item defender)
        {
            m_defenders.Remove(defender);
        }

         /// <summary>
         /// Runs only when the list is already at the cap. Each opponent gets a score: dead 6,
         /// non-fighter 5, Unknown role 4, Passive 3, HalfActive 2, Active 1, multiplayer player 0.
         /// The highest score wins, and ties go to the earlier entry because the comparison is
         /// strict. For example, with [Active fighter, Passive fighter], the Passive one (3 &gt; 1)
         /// is moved away.
         /// </summary>
         private void FreeSpaceForOpponent()
         {
             if (m_opponents.Count < SingletonManual<Distributor>.Instance.GetMaxOpponents())
             {
                 return;
             }

             Item freeSpaceForItem = null;
             int max = -1;

             foreach (Item opp in m_opponents)
             {
                 int evictionScore;

                 if (opp.GetCharacter().IsMPPlayer())
                     evictionScore = 0;
                 else if (opp.GetCharacter().GetHealth().IsDead())
                     evictionScore = 6;
                 else if (!opp.IsFighter())
                     evictionScore = 5;
                 else if (opp.GetRole() == Role.Unknown)
                     evictionScore = 4;
                 else if (opp.GetRole() == Role.Passive)
                     evictionScore = 3;
                 else if (opp.GetRole() == Role.HalfActive)
                     evictionScore = 2;
                 else
                     evictionScore = 1;

                 if ( evictionScore > max )
                 { 
                     freeSpaceForItem = opp;
                     max = evictionScore;
                 }
             }

             // The chosen opponent is redirected only after the loop has finished, because
             // SetTarget or ResetTarget calls RemoveOpponent on this list and would change it
             // while it is being enumerated. Destructors go to a cutter, defenders lose their
             // target, and all others go to the living gladiator with the fewest opponents.
             if (freeSpaceForItem.IsDestructor())
             {
                 SingletonManual<Distributor>.Instance.FindTargetCutter(freeSpaceForItem.GetCharacter());
             } else
             if (freeSpaceForItem.IsDefender())
             {
                 SingletonManual<Distributor>.Instance.ResetTarget(freeSpaceForItem.GetCharacter());
             }
             else
             {
                Item victimForSpace = null;
                int min = 9999;

                foreach (Item otherItem in SingletonManual<Distributor>.Instance.GetGladiators())
                {
                    if (otherItem == freeSpaceForItem)
                        continue;

                    if (otherItem.GetCharacter().GetHealth().IsDead())
                        continue;

                    if (otherItem.GetOpponents().Count < min)
                    {
                        min = otherItem.GetOpponents().Count;
                        victimForSpace = otherItem;
                    }
                }

                SingletonManual<Distributor>.Instance.SetTarget(freeSpaceForItem, victimForSpace);
             }
         }

         /// <summary>
         /// An ordinary AI attacker locking onto a character takes the next free role from that
         /// opponent's pool. Lions, multiplayer players and attackers locking onto a cutter always
         /// get Active without touching any pool.
         /// </summary>
         public void Lock(Item opponent)
        {
            if (opponent.GetCharacter() != null && !GetCharacter().IsLion() && !GetCharacter().IsMPPlayer())
                m_role = opponent.PopRole();
            else
                m_role = Role.Active;
        }

        /// <summary>
        /// Returns the role under the same conditions Lock used to take it, so each Lock/UnLock
        /// pair leaves the opponent's pool as it was.
        /// </summary>
        public void UnLock(Item opponent)
        {
            if (opponent.GetCharacter() != null && !GetCharacter().IsLion() && !GetCharacter().IsMPPlayer())
                opponent.PushRole(m_role);
            m_role = Role.Unknown;
        }

        /// <summary>
        /// Refills the pool, then re-locks the opponents in order of distance from the player, so
        /// the nearest locked opponent gets Active. Opponents with an Unknown role have not locked
        /// and are skipped. With no opponents, the pool is left untouched.
        /// </summary>
        public void ReRole()
        {
            if (m_opponents.Count == 0)
            {
                return;
            }

            InitRoles();

            m_opponents.Sort(m_itemComparer);

            foreach (Item opp in m_opponents)
            {
                if (opp.GetRole() == Role.Unknown)
                    continue;

                opp.Lock(this);
            }
        }

        /// <summary>
        /// An empty pool raises an assertion, and if execution continues the result is Passive.
        /// Sorting is needed because PushRole appends to the end, so the lowest remaining role
        /// comes out first.
        /// </summary>
        private Role PopRole()
        {
            if (m_freeRoles.Count == 0)
            {
                Assert.Throw("Not enough roles " + m_character, null);
                return Role.Passive;
            }

            m_freeRoles.Sort();

            Role result = m_freeRoles[0];
            m_freeRoles.RemoveAt(0);
            
            return result;
        }

        /// <summary>
        /// The Contains check keeps the pool free of duplicates, so it never holds more than the
        /// three roles.
        /// </summary>
        private void PushRole(Role role)
        {
            if (!m_freeRoles.Contains(role))
                m_freeRoles.Add(role);
        }

        public void SetRole(Role role)
        {
            m_role = role;
        }

        public Role GetRole()
        {
            return m_role;
        }

        public List<Role> GetFreeRoles()
        {
            return m_freeRoles;
        }

        public List<Item> GetOpponents()
        {
            return m_opponents;
        }

        public List<Item> GetLionOpponents()
        {
            return m_lionOpponents;
        }

        public List<Item> GetDefenders()
        {
            return m_defenders;
        }

        public void SetDead()
        {
            m_dead = true;
        }

        public bool IsDead()
        {
          return m_dead;
        }

        /// <summary>
        /// Searches only non-lion opponents and returns the first with the given role, or null.
        /// </summary>
        public Item GetOpponent(Role role)
        {
            foreach (Item opp in m_opponents)
                if (opp.GetRole() == role)
                    return opp;
            return null;
        }
    }

    private List<Item> m_gladiators = new List<Item>();
    private List<Item> m_cutters = new List<Item>();

    /// <summary>
    /// A reused snapshot buffer. ResetTarget removes entries from the list being walked, so callers
    /// copy the list here before iterating.
    /// </summary>
    private List<Item> m_opponentsTmp = new List<Item>();

    /// <summary>
    /// Links a cutter button to a character. Entries may hold a null character after
    /// RemoveCharacterAssoc.
    /// </summary>
    private Dictionary<CutterButton, Character> m_buttonCharacterAssoc = new Dictionary<CutterButton, Character>();


    /// <summary>
    /// The interval in seconds between survival reassignments.
    /// </summary>
    [SerializeField]
    private float m_survivalRerollTime = 15.0f;
    /// <summary>
    /// The absolute Time.time at which the next survival reassignment is due.
    /// </summary>
    private float m_currSurvivalRerollTime;

    /// <summary>
    /// Used until OnGameBegin replaces it with the game option.
    /// </summary>
    private int m_maxOpponents = 3;

    [System.Diagnostics.Conditional("DEBUG_DISTRIBUTOR")]
    private void Log(string msg)
    {
    }

    /// <summary>
    /// Existing characters and cutters are registered explicitly because the registration events
    /// only report ones added later. The first survival reassignment is scheduled one interval
    /// after Init.
    /// </summary>
    public void Init()
    {
        CharacterManager characterManager = SingletonManual<CharacterManager>.Instance;

        characterManager.EventCharacterRegistered += OnCharacterRegistered;
        characterManager.EventCharacterDeregistered += OnCharacterDeregistered;

        foreach (Character c in characterManager.GetCharacters())
            Register(c);

        CutterManager cutterManager = SingletonManual<CutterManager>.Instance;

        cutterManager.GetListeners().AddListener(this);

        foreach (Cutter c in cutterManager.GetCutters())
            Register(c);

        SingletonManual<LockManager>.Instance.LockListeners().AddListener(this);

        SingletonGameObject<GameManager>.Instance.EventGameBegin += OnGameBegin;

        m_currSurvivalRerollTime = Time.time + m_survivalRerollTime;
    }

    public void DeInit()
    {
        SingletonGameObject<GameManager>.Instance.EventGameBegin -= OnGameBegin;
        
        SingletonManual<LockManager>.Instance.LockListeners().RemoveListener(this);
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;
        SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered -= OnCharacterDeregistered;
        SingletonManual<CutterManager>.Instance.GetListeners().RemoveListener(this);

        m_gladiators.Clear();
        m_cutters.Clear();
        m_buttonCharacterAssoc.Clear();
    }

    void OnGameBegin(GameOptions obj)
    {
        m_maxOpponents = obj.GetMaxOpponents();
    }

    public int GetMaxOpponents()
    {
        return m_maxOpponents;
    }

    /// <summary>
    /// Returns null when the button has no entry.
    /// </summary>
    public Character GetCharacterAssoc(CutterButton button)
    {
        Character chr = null;
        m_buttonCharacterAssoc.TryGetValue(button, out chr);
        return chr;
    }

    public void SetCharacterAssoc(CutterButton button, Character character)
    {
        m_buttonCharacterAssoc[button] = character;
    }

    /// <summary>
    /// Only the first button mapped to the character is changed. The key stays in the dictionary
    /// with a null value, and the break ends the loop right after that write.
    /// </summary>
    public void RemoveCharacterAssoc(Character character)
    {
        foreach (CutterButton button in m_buttonCharacterAssoc.Keys)
        {
            if (m_buttonCharacterAssoc[button] == character)
            {
                SetCharacterAssoc(button, null);
                break;
            }
        }
    }

    public void ReRoll()
    {
        foreach (Item item in m_gladiators)
        {
            item.ReRole();
        }
    }

    /// <summary>
    /// If there is more than one cutter and none is broken, each cutter with no attackers takes the
    /// player's Passive opponent, or else a HalfActive one. Once retargeted, that opponent leaves
    /// the player's list, so the next cutter finds a different one. Otherwise, only cutters[0] is
    /// considered, and it gets such an opponent only if it is unbroken, in StatueUp state, and has
    /// fewer than two attackers.
    /// </summary>
    public void SurvivalReroll()
    {
        List<Cutter> cutters = SingletonManual<CutterManager>.Instance.GetCutters();

        bool noCuttersTargeted = cutters.Count > 1 && cutters.TrueForAll(item => !item.IsBroken());

        if (noCuttersTargeted)
        {
            foreach (Cutter cutter in cutters)
            {
                if (cutter.IsBroken() || SingletonManual<Distributor>.Instance.GetOpponentsCount(cutter) > 0)
                    continue;

                Item player = GetItemFromCharacter(SingletonManual<CharacterManager>.Instance.GetPlayer());
                Item passiveOpponent = GetOpponentWithRole(player, Role.Passive);

                if (passiveOpponent != null)
                {
                    SetTarget(passiveOpponent.GetCharacter(), cutter);
                }
                else
                {
                    Item halfActiveOpponent = GetOpponentWithRole(player, Role.HalfActive);
                    if (halfActiveOpponent != null)
                    {
                        SetTarget(halfActiveOpponent.GetCharacter(), cutter);
                    }
                }
            }
        }
        else
        {
            Cutter broken = cutters[0];
            if ( !broken.IsBroken() && 
                broken.GetState() == Cutter.StatueStates.StatueUp &&
                SingletonManual<Distributor>.Instance.GetOpponentsCount(broken) < 2)
            {
                Item player = GetItemFromCharacter(SingletonManual<CharacterManager>.Instance.GetPlayer());
                Item passiveOpponent = GetOpponentWithRole(player, Role.Passive);

                if (passiveOpponent != null)
                {
                    SetTarget(passiveOpponent.GetCharacter(), broken);
                }
                else
                {
                    Item halfActiveOpponent = GetOpponentWithRole(player, Role.HalfActive);
                    if (halfActiveOpponent != null)
                    {
                        SetTarget(halfActiveOpponent.GetCharacter(), broken);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises an assertion and returns null when the character is not registered.
    /// </summary>
    private Item GetItemFromCharacter(Character character)
    {
        foreach (Item item in m_gladiators)
        {
            if (item.GetCharacter() == character)
                return item;
        }

        Assert.Throw("Gladiator with character not found", null);
        return null;
    }
    

    private Item GetOpponentWithRole(Item item, Role role)
    {
        List<Item> opponents = item.GetOpponents();
        foreach (Item opp in opponents)
        {
            if (opp.GetRole() == role)
                return opp;
        }
        return null;
    }

    /// <summary>
    /// Compiled only in the Unity editor. It asserts when any gladiator has more non-lion opponents
    /// than the cap.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void CheckOpponentsCount()
    {
        foreach (Item item in m_gladiators)
        {
            List<Item> opponents = item.GetOpponents();

            if (opponents.Count > GetMaxOpponents())
            {
                Assert.Throw("'" + item.GetCharacter().GetName() + "' has too many opponents!", null);
            }
        }
    }

    /// <summary>
    /// Re-roling after removal gives the roles released by the removed item back to the remaining
    /// opponents.
    /// </summary>
    public void DeregisterForce(Character character)
    {
        Deregister(character);
        ReRoll();
    }

    /// <summary>
    /// The index advances only when nothing was removed, because a removal shifts the next item
    /// into slot i. In multiplayer real-time mode, dead gladiators stay registered.
    /// </summary>
    public void Tick()
    {
        if (SingletonGameObject<GameManager>.Instance.IsSurvival() &&
            Time.time >= m_currSurvivalRerollTime)
        {
            SurvivalReroll();
            m_currSurvivalRerollTime = Time.time + m_survivalRerollTime;
        }

        for (int i = 0; i < m_gladiators.Count; )
        {
            if (m_gladiators[i].IsDead() && !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() )
            {
                DeregisterForce(m_gladiators[i].GetCharacter());
                continue;
            }
            i++;                
        }

        for (int i = 0; i < m_cutters.Count; )
        {
            if (m_cutters[i].IsDead())
            {
                Deregister(m_cutters[i].GetCutter());
                continue;
            }
            i++;
        }

    }

    public void OnCharacterRegistered(Character character)
    {
        Register(character);
    }

    /// <summary>
    /// Uses the Try lookup because Tick may already have removed the character, and an unknown
    /// character is then ignored.
    /// </summary>
    public void OnCharacterDeregistered(Character character)
    {
        Item find = FindByCharacterTry(character);
        if (find != null)
            Deregister(character);
    }

    public void OnCutterRegistered(Cutter cutter)
    {
        Register(cutter);
    }

    public void OnCutterDeregistered(Cutter cutter)
    {
        Item find = FindByCutterTry(cutter);
        if (find != null)
            Deregister(cutter);
    }
    
    /// <summary>
    /// Subscribing to the death event lets OnCharacterDead redirect this character's attackers.
    /// </summary>
    private void Register(Character character)
    {
        Item item = new Item(character);
        m_gladiators.Add(item);
        character.EventCharacterDead += OnCharacterDead;
    }

    private void Register(Cutter cutter)
    {
        Item item = new Item(cutter);
        m_cutters.Add(item);
        cutter.GetListeners().AddListener(this);
    }

    /// <summary>
    /// Clears the button link, this character's own target and its defend link, so it is left in no
    /// other item's lists as an attacker or defender. Attackers that still target it are not reset
    /// here.
    /// </summary>
    private void Deregister(Character character)
    {
        RemoveCharacterAssoc(character);
        Item find = FindByCharacter(character);
        find.ResetTarget();
        find.ResetDefendCutter();
        m_gladiators.Remove(find);
        character.EventCharacterDead -= OnCharacterDead;
    }

    private void Deregister(Cutter cutter)
    {
        Item find = FindByCutter(cutter);

        find.ResetTarget();
        find.ResetDefendCutter();
        m_cutters.Remove(find);
        cutter.GetListeners().RemoveListener(this);
    }

    /// <summary>
    /// Both characters need to be registered, or FindByCharacter asserts.
    /// </summary>
    public void SetTarget(Character character, Character target)
    {
        Item chrItem = FindByCharacter(character);
        Item targetItem = FindByCharacter(target);
        SetTarget(chrItem, targetItem);
        
    }

    public void SetTarget(Character character, Cutter target)
    {
        Item chrItem = FindByCharacter(character);
        Item targetItem = FindByCutter(target);
        SetTarget(chrItem, targetItem);
    }

    /// <summary>
    /// Also clears the AI controller's target, except for multiplayer players, which have no
    /// controller driven from here.
    /// </summary>
    public void ResetTarget(Character character)
    {
        Item chrItem = FindByCharacter(character);
        chrItem.ResetTarget();

        if (!character.IsMPPlayer())
        {
            IController c = (IController)character.GetComponent(typeof(IController));
            c.ResetTarget();
        }
    }

    public void SetDefendCutter(Character character, Cutter target)
    {
        Item chrItem = FindByCharacter(character);
        Item targetItem = FindByCutter(target);
        SetDefendCutter(chrItem, targetItem);

    }

    private void SetDefendCutter(Item character, Item target)
    {
        character.SetDefendCutter(target);
    }

    public Character GetTarget(Character character)
    {
        Item chrItem = FindByCharacter(character);
        return chrItem.GetTarget();
    }

    private void SetTarget(Item character, Item target)
    {        
        character.SetTarget(target);
    }

    public bool HasOpponents(Character character)
    {
        Item item = FindByCharacter(character);
        return item.GetOpponents().Count > 0 || item.GetLionOpponents().Count > 0;
    }

    public int GetOpponentsCount(Character character)
    {
        Item item = FindByCharacter(character);
        return item.GetOpponents().Count;
    }

    public int GetOpponentsCount(Cutter cutter)
    {
        Item item = FindByCutter(cutter);
        return item.GetOpponents().Count;
    }

    public bool IsOpponentExist(Character character, Character opponent)
    {
        Item item = FindByCharacter(character);

        foreach (Item opp in item.GetOpponents())
            if (opp.GetCharacter() == opponent)
                return true;

        foreach (Item opp in item.GetLionOpponents())
            if (opp.GetCharacter() == opponent)
                return true;

        return false;
    }

    public Character GetActiveOpponent( Character character )
    {
        Item item = FindByCharacter(character);
        Item active = item.GetOpponent(Role.Active);

        if (active == null)
        {
            active = item.GetActiveLion();
            if (active == null)
                return null;
        }

        return active.GetCharacter();
    }

    public Character GetActiveLion(Character character)
    {
        Item item = FindByCharacter(character);
        Item active = item.GetActiveLion();

        if (active == null)
        {
            return null;
        }

        return active.GetCharacter();
    }

    public List<Item> GetGladiators()
    {
        return m_gladiators;
    }

    /// <summary>
    /// Swaps roles among attackers of the same target. For example, if the character is Passive and
    /// is set to Active, the peer that held Active becomes Passive. The character needs a current
    /// target, and the free-role pools are left unchanged.
    /// </summary>
    public void SetRole(Character character, Role newrole)
    {
        Item item = FindByCharacter(character);
        Role oldrole = item.GetRole();
        Item target = item.GetTargetItem();

        foreach (Item opp in target.GetOpponents())
            if (opp.GetRole() == newrole)
            {
               opp.SetRole(oldrole);
                break;
            }

        item.SetRole(newrole);
    }

    public Role GetRole(Character character)
    {
        Item item = FindByCharacter(character);
        return item.GetRole();
    }
    
    /// <summary>
    /// Each living, non-lion, non-multiplayer attacker is redirected, except in Glory mode. It goes
    /// to the dead character's own target when that target is a live character other than itself.
    /// Otherwise it goes to the player, or, if the player is dead, to the first other live
    /// gladiator. For example, if A targets B and C attacks A, C switches to B when A dies.
    /// </summary>
    public void OnCharacterDead(Character current, CharacterDeadInfo deadInfo)
    {
        Item item = FindByCharacter(current);
        
        m_opponentsTmp.Clear();

        m_opponentsTmp.AddRange(item.GetOpponents());

        foreach (Item opp in m_opponentsTmp)
        {
            opp.ResetTarget();

            if (opp.GetCharacter().IsMPPlayer())
                continue;

            if (opp.GetCharacter().IsLion())
                continue;

            if (opp.GetCharacter().GetHealth().IsDead())
                continue;

            if (SingletonGameObject<GameManager>.Instance.IsGlory())
                continue;

            Item target = item.GetTargetItem();
            if (target == null || target == opp || target.GetCutter() != null || target.IsDead())
            {
                if (SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().IsDead())
                {
                    foreach (Item newTarget in m_gladiators)
                    {
                        if (newTarget == opp)
                            continue;
                        if (newTarget == item)
                            continue;
                        if (newTarget.IsDead())
                            continue;

                        SetTarget(opp.GetCharacter(), newTarget.GetCharacter());
                        break;
                    }
                }
                else
                    SetTarget(opp.GetCharacter(), SingletonManual<CharacterManager>.Instance.GetPlayer());
            }
            else
            {
                SetTarget(opp, target);
            }
        }

        m_opponentsTmp.Clear();

        // Lions only lose their target and are not given a new one.
        m_opponentsTmp.AddRange(item.GetLionOpponents());
        foreach (Item lion in m_opponentsTmp)
        {
            lion.ResetTarget();
        }
        m_opponentsTmp.Clear();

        // Marked dead rather than removed, so Tick deregisters it outside this event.
        item.SetDead();
    }

    /// <summary>
    /// Picks the nearest live cutter that is not Friend type and has no defenders. If every
    /// eligible cutter already has defenders, it falls back to the last one seen. For example, with
    /// X and Y both defended, Y is chosen. With no eligible cutter, the character is left without a
    /// defend link.
    /// </summary>
    public void FindDefendCutter(Character character)
    {
        Item item = FindByCharacter(character);
        item.ResetDefendCutter();

        Cutter freeNeutralCutter = null;

        Cutter target = null;
        float min = float.MaxValue;
        bool targetWithDefend = false;

        foreach (Item testCutter in m_cutters)
        {
            if (testCutter.IsDead() || testCutter.GetCutter().GetFriendlyType() == Cutter.FriendlyType.Friend)
                continue;

            bool hasDefenders = testCutter.GetDefenders().Count > 0;
            Vector3 vecDist = character.GetPosition() - testCutter.GetCutter().GetPosition();

            if ((vecDist.sqrMagnitude < min && !hasDefenders) || (!hasDefenders && targetWithDefend))
            {
                target = testCutter.GetCutter();
                min = vecDist.sqrMagnitude;
                targetWithDefend = hasDefenders;
            }
            else if (target == null)
            {
                freeNeutralCutter = testCutter.GetCutter();
            }
        }

        if (target == null && freeNeutralCutter != null)
        {
            target = freeNeutralCutter;
        }

        if (target != null)
        {
            SetDefendCutter(item.GetCharacter(), target);
        }
    }

    /// <summary>
    /// Takes the first live, non-Enemy cutter in registration order. If there is none, only the
    /// item's target is cleared, and the controller keeps its previous target.
    /// </summary>
    public void FindTargetCutter(Character character)
    {
        Item item = FindByCharacter(character);
        item.ResetTarget();

        foreach (Item testCutter in m_cutters)
        {
            if (testCutter.IsDead())
                continue;
            if (testCutter.GetCutter().GetFriendlyType() == Cutter.FriendlyType.Enemy )
                continue;

            SetTarget(item.GetCharacter(), testCutter.GetCutter());
            break;
        }
    }

    /// <summary>
    /// Each attacker is moved to the first other live, non-Enemy cutter. Multiplayer-player
    /// attackers only lose their target. The broken cutter is then marked for removal by Tick.
    /// </summary>
    public void OnCutterBroken(Cutter broken)
    {
        Item item = FindByCutter(broken);

        m_opponentsTmp.Clear();

        m_opponentsTmp.AddRange(item.GetOpponents());

        foreach (Item opp in m_opponentsTmp)
        {
            opp.ResetTarget();

            if (opp.GetCharacter().IsMPPlayer())
                continue;

            foreach (Item testCutter in m_cutters)
            {
                if (testCutter == item)
                    continue;
                if (testCutter.IsDead())
                    continue;
                if ( testCutter.GetCutter().GetFriendlyType() == Cutter.FriendlyType.Enemy )
                    continue;

                SetTarget(opp.GetCharacter(), testCutter.GetCutter());
                break;
            }
        }

        m_opponentsTmp.Clear();

        item.SetDead();
    }
    
    /// <summary>
    /// The Try lookups return null, while FindByCharacter and FindByCutter assert when the item is
    /// missing.
    /// </summary>
    private Item FindByCharacterTry(Character character)
    {
        foreach (Item item in m_gladiators)
        {
            if (item.GetCharacter() == character)
                return item;
        }
        return null;
    }

    private Item FindByCharacter(Character character)
    {
        foreach (Item item in m_gladiators)
            if (item.GetCharacter() == character)
                return item;
        Assert.Throw("Character '"+character.GetName()+"' not found in distributor's list!", null);
        return null;
    }

    private Item FindByCutterTry(Cutter cutter)
    {
        foreach (Item item in m_cutters)
            if (item.GetCutter() == cutter)
                return item;
        return null;
    }


    private Item FindByCutter(Cutter cutter)
    {
        foreach (Item item in m_cutters)
            if (item.GetCutter() == cutter)
                return item;
        Assert.Throw("Cutter '" + cutter.GetName() + "' not found in distributor's list!", null);
        return null;
    }

    /// <summary>
    /// Assigns the role first. In multiplayer real-time mode, a living, standing opponent character
    /// that has no opponent is then locked back onto the character.
    /// </summary>
    public void OnLock(Character character, Target opponent)
    {
        Item chr = FindByCharacter(character);
        Item found = null;

        if ( opponent.GetCharacter() )
            found = FindByCharacter(opponent.GetCharacter());
        else
            found = FindByCutter(opponent.GetCutter());

        chr.Lock(found);

        if ( !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() )
            return;

        //Automatically call counterLock on the other side.
        Character recipient = opponent.GetCharacter();
        if ( recipient == null || recipient.GetHealth().IsDead() )
            return;
        if ( recipient.GetOpponent() != null )
            return;
        if ( !recipient.StateIsStanding() )
            return;

        SingletonManual< LockManager >.Instance.Lock( recipient, new Target( character ), false );
    }

    /// <summary>
    /// The opponent may already be deregistered, hence the Try lookups. In multiplayer real-time
    /// mode, the released character re-locks onto a random living attacker of its own. Random.Range
    /// with ints excludes the upper bound, so the index stays within the list.
    /// </summary>
    public void OnUnlock(Character character, Target opponent)
    {
        Item chr = FindByCharacter(character);
        Item found = null;

        if (opponent.GetCharacter())
            found = FindByCharacterTry(opponent.GetCharacter());
        else
            found = FindByCutterTry(opponent.GetCutter());
        
        if (found != null)
            chr.UnLock(found);

        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            return;

        if (found == null)
            return;

        //Automatically call counterLock on the other side.
        Character recipient = found.GetCharacter();
        if (recipient == null || recipient.GetHealth().IsDead())
            return;

        List<Item> opponents = found.GetOpponents().FindAll(i => i.GetCharacter().GetHealth().IsAlive());
        if (opponents.Count == 0)
            return;

        Item target = opponents[Random.Range(0, opponents.Count)];

        SingletonManual< LockManager >.Instance.Lock( recipient, new Target( target.GetCharacter() ), false );
    }
}
