using UnityEngine;

public class FacebookInviteItem
{
}
