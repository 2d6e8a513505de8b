using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The layered background of the banner screen: each child layer shifts against the cursor by its
/// own depth, so nearer layers move more.
/// </summary>
public class BackgroundParallax : MonoBehaviour
{
    [Serializable]
    public class Layer
    {
        public Transform m_transform;
        /// <summary>
        /// World units the layer moves when the cursor crosses half the screen.
        /// </summary>
        public float m_depth = 0.1f;
        [NonSerialized]
        public Vector3 m_startPosition;
    }

    [SerializeField]
    private List<Layer> m_layers = new List<Layer>();
    [SerializeField]
    private float m_smooth = 5.0f;

    private bool m_isInited = false;
    private Vector2 m_offset = Vector2.zero;

    public void Init()
    {
        foreach (Layer layer in m_layers)
        {
            if (layer.m_transform != null)
            {
                layer.m_startPosition = layer.m_transform.localPosition;
            }
        }
        m_offset = Vector2.zero;
        m_isInited = true;
    }

    /// <summary>
    /// Puts the layers back and destroys the background.
    /// </summary>
    public void DeInit()
    {
        foreach (Layer layer in m_layers)
        {
            if (layer.m_transform != null)
            {
                layer.m_transform.localPosition = layer.m_startPosition;
            }
        }
        m_isInited = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// The cursor's place from the screen centre, -1 to 1 on each axis.
    /// </summary>
    public static Vector2 GetCursorOffset(Vector3 mousePosition)
    {
        float x = Screen.width > 0 ? mousePosition.x / Screen.width * 2.0f - 1.0f : 0.0f;
        float y = Screen.height > 0 ? mousePosition.y / Screen.height * 2.0f - 1.0f : 0.0f;
        return new Vector2(Mathf.Clamp(x, -1.0f, 1.0f), Mathf.Clamp(y, -1.0f, 1.0f));
    }

    public void Update()
    {
        if (!m_isInited)
        {
            return;
        }
        Vector2 target = GetCursorOffset(Input.mousePosition);
        m_offset = Vector2.Lerp(m_offset, target, Mathf.Clamp01(m_smooth * Time.deltaTime));
        foreach (Layer layer in m_layers)
        {
            if (layer.m_transform != null)
            {
                layer.m_transform.localPosition = layer.m_startPosition - new Vector3(m_offset.x, m_offset.y, 0.0f) * layer.m_depth;
            }
        }
    }
}
