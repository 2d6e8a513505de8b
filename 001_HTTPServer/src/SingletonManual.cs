/// <summary>
/// One instance of T that its owner sets by hand (MainManager hands over its scene managers)
/// and frees. Reading Instance before any was set makes a plain new one.
/// </summary>
public abstract class SingletonManual<T> where T : class, new()
{
    private static T sm_instance;

    public static T Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new T();
            }
            return sm_instance;
        }
        set
        {
            sm_instance = value;
        }
    }

    /// <summary>
    /// The instance if one is set, else null; never creates one.
    /// </summary>
    public static T TryInstance
    {
        get { return sm_instance; }
    }

    public static void FreeInstance()
    {
        sm_instance = null;
    }
}
