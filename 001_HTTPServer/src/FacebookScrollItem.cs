using UnityEngine;

public class FacebookScrollItem
{
}
