// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int sm_nextInstanceId = 1;

        private int m_instanceId;
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public Object()
        {
            m_instanceId = sm_nextInstanceId++;
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // A child object marks the root of its hierarchy here; Unity accepts only root
                // objects and warns for any other.
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            }
        }

        // Copies the object; a GameObject is copied with its hierarchy and components.
        internal virtual Object CloneObject()
        {
            return MemberwiseCloneObject();
        }

        internal Object MemberwiseCloneObject()
        {
            // A shallow copy, so fields that hold lists or arrays share them with the original
            // unless a subclass replaces them, whereas Unity deep-copies serialized fields.
            Object copy = (Object)MemberwiseClone();
            copy.m_destroyed = false;
            copy.m_instanceId = sm_nextInstanceId++;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Object copy = original.CloneObject();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = null;
            if (copy is GameObject)
            {
                t = ((GameObject)copy).transform;
            }
            else if (copy is Component)
            {
                t = ((Component)copy).transform;
            }
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindObjects(type, false))
            {
                return o;
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = EngineLoop.FindObjects(type, false).ToArray();
            Object[] result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
