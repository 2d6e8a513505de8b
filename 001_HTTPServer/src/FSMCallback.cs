/*
 * Hands its implementer's crowd manager, character and controller to callers through three
 * getters.
 */
using UnityEngine;

public interface FSMCallback
{
	CrowdManager GetCrowdController();
	Character GetChar();
	IController GetController();
}
