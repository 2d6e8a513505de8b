/*
 * Rule that fires when the character is a CharacterSpiculus holding a dagger QTE human. A
 * character of another type yields false rather than an error.
 */
using UnityEngine;

public class FSMSpiculusDaggerQTERule : FSMRule
{
	public FSMSpiculusDaggerQTERule(string name) : base(name)
	{}

	protected override bool CheckTriggered(FSMState state)
	{
		CharacterSpiculus spiculus = state.GetCallback().GetChar() as CharacterSpiculus;
		return spiculus != null && spiculus.GetDaggerQTEHuman() != null;
	}
}
