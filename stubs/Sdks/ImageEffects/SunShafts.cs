// Stand-in for SunShafts (the sun shafts image effect of the renderer). Draws nothing; the
// component can only be enabled and disabled.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
}
