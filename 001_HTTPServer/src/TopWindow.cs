using UnityEngine;

public class TopWindow
{
}
