namespace SM_Core
{
    /// <summary>
    /// One instance of T a process. Instance makes it on first use; InitInstance makes it at once;
    /// FreeInstance calls DeInit and drops it.
    /// </summary>
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T sm_instance;

        public static T Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    InitInstance();
                }
                return sm_instance;
            }
        }


        public static void InitInstance()
        {
            if (sm_instance != null)
            {
                return;
            }
            sm_instance = new T();
            sm_instance.Init();
        }

        public static void FreeInstance()
        {
            if (sm_instance == null)
            {
                return;
            }
            T instance = sm_instance;
            sm_instance = null;
            instance.DeInit();
        }

        protected virtual void Init()
        {
        }

        protected virtual void DeInit()
        {
        }
    }
}
