using UnityEngine;

public class MessageManager : SingletonGameObject<MessageManager>
{
}
