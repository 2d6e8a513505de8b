using UnityEngine;

public class HudAnimation
{
}
