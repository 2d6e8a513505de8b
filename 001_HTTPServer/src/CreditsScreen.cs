using UnityEngine;

public class CreditsScreen
{
}
