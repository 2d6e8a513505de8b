using UnityEngine;

public class C2D
{
}
