/// <summary>
/// Kills a character instantly: it finds the Character on m_character, or else the one spawned by
/// its RespawnPoint, and hits it with a normal punch whose damage equals its current health.
/// </summary>
public class KillAction : ScenrioAction {
    public override void StartAction()
	{		
		Character enemy = m_character.GetComponent<Character>();

        if (enemy == null)
        {
            enemy = m_character.GetComponent<RespawnPoint>().Respawn.Character.GetComponent<Character>();
        }

		Punchable.PunchInfo info = new Punchable.PunchInfo();
		info.m_valid = true;
		info.m_type = PunchType.Normal;
		info.m_damageDone = enemy.GetHealth().GetCurrentHealth();
		info.m_enemy = enemy;
		info.m_weapon = enemy.GetWeaponMain();

        enemy.TakeHit( info, true );

 		m_finished = true;
    }

    public UnityEngine.GameObject m_character;
}
