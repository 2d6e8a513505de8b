using UnityEngine;

public class FacebookFriendItem
{
}
