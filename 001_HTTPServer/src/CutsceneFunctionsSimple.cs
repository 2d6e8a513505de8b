/*
 * Plays the named clip on this GameObject's own Animation component.
 */
using UnityEngine;

public class CutsceneFunctionsSimple : MonoBehaviour
{
	public void PlayAnimation(string animationName)
	{
		animation.Play(animationName);
	}
}
