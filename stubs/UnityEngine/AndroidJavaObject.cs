// Stand-in for the Unity engine.
namespace UnityEngine
{
    // The bridge to Java. There is no Java machine here: a call asking for an object gets a fresh handle
    // to call on, any other call gets the type's default and does nothing.
    public class AndroidJavaObject
    {
        internal readonly string m_className;

        internal AndroidJavaObject(string className)
        {
            m_className = className;
        }

        internal static T Answer<T>(string className)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className);
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(m_className);
        }
    }
}
