/*
 * Makes a moving collider carry loose objects along with it. Each frame it measures how far its
 * transform has moved since the last recorded position. Once that distance passes a small
 * threshold, it shifts every object whose position lies inside the collider's bounds by the same
 * offset: dead characters, the player, each child of the character parts holder, unowned weapons,
 * potions and money packs. The objects come from the character, weapon, potion and money pack
 * manager singletons.
 */
using UnityEngine;

public class DeathMagnitingCapsule : MonoBehaviour 
{
    private Vector3 m_deltaPos;
    private Vector3 m_prevPos;
    
    void Start()
    {
        m_prevPos = this.transform.position;
    }
    
    void Update()
    {
        m_deltaPos = this.transform.position - m_prevPos;

        Collider modelCollider = this.collider;

        if (m_deltaPos.magnitude > 0.001f && modelCollider != null)
        {
            // The reference position advances only when the move exceeds 0.001, so slow motion
            // accumulates. At 0.0006 per frame nothing is shifted on the first frame, and objects
            // shift by 0.0012 on the second.
            m_prevPos = this.transform.position;

            var deadCharacters = SingletonManual<CharacterManager>.Instance.GetDeadCharacter();

            foreach (Character deadCharacter in deadCharacters)
            {
                // Bounds is the collider's world axis-aligned box, so points in its corners that
                // lie outside the actual shape are moved too.
                if (modelCollider.bounds.Contains(deadCharacter.GetPosition()))
                {
                    deadCharacter.SetPosition(
                        deadCharacter.GetPosition() + m_deltaPos);
                }
            }

            Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();

            if (modelCollider.bounds.Contains(player.GetPosition()))
            {
                player.SetPosition(player.GetPosition() + m_deltaPos);
            }

            Transform characterRigesHolder = SingletonManual<CharacterManager>.Instance.GetCharacterPartsHolder();

            for (int j = 0; j < characterRigesHolder.childCount; ++j)
            {
                Transform rige = characterRigesHolder.GetChild(j);
                if (!modelCollider.bounds.Contains(rige.position))
                {
                    continue;
                }
                rige.position += m_deltaPos;
            }

            foreach(var w in SingletonManual<WeaponManager>.Instance.GetWeapons())
            {
                // Weapons that have an owner are left alone; only weapons without an owner are
                // carried.
                if(w.GetOwner() != null)
                {
                    continue;
                }

                if(modelCollider.bounds.Contains(w.transform.position))
                {
                    w.transform.position += m_deltaPos;
                }
            }
            foreach(var p in SingletonManual<PotionManager>.Instance.GetPotions())
            {
                if(modelCollider.bounds.Contains(p.transform.position))
                {
                    p.transform.position += m_deltaPos;
                }
            }      
            foreach(var mp in SingletonManual<MoneyPackManager>.Instance.GetMoneyPacks())
            {
                if(modelCollider.bounds.Contains(mp.transform.position))
                {
                    mp.transform.position += m_deltaPos;
                }
            }
        }
    }
}
