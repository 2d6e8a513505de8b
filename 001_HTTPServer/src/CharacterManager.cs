/*
 * Keeps the registry of live characters, split into humans, multiplayer players and lions, plus a
 * dead list, and drives each character's Tick and LateTick. Characters enter through Register,
 * either from the scene in Init or from the Create methods. The Create methods instantiate a
 * prefab under "Prefabs/Characters/" and place it under the Characters holder. Tick moves
 * characters whose health is dead into the dead list, returns revived ones to the live lists, and
 * deregisters and destroys dead ones that are no longer active. Other code can follow the
 * population through the registered and deregistered events or through StartCharacterCollection
 * and StopCharacterCollection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

/*
 *  Use CreateMP,CreateAI etc instead CreateCharacter
 */
[System.Serializable]
public class CharacterManager : SingletonManual<CharacterManager> 
{
    private MaclerController m_macler;

    private CharacterHuman  m_player;        //  Character controlled by user
    private CharacterHuman  m_playerFriend;  //  Character controlled by AI

    private Transform m_partsHolder;
    private Transform m_charactersHolder;

    /// <summary>
    /// m_characters holds the live characters, and m_humans, m_players and m_lions are subsets of
    /// it. AddCharacterToLists, Deregister and MoveCharcterToDeadList keep them in step, and Tick
    /// moves characters between m_characters and m_dead.
    /// </summary>
    private List<Character> m_characters = new List<Character>();
    private List<CharacterHuman> m_humans = new List<CharacterHuman>();
    private List<CharacterHuman> m_players = new List<CharacterHuman>();
    private List<CharacterLion> m_lions = new List<CharacterLion>();
    private List<Character> m_dead = new List<Character>();
    /// <summary>
    /// Gathers dead, inactive characters during Tick so they can be deregistered after the loop
    /// over m_dead, which Deregister would otherwise change mid-iteration.
    /// </summary>
    private List<Character> m_deadToDeregister = new List<Character>();

    /// <summary>
    /// A plain delegate field rather than an event, so outside code can assign or invoke it
    /// directly. Tick raises it before the character's own EventCharacterDead.
    /// </summary>
    public System.Action<Character, CharacterDeadInfo> EventCharacterDeath;

    public event Action<Character> EventCharacterRegistered;
    public event Action<Character> EventCharacterDeregistered;
    /// <summary>
    /// Counts characters that are streaming; StreamingRequiresPause reports true while it is above
    /// zero. Inc and Dec must be called in pairs, since nothing clamps the count.
    /// </summary>
    private int m_numStreamedCharacters = 0;

    [Conditional( "DEBUG_CHARACTER_MANAGER" )]
    void Log(string msg)
    {
    }

    /// <summary>
    /// Scene characters are registered before either holder exists. A GameObject named MainManager
    /// must exist to parent PartsHolder, while the root Characters object is reused or created. The
    /// MaclerController found in the scene is initialised last.
    /// </summary>
    public void Init()
    {
        List<Character> characters = Utils.GetAllComponentsInScene<Character>();
        foreach (Character c in characters)
        {
            Register(c);
        }

        // parts holder
        GameObject partsHolder = new GameObject("PartsHolder");
        m_partsHolder = partsHolder.transform;
        m_partsHolder.parent = GameObject.Find("MainManager").transform;

        GameObject holder = GameObject.Find("/Characters");
        if (holder == null) 
        { 
            holder = new GameObject("Characters");
        }
        m_charactersHolder = holder.transform;

        m_macler = (MaclerController)GameObject.FindObjectOfType( typeof( MaclerController ) );

        GetMacler().Init();
    }

    /// <summary>
    /// Each Deregister call removes the first element of its list, so both while loops end once
    /// their list is empty. Every character gets DeInit and the deregistered event on the way out.
    /// </summary>
    public void DeInit()
    {
        m_partsHolder = null;

        while (m_characters.Count != 0)
        {
            Deregister(m_characters[0]);
        }

        while (m_dead.Count != 0)
        {
            Deregister(m_dead[0]);
        }

        GetMacler().DeInit();
    }

    [Conditional("UNITY_EDITOR")]
    public void DebugDraw()
    {
        foreach (Character character in m_characters)
        {
		}

		foreach (Character character in m_dead)
		{
		}
    }

    /// <summary>
    /// The lists are updated before character.Init, and the registered event fires last, so
    /// handlers see a character that is already listed and initialised.
    /// </summary>
    private void Register(Character character)
    {
        AddCharacterToLists(character);
        character.Init();

        if (EventCharacterRegistered != null)
        {
            EventCharacterRegistered(character);
        }
    }

    /// <summary>
    /// Also puts revived characters back, without calling Init or raising the event again. Any
    /// human flagged as player replaces m_player, and multiplayer players also go into m_players.
    /// Bosses go only into m_characters, and any other kind hits Assert.Throw.
    /// </summary>
    public void AddCharacterToLists(Character character)
    {
        m_characters.Add(character);

        if (character.IsHuman())
        {
            CharacterHuman human = character as CharacterHuman;
            if (human.IsPlayer())
            {
                m_player = human;
            }
            if( human.IsMPPlayer() )
            {
                m_players.Add( human );
            }

            m_humans.Add(human);
        }
        else if (character.IsLion())
        {
            CharacterLion lion = character as CharacterLion;
            m_lions.Add(lion);
        }
        else if (!character.IsBoss())
        {
            Assert.Throw("Something wrong!");
        }
    }

    /// <summary>
    /// Removes the character from the live lists or, failing that, from the dead list; DeInit and
    /// the deregistered event run in either case. m_player is cleared here and nowhere else, when
    /// the player itself is deregistered.
    /// </summary>
    public void Deregister(Character character)
    {
        if (m_characters.Contains(character))
        {
            m_characters.Remove(character);

            if (character.IsHuman())
            {
                CharacterHuman human = character as CharacterHuman;
                m_humans.Remove(human);
                if( human.IsMPPlayer() )
                {
                    m_players.Remove( human );
                }
            }
            else if (character.IsLion())
            {
                m_lions.Remove(character as CharacterLion);
            }
            else if (!character.IsBoss())
            {
                Assert.Throw("Something wrong");
            }
        }
        else if (m_dead.Contains(character))
        {
            m_dead.Remove(character);
        }

        character.DeInit();

        if (EventCharacterDeregistered != null)
        {
            EventCharacterDeregistered(character);
        }

        if (character.IsPlayer())
        {
            m_player = null;
        }
    }

    public List<Character> GetCharacters()
    {
        return m_characters;
    }

    public List<CharacterHuman> GetHumans()
    {
        return m_humans;
    }

    public List<CharacterLion> GetLions()
    {
        return m_lions;
    }

    public List<Character> GetDeadCharacter()
    {
        return m_dead;
    }

    public CharacterHuman GetPlayer()
    {
        return m_player;
    }

    public List<CharacterHuman> GetPlayers()
    {
        return m_players;
    }

    public CharacterHuman GetPlayerFriend()
    {
        return m_playerFriend;
    }

    public MaclerController GetMacler()
    {
        return m_macler;
    }

    public Transform GetCharacterPartsHolder()
    {
        return m_partsHolder.transform;
    }

    public CharacterHuman CreateAI(string name, AIRespawn.ViewType type, Vector3 position, Quaternion rotation)
    {
        // The prefab name is "CharacterAI" followed by the view type's enum name; the as-cast
        // gives null if that prefab's Character is not a CharacterHuman.
        Character ch = CreateCharacter(name, "CharacterAI" + type.ToString(), position, rotation);
        return ch as CharacterHuman;
    }

    public CharacterHuman CreateMP(string name, Vector3 position, Quaternion rotation)
    {
        Character ch = CreateCharacter(name, "CharacterMPStandard", position, rotation);
        return ch as CharacterHuman;
    }

    /// <summary>
    /// Repeats CreateCharacter's steps but stores the result as m_playerFriend before Register. The
    /// direct cast throws InvalidCastException if the prefab's Character is not a CharacterHuman.
    /// </summary>
    public CharacterHuman CreateFriendlyAI(string name, AIRespawn.ViewType type, Vector3 position, Quaternion rotation)
    {
        GameObject resource = GameObject.Instantiate(ResourcesProvider.LoadSync("Prefabs/Characters/CharacterAI" + type.ToString()), position, rotation) as GameObject;
        resource.transform.parent = m_charactersHolder;
        Character ch = resource.GetComponent<Character>();
        ch.name = name;
        m_playerFriend = (CharacterHuman)ch;

        Register( ch );
        return m_playerFriend;
    }

    public CharacterHuman CreatePlayer(string name, Vector3 position, Quaternion rotation)
    {
        Character ch = CreateCharacter(name, "CharacterPlayer", position, rotation);
        return ch as CharacterHuman;
    }

    /// <summary>
    /// Loads the prefab synchronously, instantiates it at the given position and rotation under the
    /// Characters holder, renames its GameObject and registers it.
    /// </summary>
    public Character CreateCharacter(string name, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject resource = GameObject.Instantiate(ResourcesProvider.LoadSync("Prefabs/Characters/" + prefabName), position, rotation) as GameObject;
        resource.transform.parent = m_charactersHolder;
        Character ch = resource.GetComponent<Character>();
        ch.name = name;
        Register(ch);
        return ch;
    }

    /// <summary>
    /// In multiplayer real-time mode, dead characters are not moved and keep ticking. Otherwise a
    /// dead character leaves m_characters without i advancing, because the removal shifts the next
    /// one into slot i. With [A, B, C] and A dead at i 0, B is checked next at 0.
    /// </summary>
    public void Tick()
    {
        int i = 0;
        while (i < m_characters.Count)
        {
            Character character = m_characters[i];
            if (character.GetHealth().IsDead() && !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {
                // Death events fire only when the last received punch is no longer valid and not
                // bleeding. The character is moved to the dead list either way, so one whose punch
                // is still valid or bleeding is moved without these events.
                if( !character.GetReceivePunch().m_valid && !character.GetReceivePunch().IsBleeding() )
                {
                    CharacterDeadInfo info = new CharacterDeadInfo();
                    info.m_punchInfo = character.GetReceivePunch();
                    info.m_victim = character;

                    if( EventCharacterDeath != null )
                    {
                        EventCharacterDeath( character, info );
                    }

                    if( character.EventCharacterDead != null )
                    {
                        character.EventCharacterDead( character, info );
                    }
                }

                MoveCharcterToDeadList(character);
            }
            else
            {
                character.Tick();
                i++;
            }
        }

        // Dead characters keep ticking. One whose health is alive again rejoins the live lists,
        // and j steps back because Remove shifted the rest left. Dead characters that are no
        // longer active are queued for removal.
        for (int j = 0; j < m_dead.Count; ++j)
        {
            Character ch = m_dead[j];
            ch.Tick();

            if (ch.GetHealth().IsAlive())
            {
                AddCharacterToLists(ch);
                m_dead.Remove(ch);

                // step back, the list has shifted by one item
                j--;
            }
            else if (!ch.IsActive())
            {
                m_deadToDeregister.Add(ch);
            }
        }

        // Deregistering after the loop lets Deregister remove from m_dead safely. Each queued
        // GameObject is then destroyed, and the queue is cleared so no character is handled twice.
        if (m_deadToDeregister.Count > 0)
        {
            foreach (Character character in m_deadToDeregister)
            {
                Deregister(character);
                GameObject.Destroy(character.gameObject);
            }
            m_deadToDeregister.Clear();
        }

        GetMacler().Tick();
    }

    /// <summary>
    /// Dead characters get LateTick too, until Tick deregisters them.
    /// </summary>
    public void LateTick()
    {
        foreach (Character character in m_characters)
        {
            character.LateTick();
        }
        foreach (Character character in m_dead)
        {
            character.LateTick();
        }

        GetMacler().LateTick();
    }

    /// <summary>
    /// m_playerFriend is dropped when it dies, but m_player stays set, so GetPlayer still returns a
    /// dead player until Deregister clears it. Bosses pass without a list change, and any other
    /// kind hits Assert.Throw.
    /// </summary>
    public void MoveCharcterToDeadList(Character c)
    {
        if (c == m_playerFriend)
        {
            m_playerFriend = null;
        }

        m_characters.Remove(c);

        if (c.IsHuman())
        {
            CharacterHuman human = c as CharacterHuman;
            m_humans.Remove(human);
            if( human.IsMPPlayer() )
            {
                m_players.Remove( human );
            }
        }
        else if (c.IsLion())
        {
            m_lions.Remove(c as CharacterLion);
        }
        else if (!c.IsBoss())
        {
            Assert.Throw("Something wrong");
        }

        m_dead.Add(c);
    }

    public bool StreamingRequiresPause()
    {
        return (m_numStreamedCharacters > 0);
    }

    /// <summary>
    /// Start calling add/removeCallbacks when a character is created or destroyed
    /// </summary>
    public void StartCharacterCollection(Action<Character> addCallbacks, Action<Character> removeCallbacks)
    {
        // Existing live and dead characters are reported first and the callbacks are subscribed
        // after, so every current character and every later registered one reaches addCallbacks
        // once. Revived characters do not raise the event again.
        foreach (Character c in m_characters)
        {
            addCallbacks(c);
        }
        foreach (Character c in m_dead)
        {
            addCallbacks(c);
        }
        EventCharacterRegistered += addCallbacks;
        EventCharacterDeregistered += removeCallbacks;
    }

    /// <summary>
    /// Runs removeCallbacks for every current live and dead character, then unsubscribes both
    /// delegates. The same delegate instances passed to StartCharacterCollection must be given here
    /// for -= to match.
    /// </summary>
    public void StopCharacterCollection(Action<Character> addCallbacks, Action<Character> removeCallbacks)
    {
        foreach (Character c in m_characters)
        {
            removeCallbacks(c);
        }
        foreach (Character c in m_dead)
        {
            removeCallbacks(c);
        }
        EventCharacterRegistered -= addCallbacks;
        EventCharacterDeregistered -= removeCallbacks;
    }

    public void DecStreamedCharacters()
    {
        m_numStreamedCharacters--;
    }

    public void IncStreamedCharacters()
    {
        m_numStreamedCharacters++;
    }
}
