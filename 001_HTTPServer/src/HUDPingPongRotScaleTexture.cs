using UnityEngine;

public class HUDPingPongRotScaleTexture
{
}
