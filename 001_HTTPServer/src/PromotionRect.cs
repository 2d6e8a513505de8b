/*
 * Base for rotatable promotion panels; Init prepares the shared cross-line texture from the atlas
 * and Draw draws nothing.
 */
using UnityEngine;
using System;

[Serializable]
public abstract class PromotionRect
{
    [SerializeField]
    protected float m_angle;
    [SerializeField]
    protected HUDTexture m_crossLine;

    protected Vector2 m_pivotPoint = Vector2.zero;

    public virtual void Init(Atlas atlas)
    {
        m_crossLine.Init(atlas);
    }

    public virtual void Draw()
    {

    }

}
