using UnityEngine;

public class LoadingScreen : SingletonGameObject<LoadingScreen>
{
}
