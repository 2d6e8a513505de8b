using UnityEngine;

public class Tail
{
}
