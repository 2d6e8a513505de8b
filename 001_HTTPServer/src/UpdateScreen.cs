using UnityEngine;

public class UpdateScreen
{
}
