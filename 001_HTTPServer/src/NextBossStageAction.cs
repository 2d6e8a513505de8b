/*
 * Advances a boss fight to its next stage. The boss is the character spawned by m_boss's
 * RespawnPoint. Druid, Kolhid and Berserker lose their right weapon, and the druid also fights
 * faster. Spiculus loses a weapon on its first two borders and later starts a dagger QTE. The boss
 * health then skips to the next border unless that QTE began.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class NextBossStageAction : ScenrioAction {
	public override void Init() {
	}

	public override void StartAction() {
        Character character = GetCharacter();
		HealthControllerBoss health = character.GetHealth() as HealthControllerBoss;
		
		if ( character.IsBossDruid() ) {
		    Weapon weapon = character.GetWeaponRight();
			SingletonManual<WeaponManager>.Instance.DestroyWeapon( weapon );
			
			CharacterDruid druid = character as CharacterDruid;
		    druid.GetLocomotion().GetModeFight().IncreaseSpeed();
		}else if ( character.IsBossKolhid() ) {
		    Weapon weapon = character.GetWeaponRight();
			SingletonManual<WeaponManager>.Instance.DestroyWeapon( weapon );
		}else if ( character.IsBossBerserker() ) {
		    Weapon weapon = character.GetWeaponRight();
			SingletonManual<WeaponManager>.Instance.DestroyWeapon( weapon );
		}else if ( character.IsBossSpiculus() ) {
			
			// Border 0 removes the left weapon and border 1 the right; any other border locks
			// player and Spiculus onto each other and starts the QTE from fight mode.
			if( health.GetCurBorder() == 0 ) {
				Weapon weapon = character.GetWeaponLeft();
				SingletonManual<WeaponManager>.Instance.DestroyWeapon( weapon );
			}
			else if( health.GetCurBorder() == 1 ) {
				Weapon weapon = character.GetWeaponRight();
				SingletonManual<WeaponManager>.Instance.DestroyWeapon( weapon );
			}
			else {
				CharacterSpiculus spiculus = character as CharacterSpiculus;
				Character playerCharacter = SingletonManual<CharacterManager>.Instance.GetPlayer();
				SingletonManual<LockManager>.Instance.Lock ( playerCharacter, 
						new Target( spiculus ), false );
			
				SingletonManual<LockManager>.Instance.Lock ( spiculus, 
						new Target( playerCharacter ), false );
			
				spiculus.GetLocomotion().GetModeDaggerQTE().StartFromFight();
			}
		}

		// The border is read before SkipBorder, so it matches the branch above; Spiculus at border
		// 2 stays on its border while the QTE runs.
		if ( !character.IsBossSpiculus() || health.GetCurBorder() != 2 ) {
			health.SkipBorder();
		}

        m_finished = true;
	}

	public override void Update() {
		
	}

    /// <summary>
    /// Requires m_boss to carry a RespawnPoint with a spawned character.
    /// </summary>
    private Character GetCharacter()
    {
        return m_boss.GetComponent<RespawnPoint>().Respawn.Character;
    }

	[SerializeField]
    private UnityEngine.GameObject m_boss;
}
