/*
 * Rule that fires when the controller's target is a human character that currently has a lion QTE.
 * It returns false when there is no target or no target character.
 */
using UnityEngine;

public class FSMLionTargetInQTERule : FSMRule
{
    public FSMLionTargetInQTERule(string name) : base(name)
    {}

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = GetState().GetCallback().GetController().GetTarget();
        if (target == null)
        {
            return false;
        }

        if (target.GetCharacter() != null)
        {
            CharacterHuman human = target.GetCharacter() as CharacterHuman;
            return human.GetQTELion() != null;
        }
        
        return false;
    }
}
