/*
 * Runs a timed full-screen image sequence. Subclasses fill m_images, for instance through
 * LoadImageByTexture, and Init arms the sequence with an optional callback. Draw is called each
 * frame: it shows the current image and advances after m_timeInterval seconds. Once past the last
 * image it deactivates and invokes the callback once; an empty list ends on the first Draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class ChinaTelecomSplashSystemBase
{
    [SerializeField]
    private float m_timeInterval;

    protected List<FEImage> m_images = new List<FEImage>();

    private Int32  m_currentTextureIndex;
    private float  m_currentShownTime;

    private Action m_onEndCallback;

    public bool IsActive { get; set; }

    public virtual void Init(Action onEndCallback = null)
    {
        m_onEndCallback = onEndCallback;
        IsActive = true;
    } 

    public void Draw()
    {
        if (!IsActive)
        {
            return;
        }

        // The strict comparison keeps each image up slightly past the interval, so three images at
        // 2 seconds take a little over 6 seconds.
        if (m_currentShownTime > m_timeInterval)
        {
            ++m_currentTextureIndex;
            m_currentShownTime = 0f;
        }

        if (m_currentTextureIndex >= m_images.Count)
        {
            IsActive = false;
            m_onEndCallback.SafeInvoke();
            return;
        }

        m_images[m_currentTextureIndex].Draw(ScaleMode.StretchToFill);
        m_currentShownTime += Time.deltaTime;
    }

    public FEImage LoadImageByTexture(Texture2D texture)
    {
        FEImage image = new FEImage();

        image.SetImage(texture);
        image.SetConcreteFieldPlacement(new Rect(0f, 0f, Screen.width, Screen.height));
        image.SetVisibleState(true);
        image.SetActiveState(false);
        image.Init();

        return image;
    }
}
