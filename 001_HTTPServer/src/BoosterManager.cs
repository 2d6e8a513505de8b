/*
 * Per-character state lives in two dictionaries keyed by CharacterHuman: the slot controller, and
 * the source of booster ids and counts. Init clears both and subscribes to every
 * DisableBoosterTrigger in the scene, passing enter and exit to the matching character's
 * controller; DeInit unsubscribes and tears the controllers down. A character's count controller
 * must be registered before LoadCurrentBoosters, which creates the slot controller on demand,
 * instantiates boosters from shop templates and raises one event per slot that gained, kept or
 * lost a booster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds each fighter's booster slots (BoosterController) and booster counts
/// (IBoosterCountController), loads the equipped boosters into the slots, ticks them, and tells
/// the HUD when a slot is filled, changed or emptied.
/// </summary>
[Serializable]
public class BoosterManager : SingletonManual<BoosterManager>
{
    /// <summary>
    /// Arguments are the character, the booster and its slot index.
    /// </summary>
    public event Action<CharacterHuman, Booster, int> EventBoosterAdded;
    public event Action<CharacterHuman, Booster, int> EventBoosterChanged;
    public event Action<CharacterHuman, int> EventBoosterRemoved;

    /// <summary>
    /// Every new slot controller is sized with this, and LoadCurrentBoosters reads at most this
    /// many ids.
    /// </summary>
    [SerializeField]
    private int m_maxBoostersCount = 3;

    private Dictionary<CharacterHuman, BoosterController> m_controllers = new Dictionary<CharacterHuman, BoosterController>();
    private Dictionary<CharacterHuman, IBoosterCountController> m_countControllers = new Dictionary<CharacterHuman, IBoosterCountController>();
    private List<DisableBoosterTrigger> m_disableTriggers = new List<DisableBoosterTrigger>();

    public int MaxBoostersCount
    {
        get { return m_maxBoostersCount; }
    }

    public void Init()
    {
        m_controllers.Clear();
        m_countControllers.Clear();

        // Only triggers present when Init runs are found and hooked.
        foreach (DisableBoosterTrigger trigger in Object.FindObjectsOfType(typeof(DisableBoosterTrigger)))
        {
            trigger.Init();
            trigger.EventTrigger += OnDisableTrigger;
            m_disableTriggers.Add(trigger);
        }
    }

    public void DeInit()
    {
        foreach (DisableBoosterTrigger trigger in m_disableTriggers)
        {
            if (trigger != null)
            {
                trigger.EventTrigger -= OnDisableTrigger;
            }
        }
        m_disableTriggers.Clear();

        foreach (BoosterController controller in m_controllers.Values)
        {
            controller.DeInit();
        }
        m_controllers.Clear();
        m_countControllers.Clear();
    }

    public void Tick()
    {
        foreach (BoosterController controller in m_controllers.Values)
        {
            controller.Tick();
        }
    }

    public BoosterController GetBoosterController(CharacterHuman human)
    {
        BoosterController controller;
        if (human != null && m_controllers.TryGetValue(human, out controller))
        {
            return controller;
        }
        return null;
    }

    public void AddBoosterController(CharacterHuman human)
    {
        // An existing controller is kept, so its boosters and their cooldowns survive repeated
        // loads.
        if (m_controllers.ContainsKey(human))
        {
            return;
        }
        BoosterController controller = new BoosterController();
        controller.Init(m_maxBoostersCount);
        m_controllers.Add(human, controller);
    }

    public void RemoveBoosterController(CharacterHuman human)
    {
        BoosterController controller;
        if (m_controllers.TryGetValue(human, out controller))
        {
            controller.DeInit();
            m_controllers.Remove(human);
        }
    }

    public void AddBoosterCountController(CharacterHuman human, IBoosterCountController countController)
    {
        // Replaces any count controller already registered for that character.
        m_countControllers[human] = countController;
    }

    public void RemoveBoosterCountController(CharacterHuman human)
    {
        m_countControllers.Remove(human);
    }

    public IBoosterCountController GetBoosterCountController(CharacterHuman human)
    {
        IBoosterCountController countController;
        if (human != null && m_countControllers.TryGetValue(human, out countController))
        {
            return countController;
        }
        return null;
    }

    /// <summary>
    /// Fills the human's slots with the boosters its count controller names and still has; a
    /// booster already in a slot keeps its state (and cooldown). Needs the count controller.
    /// </summary>
    public void LoadCurrentBoosters(CharacterHuman human)
    {
        IBoosterCountController countController = GetBoosterCountController(human);
        if (countController == null)
        {
            Assert.Throw("No booster count controller for " + human.name);
            return;
        }

        AddBoosterController(human);
        BoosterController controller = GetBoosterController(human);

        // The copy preserves the previous slots for the event comparison after SetBoosters.
        Booster[] old = (Booster[])controller.GetBoosters().Clone();
        Booster[] boosters = new Booster[m_maxBoostersCount];
        int[] ids = countController.GetBootersIDs();

        for (int i = 0; i < m_maxBoostersCount && i < ids.Length; ++i)
        {
            int id = ids[i];
            // Id 0 or a used-up booster leaves the slot null, which raises Removed below if the
            // slot was filled before.
            if (id == 0 || countController.GetCount(id) <= 0)
            {
                continue;
            }

            Booster booster = controller.GetBoosterByID(id);
            // The controller's booster with this id is reused unless an earlier slot already took
            // it. For ids {5, 5, 0}, slot 0 reuses or creates, slot 1 gets a fresh instance and
            // slot 2 stays empty.
            if (booster == null || Array.IndexOf(boosters, booster) >= 0)
            {
                booster = CreateBooster(id);
                if (booster == null)
                {
                    continue;
                }
                // A new booster starts allowed, idle and without cooldown.
                booster.Init(human, controller, countController, id, i);
            }
            else
            {
                // A reused booster keeps its running or cooldown state and only moves to its new
                // slot.
                booster.SetIndex(i);
            }
            boosters[i] = booster;
        }

        controller.SetBoosters(boosters);

        for (int i = 0; i < m_maxBoostersCount; ++i)
        {
            if (boosters[i] != null)
            {
                // For old slots {A, null, B} and new slots {B, C, null}: slot 0 holds B, which was
                // present before, so Changed; slot 1 holds new C, so Added; slot 2 is empty where
                // B was, so Removed.
                if (Array.IndexOf(old, boosters[i]) >= 0)
                {
                    EventBoosterChanged.SafeInvoke(human, boosters[i], i);
                }
                else
                {
                    EventBoosterAdded.SafeInvoke(human, boosters[i], i);
                }
            }
            else if (old[i] != null)
            {
                EventBoosterRemoved.SafeInvoke(human, i);
            }
        }
    }

    /// <summary>
    /// At the game's end every running booster stops and takes its effect back.
    /// </summary>
    public void EndGame()
    {
        // Each booster's DeInit takes back a running effect and clears its cooldown; the boosters
        // stay in their slots.
        foreach (BoosterController controller in m_controllers.Values)
        {
            foreach (Booster booster in controller.GetBoosters())
            {
                if (booster != null)
                {
                    booster.DeInit();
                }
            }
        }
    }

    private Booster CreateBooster(int id)
    {
        // An id that is not a booster item, or an item without a template, gives null and its slot
        // is skipped.
        ShopItemBooster item = Singleton<ShopManager>.Instance.GetItemById<ShopItemBooster>(id);
        if (item == null)
        {
            return null;
        }
        Booster template = item.GetBooster();
        if (template == null)
        {
            return null;
        }
        // Each slot gets its own copy of the ScriptableObject, so its timers and flags never touch
        // the asset or another character's booster.
        return Object.Instantiate(template);
    }

    private void OnDisableTrigger(Collider other, bool inside)
    {
        // A collider without CharacterHuman yields null, for which GetBoosterController returns
        // null, so such colliders are ignored.
        CharacterHuman human = other.GetComponent<CharacterHuman>();
        BoosterController controller = GetBoosterController(human);
        if (controller != null)
        {
            controller.OnCharacterDisableBoosterTriggered(inside);
        }
    }
}
