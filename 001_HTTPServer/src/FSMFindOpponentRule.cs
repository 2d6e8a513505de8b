/*
 * Picks a target for the state's character in group fights, in a fixed priority: the player, then
 * the player's friend, then other AI characters. Each option is tried only if its flag enables it.
 * A candidate is taken only while the Distributor reports fewer opponents on it than the maximum.
 * The choice is registered through Distributor.SetTarget before returning true.
 */
using System;
using UnityEngine;

/// <summary>
/// Правило поиска цели в групповом раскладе
/// </summary>
[Serializable]
public class FSMFindOpponentRule : FSMRule
{
    [SerializeField] private bool m_isOtherAiAllowed = false;
    [SerializeField] private bool m_isPlayerAllowed = true;
    [SerializeField] private bool m_isPlayerFriendAllowed = true;

    public FSMFindOpponentRule(string name) : base(name)
    {
    }

    protected override bool CheckTriggered(FSMState state)
    {
        if (m_isPlayerAllowed)
        {
            Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
            // A dead player ends the whole check with false, so the friend and AI options are not
            // tried on that call.
            if (player.GetHealth().IsDead())
            {
                return false;
            }

            int opponenItGetCount = SingletonManual<Distributor>.Instance.GetOpponentsCount(player);
            if (opponenItGetCount < SingletonManual<Distributor>.Instance.GetMaxOpponents())
            {
                SingletonManual<Distributor>.Instance.SetTarget(GetState().GetCallback().GetChar(), player);
                return true;
            }
        }

        if (m_isPlayerFriendAllowed)
        {
            Character playerFriend = SingletonManual<CharacterManager>.Instance.GetPlayerFriend();
            if (playerFriend != null)
            {
                // The friend is considered only in Normal status; in any other status the check
                // moves on to other AI.
                if (playerFriend.GetStateController().GetStatus() == CharacterStateController.Status.Normal)
                {
                    // As with the player, a dead friend returns false at once instead of falling
                    // through.
                    if (playerFriend.GetHealth().IsDead())
                    {
                        return false;
                    }
                    int opponenItGetCount = SingletonManual<Distributor>.Instance.GetOpponentsCount(playerFriend);
                    if (opponenItGetCount < SingletonManual<Distributor>.Instance.GetMaxOpponents())
                    {
                        SingletonManual<Distributor>.Instance.SetTarget(GetState().GetCallback().GetChar(), playerFriend);
                        return true;
                    }
                }
            }
        }

        if (m_isOtherAiAllowed)
        {
            System.Collections.Generic.List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
            // Candidates are living AI characters other than the state's own character.
            characters = characters.FindAll
                (
                    delegate(Character i)
                    {
                        return
                                i.IsAI() == true &&
                                i.GetHealth().IsAlive() &&
                                i != GetState().GetCallback().GetChar();
                    }
                );

            if (characters != null)
            {
                // The first candidate in list order that is not fainted, is in Normal status and
                // still has room under the opponent limit is taken. No distance or score is
                // compared.
                foreach (Character item in characters)
                {
                    if (!item.GetHealth().IsFaint())
                    {
                        if (item.GetStateController().GetStatus() == CharacterStateController.Status.Normal)
                        {
                            if (SingletonManual<Distributor>.Instance.GetOpponentsCount(item) < SingletonManual<Distributor>.Instance.GetMaxOpponents())
                            {
                                SingletonManual<Distributor>.Instance.SetTarget(GetState().GetCallback().GetChar(), item);
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
}
