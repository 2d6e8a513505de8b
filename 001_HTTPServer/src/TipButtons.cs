using UnityEngine;

public class TipButtons
{
}
