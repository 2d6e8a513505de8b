/*
 * Lists the kinds of star condition as an enum. Besides the enum, the class holds only a static
 * string array that starts as null.
 */
using UnityEngine;

public class StarConditionFactory {
	public enum Conditions {
		StunXEnemies,
		StunOneEnemyXTimes,
		GoreXEnemies,
		GoreXEnemiesChain,
		Combo,
		KillByDroppedWeapon,
		KillByNVariousWeapons,
		WinWithHealth,
		WinWithoutSuperHit,
		WinWithoutBlock,
		KillXVariousTraps,
		KillByStrake,
		KillInHandOfFate,
		KillWithFoothold,
		KillWithFire,
		KillWithSteel,
		KillNEnemiesInXSeconds,
		Activate1Glory,
		Activate2Glory,
		DoubleKill,
		DoubleStun,
		DoubleGore,
		FirstKillFasterThanN,
		DodgeNTimes,
		KillWithoutDamage,
		KillOnlySuper,
		OverthrowEnemy,
		OverthrowEnemyNTimes
	}

	private static string[] m_conditions = null;
}
