/*
 * Marks a place in the scene where a character of one chosen kind is spawned, and delegates the
 * spawning to one IRespawn object picked by RespawnType. Each kind has its own serialized settings
 * object. m_respawn points at the one for the current type and is bound lazily by the Respawn
 * getter, by Init, or by changing RespawnType. Spawning happens at once through MakeRespawn, or
 * after the needed locomotion asset bundle loads through MakeRespawnAsync. Either way the
 * character is finished in OnCharacterLoad, which raises EventCharacterSpawn once the character is
 * loaded.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
    /// <summary>
    /// Chooses which of the serialized respawn settings the point uses; it also picks the editor
    /// icon.
    /// </summary>
    [Serializable]
    public enum CharacterRespawnType
    {
        Player,
        AI,
        Boss,
        Lion,
        Multi,
        PlayerMP,
    };

    public bool m_enable = true;
    /// <summary>
    /// State the spawned character starts in; it is passed through to IRespawn.Respawn.
    /// </summary>
    public CharacterStateController.Status m_stateStatus = CharacterStateController.Status.Idle;

    [SerializeField]
    private Vector3 m_gizmoOffset = new Vector3(0f, 2.5f, 0f);

    [SerializeField]
    private CharacterRespawnType m_respawnType = CharacterRespawnType.AI;

    [SerializeField]
    private bool m_gizmoEnable = true;

    [SerializeField]
    private PlayerRespawn m_playerRespawn = new PlayerRespawn();

    [SerializeField]
    private AIRespawn m_aiRespawn = new AIRespawn();

    [SerializeField]
    private BossRespawn m_bossRespawn = new BossRespawn();

    [SerializeField]
    private LionRespawn m_lionRespawn = new LionRespawn();

    [SerializeField]
    private MultiRespawn m_multiRespawn = new MultiRespawn();

    [SerializeField]
    private MPRespawn m_mpRespawn = new MPRespawn();

    /// <summary>
    /// Raised with this point and the character once that character is loaded and activated.
    /// </summary>
    public event Action<RespawnPoint, Character> EventCharacterSpawn;

    private IRespawn m_respawn;

    [Conditional("DEBUG_RESPAWN_POINT")]
    public void Log(string msg)
    {
    }

    public RespawnPoint.CharacterRespawnType RespawnType
    {
        get
        {
            return m_respawnType;
        }
        // Setting the same type does nothing. A new type rebinds m_respawn before the field
        // changes.
        set
        {
            if (value == m_respawnType)
            {
                return;
            }
            CreateRespawn(value);
            m_respawnType = value;
        }
    }

    /// <summary>
    /// Points m_respawn at the settings object for the type, creating it if that field is null. The
    /// object stays in its field, so later calls reuse it. A value not listed here leaves m_respawn
    /// unchanged.
    /// </summary>
    private void CreateRespawn(RespawnPoint.CharacterRespawnType respawnType)
    {
        switch (respawnType)
        {
            case CharacterRespawnType.Player:
                m_respawn = CreateRespawn<PlayerRespawn>(ref m_playerRespawn);
                break;
            case CharacterRespawnType.AI:
                m_respawn = CreateRespawn<AIRespawn>(ref m_aiRespawn);
                break;
            case CharacterRespawnType.Boss:
                m_respawn = CreateRespawn<BossRespawn>(ref m_bossRespawn);
                break;
            case CharacterRespawnType.Lion:
                m_respawn = CreateRespawn<LionRespawn>(ref m_lionRespawn);
                break;
            case CharacterRespawnType.Multi:
                m_respawn = CreateRespawn<MultiRespawn>(ref m_multiRespawn);
                break;
            case CharacterRespawnType.PlayerMP:
                m_respawn = CreateRespawn<MPRespawn>(ref m_mpRespawn);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Takes the field by ref so that a newly made instance is stored back into the serialized
    /// field as well as returned.
    /// </summary>
    private T CreateRespawn<T>(ref T respawn) where T : class, IRespawn, new()
    {
        if (respawn == null)
        {
            respawn = new T();
        }
        return respawn;
    }

    /// <summary>
    /// After this, each CreateRespawn call builds a fresh settings object with default values.
    /// </summary>
    private void Clear()
    {
        m_multiRespawn = null;
        m_lionRespawn = null;
        m_playerRespawn = null;
        m_aiRespawn = null;
        m_bossRespawn = null;
        m_mpRespawn = null;
    }

    /// <summary>
    /// Binds m_respawn to the current type on the first read.
    /// </summary>
    public IRespawn Respawn
    {
        get
        {
            if (m_respawn == null)
            {
                CreateRespawn(RespawnType);
            }
            return m_respawn;
        }
    }

    /// <summary>
    /// The setters of these six properties discard the assigned value; only the getters have an
    /// effect.
    /// </summary>
    public PlayerRespawn PlayerPoint
    {
        get
        {
            return m_playerRespawn;
        }
        set
        {
        }
    }

    public AIRespawn AIPoint
    {
        get
        {
            return m_aiRespawn;
        }
        set
        {
        }
    }

    public BossRespawn BossPoint
    {
        get
        {
            return m_bossRespawn;
        }
        set
        {
        }
    }

    public LionRespawn LionPoint
    {
        get
        {
            return m_lionRespawn;
        }
        set
        {
        }
    }

    public MultiRespawn MultiPoint
    {
        get
        {
            return m_multiRespawn;
        }
        set
        {
        }
    }

    public MPRespawn MPPoint
    {
        get
        {
            return m_mpRespawn;
        }
        set
        {
        }
    }

    /// <summary>
    /// Hides the point's mesh, which only serves as a marker, then binds m_respawn and spawns right
    /// away when m_enable is set.
    /// </summary>
    public void Init()
    {
        GetComponent<MeshRenderer>().enabled = false;
        CreateRespawn(RespawnType);
        if (m_enable)
        {
            MakeRespawn();
        }
    }

    /// <summary>
    /// Uses m_respawn directly, so Init or the Respawn getter must have bound it first. With
    /// enabledOnly false, disabled points are initialised too.
    /// </summary>
    public void InitAI(bool enabledOnly)
    {
        if (!enabledOnly || m_enable)
        {
            m_respawn.InitAI();
        }
    }

    public bool IsBoss()
    {
        return m_respawnType == CharacterRespawnType.Boss;
    }

    public bool IsHuman()
    {
        return m_respawnType == CharacterRespawnType.AI || m_respawnType == CharacterRespawnType.Player;
    }

    public bool IsMultiSpawn()
    {
        return m_respawnType == CharacterRespawnType.Multi;
    }

    public bool IsMPSpawn()
    {
        return m_respawnType == CharacterRespawnType.PlayerMP;
    }

    /// <summary>
    /// Spawns at this object's position, rotation and scale, under its name. The handler is
    /// subscribed before IsLoaded is checked, so a character that loads later is still caught and
    /// one already loaded is handled at once. The handler removes itself on its first call.
    /// </summary>
    public Character MakeRespawn()
    {
        Character character = m_respawn.Respawn(name, transform.position, transform.rotation, transform.localScale, m_stateStatus);
        character.EventLoad += new Action<Character>(OnCharacterLoad);
        if (character.IsLoaded())
        {
            OnCharacterLoad(character);
        }
        return character;
    }

    /// <summary>
    /// Looks up the character type predicted for this point and the locomotion asset bundle for
    /// that type, then spawns once the bundle is loaded. That is at once if the bundle is already
    /// loaded; otherwise a load is started, unless one is already in progress.
    /// </summary>
    public void MakeRespawnAsync()
    {
        Character.Type characterType = PredictionManager.RespawnPointAssetsIDs.GetCharacterType(this);
        CharacterLocomotionDesc locomotionDesc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(characterType);
        locomotionDesc.GetAssetBundle().EventLoad += new Action<StreamAssetBundle>(OnAssetBundleLoad);
        if (locomotionDesc.GetAssetBundle().IsLoaded())
        {
            OnAssetBundleLoad(locomotionDesc.GetAssetBundle());
            return;
        }
        if (!locomotionDesc.GetAssetBundle().IsLoading())
        {
            locomotionDesc.GetAssetBundle().LoadAsync();
        }
    }

    private void OnAssetBundleLoad(StreamAssetBundle assetBundle)
    {
        // Unsubscribing first keeps a later load event from spawning a second character.
        assetBundle.EventLoad -= new Action<StreamAssetBundle>(OnAssetBundleLoad);
        Character character = MakeRespawn();
    }

    private void OnCharacterLoad(Character c)
    {
        c.EventLoad -= new Action<Character>(OnCharacterLoad);
        // Makes sure the character is active before its resources are collected, the outline
        // shader is applied and listeners see it.
        if (!Helper.activeInHierarchy(c.gameObject))
        {
            c.gameObject.SetActive(true);
        }
        SingletonGameObject<PredictionManager>.Instance.CollectResourceReferences(c, this);
        SingletonGameObject<QualityManager>.Instance.ApplyOutlineShader(new Target(c), false);
        if (EventCharacterSpawn != null)
        {
            EventCharacterSpawn(this, c);
        }
    }

    /// <summary>
    /// Editor gizmo: Player points get the player icon and every other type gets the enemy icon.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!m_gizmoEnable)
        {
            return;
        }
        string str;
        if (m_respawnType == CharacterRespawnType.Player)
        {
            str = "icon_player.tga";
        }
        else
        {
            str = "icon_enemy.tga";
        }
        Gizmos.DrawIcon(transform.position + m_gizmoOffset, str);
    }
}
