// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject == null ? null : m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject == null ? base.name : m_gameObject.name; }
            set
            {
                if (m_gameObject == null)
                {
                    base.name = value;
                }
                else
                {
                    m_gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        // Per-copy state that a clone must not share with its original.
        internal virtual void ResetForClone()
        {
        }

        internal override Object CloneObject()
        {
            int index = m_gameObject.m_components.IndexOf(this);
            GameObject copy = (GameObject)m_gameObject.CloneObject();
            return copy.m_components[index];
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return m_gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public Component GetComponentInChildren(Type type)
        {
            return m_gameObject.GetComponentInChildren(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return m_gameObject.GetComponentsInChildren(type);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            m_gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            m_gameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            m_gameObject.BroadcastMessage(methodName);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            m_gameObject.BroadcastMessage(methodName, parameter);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            m_gameObject.BroadcastMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            m_gameObject.BroadcastMessage(methodName, parameter, options);
        }

        public Animation animation
        {
            get { return m_gameObject.animation; }
        }

        public Renderer renderer
        {
            get { return m_gameObject.renderer; }
        }

        public GUIText guiText
        {
            get { return m_gameObject.guiText; }
        }

        public Collider collider
        {
            get { return m_gameObject.collider; }
        }

        public Light light
        {
            get { return m_gameObject.light; }
        }

        public Rigidbody rigidbody
        {
            get { return m_gameObject.rigidbody; }
        }

        public AudioSource audio
        {
            get { return m_gameObject.audio; }
        }

        public Camera camera
        {
            get { return m_gameObject.camera; }
        }
    }
}
