// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Internal here, while Unity's CreateInstance(Type) is public.
        /// </summary>
        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            MonoMessages(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // A new asset gets Awake and OnEnable like a behaviour.
        private static void MonoMessages(ScriptableObject so)
        {
            foreach (string message in new string[] { "Awake", "OnEnable" })
            {
                System.Reflection.MethodInfo m = null;
                for (Type t = so.GetType(); t != typeof(ScriptableObject) && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                        | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                if (m != null)
                {
                    m.Invoke(so, null);
                }
            }
        }
    }
}
