// Stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        private Transform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            AttachComponent(m_transform);
            EngineLoop.Register(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        // Tags come with scene content, which the stand-in has none of.
        internal string tag = "Untagged";

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and reports an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed)
                {
                    return false;
                }
                Transform parent = m_transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }


        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                EngineLoop.OnActiveChanged(this, isActive);
            }
        }

        private void AttachComponent(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return m_transform;
            }
            // Only the first type a RequireComponent names (m_Type0) is added here. Unity adds
            // each of the up to three types it can name.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            CreateSerializedFields(component, 0);
            AttachComponent(component);
            EngineLoop.OnComponentAdded(component);
            return component;
        }

        // As the engine's loader does: a null serialized field of a [Serializable] plain class gets a new object (and the
        // fields of such objects are filled the same way); a null serialized list or array is loaded empty.
        private static void CreateSerializedFields(object target, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = field.FieldType;
                    if (field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        if (field.GetValue(target) == null)
                        {
                            field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                        }
                        continue;
                    }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                    {
                        if (field.GetValue(target) == null)
                        {
                            field.SetValue(target, Activator.CreateInstance(ft));
                        }
                        continue;
                    }
                    if (!ft.IsClass || ft.IsAbstract || ft.IsGenericType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft))
                    {
                        continue;
                    }
                    if (!ft.IsDefined(typeof(SerializableAttribute), false) || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    {
                        continue;
                    }
                    object value = field.GetValue(target);
                    if (value == null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        field.SetValue(target, value);
                    }
                    CreateSerializedFields(value, depth + 1);
                }
            }
        }

        public Component AddComponent(string className)
        {
            Type t = EngineLoop.FindType(className);
            return t == null ? null : AddComponent(t);
        }

        internal void RemoveComponent(Component component)
        {
            m_components.Remove(component);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<Component> result = new List<Component>();
            CollectComponents(typeof(T), result);
            return Cast<T>(result);
        }

        private void CollectComponents(Type type, List<Component> result)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    result.Add(c);
                }
            }
        }

        internal Component GetComponentInChildren(Type type)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, false, result);
            return result.Count > 0 ? result[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, result);
            return Cast<T>(result);
        }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(type, result);
            foreach (Transform child in m_transform.m_children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        internal static T[] Cast<T>(List<Component> list)
        {
            T[] result = new T[list.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)(object)list[i];
            }
            return result;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        // Calls the method on every behaviour of the object that has it; none having it is an error.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && EngineLoop.InvokeMessage(mb, methodName, value, true))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public GUIText guiText
        {
            get { return GetComponent<GUIText>(); }
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.FindGameObject(name);
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        private static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// an exception saying the tag is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        internal override Object CloneObject()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            GameObject copy = CloneHierarchy(map, null);
            foreach (Object o in map.Values)
            {
                Component c = o as Component;
                if (c != null && !(c is Transform))
                {
                    RemapFields(c, map);
                }
            }
            EngineLoop.OnInstantiated(copy);
            return copy;
        }

        private GameObject CloneHierarchy(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject copy = (GameObject)MemberwiseCloneObject();
            map[this] = copy;
            copy.m_dontDestroyOnLoad = false;
            typeof(GameObject).GetField("m_components", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(copy, new List<Component>());
            foreach (Component c in m_components)
            {
                if (c.m_destroyed)
                {
                    continue;
                }
                Component cc = (Component)c.MemberwiseCloneObject();
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
                if (c == m_transform)
                {
                    copy.m_transform = (Transform)cc;
                    copy.m_transform.m_children = new List<Transform>();
                    copy.m_transform.m_parent = parent;
                    if (parent != null)
                    {
                        parent.m_children.Add(copy.m_transform);
                    }
                }
                else
                {
                    cc.ResetForClone();
                }
            }
            EngineLoop.Register(copy);
            foreach (Transform child in m_transform.m_children)
            {
                child.gameObject.CloneHierarchy(map, copy.m_transform);
            }
            return copy;
        }

        // A copy gets its own arrays and lists, and references into the copied hierarchy point at the copies.
        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object)
                    {
                        f.SetValue(c, Remap((Object)value, map));
                    }
                    else if (value is Array)
                    {
                        Array copy = (Array)((Array)value).Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            Object o = copy.GetValue(i) as Object;
                            if (!ReferenceEquals(o, null))
                            {
                                copy.SetValue(Remap(o, map), i);
                            }
                        }
                        f.SetValue(c, copy);
                    }
                    else if (value is System.Collections.IList && value.GetType().IsGenericType
                        && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType(), value);
                        for (int i = 0; i < copy.Count; i++)
                        {
                            Object o = copy[i] as Object;
                            if (!ReferenceEquals(o, null))
                            {
                                copy[i] = Remap(o, map);
                            }
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        private static Object Remap(Object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            return map.TryGetValue(value, out mapped) ? mapped : value;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }
    }
}
