/// <summary>
/// Counts trap kills while it is subscribed to CharacterManager's death event. Init subscribes and
/// DeInit unsubscribes, so the two calls must be paired; a second subscription would count each
/// death twice. Deaths with no trap are ignored. When the player kills an enemy with a trap, the
/// handler increments that trap's counter and the all-traps total, plus a real-time counter for
/// every type except HandsOfFate, and logs a Flurry event. When the player dies to a foothold,
/// fire-flame or vortex trap, a separate player-death counter is incremented instead. Any other
/// trap type goes to Assert.Throw.
/// </summary>
public class TrapSession : BaseSession
{
    public override void Init()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDead;
    }

    public override void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDead;
    }

    public void OnCharacterDead(Character victim, CharacterDeadInfo deadInfo)
    {
        Trap trap = deadInfo.m_trap;

        if (trap == null)
        {
            return;
        }

        bool victimIsPlayer = victim.IsPlayer();
        bool isPlayerKill = deadInfo.IsPlayerKillEnemyByTrap();

        switch (trap.GetTrapType())
        {
            case Trap.Type.Foothold:
                if (isPlayerKill)
                {
                    ++m_statistics[StTraps.Key.st_kill_trap_foothold];
                    ++m_statistics[StTraps.Key.st_kill_trap_all];
                    ++m_statistics[StRealTime.Key.sc_kills_trap_foothold];

                    Flurry.LogEvent("Kill with foothold");
                }
                else if (victimIsPlayer)
                {
                    ++m_statistics[StTraps.Key.st_kill_player_trap_foothold];
                }
                break;

            case Trap.Type.Fireflame:
                if (isPlayerKill)
                {
                    ++m_statistics[StTraps.Key.st_kill_trap_fire_flame];
                    ++m_statistics[StTraps.Key.st_kill_trap_all];
                    ++m_statistics[StRealTime.Key.sc_kills_trap_fire_flame];

                    Flurry.LogEvent("Kill with fireFlame");
                }
                else if (victimIsPlayer)
                {
                    ++m_statistics[StTraps.Key.st_kill_player_trap_fire_flame];
                }
                break;

            case Trap.Type.Vortex:
                if (isPlayerKill)
                {
                    ++m_statistics[StTraps.Key.st_kill_trap_vortex];
                    ++m_statistics[StTraps.Key.st_kill_trap_all];
                    ++m_statistics[StRealTime.Key.sc_kills_trap_vortex];

                    Flurry.LogEvent("Kill with vortex");
                }
                else if (victimIsPlayer)
                {
                    ++m_statistics[StTraps.Key.st_kill_player_trap_vortex];
                }
                break;

            case Trap.Type.HandsOfFate:
                if (isPlayerKill)
                {
                    ++m_statistics[StTraps.Key.st_kill_trap_hands_of_fate];
                    ++m_statistics[StTraps.Key.st_kill_trap_all];

                    Flurry.LogEvent("Kill with handsOfFate");
                }
                break;

            case Trap.Type.StakeOfVengence:
                if (isPlayerKill)
                {
                    ++m_statistics[StTraps.Key.st_kill_trap_stake_of_vengence];
                    ++m_statistics[StTraps.Key.st_kill_trap_all];
                    ++m_statistics[StRealTime.Key.sc_kills_trap_stake_of_vengence];

                    Flurry.LogEvent("Kill with stakeOfVengence");
                }
                break;

            default:
                Assert.Throw("Unknown trap type " + trap.GetTrapType());
                break;
        }
    }
}
