/*
 * Finishes once one character has landed a set number of punches on another, with both characters
 * resolved from scene objects in Init.
 */
using UnityEngine;

public class StunEvent : SimpleEvent
{
    [SerializeField]
    private GameObject m_whoStunned;
    [SerializeField]
    private GameObject m_target;
    [SerializeField]
    private int m_comboCount = 3;
    private CharacterHuman m_characterWho;
    private CharacterHuman m_characterTarget;

	public override void Init ()
    {
        base.Init();
        // Init must run before Tick, which uses these resolved characters.
        m_characterWho = GetCharacter(m_whoStunned);
        m_characterTarget = GetCharacter(m_target);
	}

    public override void DeInit()
    {
        base.DeInit();
    }

	public override void Tick ()
    {
        if (!m_finished)
        {
            if (!m_characterWho.GetHealth().IsDead() &&
                 !m_characterTarget.GetHealth().IsDead() &&
                 !m_characterWho.GetComboController().IsPenalty())
            {
                // The count is checked only while both characters are alive and the attacker has
                // no combo penalty. With m_comboCount 3, a count of 3 or more finishes the event.
                if (m_characterWho.GetComboController().GetPunchCount(m_characterTarget) >= m_comboCount)
                {
                    m_finished = true;
                }
            }
        }
	}

    private CharacterHuman GetCharacter(GameObject go)
    {
        CharacterHuman character = go.GetComponent<CharacterHuman>();

        if (character == null)
        {
            // Falls back to the character spawned by a RespawnPoint on the object. The as cast
            // yields null if that character is not a CharacterHuman.
            character = go.GetComponent<RespawnPoint>().Respawn.Character as CharacterHuman;
        }

        return character;
    }
}
