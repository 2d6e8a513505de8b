using UnityEngine;

public class Tail2D
{
}
