using UnityEngine;

/// <summary>
/// One behaviour of type T on its own GameObject. Instance finds it in the scene or creates it
/// once, then runs Init; the object is kept across level loads unless IsDestroyOnLoad is set.
/// FreeInstance runs DeInit and destroys the object.
/// </summary>
public abstract class SingletonGameObject<T> : MonoBehaviour where T : SingletonGameObject<T>
{
    protected static T sm_instance;
    // A derived class may set it in its static constructor (false: the object goes with its level).
    protected static bool sm_dontDestoyOnLoad = true;

    private bool m_isInited = false;

    public static T Instance
    {
        get
        {
            if (sm_instance == null || !sm_instance.m_isInited)
            {
                InitInstance();
            }
            return sm_instance;
        }
    }

    /// <summary>
    /// The instance if there is one, without creating it.
    /// </summary>
    public static T TryInstance
    {
        get
        {
            if (sm_instance == null)
            {
                return null;
            }
            return sm_instance;
        }
    }

    /// <summary>
    /// When false (the default) the object survives level loads.
    /// </summary>
    public static bool IsDestroyOnLoad
    {
        get { return !sm_dontDestoyOnLoad; }
        set
        {
            sm_dontDestoyOnLoad = !value;
            if (!value && sm_instance != null)
            {
                DontDestroyOnLoad(sm_instance.gameObject);
            }
        }
    }

    public static void InitInstance()
    {
        if (sm_instance == null)
        {
            CreateComponent();
        }
        if (!sm_instance.m_isInited)
        {
            // Marked first, so Init may reach Instance again without recursing.
            sm_instance.m_isInited = true;
            sm_instance.Init();
        }
    }

    /// <summary>
    /// The component, found or created, without running Init (Init code may need another
    /// singleton's data before that one is initialised).
    /// </summary>
    public static T GetCommponentOnly()
    {
        if (sm_instance == null)
        {
            CreateComponent();
        }
        return sm_instance;
    }

    public static void FreeInstance()
    {
        if (sm_instance == null)
        {
            sm_instance = null;
            return;
        }
        T instance = sm_instance;
        sm_instance = null;
        if (instance.m_isInited)
        {
            instance.m_isInited = false;
            instance.DeInit();
        }
        Destroy(instance.gameObject);
    }

    private static void CreateComponent()
    {
        T instance = FindObjectOfType(typeof(T)) as T;
        if (instance == null)
        {
            GameObject go = new GameObject(typeof(T).Name);
            instance = go.AddComponent<T>();
        }
        sm_instance = instance;
        if (sm_dontDestoyOnLoad)
        {
            DontDestroyOnLoad(instance.gameObject);
        }
    }

    protected virtual void Init()
    {
    }

    protected virtual void DeInit()
    {
    }
}
