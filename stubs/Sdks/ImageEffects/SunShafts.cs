// Stand-in for SunShafts (the sun shafts image effect of the renderer). Draws nothing; it keeps
// the settings the game gives it, and the component can be enabled and disabled.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
    public SunShaftsResolution resolution = SunShaftsResolution.Normal;
    public bool useDepthTexture = true;
    public float maxRadius = 0.75f;
    public float sunShaftBlurRadius = 2.5f;
    public int radialBlurIterations = 2;
    public float sunShaftIntensity = 1.15f;
    public float useSkyBoxAlpha = 0.75f;
    public Color sunColor = Color.white;
    public Transform sunTransform;
}
