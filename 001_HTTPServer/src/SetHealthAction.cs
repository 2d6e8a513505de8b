/*
 * Sets a character's maximum and then current health from serialized values and finishes. The
 * character is the CharacterHuman on m_character, or else the one spawned by that object's
 * RespawnPoint.
 */
using UnityEngine;

public class SetHealthAction : ScenrioAction {
	[SerializeField]
	private GameObject m_character;

	[SerializeField]
	private int m_quantityMax;
	
	[SerializeField]
	private int m_quantityCur;

    public override void Init() {
		base.Init();
	}
	
	public override void StartAction() {
		CharacterHuman character = GetCharacter( m_character );
		
        character.GetHealth().SetMaxHealth( m_quantityMax );
		character.GetHealth().SetCurrentHealth( m_quantityCur );

		m_finished = true;
	}
	
    /// <summary>
    /// A spawned character that is not a CharacterHuman comes back null from the as cast.
    /// </summary>
    private CharacterHuman GetCharacter( GameObject go )
    {
        CharacterHuman character =  go.GetComponent<CharacterHuman>();

        if ( character == null )
        {
            character = go.GetComponent<RespawnPoint>().Respawn.Character as CharacterHuman;
        }

        return character;
    }
}
