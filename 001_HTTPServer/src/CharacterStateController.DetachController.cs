/*
 * Handles two characters that were let pass through each other. CollisionOff makes their
 * CharacterControllers ignore each other, and CollisionOn starts a mode in which Tick watches the
 * pair. Once their horizontal gap exceeds both radii plus 0.1, collision is restored and the mode
 * ends. Until then, after the given delay runs out, Tick pushes them apart from their midpoint at
 * m_velocity units per second. Tick must run every frame for the delay and the push to advance.
 */
using UnityEngine;

[System.Serializable]
public class DetachController
{
    [SerializeField]
    private float m_velocity = 5.0f;

    private Character m_firstChar;
    private Character m_secondChar;

    private CharacterController m_firstCharacter;
    private CharacterController m_secondCharacter;

    private bool m_collisionOnMode;
    private float m_timer;

    public void Init()
    {
    }

    public void DeInit()
    {
    }

    public void Tick()
    {
        // The timer counts down on every Tick, even when no pair is watched.
        m_timer -= Time.deltaTime;

        if (m_collisionOnMode)
        {
            // If either controller has been destroyed, the mode ends without changing collision
            // settings.
            if (m_firstCharacter == null || m_secondCharacter == null)
            {
                m_collisionOnMode = false;
                m_firstCharacter = null;
                m_secondCharacter = null;
                m_timer = 0;
                return;
            }

            // get radiuses
            float firstRadios = m_firstChar.GetLocomotion().GetCharacterRadius();
            float secondRadios = m_secondChar.GetLocomotion().GetCharacterRadius();

            // position
            Vector3 pos1 = m_firstCharacter.transform.position;
            Vector3 pos2 = m_secondCharacter.transform.position;

            Vector3 dist = pos2 - pos1;
            dist.y = 0;

            // Example: radii 0.4 and 0.5 mean collision returns once the centers are more than 1.0
            // apart horizontally.
            if (dist.magnitude > firstRadios + secondRadios + 0.1f)
            {
                // Collision is restored only when both controllers are still enabled.
                if (m_firstCharacter != null && m_firstCharacter.enabled && m_secondCharacter != null && m_secondCharacter.enabled)
                {
                    Physics.IgnoreCollision(m_firstCharacter, m_secondCharacter, false);
                }
                m_collisionOnMode = false;
                m_firstCharacter = null;
                m_secondCharacter = null;
                m_timer = 0;
            }
            else if (m_timer < 0)
            {
                // Each character moves away from the shared midpoint; if both stand at the same
                // horizontal spot, the directions normalize to zero and neither moves.
                Vector3 posMiddle = (pos1 + pos2) / 2;
                Vector3 dir1 = pos1 - posMiddle;
                Vector3 dir2 = pos2 - posMiddle;

                dir1.y = 0;
                dir2.y = 0;

                Vector3 move1 = dir1.normalized * Time.deltaTime * m_velocity;
                Vector3 move2 = dir2.normalized * Time.deltaTime * m_velocity;

                m_firstChar.Move(move1);
                m_secondChar.Move(move2);
            }
        }
    }

    public void CollisionOff(Character first, Character second)
    {
        CharacterController firstController = first.GetLocomotion().GetCharacterController();
        CharacterController secondController = second.GetLocomotion().GetCharacterController();
        Physics.IgnoreCollision(firstController, secondController, true);
    }
    public void CollisionOn(Character first, Character second, float timer)
    {
        m_timer = timer;
        m_collisionOnMode = true;
        m_firstChar = first;
        m_secondChar = second;
        m_firstCharacter = first.GetLocomotion().GetCharacterController();
        m_secondCharacter = second.GetLocomotion().GetCharacterController();
    }
}
