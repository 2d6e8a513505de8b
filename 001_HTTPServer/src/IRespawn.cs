/*
 * Respawner that holds armor and helmet defence values, their asset paths and the current
 * character. Respawn returns a character placed with the given position, rotation, scale and
 * status, and InitAI sets up its AI.
 */
using UnityEngine;

public interface IRespawn
{
    float ArmorDefence
    {
        get;
        set;
    }

    float HelmetDefence
    {
        get;
        set;
    }

    string ArmorPath
    {
        get;
        set;
    }

    string HelmetPath
    {
        get;
        set;
    }

    Character Character
    {
        get;
        set;
    }
    
    Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status);
    void InitAI();
}
