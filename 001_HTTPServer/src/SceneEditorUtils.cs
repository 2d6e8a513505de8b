/*
 * Keeps a single root GameObject for scene editing helpers and hands out named children under it.
 * The root, a child or a collector component is created whenever one is absent. The root is cached
 * in a static field and found again by name once Unity reports the cached object as destroyed.
 */
using UnityEngine;

public static class SceneEditorUtils
{
    public static GameObject RootObject
    {
        get
        {
            // Unity's overloaded null test is also true for a destroyed object, so the cache
            // refills after the root is removed.
            if (m_rootObject == null)
            {
                GameObject obj = GameObject.Find(m_rootName);
                if (obj != null)
                {
                    m_rootObject = obj;
                }
                else
                {
                    m_rootObject = new GameObject();
                    m_rootObject.name = m_rootName;
                }
            }
            return m_rootObject;
        }
    }

    /// <summary>
    /// Returns the root's child with this name, making an empty one under the root if none exists.
    /// </summary>
    public static GameObject GetComponentFromRoot(string name)
    {
        GameObject componentFromRoot;
        GameObject rootObject = RootObject;
        Transform transform = rootObject.transform.FindChild(name);
        if (transform == null)
        {
            componentFromRoot = new GameObject(name);
            componentFromRoot.transform.parent = rootObject.transform;
        }
        else
        {
            componentFromRoot = transform.gameObject;
        }
        return componentFromRoot;
    }

    /// <summary>
    /// The child is named after the collector type, so each collector type gets one child. Init is
    /// called only when the component is newly added, whether the child was created now or already
    /// existed without the component.
    /// </summary>
    public static T GetCollector<T>() where T : MonoBehaviour, ICollector
    {
        string name = typeof(T).ToString();
        GameObject rootObject = RootObject;
        T local;
        Transform transform = rootObject.transform.FindChild(name);
        if (transform == null)
        {
            GameObject collectorObject = new GameObject(name);
            collectorObject.transform.parent = rootObject.transform;
            local = collectorObject.AddComponent<T>();
            local.Init();
        }
        else
        {
            local = transform.gameObject.GetComponent<T>();
            if (local == null)
            {
                local = transform.gameObject.AddComponent<T>();
                local.Init();
            }
        }
        return local;
    }

    private static GameObject m_rootObject;

    private static string m_rootName = "SceneEditor";
}
