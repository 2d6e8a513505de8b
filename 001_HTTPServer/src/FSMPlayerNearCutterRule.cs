/*
 * Fires when the living player stands inside the defence radius of this character's defended
 * cutter. With fewer than three opponents on the player, the character takes the player as its
 * Distributor target and fires. At three or more, it fires only if it is already one of those
 * opponents.
 */
using UnityEngine;


public class FSMPlayerNearCutterRule : FSMRule
{
    public FSMPlayerNearCutterRule(string name)
        : base(name)
    { }

    protected override bool CheckTriggered(FSMState state)
    {
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (player.GetHealth().IsDead())
            return false;

        Cutter cutter = state.GetCallback().GetController().GetDefendedCutter();
        if (cutter == null)
            return false;

        Vector3 distance = player.GetPosition() - cutter.GetPosition();

        // Our player is near defended cutter
        if (distance.sqrMagnitude <= cutter.GetDeffenceRadius() * cutter.GetDeffenceRadius())
        {
            const int MAX_COUNT_OPPONENTS = 3;
            if (SingletonManual<Distributor>.Instance.GetOpponentsCount(player) >= MAX_COUNT_OPPONENTS)
            {
                if (SingletonManual<Distributor>.Instance.IsOpponentExist(player, GetState().GetCallback().GetChar()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                Target target = state.GetCallback().GetController().GetTarget();
                // The target is reassigned only when there is none or it is someone else.
                if (target == null || target.GetCharacter() != player)
                {
                    SingletonManual<Distributor>.Instance.SetTarget(GetState().GetCallback().GetChar(), player);
                }

                return true;
            }
        }

        return false;
    }
}
