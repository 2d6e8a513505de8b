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

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Animation animation
        {
            get { return m_gameObject.animation; }
        }

        public Renderer renderer
        {
            get { return m_gameObject.renderer; }
        }

        public Collider collider
        {
            get { return m_gameObject.collider; }
        }

        public Light light
        {
            get { return m_gameObject.GetComponent<Light>(); }
        }

        public Rigidbody rigidbody
        {
            get { return m_gameObject.GetComponent<Rigidbody>(); }
        }

        public AudioSource audio
        {
            get { return m_gameObject.GetComponent<AudioSource>(); }
        }

        public Camera camera
        {
            get { return m_gameObject.GetComponent<Camera>(); }
        }
    }
}
