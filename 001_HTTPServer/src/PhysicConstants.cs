using UnityEngine;

/// <summary>
/// Pushes other characters inside this trigger along this object's forward at one unit per second.
/// </summary>
public class CharacterCollision : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        MoveObject(other);
    }

    void OnTriggerStay(Collider other)
    {
        MoveObject(other);
    }

    void MoveObject(Collider other)
    {
        var characterRigged = other.GetComponent<Character>();
        // Skips the character this component sits on, so it does not push itself.
        if (characterRigged &&  characterRigged.gameObject != gameObject)
        {
            var  forwardVec = gameObject.transform.forward;
            var  deltaMove = forwardVec * Time.deltaTime;

            characterRigged.Move(deltaMove);
        }
    }
}

public class CollisionTrigger : MonoBehaviour
{
    [SerializeField]
    private GameObject          m_collisionObject;

    void OnTriggerEnter(Collider other)
    {

        var characterRigged = other.GetComponent<Character>();
        if (characterRigged)
        {
            // Re-enables collision between the entering character and the given object.
            Physics.IgnoreCollision(characterRigged.collider, m_collisionObject.collider, false);
        }
    }
}

public class NoCollisionTrigger : MonoBehaviour
{
    [SerializeField]
    private GameObject          m_noCollisionObject;

    void OnTriggerEnter(Collider other)
    {
        var characterRigged = other.GetComponent<Character>();
        // Turns off collision with the object on every entry.
        if (characterRigged)
        {
            Physics.IgnoreCollision(characterRigged.collider, m_noCollisionObject.collider, true);
        }
        // A character that already has a CapsuleCollider does not get another one, so the collider
        // and pusher are added only once.
        if (characterRigged && 
            characterRigged.GetComponent<CapsuleCollider>() == null)
        {
            // Adds a trigger capsule and a CharacterCollision so the character pushes others
            // instead.

            characterRigged.gameObject.AddComponent<CharacterCollision>();
            
            CapsuleCollider collider = characterRigged.gameObject.AddComponent<CapsuleCollider>();
            collider.center = new Vector3(0.0f, 1.0f, 0.0f);
            // Lions get a wider capsule of 1.1 against 0.8 for others; height 2 centred at 1 spans
            // from 0 to 2.
            if (characterRigged.IsLion())
            {
                collider.radius = 1.1f;
            }
            else
            {
                collider.radius = 0.8f;
            }
            collider.height = 2.0f;
            collider.isTrigger = true;
        }
    }
}
