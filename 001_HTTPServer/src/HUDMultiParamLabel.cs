using UnityEngine;

public class HUDMultiParamLabel
{
}
