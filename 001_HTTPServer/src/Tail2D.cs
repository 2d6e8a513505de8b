using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The finger trail of the tutorial: while the finger (or the mouse button) is down, the screen
/// points it passes are kept for m_lifeTime seconds and drawn as a line of dots.
/// </summary>
public class Tail2D : MonoBehaviour
{
    [SerializeField]
    private Texture2D m_dot;
    [SerializeField]
    private float m_lifeTime = 0.4f;
    /// <summary>
    /// Dot size as a part of the screen width.
    /// </summary>
    [SerializeField]
    private float m_dotSize = 0.02f;
    [SerializeField]
    private float m_minDistance = 4.0f;

    private readonly List<Vector3> m_points = new List<Vector3>();
    private float m_time = 0.0f;

    public void Clear()
    {
        m_points.Clear();
    }

    /// <summary>
    /// A GUI point (top-left origin) the finger passed now.
    /// </summary>
    public void AddPoint(Vector2 guiPoint)
    {
        if (m_points.Count > 0)
        {
            Vector3 last = m_points[m_points.Count - 1];
            if (Vector2.Distance(new Vector2(last.x, last.y), guiPoint) < m_minDistance)
            {
                return;
            }
        }
        m_points.Add(new Vector3(guiPoint.x, guiPoint.y, m_time));
    }

    public void Update()
    {
        Tick(Time.deltaTime);
        if (Input.touches.Length > 0)
        {
            Vector2 pos = Input.touches[0].position;
            AddPoint(new Vector2(pos.x, Screen.height - pos.y));
        }
        else if (Input.GetMouseButton(0))
        {
            AddPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }
    }

    public void Tick(float delta)
    {
        m_time += delta;
        while (m_points.Count > 0 && m_time - m_points[0].z > m_lifeTime)
        {
            m_points.RemoveAt(0);
        }
    }

    public void OnGUI()
    {
        if (m_dot == null)
        {
            return;
        }
        float size = m_dotSize * Screen.width;
        Color guiColor = GUI.color;
        foreach (Vector3 point in m_points)
        {
            GUI.color = new Color(guiColor.r, guiColor.g, guiColor.b, 1.0f - Mathf.Clamp01((m_time - point.z) / m_lifeTime));
            GUI.DrawTexture(new Rect(point.x - size / 2.0f, point.y - size / 2.0f, size, size), m_dot);
        }
        GUI.color = guiColor;
    }
}
