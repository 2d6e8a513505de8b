using UnityEngine;

public class HealthBar
{
}
