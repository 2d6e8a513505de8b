/*
 * Promotion panel for an item priced in gold and dinarius. Init prepares the background, icons and
 * two price labels, and Draw shows the prices set through the two setters.
 */
using UnityEngine;
using System;

[Serializable]
public class ThingPromotionRect : PromotionRect
{
    [SerializeField]
    protected HUDTextureWH m_background;
    [SerializeField]
    private HUDLabel m_goldTextPrice;
    [SerializeField]
    private HUDTexture m_goldIconPrice;
    [SerializeField]
    private HUDLabel m_ditariusTextPrice;
    [SerializeField]
    private HUDTexture m_dinariusIconPrice;

    private int m_dinariusPrice;
    private int m_goldPrice;

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        m_background.Init(atlas);
        m_dinariusIconPrice.Init(atlas);
        m_goldTextPrice.Init();
        m_goldTextPrice.CalcFixedFont("8");
        m_goldIconPrice.Init(atlas);
        m_ditariusTextPrice.Init();
        m_ditariusTextPrice.CalcFixedFont("8");
    }

    public override void Draw()
    {
        // The background is drawn before the rotation is applied, so only the icons and prices
        // turn with m_angle.
        m_background.Draw();

        // Float remainder: 360 or -720 give 0 and draw unrotated, while 450 gives 90.
        if (m_angle % 360 != 0)
        {
            base.Draw();
            m_pivotPoint.Set((Screen.width / 2.0f), (Screen.height / 2.0f));
            GUIUtility.RotateAroundPivot(m_angle, m_pivotPoint);
            m_dinariusIconPrice.Draw();
            m_ditariusTextPrice.Draw(m_dinariusPrice.ToString(), true);
            m_goldIconPrice.Draw();
            m_goldTextPrice.Draw(m_goldPrice.ToString(), true);
            // Undo the rotation so later GUI calls are unaffected.
            GUIUtility.RotateAroundPivot(-m_angle, m_pivotPoint);
        }
        else
        {
            base.Draw();
            m_dinariusIconPrice.Draw();
            m_ditariusTextPrice.Draw(m_dinariusPrice.ToString(), true);
            m_goldIconPrice.Draw();
            m_goldTextPrice.Draw(m_goldPrice.ToString(), true);
        }
        // The cross line is drawn last, outside the rotation, on top of the panel.
        m_crossLine.Draw();
    }

    public void SetDinariusPrice(int price)
    {
        m_dinariusPrice = price;
    }

    public void SetGoldPrice(int price)
    {
        m_goldPrice = price;
    }
}
