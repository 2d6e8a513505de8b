using UnityEngine;

public class BackgroundParallax
{
}
