/*
 * Keeps statistics on the player's weapon effects. Init attaches six handlers to the player
 * Character and DeInit detaches them from whatever GetPlayer returns at that moment. Effects the
 * player inflicts (bleed, mace stun, block penetration) increment a total counter. The first time
 * a given target's instance ID shows up for an effect, they also increment a "different" counter
 * and send listeners the new distinct count. Effects the player suffers only increment the
 * matching bad-fighting counter.
 */
using System.Collections.Generic;

public class WeaponSession : BaseSession
{
    /// <summary>
    /// Listeners receive OnSwordBleed, OnMaceStun or OnSpearPenetrate, each with the current
    /// distinct-target count.
    /// </summary>
    private ListenersContainer<IWeaponSessionListener> m_weaponListener;

    public WeaponSession(ListenersContainer<IWeaponSessionListener> weaponListener)
    {
        m_weaponListener = weaponListener;
    }

    public override void Init()
    {
        // The player is fetched again in DeInit; if GetPlayer returns a different object by then,
        // these handlers stay attached to this one.
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        player.EventBleed              += OnBleed;
        player.EventBleeded            += OnBleeded;
        player.EventBlockPenetrat      += OnBlockPenetrat;
        player.EventBlockPenetrated    += OnBlockPenetrated;
        player.EventCharacterMaceStun  += OnCharacterMaceStun;
        player.EventCharacterMaceStuned += OnCharacterMaceStuned;
    }

    public override void DeInit()
    {
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        player.EventBleed              -= OnBleed;
        player.EventBleeded            -= OnBleeded;
        player.EventBlockPenetrat      -= OnBlockPenetrat;
        player.EventBlockPenetrated    -= OnBlockPenetrated;
        player.EventCharacterMaceStun  -= OnCharacterMaceStun;
        player.EventCharacterMaceStuned -= OnCharacterMaceStuned;
    }

    private void EnemyBleed(Character target)
    {
        // The total is counted before the duplicate check, so repeat hits still count. For
        // example, bleeding one enemy three times gives st_bleed_enemy 3, st_bleed_enemy_different
        // 1 and a single listener call.
        ++m_statistics[StGoodFighting.Key.st_bleed_enemy];

        if (m_bleeded.Contains(target.GetInstanceID()))
        {
            return;
        }

        m_bleeded.Add(target.GetInstanceID());

        ++m_statistics[StGoodFighting.Key.st_bleed_enemy_different];

        m_weaponListener.CallMethod(i =>
        {
            // The count is read after the increment, so the first distinct enemy is reported as 1.
            i.OnSwordBleed(GetCount(StGoodFighting.Key.st_bleed_enemy_different));
        });
    }

    private void Bleeded()
    {
        ++m_statistics[StBadFighting.Key.st_lost_blood];
    }

    private void StunEnemyMace(Character target)
    {
        ++m_statistics[StGoodFighting.Key.st_stun_mace];

        // Mace stuns use the same first-time rule as bleeds, keyed by instance ID in m_stuned.
        if (m_stuned.Contains(target.GetInstanceID()))
        {
            return;
        }

        m_stuned.Add(target.GetInstanceID());

        ++m_statistics[StGoodFighting.Key.st_stun_mace_different];

        m_weaponListener.CallMethod(i =>
        {
            i.OnMaceStun(GetCount(StGoodFighting.Key.st_stun_mace_different));
        });
    }

    private void MaceStuned()
    {
        ++m_statistics[StBadFighting.Key.st_stuned_mace];
    }

    private void Pentrate(Character target)
    {
        ++m_statistics[StGoodFighting.Key.st_penetrate_block];

        // A target counts as distinct per effect: one enemy that is both bled and penetrated
        // appears once in each set.
        if (m_penetrated.Contains(target.GetInstanceID()))
        {
            return;
        }

        m_penetrated.Add(target.GetInstanceID());

        ++m_statistics[StGoodFighting.Key.st_penetrate_block_different];
        m_weaponListener.CallMethod(i =>
        {
            i.OnSpearPenetrate(GetCount(StGoodFighting.Key.st_penetrate_block_different));
        });
    }

    private void Penetrated()
    {
        ++m_statistics[StBadFighting.Key.st_punch_block];
    }

    /// <summary>
    /// These sets persist for as long as this instance does and decide which targets are new for
    /// each effect.
    /// </summary>
    private HashSet<int> m_stuned = new HashSet<int>();
    private HashSet<int> m_penetrated = new HashSet<int>();
    private HashSet<int> m_bleeded = new HashSet<int>();

    /// <summary>
    /// Only the target is passed on; the attacker and the punch info are not used.
    /// </summary>
    public void OnBleed(Character current, Character target, Punchable.PunchInfo punchInfo)
    {
        EnemyBleed(target);
    }

    public void OnCharacterMaceStun(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        StunEnemyMace(target);
    }

    /// <summary>
    /// Suffered effects ignore both characters and only add to the bad-fighting statistics.
    /// </summary>
    public void OnBleeded(Character current, Character target, Punchable.PunchInfo punchInfo)
    {
        Bleeded();
    }

    public void OnBlockPenetrat(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        Pentrate(target);
    }

    public void OnBlockPenetrated(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        Penetrated();
    }

    public void OnCharacterMaceStuned(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        MaceStuned();
    }
}
