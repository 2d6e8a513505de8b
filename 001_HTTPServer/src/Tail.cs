using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trail effect (a weapon swing): it follows its body transform and keeps the points the body
/// passed through for m_lifeTime seconds, a new point each time the body moved m_minDistance.
/// </summary>
public class Tail : MonoBehaviour
{
    public struct Point
    {
        public Vector3 m_position;
        public float m_time;
    }

    public Transform m_bodyTransform;

    [SerializeField]
    private float m_lifeTime = 0.3f;
    [SerializeField]
    private float m_minDistance = 0.05f;

    private readonly List<Point> m_points = new List<Point>();
    private float m_time = 0.0f;
    private bool m_isInited = false;

    public void Init()
    {
        m_isInited = true;
        Reset();
    }

    public void Reset()
    {
        m_points.Clear();
        m_time = 0.0f;
        m_bodyTransform = null;
    }

    public void Update()
    {
        Tick(Time.deltaTime);
    }

    public void Tick(float delta)
    {
        if (!m_isInited)
        {
            return;
        }
        m_time += delta;
        while (m_points.Count > 0 && m_time - m_points[0].m_time > m_lifeTime)
        {
            m_points.RemoveAt(0);
        }
        if (m_bodyTransform == null)
        {
            return;
        }
        Vector3 position = m_bodyTransform.position;
        transform.position = position;
        if (m_points.Count == 0 || Vector3.Distance(m_points[m_points.Count - 1].m_position, position) >= m_minDistance)
        {
            Point point = new Point();
            point.m_position = position;
            point.m_time = m_time;
            m_points.Add(point);
        }
    }
}
