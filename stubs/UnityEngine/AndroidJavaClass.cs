// Stand-in for the Unity engine.
namespace UnityEngine
{
    /// <summary>
    /// No Java runs here: CallStatic does nothing and returns the type's default or a fresh handle,
    /// unlike Unity, which calls the static Java method.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(m_className);
        }
    }
}
